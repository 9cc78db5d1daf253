/*
 * Exposes the shop's settings as static properties backed by the service layer. Data sends a
 * "Configuration.Get" request on every read, passing a ConfigurationData built from global
 * defaults as the third argument. The setter sends the whole object back through
 * "Configuration.Set". ShopID, DefaultCurrency, CreationTime and LastUpdate each read Data anew,
 * so reading two of them costs two requests.
 */
using System;

namespace Coffee.Business
{
	using ProtoBuf;
	using Shark;
	using Shark.Components;
	using Coffee.Common;
	using Coffee.Data;

	public class Configuration
	{
		public static ConfigurationData Data
		{
			get { return Services.Process("Configuration.Get", new ServiceRequestInfo<string>(null), ConfigurationData.Create(0, 0, GlobalSettings.DefaultCurrencyFormat, false, true, false, 0, WorkingDays.None, GlobalSettings.BeginOfTime, GlobalSettings.BeginOfTime, 0, GlobalSettings.NumberFormat.NumberDecimalSeparator, GlobalSettings.NumberFormat.NumberGroupSeparator, 3, 283, string.Empty, string.Empty, PrintOptions.All, "default", "", new Colour(0), GlobalSettings.EndOfTime, GlobalSettings.BeginOfTime)); }
			set { Services.Process("Configuration.Set", new ServiceRequestInfo<ConfigurationData>(value), false) ; }
		}

		public static ulong ShopID
		{
			get { return Configuration.Data.ShopID; }
		}

		public static Currency DefaultCurrency
		{
			get { return Currency.Get(Configuration.Data.DefaultCurrencyID); }
		}

		public static DateTime CreationTime
		{
			get { return Configuration.Data.CreationTime; }
		}

		public static DateTime LastUpdate
		{
			get { return Configuration.Data.LastUpdate; }
		}
	}
}
