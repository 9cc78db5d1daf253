using System;
using System.IO;
using System.Security;

namespace Shark.Common
{
	/// <summary>
	/// Handles writing to a log file
	/// </summary>
	/// <remarks>
	/// You cannot create instances of this class, all methods and fields are static.
	/// 
	/// All writings to log files will have their time in UTC format.
	/// 
	/// To switch on/off a specific logging type use the 
	///		<c>AllowInformationLogs</c>, 
	///		<c>AllowWarningLogs</c> or 
	///		<c>AllowErrorLogs</c>
	///	properties in the class
	/// </remarks>
	public abstract class Log
	{
		/// <summary>
		/// Event called when logging a message
		/// </summary>
		public static event OnLoggedHandler OnLogged;
		/// <summary>
		/// Single handler called when logging a message
		/// </summary>
		public static OnLoggedHandler SingletonLoggedHandler { get; set; }

		/// <summary>
		/// Write a message to a log file
		/// </summary>
		/// <param name="filename">Filename of the log file</param>
		/// <param name="message">Message</param>
		/// <param name="firstwrite">is this the first write of this session</param>
		internal static bool Write(Type T, string filename, LogTypes type, string message, bool firstwrite, bool allowedToWrite)
		{
			// call not allowed event and singleton
			if (SingletonLoggedHandler != null) SingletonLoggedHandler(T, type, message);
			// Both hooks fire even when file writing is off for this level, so listeners see every
			// message.
			if (OnLogged != null) OnLogged(T, type, message);
			// dont write anything to file if disabled, its already been called by events
			if (!allowedToWrite) return false;

			// create directory
			if (!Directory.Exists(GlobalSettings.LogDirectory))
			{
				try { Directory.CreateDirectory(GlobalSettings.LogDirectory); }
				catch (IOException) { return false; }
				catch (UnauthorizedAccessException) { return false; }
				catch (ArgumentException) { return false; }
				catch (NotSupportedException) { return false; }
			}

			try
			{
				// Each message is one appended line, stamped with UtcNow in the current culture's
				// format; the first write of a session gets an extra blank line before it.
				File.AppendAllText(
					GlobalSettings.LogDirectory + '/' + filename,
					(firstwrite ? "\n" : "")
					+ DateTime.UtcNow + ": " + message + "\n"
					);
				return true;
			}
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
			catch (ArgumentException) { }
			catch (NotSupportedException) { }
			catch (SecurityException) { }
			// Any file failure is turned into false so logging never throws to its caller.
			return false;
		}
	}

	public class Log<T> : Log
	{
        private static Type TypeOfT = typeof(T);
		/// <summary>
		/// The file name is the full type name plus a level suffix, for example
		/// "Shark.Service.error".
		/// </summary>
		private static string Filename = TypeOfT.FullName;
        /// <summary>
        /// Is this the first write
        /// </summary>
        /// <remarks>
        /// Used to set a line separator
        /// </remarks>
		private static bool FirstWrite = true;
        /// <summary>
        /// All levels start disabled, so nothing reaches the files until a flag is switched on here
        /// and in GlobalSettings.
        /// </summary>
        private static bool logError = false;
        private static bool logWarning = false;
        private static bool logInfo = false;

        private static object KeyE = new object();
        private static object KeyW = new object();
		private static object KeyI = new object();

        private Log() { }

        /// <summary>
        /// Allow all logs of type
        /// </summary>
        public static bool AllowAllLogs
        {
            // True only when all three levels are on; setting it logs one line even if only some
            // levels change.
            get { return logError && logWarning && logInfo; }
            set
            {
                if (value != AllowAllLogs)
                {
                    logInfo = logWarning = logError = value;
                    // Changes are reported through Log<Log>, whose own flags decide whether the
                    // notice is written.
                    Log<Log>.Information("All logs of type [" + TypeOfT.AssemblyQualifiedName + "] is " + (value ? "allowed" : "not allowed"));
                }
            }
        }
        public static bool AllowErrorLogs
        {
            get { return logError; }
            set
            {
                if (logError != value)
                {
                    logError = value;
                    Log<Log>.Information("Error logs of type [" + TypeOfT.AssemblyQualifiedName + "] is " + (value ? "allowed" : "not allowed"));
                }
            }
        }
        public static bool AllowWarningLogs
        {
            get { return logWarning; }
            set
            {
                if (logWarning != value)
                {
                    logWarning = value;
                    Log<Log>.Information("Warning logs of type [" + TypeOfT.AssemblyQualifiedName + "] is " + (value ? "allowed" : "not allowed"));
                }
            }
        }
		public static bool AllowInformationLogs
		{
			get { return logInfo; }
			set
			{
                if (logInfo != value)
                {
                    logInfo = value;
                    Log<Log>.Information("Information logs of type [" + TypeOfT.AssemblyQualifiedName + "] is " + (value ? "allowed" : "not allowed"));
                }
			}
		}

		// Info
		/// <summary>
		/// Write an information message to a log file
		/// </summary>
		/// <param name="message">Message</param>
		public static bool Information(string message)
		{
			// Each level has its own lock, so the three levels can write at the same time and
			// share FirstWrite without a common lock.
			lock (KeyI)
			{
				// The file is written only when both the global switch and this type's switch for
				// the level are on.
				bool b = Log.Write(TypeOfT, Filename + ".info", LogTypes.Information, message, FirstWrite, GlobalSettings.AllowInformationLogs && logInfo);
				// Cleared after any level writes, so only the first message of any level gets the
				// leading blank line.
				FirstWrite = false;
				return b;
			}
		}
		/// <summary>
		/// Write a warning message to a log file
		/// </summary>
		/// <param name="message">Message</param>
		public static bool Warning(string message)
		{
			lock (KeyW)
			{
				bool b = Log.Write(TypeOfT, Filename + ".warning", LogTypes.Warning, message, FirstWrite, GlobalSettings.AllowWarningLogs && logWarning);
				FirstWrite = false;
				return b;
			}
		}
		/// <summary>
		/// Write an error to a log file
		/// </summary>
		/// <param name="message">Message</param>
		public static bool Error(string message)
		{
			lock (KeyE)
			{
				bool b = Log.Write(TypeOfT, Filename + ".error", LogTypes.Error, message, FirstWrite, GlobalSettings.AllowErrorLogs && logError);
				FirstWrite = false;
				return b;
			}
		}
	}
}
