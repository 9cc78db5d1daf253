/*
 * Wraps a CurrencyData record as a business object whose ID is serialized by both protobuf and
 * data contracts, exposes its name, and converts back to the raw record.
 */
namespace Coffee.Business
{
	using System.Runtime.Serialization;
	using ProtoBuf;
	using Coffee.Common;
	using Coffee.Data;
	using Shark;
	using Shark.Components;

	[ProtoContract, DataContract]
	public class Currency : BusinessData<Currency, CurrencyData>
	{
		[ProtoMember(1), DataMember]
		public override ulong ID
		{
			get;
			protected set;
		}
		
		protected override CurrencyData DefaultData
		{
			get { return CurrencyData.Create(0, string.Empty, 0, GlobalSettings.DefaultCurrencyFormat, GlobalSettings.EndOfTime, GlobalSettings.EndOfTime); }
		}

		public static Currency DefaultCurrency
		{
			// Explicit type arguments are required because the null third argument gives nothing
			// to infer the result type from.
			get { return Services.Process<object, Currency>("Currency.GetDefault", new ServiceRequestInfo<object>(null), null); }
		}

		public string Name
		{
			get { return Data.Name; }
		}
		
		public static implicit operator CurrencyData(Currency currency)
		{
			if(currency == null)
				return null;
			return currency.Data;
		}
	}
}
