namespace Shark.Common
{
    /// <summary>
    /// Global settings that used by framework wide.
    /// </summary>
    public class GlobalSettings
    {
        /// <summary>
        /// Protected constructor to prevent instaniation.
        /// </summary>
        protected GlobalSettings()
        {

        }

        private static bool logWarning = false;
        private static bool logInformation = false;
        private static bool logError = false;

        private static string logDirectory = "logs";
        /// <summary>
        /// This is a relative path, so it resolves against the current working directory.
        /// </summary>
        private static string moduleDirectory = "modules";
        /// <summary>
        /// An empty base directory makes the Directory.Exists check in Start fail, so no base
        /// folder scan takes place.
        /// </summary>
        private static string baseDirectory = "";
        private static string dataDirectory = "";

        /// <summary>
        /// Toggle to allow or disable log recording.
        /// </summary>
        public static bool AllowAllLogs
        {
            get
            {
                // This reports true only when all three kinds of log are enabled.
                return logWarning && logInformation && logError;
            }
            set
            {
                // Turning this off while only some kinds are enabled changes nothing, because the
                // getter already returns false in that case.
                if (AllowAllLogs != value)
                {
                    // The confirmation is logged after the flags change, so it is only recorded
                    // when information logs are now enabled.
                    logError = logInformation = logWarning = value;
                    Log<GlobalSettings>.Information("All kind of logs are " + (value ? "allowed" : "not allowed"));
                }
            }
        }

        /// <summary>
        /// Toggle to allow or disable information logs.
        /// </summary>
        public static bool AllowInformationLogs
        {
            get
            {
                return logInformation;
            }
            set
            {
                if (value != logInformation)
                {
                    logInformation = value;
                    Log<GlobalSettings>.Information("Information logs is " + (value ? "allowed" : "not allowed"));
                }
            }
        }

        /// <summary>
        /// Toggle to allow or disable warning logs.
        /// </summary>
        public static bool AllowWarningLogs
        {
            get
            {
                return logWarning;
            }
            set
            {
                if (value != logWarning)
                {
                    logWarning = value;
                    Log<GlobalSettings>.Information("Warning logs is " + (value ? "allowed" : "not allowed"));
                }
            }
        }

        /// <summary>
        /// Toggle to allow or disable error logs.
        /// </summary>
        public static bool AllowErrorLogs
        {
            get
            {
                return logError;
            }
            set
            {
                if (value != logError)
                {
                    logError = value;
                    Log<GlobalSettings>.Information("Error logs is " + (value ? "allowed" : "not allowed"));
                }
            }
        }

        /// <summary>
        /// Directory to locate logs generatooed framework wide.
        /// </summary>
        public static string LogDirectory
        {
            get { return logDirectory; }
            set
            {
                logDirectory = value;
                Log<GlobalSettings>.Information("LogDirectory set to " + value);
            }
        }


        /// <summary>
        /// Directory of framework components that are loaded during framework initialization.
        /// </summary>
        public static string ModuleDirectory
        {
            get { return moduleDirectory; }
            set
            {
                moduleDirectory = value;
                Log<GlobalSettings>.Information("ModuleDirectory set to " + value);
            }
        }

        /// <summary>
        /// Directory to locate any core framework component, and the framework components that will be automatically loaded during framework intilaliation.
        /// </summary>
        public static string BaseDirectory
        {
            get { return baseDirectory; }
            set
            {
                baseDirectory = value;
                Log<GlobalSettings>.Information("BaseDirectory set to " + value);
            }
        }

        /// <summary>
        /// Directory to locate datas containerd in database, images or other storage option file in framework wide
        /// </summary>
        public static string DataDirectory
        {
            get { return dataDirectory; }
            set
            {
                dataDirectory = value;
                Log<GlobalSettings>.Information("DataDirectory set to " + value);
            }
        }
    }
}
