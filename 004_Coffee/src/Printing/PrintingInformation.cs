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
            // Only Windows platforms are treated as able to print; elsewhere all printing calls
            // short-circuit.
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT || Environment.OSVersion.Platform == PlatformID.Win32Windows; }
        }
		/// <summary>
		/// An array of PrinterInformation objects representing all of the system's printers.
		/// This system returns an empty array if printing is not supported for the current operating system.
		/// </summary>
		public static PrinterInformation[] InstalledPrinters
		{
			get
			{
                if (!CanPerformPrintingOperation)
                    return new PrinterInformation[0];
                // The printer list comes from a local service on port 2802, not from the OS
                // directly.
                var res = Communicator.Request<PrinterInformation[]>(new IPEndPoint(IPAddress.Loopback, 2802), "System.ListPrinters", "", null);
                // A null reply is turned into an empty array so callers never receive null.
                if (res != null)
                    return res;
                return new PrinterInformation[0];
			}
		}
	}
}
