/*
 * Wraps a StaffData record as a staff member and routes its actions through named service
 * requests. Login checks the password against the stored one locally and calls "Staff.Login" only
 * on a match. Gross amounts, images, logout and printing-group checks are further requests,
 * several with both a blocking form and an ASync form taking an optional handler. Permission
 * checks are done locally on the stored flags.
 */
using System;
using Shark;

namespace Coffee.Business
{
	using System.Runtime.Serialization;
	using ProtoBuf;
	using Coffee.Common;
	using Coffee.Data;
	using Shark;
	using Shark.Components;
	
	[DataContract, ProtoContract]
	public class Staff : BusinessData<Staff, StaffData>, ICredential
	{
		[ProtoMember(1), DataMember]
		public override ulong ID
		{
			get;
			protected set;
		}

		protected override StaffData DefaultData
		{
			get { return  StaffData.Create(0, string.Empty, string.Empty, 0, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime); }
		}
		
		public string Name
		{
			get { return Data.Name; }
		}

		public StaffPermissions Type
		{
			get { return Data.Permissions; }
		}
		
		public LoginResultStates Login(string password)
		{
			// A wrong password returns PasswordNotCorrect without any request; only a match
			// reaches the service, whose result is returned.
			if(password == Data.Password)
				return Services.Process("Staff.Login", new ServiceRequestInfo<Staff>(this), LoginResultStates.Success);
			return LoginResultStates.PasswordNotCorrect;
		}
		
		public void LoginASync(string password, OnSimpleResponseHandler<LoginResultStates> handler = null)
		{
			if(password == Data.Password)
				Services.ProcessASync("Staff.Login", new ServiceRequestInfo<Staff>(this), LoginResultStates.Success, handler);
			else
			{
				// On a wrong password the handler is called at once on the caller's thread, and
				// not at all when it is null.
				if(handler != null)
					handler(LoginResultStates.PasswordNotCorrect);
			}
		}
		
		public static implicit operator StaffData(Staff data)
		{
			return data.Data;
		}
		
		public bool IsAll(StaffPermissions types)
		{
			// True only when every bit in types is set: with Permissions = A|C, IsAll(A|B) is
			// false while IsAny(A|B) is true because A overlaps.
			return (Data.Permissions & types) == types;
		}
		
		public bool IsAny(StaffPermissions types)
		{
			return (Data.Permissions & types) > 0;
		}
		
		public Price GetGrossAmount(DateTime from, DateTime to)
		{
			// The service receives this staff, from and to packed in that order in an object
			// array; a zero price in the default currency is passed as the third argument.
			return Services.Process("Staff.GetGrossAmount", new ServiceRequestInfo<object[]>(new object[] { this, from, to }), Price.Create(0m, Configuration.DefaultCurrency));
		}
		
		public void GetGrossAmountASync(DateTime from, DateTime to, OnSimpleResponseHandler<Price> handler = null)
		{
			Services.ProcessASync("Staff.GetGrossAmount", new ServiceRequestInfo<object[]>(new object[] { this, from, to }), Price.Create(0m, Configuration.DefaultCurrency), handler);
		}

		public Price TodayGrossAmount
		{
			get { return Services.Process("Staff.TodayGrossAmount", new ServiceRequestInfo<Staff>(this), Price.Create(0m, Configuration.DefaultCurrency)); }
		}

		public void GetTodayGrossAmountASync(OnSimpleResponseHandler<Price> handler = null)
		{
			Services.ProcessASync("Staff.TodayGrossAmount", new ServiceRequestInfo<Staff>(this), Price.Create(0m, Configuration.DefaultCurrency), handler);
		}

		public bool Logout()
		{
			return Services.Process("Staff.Logout", new ServiceRequestInfo<Staff>(this), false);
		}
		
		public byte[] ImageData
		{
			get { return Services.Process<Staff, byte[]>("Staff.ImageData", new ServiceRequestInfo<Staff>(this), null); }
		}
		
		public bool LoadImage()
		{
			// This request carries the StaffData record, while ImageData and ImageLoaded send the
			// Staff object itself.
			return Services.Process<StaffData, bool>("Staff.LoadImage", new ServiceRequestInfo<StaffData>(this.Data), false);
		}
		
		public void LoadImageASync(OnSimpleResponseHandler<bool> handler = null)
		{
			Services.ProcessASync<StaffData, bool>("Staff.LoadImage", new ServiceRequestInfo<StaffData>(this.Data), false, handler);
		}
		
		public bool ImageLoaded
		{
			get { return Services.Process("Staff.ImageLoaded", new ServiceRequestInfo<Staff>(this), false); }
		}

		public DateTime LastImageUpdate
		{
			get { return Services.Process("Staff.LastImageUpdate", new ServiceRequestInfo<Staff>(this), GlobalSettings.BeginOfTime); }
		}

		public static DateTime LastestImageUpdate
		{
			get { return Services.Process("Staff.LastestImageUpdate", new ServiceRequestInfo<object>(null), GlobalSettings.BeginOfTime); }
		}
		
		public static Staff CurrentStaff
		{
			get { return Services.Process("Staff.Current", new ServiceRequestInfo<string>(null), (Staff)null); }
			// The setter sends a "Staff.Login" request for the given staff without checking any
			// password, and drops the result.
			set { Services.Process("Staff.Login", new ServiceRequestInfo<Staff>(value), LoginResultStates.Success); }
		}

		public static bool ViewPrintingGroup(PrintingGroup group)
		{
			return Services.Process("Staff.ViewPrintingGroup", new ServiceRequestInfo<PrintingGroup>(group), false);
		}

		public static void ViewPrintingGroupASync(PrintingGroup group, OnSimpleResponseHandler<bool> handler = null)
		{
			Services.ProcessASync("Staff.ViewPrintingGroup", new ServiceRequestInfo<PrintingGroup>(group), false, handler);
		}
	}
}
