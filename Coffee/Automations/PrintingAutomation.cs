/*
 * Background worker that, every ten seconds while the host is started, the synchronizer is ready
 * and printing is possible, keeps printer records in step with the installed printers and prints
 * queued pages. At most every five minutes it queues deletion of cached printers whose names are
 * not installed, and creation of installed printers whose names are not in registered. It then
 * requests pages after the stored queue ID, builds table fragments from each page, prints them,
 * and saves the ID of the last printed page so later passes resume after it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Coffee.Business;
using Coffee.Common;
using Coffee.Synchronization;
using Coffee.Data;
using Coffee.Printing;
using Coffee.Networking;
using Shark;
using Shark.Common;
using Shark.Components;

namespace Coffee.Automations
{
	public class PrintingAutomation : SingleThreadedWorker, IAutomation
	{
		protected override void WorkOnce()
		{
			if (Host.Started && Synchronizer.Ready && PrintingInformation.CanPerformPrintingOperation)
			{
				// LastPrinterUpdate is set only at the end of a reconciliation pass, so this block
				// runs at most once per five minutes.
				if ((Time.UtcNow - LastPrinterUpdate).TotalMinutes > 5)
				{
					var registeredPrinters = Cache<ulong, PrinterData>.Values;
					var installedPrinters  = PrintingInformation.InstalledPrinters;
					var installedNames	   = new List<string>();
					var deleteList		   = new List<ulong>();

					for (int i = 0; i < installedPrinters.Length; i++)
						installedNames.Add(installedPrinters[i].PrinterName);

					for (int i = 0; i < registeredPrinters.Length; i++)
						if (!installedNames.Contains(registeredPrinters[i].Name))
							deleteList.Add(registeredPrinters[i].ID);

					for (int i = 0; i < registeredPrinters.Length; i++)
						if (!registered.Contains(registeredPrinters[i].Name))
							registered.Add(registeredPrinters[i].Name);

					if (deleteList.Count > 0)
					{
						// Cache entries are removed only when the delete instruction was queued;
						// otherwise the same printers are found again on the next reconciliation
						// pass.
						if (Synchronizer.Queue(new DeletePrintersInstruction(deleteList.ToArray())))
						{
							for (int i = 0; i < deleteList.Count; i++)
								Cache<ulong, PrinterData>.Remove(deleteList[i]);
						}
					}

					for (int i = 0; i < installedPrinters.Length; i++)
					{
						// Names are only ever added to registered, from the cache and after a
						// create is queued, so a printer is queued for creation once; a failed
						// queue leaves it unregistered, and it is tried again on the next pass.
						if (!registered.Contains(installedPrinters[i].PrinterName))
						{
							if (Synchronizer.Queue(new CreatePrintersInstruction(PrinterData.Create(DataHelper<PrinterData>.UniqueID, installedPrinters[i].PrinterName, null, (uint)installedPrinters[i].PaperWidth, installedPrinters[i].IsDefault, Time.UtcNow, Time.UtcNow))))
								registered.Add(installedPrinters[i].PrinterName);
						}
					}

					LastPrinterUpdate = Time.UtcNow;
				}

				// The queue position lives in the string-keyed cache under "PrintingQueue" and
				// starts at 0 when nothing is stored.
				var lastQueueId	= Cache<string, ulong>.Get("PrintingQueue", 0ul);
				var datas		= Server.Request("Coffee.RequestPrintingData", lastQueueId, (PrintPageData[])null);

				if (datas != null)
				{
					for (int i = 0; i < datas.Length; i++)
					{
						if (datas[i] != null && datas[i].Fragments != null)
						{
							// Column text and row text go through Language.Get, the optional
							// per-column settings are applied only when sent, and null rows are
							// skipped.
							var frags = new TableFragment[datas[i].Fragments.Length];

							for (int j = 0; j < datas[i].Fragments.Length; j++)
							{
								frags[j]					= new TableFragment();
								frags[j].DrawHeaderBorder	= datas[i].Fragments[j].DrawHeaderBorder;
								frags[j].DrawBodyBorder		= datas[i].Fragments[j].DrawBodyBorder;
								frags[j].CellSpacing		= datas[i].Fragments[j].CellSpacing;

								if (datas[i].Fragments[j].Columns != null)
									frags[j].SetColumns(Language.Get(datas[i].Fragments[j].Columns));

								if (datas[i].Fragments[j].ColAligns != null)
									frags[j].SetAligns(datas[i].Fragments[j].ColAligns);

								if (datas[i].Fragments[j].ColEllipsis != null)
									frags[j].SetEllipsis(datas[i].Fragments[j].ColEllipsis);

								if (datas[i].Fragments[j].ColWraps != null)
									frags[j].SetWraps(datas[i].Fragments[j].ColWraps);

								if (datas[i].Fragments[j].Rows != null)
								{
									for (int k = 0; k < datas[i].Fragments[j].Rows.Length; k++)
									{
										if (datas[i].Fragments[j].Rows[k] != null)
											frags[j].AddRow(Language.Get(datas[i].Fragments[j].Rows[k]));
									}
								}
							}

							var printers		= Cache<ulong, PrinterData>.Values;
							var page			= new PrintPage(0, frags);
							var foundPrinter	= false;

							// Default printers are tried in cache order, each at its own paper
							// width; the first one whose Print succeeds ends the search, and a
							// failure lets the next default printer try.
							for (int k = 0; k < printers.Length; k++)
							{
								if (printers[k].IsDefault)
								{
									page.Width = printers[k].PaperWidth;
									if (page.Print(printers[k].Name))
									{
										lastQueueId			= datas[i].ID;

										Shop.Alert(Language.Get("alert-back-printing", ""));

										foundPrinter		= true;

										break;
									}
								}
							}

							// Without a working default printer the page goes to Print(null) at
							// the configured default width; if that also fails the loop stops, so
							// lastQueueId stays at the last printed page and the rest are
							// requested again next pass.
							if (!foundPrinter)
							{
								page.Width = Configuration.Data.DefaultPaperWidth;
								if (page.Print(null))
								{
									lastQueueId = datas[i].ID;

									Shop.Alert(Language.Get("alert-back-printing", ""));
								}
								else
									break;
							}
						}
					}
				}

				Cache<string, ulong>.Set("PrintingQueue", lastQueueId);
				Cache<string, ulong>.Save(false);
			}

			// The ten-second pause also applies when the start conditions were not met, so the
			// loop polls at that rate.
			Thread.Sleep(10000);
		}
		
		private List<string>	registered		= new List<string>();
		private DateTime		LastPrinterUpdate = Coffee.Common.GlobalSettings.BeginOfTime;

		#region IAutomation Members

		void IAutomation.Start()
		{
			base.Start();
		}

		void IAutomation.Stop()
		{
			base.Stop();
		}

		bool IAutomation.IsRunning
		{
			get { return base.IsRunning; }
		}

		#endregion
	}
}
