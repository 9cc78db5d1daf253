/*
 * Answers a late sync request on the host. It queues the request's instruction packages through
 * Synchronizer.LateQueue. It replies with the last update time of the configuration and of each
 * business data type.
 */
using System.Net;
using Shark;
using Shark.Networking;

using Coffee.Synchronization;

using Business = Coffee.Business;
using Coffee.Data;

namespace Coffee.Networking
{
    public class HostLateSynchronizeHandler : CoffePublicLanServiceHandler<SyncRequest, SyncResult>
    {
        protected override SyncResult Process(IPEndPoint sender, SyncRequest data)
        {
            // No reply is sent while the host is not started or when the request is null.
            if (!Host.Started || data == null)
                return null;

            // The timestamps are passed by position, so their order must match the SyncResult
            // constructor parameters.
            return new SyncResult(Synchronizer.LateQueue(data.InstructionPackages),
                Business.Configuration.LastUpdate,
                Business.BusinessData<Business.Fee, FeeData>.LastDataUpdate,
                Business.BusinessData<Business.Currency, CurrencyData>.LastDataUpdate,
                Business.BusinessData<Business.Staff, StaffData>.LastDataUpdate,
                Business.BusinessData<Business.Table, TableData>.LastDataUpdate,
                Business.BusinessData<Business.TableGroup, TableGroupData>.LastDataUpdate,
                Business.BusinessData<Business.Order, OrderData>.LastDataUpdate,
                Business.BusinessData<Business.OrderedItem, OrderedItemData>.LastDataUpdate,
                Business.BusinessData<Business.MenuItem, MenuItemData>.LastDataUpdate,
                Business.BusinessData<Business.MenuGroup, MenuGroupData>.LastDataUpdate,
                Business.BusinessData<Business.Note, NoteData>.LastDataUpdate,
                Business.BusinessData<Business.Printer, PrinterData>.LastDataUpdate,
                Business.BusinessData<Business.PrintingGroup, PrintingGroupData>.LastDataUpdate);
        }
    }
}
