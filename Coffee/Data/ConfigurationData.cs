/*
 * Carries shop-wide settings as one serializable record: currency, income and bartender modes,
 * working hours and time zone, number formatting, printing and menu appearance. Every property has
 * a private setter, so code outside the class cannot change a value after Create has built the
 * object, and a changed setting needs a new instance.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Coffee.Data
{
    [DataContract]
    [ProtoContract]
    public class ConfigurationData : ITimeBasedData
    {
        #region Constructors
        /// <summary>
        /// The ProtoMember numbers are the protobuf field tags. Renumbering or reusing one changes
        /// how previously serialized configurations are read back, so new settings need a fresh
        /// number.
        /// </summary>
        [DataMember] [ProtoMember( 1 )] public ulong        ShopID                  { get; private set; }
        [DataMember] [ProtoMember( 2 )] public ulong        DefaultCurrencyID       { get; private set; }
        [DataMember] [ProtoMember( 3 )] public string       DefaultCurrencyFormat   { get; private set; }

        [DataMember] [ProtoMember( 4 )] public bool         HideIncomeMode          { get; private set; }
        [DataMember] [ProtoMember( 5 )] public bool         AllowFreeExtraAndDiscount { get; private set; }
        [DataMember] [ProtoMember( 6 )] public bool         UseBartenderMode        { get; private set; }

        /// <summary>
        /// CreationTime and LastUpdate serve as the ITimeBasedData members, and outside the class
        /// they are set only through Create.
        /// </summary>
        [DataMember] [ProtoMember( 7 )] public DateTime     CreationTime            { get; private set; }
        [DataMember] [ProtoMember( 8 )] public DateTime     LastUpdate              { get; private set; }

        [DataMember] [ProtoMember( 9 )] public WorkingDays  WorkingDays             { get; private set; }
        /// <summary>
        /// Open and close times are stored as full DateTime values, exactly as passed to Create.
        /// </summary>
        [DataMember] [ProtoMember( 10 )] public DateTime     OpenTime                { get; private set; }
        [DataMember] [ProtoMember( 11 )] public DateTime     CloseTime               { get; private set; }
        [DataMember] [ProtoMember( 12 )] public double       TimeZoneOffset          { get; private set; }

        [DataMember] [ProtoMember( 13 )] public string       NumberDecimalSeparator      { get; private set; }
        [DataMember] [ProtoMember( 14 )] public string       NumberGroupSeparator        { get; private set; }
        [DataMember] [ProtoMember( 15 )] public uint         NumberGroupSize             { get; private set; }

        [DataMember] [ProtoMember( 16 )] public uint         DefaultPaperWidth       { get; private set; }
        [DataMember] [ProtoMember( 17 )] public string       ShopName                { get; private set; }
        [DataMember] [ProtoMember( 18 )] public string       ShopAddress             { get; private set; }
        [DataMember] [ProtoMember( 19 )] public PrintOptions PrintOptions            { get; private set; }

        [DataMember] [ProtoMember( 20 )] public string       LanguageName            { get; private set; }

        [DataMember] [ProtoMember( 21 )] public string       BillFooter              { get; private set; }

        [DataMember] [ProtoMember( 22 )] public uint         CancelablePeriod        { get; private set; }
        [DataMember] [ProtoMember( 23 )] public Colour       MenuBackgroundColor     { get; private set; }

        /// <summary>
        /// Leaves every property at its default, so code outside the class builds instances through
        /// Create.
        /// </summary>
        private ConfigurationData( ) { }
        
        /// <summary>
        /// Copies each argument into its matching property, with no validation and no defaults. The
        /// parameter order does not follow the tag order: cancelablePeriod comes seventh but is tag
        /// 22, paperWidth fills DefaultPaperWidth, and menuBGColor fills MenuBackgroundColor.
        /// Callers must therefore match arguments by position against this signature, not against
        /// the property list. CreationTime and LastUpdate come last and are taken as given, not
        /// read from the clock.
        /// </summary>
        public static ConfigurationData Create(
            ulong shopID, ulong defaultCurrencyID, string defaultCurrencyFormat, 
            bool hideIncomeMode, bool allowFreeExtraAndDiscount, bool useBartenderMode,
            uint cancelablePeriod, WorkingDays workingDays, DateTime openTime, DateTime closeTime, double timeZoneOffset,
            string numberDecimalSeparator, string numberGroupSeparator, uint numberGroupSize,
            uint paperWidth, string shopName, string shopAddress, PrintOptions printOptions,
            string languageName, string billFooter, Colour menuBGColor,
            DateTime creationTime, DateTime lastUpdate )
        {
            return new ConfigurationData( )
            {
                ShopID                  = shopID,
                DefaultCurrencyID       = defaultCurrencyID,
                DefaultCurrencyFormat   = defaultCurrencyFormat,
                HideIncomeMode          = hideIncomeMode,
                AllowFreeExtraAndDiscount = allowFreeExtraAndDiscount,
                UseBartenderMode        = useBartenderMode,
                WorkingDays             = workingDays,
                OpenTime                = openTime,
                CloseTime               = closeTime,
                TimeZoneOffset          = timeZoneOffset,
                NumberDecimalSeparator  = numberDecimalSeparator,
                NumberGroupSeparator    = numberGroupSeparator,
                NumberGroupSize         = numberGroupSize,
                CreationTime            = creationTime,
                LastUpdate              = lastUpdate,
                DefaultPaperWidth       = paperWidth,
                ShopAddress             = shopAddress,
                ShopName                = shopName,
                PrintOptions            = printOptions,
                LanguageName            = languageName,
                BillFooter              = billFooter,
                CancelablePeriod        = cancelablePeriod,
                MenuBackgroundColor     = menuBGColor
            };
        }
        #endregion /Constructors
    }
}
