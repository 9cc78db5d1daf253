/*
 * Answers a network service request with one LocalPrinter entry for each printer installed on the
 * machine, built from PrinterSettings. The string argument of the request is never read. A
 * Win32Exception or NotImplementedException while listing printers or reading their settings gives
 * an empty array instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shark.Networking;
using System.Drawing.Printing;
using Coffee.Data;

namespace Coffee.Common
{
    public class SystemListPrintersHandler : NetworkServiceHandler<String, LocalPrinter[]>
    {
        protected override LocalPrinter[] Process(NetworkServiceRequestInfo<string> info)
        {
            try
            {
                PrinterSettings.StringCollection printerNames = PrinterSettings.InstalledPrinters;
                List<LocalPrinter> output = new List<LocalPrinter>();

                foreach (String printerName in printerNames)
                {
                    // Each name gets its own PrinterSettings. Setting PrinterName makes the paper
                    // size and default flag read by LocalPrinter describe that printer.
                    PrinterSettings settings = new PrinterSettings();
                    settings.PrinterName = printerName;

                    output.Add(new LocalPrinter(settings));
                }

                return output.ToArray();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return new LocalPrinter[0];
            }
            catch (NotImplementedException)
            {
                return new LocalPrinter[0];
            }
        }
    }
}
