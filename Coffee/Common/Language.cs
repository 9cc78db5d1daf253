/*
 * Holds one process-wide table of translated strings behind a single lock. Mount swaps in a fresh
 * copy of the caller's dictionary, and Get and All only read from it, so later edits to the
 * caller's dictionary never reach the table.
 */
using System.Collections.Generic;

namespace Coffee.Common
{
    public static class Language
    {
        private static Dictionary<string, string> Data = new Dictionary<string, string>( );

        private static object Locker = new object();

        public static void Mount( Dictionary<string, string> dictionary )
        {
            lock ( Locker )
            {
                if ( dictionary == null )
                    Data.Clear();
                else Data = new Dictionary<string, string>( dictionary );
            }
        }

        /// <summary>
        /// Returns onFailed when the key is absent, which with the default is an empty string.
        /// </summary>
        public static string Get( string key, string onFailed = "" )
        {
            string value;

            lock ( Locker )
            {
                value = Data.ContainsKey( key ) ? Data[ key ] : onFailed;
            }

            return value;
        }

        /// <summary>
        /// Each missing key falls back to itself: for {"Save", "zz"} with only "Save" mounted, the
        /// result is the translation of "Save" followed by "zz".
        /// </summary>
        public static string[] Get( string[] keys )
        {
            var result = new string[ keys.Length ];
            for ( int i = 0; i < result.Length; i++ )
            {
                result[ i ] = Get( keys[ i ], keys[ i ] );
            }
            return result;
        }

        public static Dictionary<string, string> All
        {
            get
            {
                Dictionary<string, string> data;
                lock ( Locker )
                {
                    data = new Dictionary<string, string>( Data );
                }

                return data;
            }
        }
    }
}
