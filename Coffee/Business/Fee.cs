/*
 * Presents a stored FeeData record as a read-only fee whose properties, from its amounts to its
 * month, day and hour window, read straight from Data. AppliedFee builds an AppliedFee from the
 * same record, and DefaultData supplies a zero-valued record whose fixed price is zero in the
 * configured default currency.
 */
using System;

namespace Coffee.Business
{
	using System.Runtime.Serialization;
	using ProtoBuf;
	using Coffee.Common;
	using Coffee.Data;
	using Shark;

	[ProtoContract]
	[DataContract]
	public class Fee : BusinessData<Fee, FeeData>
	{
		[ProtoMember(1), DataMember]
		public override ulong ID
		{
			get;
			protected set;
		}
		
		protected override FeeData DefaultData
		{
			get { return FeeData.Create(0, string.Empty, 0, 0, 0m, Price.Create(0m, Configuration.DefaultCurrency), 1, 12, 1, 31, 0, 0, WorkingDays.None, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime); }
		}

		public string Name
		{
			get { return Data.Name; }
		}
		
		public Price FixedValue
		{
			get
			{
				// A record with no fixed price yields a zero price in the default currency instead
				// of null, so callers need no null check; this costs a configuration and currency
				// lookup on each such read.
				Price value = Data.FixedValue;
				if (value == null)
					return Price.Create(0m, Configuration.DefaultCurrency);
				return value;
			}
		}
		
		public decimal PercentageValue
		{
			get { return Data.PercentageValue; }
		}

		public uint StartMonth
		{
			get { return Data.StartMonth; }
		}

		public uint EndMonth
		{
			get { return Data.EndMonth; }
		}

		public uint StartDay
		{
			get { return Data.StartDay; }
		}

		public uint EndDay
		{
			get { return Data.EndDay; }
		}

		public double StartHour
		{
			get { return Data.StartHour; }
		}

		public double EndHour
		{
			get { return Data.EndHour; }
		}

		public WorkingDays ApplyingDays
		{
			get { return Data.ApplyingDays; }
		}
		
		public FeeTypes Type
		{
			get { return Data.Type; }
		}
		
		public uint GroupIndex
		{
			get { return Data.GroupIndex; }
		}
		
		public AppliedFee AppliedFee
		{
			get { return AppliedFee.Create(Data); }
		}
	}
}
