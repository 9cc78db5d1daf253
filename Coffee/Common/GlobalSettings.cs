/*
 * Holds process-wide static settings on top of the inherited Shark.Common.GlobalSettings: sync
 * package size and delay, fixed UTC time bounds, a currency format string and a shared
 * NumberFormatInfo. Every member is static, so a value set by any caller is what all later readers
 * see, and the setters take any value without checks.
 */
using System;
using System.Globalization;

namespace Coffee.Common
{
    public class GlobalSettings : Shark.Common.GlobalSettings
    {
        private static uint synchronizationPackageSize = 100;
        private static uint synchronizationDelay = 60;
        /// <summary>
        /// Both bounds carry DateTimeKind.Utc, but DateTime comparison looks at ticks alone and
        /// ignores Kind, so compare them only with UTC values.
        /// </summary>
        private static DateTime beginOfTime = new DateTime(2014, 5, 18, 0, 0, 0, DateTimeKind.Utc);
        private static DateTime endOfTime = new DateTime(9999, 12, 31, 23, 59, 59, 999, DateTimeKind.Utc);

        #region Sync Settings

        /// <summary>
        /// Default synchronizing package size
        /// </summary>
        public static uint SynchronizationPackageSize
        {
            get
            {
                return synchronizationPackageSize;
            }
            set
            {
                synchronizationPackageSize = value;
            }
        }

        public static uint SynchronizationDelay
        {
            get
            {
                return synchronizationDelay;
            }
            set
            {
                synchronizationDelay = value;
            }
        }

        #endregion

        #region Time Settings

        public static DateTime BeginOfTime { get { return beginOfTime; } }
        public static DateTime EndOfTime { get { return endOfTime; } }

        #endregion

        #region Number Settings

        private static string defaultCurrencyFormat = "##,0.##?";

        public static string DefaultCurrencyFormat
        {
            get
            {
                return defaultCurrencyFormat;
            }
            set
            {
                defaultCurrencyFormat = value;
            }
        }

        /// <summary>
        /// Created once and handed out by reference; a new NumberFormatInfo is writable, so a
        /// change made through NumberFormat reaches every user.
        /// </summary>
        private static NumberFormatInfo numberFormat = new NumberFormatInfo();

        public static NumberFormatInfo NumberFormat { get { return numberFormat; } }

        #endregion
    }
}
