/*
 * Lists the printers whose GroupIDs contain the requested printing group's ID, or returns an empty
 * array when no group is given.
 */
using System;
using System.Collections.Generic;

using Shark;
using Shark.Components;

using Coffee.Data;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Business;

namespace Coffee.Services
{
	public class PrintingGroupPrintersHandler : ServiceHandler<PrintingGroup, Printer[]>
	{
		protected override Printer[]
		Process (ServiceRequestInfo<PrintingGroup> info)
		{
			if (info.Data == null)
				return new Printer[0];
			
			var allPrinterData = Cache<UInt64, PrinterData>.Values;

			List<Printer> printers = new List<Printer>();

			for (int i = 0; i < allPrinterData.Length; i++)
			{
				// A printer with null GroupIDs is treated as belonging to no group; printers for
				// which Printer.Get returns null are left out.
				if (Array.IndexOf(allPrinterData[i].GroupIDs ?? new UInt64[0], info.Data.ID) > -1)
				{
					Printer p = Printer.Get (allPrinterData[i].ID);

					if (p != null)
						printers.Add (p);
				}
			}

			return printers.ToArray();
		}
	}
}
