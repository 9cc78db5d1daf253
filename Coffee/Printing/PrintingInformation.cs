using System;
using System.Net;
using Shark.Networking;
using Coffee.Data;

namespace Coffee.Printing
{
    /// <summary>
    /// Provides information about core system printing capability
    /// </summary>
	public static class PrintingInformation
	{
        /// <summary>
        /// Indicates whether this operating system and platform can perform printing operations
        /// </summary>
        public static bool CanPerformPrintingOperation
        {
            // Windows and Unix (through CUPS on Mono) can print; elsewhere all printing calls
            // short-circuit.
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT || Environment.OSVersion.Platform == PlatformID.Win32Windows || Environment.OSVersion.Platform == PlatformID.Unix; }
        }
		/// <summary>
		/// An array of LocalPrinter objects representing all of the system's printers.
		/// This system returns an empty array if printing is not supported for the current operating system.
		/// </summary>
		public static LocalPrinter[] InstalledPrinters
		{
			get
			{
                if (!CanPerformPrintingOperation)
                    return new LocalPrinter[0];
                // The printer list comes from this device's own local service, not from the OS
                // directly.
                var res = Communicator.Request<LocalPrinter[]>(new IPEndPoint(IPAddress.Loopback, Communicator.Port), "System.ListPrinters", "", null);
                // A null reply is turned into an empty array so callers never receive null.
                if (res != null)
                    return res;
                return new LocalPrinter[0];
			}
		}
	}
}
