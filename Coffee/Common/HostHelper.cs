/*
 * Shared host helpers: table lock checks, small caches of finished order and item states, bill and
 * bar ticket printing, and the on-disk store of finished orders. Each printing entry point checks
 * that printing is possible, then starts a thread that builds table fragments into a PrintPage and
 * sends it to printers from the printer cache. Orders are stored as files under orders/yyMMdd, one
 * folder per business day starting at the configured opening time. Readers expect a
 * length-prefixed order record followed by the item array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.IO;

using System.Runtime.Serialization;

using Coffee.Business;
using Shark.Common;
using System.Drawing;
using Shark.Networking;
using static Shark.Networking.Communicator;
using Coffee.Networking;
using Coffee.Printing;
using Coffee.Data;

namespace Coffee.Common {
  internal static partial class HostHelper {
    /// <summary>
    /// One bit per weekday for fee ApplyingDays masks: Monday is 2 and each following day doubles,
    /// up to Sunday at 128. Bit 1 belongs to no day.
    /// </summary>
    private static Dictionary<DayOfWeek, int> DOW = new Dictionary<DayOfWeek, int>() {
      { DayOfWeek.Monday, 2 },
      { DayOfWeek.Tuesday, 4 },
      { DayOfWeek.Wednesday, 8 },
      { DayOfWeek.Thursday, 16 },
      { DayOfWeek.Friday, 32 },
      { DayOfWeek.Saturday, 64 },
      { DayOfWeek.Sunday, 128 },
    };

    /// <summary>
    /// Last known state per order or item ID. Each dictionary is locked on itself and trimmed to
    /// 100 entries by StoreStates.
    /// </summary>
    static Dictionary<UInt64, OrderStates> FinishedOrders = new Dictionary<UInt64, OrderStates>();
    static Dictionary<UInt64, OrderedItemStates> FinishedItems = new Dictionary<UInt64, OrderedItemStates>();

    /// <summary>
    /// Created once in the static constructor; this class only exposes it for callers to lock on.
    /// </summary>
    public static object ConfigurationLock { get; private set; }

    static HostHelper() {
      ConfigurationLock = new object();
    }

    /// <summary>
    /// True only when every given table is non-null, all share the first table's Locker value, and
    /// that value equals the client ID as text, for example Locker "7" for client 7. An empty list
    /// returns false.
    /// </summary>
    public static bool ClientHasLocks(int clientID, params Table[] tables) {
      if(tables.Length == 0 || tables[0] == null) return false;
      Table firstLocker = tables[0];
      for(int i = 0; i < tables.Length; i++) {
        if(tables[i] == null) return false;
        if(tables[i].Locker != firstLocker.Locker) {
          return false;
        }
      }
      if(firstLocker.Locker != clientID.ToString()) return false;
      return true;
    }

    /// <summary>
    /// Records or overwrites the state of each order. Past 100 entries, the first Count minus 100
    /// keys in the dictionary's enumeration order are removed, so 103 entries lose 3.
    /// </summary>
    public static void StoreStates(params OrderData[] orders) {
      lock(FinishedOrders) {
        for(int i = 0; i < orders.Length; i++) {
          FinishedOrders[orders[i].ID] = orders[i].State;
        }
        if(FinishedOrders.Count > 100) {
          UInt64[] keys = new UInt64[FinishedOrders.Count];
          FinishedOrders.Keys.CopyTo(keys, 0);
          for(int i = 0; i < keys.Length - 100; i++) {
            FinishedOrders.Remove(keys[i]);
          }
        }
      }
    }

    /// <summary>
    /// Same as the order overload, applied to item states and their own dictionary.
    /// </summary>
    public static void StoreStates(params OrderedItemData[] items) {
      lock(FinishedItems) {
        for(int i = 0; i < items.Length; i++) {
          FinishedItems[items[i].ID] = items[i].State;
        }
        if(FinishedItems.Count > 100) {
          UInt64[] keys = new UInt64[FinishedItems.Count];
          FinishedItems.Keys.CopyTo(keys, 0);
          for(int i = 0; i < keys.Length - 100; i++) {
            FinishedItems.Remove(keys[i]);
          }
        }
      }
    }

    /// <summary>
    /// An unknown ID gives the zero value of the state enum, for orders and items alike.
    /// </summary>
    public static OrderStates GetStoredOrderState(UInt64 id) {
      OrderStates state;
      lock(FinishedOrders) {
        state = FinishedOrders.ContainsKey(id) ? FinishedOrders[id] : 0;
      }
      return state;
    }

    public static OrderedItemStates GetStoredItemState(UInt64 id) {
      OrderedItemStates state;
      lock(FinishedItems) {
        state = FinishedItems.ContainsKey(id) ? FinishedItems[id] : 0;
      }
      return state;
    }

    /// <summary>
    /// True only when every bit of the given options is set in the configured print options.
    /// </summary>
    private static bool HasFlag(PrintOptions flags) {
      return (Configuration.Data.PrintOptions & flags) == flags;
    }

    /// <summary>
    /// Returns at once. The file name and reprint flag reach DoPrintOrder in an object array whose
    /// order must match its unpacking. Nothing happens when printing is not possible.
    /// </summary>
    public static void PrintOrder(string file, bool reprint) {
      if(!PrintingInformation.CanPerformPrintingOperation) return;
      var thread = new Thread(new ParameterizedThreadStart(DoPrintOrder));
      var parameters = new object[] { file, reprint };
      thread.Start(parameters);
    }

    /// <summary>
    /// Same pattern as PrintOrder; the order and items are unpacked in this order by
    /// DoPrintOnlineOrder.
    /// </summary>
    public static void PrintOnlineOrder(OrderData order, OrderedItemData[] items) {
      if(!PrintingInformation.CanPerformPrintingOperation) return;
      var thread = new Thread(new ParameterizedThreadStart(DoPrintOnlineOrder));
      var parameters = new object[] { order, items };
      thread.Start(parameters);
    }

    /// <summary>
    /// Prints a bill for an online order, taking customer details from the order note instead of
    /// showing staff and times.
    /// </summary>
    private static void DoPrintOnlineOrder(object parameters) {
      object[] p = (object[])parameters;
      var order = (OrderData)p[0];
      var items = (OrderedItemData[])p[1];
      try {

        if(order == null || items == null) return;

        var fragment = new TableFragment();
        fragment.SetColumns(new string[] { Language.Get("print-label-online-order") });
        fragment.SetAligns(new StringAlignment[] { StringAlignment.Center });
        fragment.SetEllipsis(new bool[] { false });
        fragment.SetWraps(new bool[] { false });
        var metadataFragment = new TableFragment();
        var table = Table.Get(order.TableID);
        fragment.SetFonts(new Font[] { new Font("Arial", 10) });
        fragment.AddRow(table == null ? "#" + order.TableID : table.Name);
        metadataFragment.SetColumns(new string[] { "", "" });
        metadataFragment.SetWraps(new bool[] { false, true });
        // The note holds the customer details one per line: name, telephone, address, reservation
        // and distance, in that order. Missing lines, or a missing note, print as empty values.
        var note = (order.NoteText ?? "").Split(new string[] { "\n" }, StringSplitOptions.None);
        // Five empty strings are appended, so indexes 0 to 4 exist even for a short or empty note.
        note = note.Concat(Enumerable.Repeat("", 5)).ToArray();

        metadataFragment.AddRow(Language.Get("print-label-name"), note[0]);
        metadataFragment.AddRow(Language.Get("print-label-telephone"), note[1]);
        metadataFragment.AddRow(Language.Get("print-label-address"), note[2]);
        metadataFragment.AddRow(Language.Get("print-label-reservation"), note[3]);
        metadataFragment.AddRow(Language.Get("print-label-distance"), note[4] + "km");
        // Shows the table name, or # and the order ID when the table is unknown, followed by - and
        // the order ID.
        var id = (table == null ? "#" + order.ID : table.Name) + "-" + order.ID;
        metadataFragment.AddRow(Language.Get("print-label-order-id"), id);
        var itemsFragment = new TableFragment();
        var headerList = new List<string>();
        var alignList = new List<System.Drawing.StringAlignment>();
        var ellipsisList = new List<bool>();
        var wrapsList = new List<bool>();
        // Each enabled option adds one column with its header, alignment, ellipsis and wrap
        // setting. The row values added later must follow the same options in the same order. The
        // name column wraps instead of being cut short with an ellipsis when notes are shown.
        if(HasFlag(PrintOptions.ItemNames)) {
          headerList.Add(Language.Get("print-label-item-name"));
          alignList.Add(StringAlignment.Near);
          ellipsisList.Add(HasFlag(PrintOptions.ItemNotes) ? false : true);
          wrapsList.Add(HasFlag(PrintOptions.ItemNotes) ? true : false);
        }
        if(HasFlag(PrintOptions.ItemNotes)) {
          headerList.Add(Language.Get("print-label-item-note"));
          alignList.Add(StringAlignment.Near);
          ellipsisList.Add(false);
          wrapsList.Add(true);
        }
        if(HasFlag(PrintOptions.ItemScales)) {
          headerList.Add(Language.Get("print-label-item-quantity"));
          alignList.Add(StringAlignment.Far);
          ellipsisList.Add(false);
          wrapsList.Add(false);
        }
        if(HasFlag(PrintOptions.ItemScaledFees)) {
          headerList.Add(Language.Get("print-label-item-fee"));
          alignList.Add(StringAlignment.Far);
          ellipsisList.Add(false);
          wrapsList.Add(false);
        }
        if(HasFlag(PrintOptions.ItemScaledPrice)) {
          headerList.Add(Language.Get("print-label-item-price"));
          alignList.Add(StringAlignment.Far);
          ellipsisList.Add(false);
          wrapsList.Add(false);
        }
        if(HasFlag(PrintOptions.ItemSubtotals)) {
          headerList.Add(Language.Get("print-label-item-subtotal"));
          alignList.Add(StringAlignment.Far);
          ellipsisList.Add(false);
          wrapsList.Add(false);
        }

        itemsFragment.SetColumns(headerList.ToArray());
        itemsFragment.SetAligns(alignList.ToArray());
        itemsFragment.CellSpacing = 5;
        itemsFragment.DrawHeaderBorder = true;
        itemsFragment.SetEllipsis(ellipsisList.ToArray());
        itemsFragment.SetWraps(wrapsList.ToArray());
        var nameList = new Dictionary<UInt64, string>();
        var scaleList = new Dictionary<UInt64, int>();
        var notesList = new Dictionary<UInt64, string>();
        var feesList = new Dictionary<UInt64, Price>();
        var priceList = new Dictionary<UInt64, Price>();
        var totalList = new Dictionary<UInt64, Price>();

        // Rows are grouped by menu item, and the first item of a group fixes its name and unit
        // price. Here the quantity counts one per record, and the subtotal adds each item's price
        // with its extra fee and discount. A later item priced differently adds the difference to
        // the fee, so a group started at 3.00 with a second item at 3.50 gains 0.50 in fees.
        for(int i = 0; i < items.Length; i++) {
          UInt64 id2 = items[i].MenuItemID;
          if(!nameList.ContainsKey(id2)) {
            nameList[id2] = items[i].Name;
            scaleList[id2] = 0;
            notesList[id2] = "";
            feesList[id2] = Price.Create(0, items[i].Price.Currency);
            priceList[id2] = items[i].Price;
            totalList[id2] = Price.Create(0, items[i].Price.Currency);
          }
          scaleList[id2]++;
          notesList[id2] += items[i].NoteText + "\n";
          feesList[id2] += (new AppliedFee() + items[i].ExtraFee + items[i].Discount).ToFixed(items[i].Price) + (items[i].Price - priceList[id2]);
          totalList[id2] += items[i].Price + (items[i].ExtraFee + items[i].Discount);
        }

        foreach(var key in nameList) {
          headerList.Clear();
          if(HasFlag(PrintOptions.ItemNames)) {
            headerList.Add(nameList[key.Key]);
          }
          if(HasFlag(PrintOptions.ItemNotes)) {
            headerList.Add(notesList[key.Key]);
          }
          if(HasFlag(PrintOptions.ItemScales)) {
            headerList.Add(scaleList[key.Key] + "");
          }
          if(HasFlag(PrintOptions.ItemScaledFees)) {
            // The fee column shows fees as a percentage of quantity times unit price, after
            // ConvertTo(null). With 2 items at 3.00 and 0.60 in fees it shows 10; a zero base
            // shows 0.
            headerList.Add(AppliedFee.Create(scaleList[key.Key] * priceList[key.Key] > 0 ? feesList[key.Key].ConvertTo(null).Value * 100 / (scaleList[key.Key] * priceList[key.Key]).ConvertTo(null).Value : 0));
          }
          if(HasFlag(PrintOptions.ItemScaledPrice)) {
            headerList.Add(priceList[key.Key]);
          }
          if(HasFlag(PrintOptions.ItemSubtotals)) {
            headerList.Add(totalList[key.Key]);
          }
          itemsFragment.AddRow(headerList.ToArray());
        }
        var totalFragment = new TableFragment();
        // With IndividualOrderFees on, each fee of at least 0.01 in absolute value against the
        // order total gets its own row, and smaller fees go into other, which is then not printed.
        // With it off, all fees are summed into one row showing the percentage they make up,
        // printed if at least 0.01.
        var fees = GetOrderFees(order, items);
        if(fees != null) {
          totalFragment.SetColumns(new string[] { Language.Get("print-label-order-fees"), "" });
          totalFragment.DrawHeaderBorder = true;
          totalFragment.SetAligns(new StringAlignment[] { StringAlignment.Near, StringAlignment.Far });
          totalFragment.SetWraps(new bool[] { true, false });
          totalFragment.CellSpacing = 5;
          AppliedFee other = new AppliedFee();
          if(fees != null)
            for(int i = 0; i < fees.Length; i++) {
              if(HasFlag(PrintOptions.IndividualOrderFees) && Math.Abs(fees[i].ToFixed(order.TotalPrice).Value) >= 0.01M)
                totalFragment.AddRow(fees[i].Name, fees[i].ToFixed(order.TotalPrice));
              else
                other += fees[i];
            }
          if(!HasFlag(PrintOptions.IndividualOrderFees) && Math.Abs(other.ToFixed(order.TotalPrice).Value) >= 0.01M) {
            totalFragment.AddRow(Language.Get("print-label-order-total-fees") + " (" + (string)other.ToPercentage(order.TotalPrice) + ")", other.ToFixed(order.TotalPrice));
          }
        }
        var totalCostFragment = new TableFragment();
        totalCostFragment.SetColumns(new string[] { Language.Get("print-label-order-total"), order.CheckoutPrice });
        totalCostFragment.SetAligns(new StringAlignment[] { StringAlignment.Near, StringAlignment.Far });
        totalCostFragment.DrawHeaderBorder = true;
        totalCostFragment.CellSpacing = 5;
        var footerFragment = new TableFragment();
        footerFragment.SetColumns(new string[] { "" });
        footerFragment.SetAligns(new StringAlignment[] { StringAlignment.Center });
        // The footer row is added only when the option is set and footer text exists; otherwise
        // the fragment has just its empty header.
        if(HasFlag(PrintOptions.BillFooter) && Configuration.Data.BillFooter != null) {
          footerFragment.AddRow(Configuration.Data.BillFooter);
        }
        // Header image from templates/bill-header.jpg in the data directory, or an empty image
        // fragment.
        var headerFragment = HasFlag(PrintOptions.BillHeader) ? new ImageFragment(Path.Combine(Path.Combine(GlobalSettings.DataDirectory, "templates"), "bill-header.jpg")) : new ImageFragment(null);

        var printers = Cache<UInt64, PrinterData>.Values;
        float initMargin = 0;
        var page = new PrintPage(initMargin, headerFragment, fragment, metadataFragment, itemsFragment, totalFragment, totalCostFragment, footerFragment);
        // Only default printers are printed to, each after the page width is set to its paper
        // width, and the first one that prints ends the method. If none does, the page goes out
        // with the configured default paper width and no printer name.
        for(int j = 0; j < printers.Length; j++) {
          page.Width = printers[j].PaperWidth;
          if(printers[j].IsDefault)
            if(page.Print(printers[j].Name))
              return;
        }
        page.Width = Configuration.Data.DefaultPaperWidth;
        page.Print(null);
      } catch(System.TypeInitializationException) {
        // Go fail this operation quietly, it is not a serious issue.
      }
    }

    /// <summary>
    /// Prints a checkout bill, or a reprint, from a saved order file named the way SaveOrder names
    /// it.
    /// </summary>
    private static void DoPrintOrder(object parameters) {
      object[] p = (object[])parameters;
      var file = (string)p[0];
      var reprint = (bool)p[1];
      try {
        // The first six characters are the day folder, so a name without - at index 6 is rejected
        // before GetOrderFilePath takes its first six characters.
        if(file.IndexOf("-") != 6) return;  // "-" is at the 7th position.
        string path = GetOrderFilePath(file);
        if(path == null) return;
        if(!File.Exists(path)) return;

        OrderData order = null;
        OrderedItemData[] items = null;
        try {
          MemoryStream stream = new MemoryStream(File.ReadAllBytes(path));
          order = Serializer.DeserializeWithLengthPrefix<OrderData>(stream);
          // Position just after the order record, so the item array can be read again in the older
          // format from the same point.
          long orderLength = stream.Position;
          try {
            items = Serializer.DeserializeWithLengthPrefix<OrderedItemData[]>(stream);
          } catch(SerializationException e) {
            // Files written with the older item type fail to read as OrderedItemData. Rewinding
            // and reading OldOrderedItemData converts each entry by assignment, and a null old
            // array gives no items.
            stream.Position = orderLength;
            OldOrderedItemData[] old = Serializer.DeserializeWithLengthPrefix<OldOrderedItemData[]>(stream);
            items = new OrderedItemData[old == null ? 0 : old.Length];
            for(int i = 0; i < items.Length; i++) {
              items[i] = old[i];
            }
          }
          stream.Close();
        } catch(IOException e) {
          return;
        } catch(SerializationException e) {
          // Error analyzing the file, cannot print
          return;
        }

        if(order == null || items == null) return;

        var fragment = new TableFragment();
        fragment.SetColumns(new string[] { reprint ? Language.Get("print-label-bill-reprint") : Language.Get("print-label-bill-checkout") });
        fragment.SetAligns(new StringAlignment[] { StringAlignment.Center });
        fragment.SetEllipsis(new bool[] { false });
        fragment.SetWraps(new bool[] { false });
        var metadataFragment = new TableFragment();
        var table = Table.Get(order.TableID);
        var firstStaff = Staff.Get(order.FirstStaffID);
        var lastStaff = Staff.Get(order.LastStaffID);
        // A reprint shows only its title, without the table name row.
        if(!reprint) {
          fragment.SetFonts(new Font[] { new Font("Arial", 10) });
          fragment.AddRow(table == null ? "#" + order.TableID : table.Name);
        }
        metadataFragment.SetColumns(new string[] { "", "" });
        metadataFragment.SetWraps(new bool[] { false, true });
        if(HasFlag(PrintOptions.ShopName)) {
          metadataFragment.AddRow(Language.Get("print-label-shop-name"), Configuration.Data.ShopName);
          metadataFragment.AddRow(Language.Get("print-label-shop-address"), Configuration.Data.ShopAddress);
        }
        // The order ID row shows the whole file name without its extension, that is day, checkout
        // number, table and order ID.
        var id = Path.GetFileNameWithoutExtension(file);
        metadataFragment.AddRow(Language.Get("print-label-order-id"), id);
        if(HasFlag(PrintOptions.OrderStartTime)) {
          // Stored times are shifted by TimeZoneOffset hours. The format comes from the language
          // table, with the given pattern as fallback.
          metadataFragment.AddRow(Language.Get("print-label-order-start-time"), order.CreationTime.AddHours(Configuration.Data.TimeZoneOffset).ToString(Language.Get("print-format-order-time", "hh:mm dd/MM/YY")));
        }
        if(HasFlag(PrintOptions.OrderEndTime)) {
          metadataFragment.AddRow(Language.Get("print-label-order-end-time"), order.LastUpdate.AddHours(Configuration.Data.TimeZoneOffset).ToString(Language.Get("print-format-order-time", "hh:mm dd/MM/YY")));
        }
        if(HasFlag(PrintOptions.Attenders)) {
          metadataFragment.AddRow(Language.Get("print-label-first-staff"), firstStaff == null ? "#" + order.FirstStaffID : firstStaff.Name);
          metadataFragment.AddRow(Language.Get("print-label-last-staff"), lastStaff == null ? "#" + order.LastStaffID : lastStaff.Name);
        }
        if(order.NoteText != null && order.NoteText.Trim().Length > 0) {
          metadataFragment.AddRow(Language.Get("print-label-notes"), order.NoteText);
        }
        var itemsFragment = new TableFragment();
        var headerList = new List<string>();
        var alignList = new List<System.Drawing.StringAlignment>();
        var ellipsisList = new List<bool>();
        var wrapsList = new List<bool>();
        if(HasFlag(PrintOptions.ItemNames)) {
          headerList.Add(Language.Get("print-label-item-name"));
          alignList.Add(StringAlignment.Near);
          ellipsisList.Add(HasFlag(PrintOptions.ItemNotes) ? false : true);
          wrapsList.Add(HasFlag(PrintOptions.ItemNotes) ? true : false);
        }
        if(HasFlag(PrintOptions.ItemNotes)) {
          headerList.Add(Language.Get("print-label-item-note"));
          alignList.Add(StringAlignment.Near);
          ellipsisList.Add(false);
          wrapsList.Add(true);
        }
        if(HasFlag(PrintOptions.ItemScales)) {
          headerList.Add(Language.Get("print-label-item-quantity"));
          alignList.Add(StringAlignment.Far);
          ellipsisList.Add(false);
          wrapsList.Add(false);
        }
        if(HasFlag(PrintOptions.ItemScaledFees)) {
          headerList.Add(Language.Get("print-label-item-fee"));
          alignList.Add(StringAlignment.Far);
          ellipsisList.Add(false);
          wrapsList.Add(false);
        }
        if(HasFlag(PrintOptions.ItemScaledPrice)) {
          headerList.Add(Language.Get("print-label-item-price"));
          alignList.Add(StringAlignment.Far);
          ellipsisList.Add(false);
          wrapsList.Add(false);
        }
        if(HasFlag(PrintOptions.ItemSubtotals)) {
          headerList.Add(Language.Get("print-label-item-subtotal"));
          alignList.Add(StringAlignment.Far);
          ellipsisList.Add(false);
          wrapsList.Add(false);
        }

        itemsFragment.SetColumns(headerList.ToArray());
        itemsFragment.SetAligns(alignList.ToArray());
        itemsFragment.CellSpacing = 5;
        itemsFragment.DrawHeaderBorder = true;
        itemsFragment.SetEllipsis(ellipsisList.ToArray());
        itemsFragment.SetWraps(wrapsList.ToArray());
        var nameList = new Dictionary<UInt64, string>();
        var scaleList = new Dictionary<UInt64, decimal>();
        var notesList = new Dictionary<UInt64, string>();
        var feesList = new Dictionary<UInt64, Price>();
        var priceList = new Dictionary<UInt64, Price>();
        var totalList = new Dictionary<UInt64, Price>();

        // Same grouping by menu item as in DoPrintOnlineOrder, except that the quantity sums each
        // item's Scale and the subtotal uses scale times price.
        for(int i = 0; i < items.Length; i++) {
          UInt64 id2 = items[i].MenuItemID;
          if(!nameList.ContainsKey(id2)) {
            nameList[id2] = items[i].Name;
            scaleList[id2] = 0;
            notesList[id2] = "";
            feesList[id2] = Price.Create(0, items[i].Price.Currency);
            priceList[id2] = items[i].Price;
            totalList[id2] = Price.Create(0, items[i].Price.Currency);
          }
          scaleList[id2] += items[i].Scale;
          notesList[id2] += items[i].NoteText + "\n";
          feesList[id2] += (new AppliedFee() + items[i].ExtraFee + items[i].Discount).ToFixed(items[i].Price) + (items[i].Price - priceList[id2]);
          totalList[id2] += items[i].Scale * items[i].Price + (items[i].ExtraFee + items[i].Discount);
        }

        foreach(var key in nameList) {
          headerList.Clear();
          if(HasFlag(PrintOptions.ItemNames)) {
            headerList.Add(nameList[key.Key]);
          }
          if(HasFlag(PrintOptions.ItemNotes)) {
            headerList.Add(notesList[key.Key]);
          }
          if(HasFlag(PrintOptions.ItemScales)) {
            headerList.Add(scaleList[key.Key] + "");
          }
          if(HasFlag(PrintOptions.ItemScaledFees)) {
            headerList.Add(AppliedFee.Create(scaleList[key.Key] * priceList[key.Key] > 0 ? feesList[key.Key].ConvertTo(null).Value * 100 / (scaleList[key.Key] * priceList[key.Key]).ConvertTo(null).Value : 0));
          }
          if(HasFlag(PrintOptions.ItemScaledPrice)) {
            headerList.Add(priceList[key.Key]);
          }
          if(HasFlag(PrintOptions.ItemSubtotals)) {
            headerList.Add(totalList[key.Key]);
          }
          itemsFragment.AddRow(headerList.ToArray());
        }
        var totalFragment = new TableFragment();
        var fees = GetOrderFees(order, items);
        if(fees != null) {
          totalFragment.SetColumns(new string[] { Language.Get("print-label-order-fees"), "" });
          totalFragment.DrawHeaderBorder = true;
          totalFragment.SetAligns(new StringAlignment[] { StringAlignment.Near, StringAlignment.Far });
          totalFragment.SetWraps(new bool[] { true, false });
          totalFragment.CellSpacing = 5;
          AppliedFee other = new AppliedFee();
          if(fees != null)
            for(int i = 0; i < fees.Length; i++) {
              if(HasFlag(PrintOptions.IndividualOrderFees) && Math.Abs(fees[i].ToFixed(order.TotalPrice).Value) >= 0.01M)
                totalFragment.AddRow(fees[i].Name, fees[i].ToFixed(order.TotalPrice));
              else
                other += fees[i];
            }
          if(!HasFlag(PrintOptions.IndividualOrderFees) && Math.Abs(other.ToFixed(order.TotalPrice).Value) >= 0.01M) {
            totalFragment.AddRow(Language.Get("print-label-order-total-fees") + " (" + (string)other.ToPercentage(order.TotalPrice) + ")", other.ToFixed(order.TotalPrice));
          }
        }
        var totalCostFragment = new TableFragment();
        // Checkout bills give the total line a larger header font than the online bill.
        totalCostFragment.HeaderFont = new Font("Arial", 10);
        totalCostFragment.SetColumns(new string[] { Language.Get("print-label-order-total"), order.CheckoutPrice });
        totalCostFragment.SetAligns(new StringAlignment[] { StringAlignment.Near, StringAlignment.Far });
        totalCostFragment.DrawHeaderBorder = true;
        totalCostFragment.CellSpacing = 5;
        var footerFragment = new TableFragment();
        footerFragment.SetColumns(new string[] { "" });
        footerFragment.SetAligns(new StringAlignment[] { StringAlignment.Center });
        if(HasFlag(PrintOptions.BillFooter) && Configuration.Data.BillFooter != null) {
          footerFragment.AddRow(Configuration.Data.BillFooter);
        }
        var headerFragment = HasFlag(PrintOptions.BillHeader) ? new ImageFragment(Path.Combine(Path.Combine(GlobalSettings.DataDirectory, "templates"), "bill-header.jpg")) : new ImageFragment(null);

        var printers = Cache<UInt64, PrinterData>.Values;
        float initMargin = 0;
        var page = new PrintPage(initMargin, headerFragment, fragment, metadataFragment, itemsFragment, totalFragment, totalCostFragment, footerFragment);
        for(int j = 0; j < printers.Length; j++) {
          page.Width = printers[j].PaperWidth;
          if(printers[j].IsDefault)
            if(page.Print(printers[j].Name))
              return;
        }
        page.Width = Configuration.Data.DefaultPaperWidth;
        page.Print(null);
      } catch(System.TypeInitializationException) {
        // Go fail this operation quietly, it is not a serious issue.
      }
    }

    /// <summary>
    /// Starts a bar ticket for new or cancelled items; the order, items and cancel flag are
    /// unpacked in this order by DoPrintRequest.
    /// </summary>
    public static void PrintRequest(OrderData order, OrderedItemData[] items, bool cancel) {
      if(!PrintingInformation.CanPerformPrintingOperation) return;
      var thread = new Thread(new ParameterizedThreadStart(DoPrintRequest));
      var parameters = new object[] { order, items, cancel };
      thread.Start(parameters);
    }

    private static void DoPrintRequest(object parameters) {
      // Nothing is printed while a working bartender is viewing requests with no group given.
      if(Host.HasWorkingBartenderViewing(null))
        return;
      object[] p = (object[])parameters;
      var order = (OrderData)p[0];
      var items = (OrderedItemData[])p[1];
      var cancel = (bool)p[2];
      try {
        var fragment = new TableFragment();
        // The conditional covers the whole process label with its number, so GetNextRequestID
        // runs, and the day's counter grows, only for process tickets. Cancel tickets carry no
        // number.
        fragment.SetColumns(new string[] { cancel ? Language.Get("print-label-bar-request-cancel") : Language.Get("print-label-bar-request-process") + " " + GetNextRequestID() });
        fragment.SetAligns(new StringAlignment[] { StringAlignment.Center });
        fragment.CellSpacing = 5;
        var fragment1 = new TableFragment();
        fragment1.SetAligns(new StringAlignment[] { StringAlignment.Center });
        fragment1.CellSpacing = 5;
        fragment1.HeaderFont = new Font("Arial", 20);
        var fragment2 = new TableFragment();
        // Table and staff come from the caches, and a missing entry prints as # and its ID.
        TableData tableFrom = Cache<UInt64, TableData>.Get(order.TableID, null);
        StaffData staffFrom = Cache<UInt64, StaffData>.Get(order.LastStaffID, null);
        fragment1.SetColumns(new string[] { tableFrom == null ? "#" + order.TableID : tableFrom.Name });
        fragment2.SetColumns(new string[] { "", "" });
        fragment2.AddRow(Language.Get("print-label-requested-by"), staffFrom == null ? "#" + order.LastStaffID : staffFrom.Name);
        fragment2.AddRow(Language.Get("print-label-requested-at"), order.LastUpdate.AddHours(Configuration.Data.TimeZoneOffset).ToString(Language.Get("print-format-order-time", "hh:mm dd/MM/yy")));
        fragment2.SetEllipsis(new bool[] { false, false });
        fragment2.SetWraps(new bool[] { false, true });
        var list = new Dictionary<UInt64, TableFragment>();
        var iter = new Dictionary<string, List<OrderedItemData>>();
        for(int i = 0; i < items.Length; i++) {
          // Items with the same menu item, the same BarRequested bit and the same note share one
          // row; differing notes give separate rows.
          string key = String.Concat(items[i].MenuItemID, "-", items[i].State & OrderedItemStates.BarRequested, "-", items[i].NoteText);
          if(!iter.ContainsKey(key))
            iter[key] = new List<OrderedItemData>();
          iter[key].Add(items[i]);
        }
        foreach(var kv in iter) {
          var miData = Cache<UInt64, MenuItemData>.Get(kv.Value[0].MenuItemID, null);
          // Menu items missing from the cache fall into printing group 0.
          UInt64 id = miData == null ? 0 : miData.PrintingGroupID;
          if(!list.ContainsKey(id)) {
            list[id] = new TableFragment();
            list[id].SetColumns(new string[] { Language.Get("print-label-item-name") + "/" + Language.Get("print-label-item-note"), Language.Get("print-label-item-quantity") });
            list[id].SetAligns(new StringAlignment[] { StringAlignment.Near, StringAlignment.Far });
            list[id].SetEllipsis(new bool[] { false, false });
            list[id].SetWraps(new bool[] { true, false });
            list[id].CellSpacing = 5;
            list[id].DrawHeaderBorder = true;
            // Cancel tickets strike through both columns of the item rows.
            if(cancel)
              list[id].SetFonts(new Font[] { new Font("Arial", 12, FontStyle.Strikeout), new Font("Arial", 12, FontStyle.Strikeout) });
            else
              list[id].SetFonts(new Font[] { new Font("Arial", 12), new Font("Arial", 12) });
          }
          decimal total = 0;
          // The quantity is the sum of the group's Scale values, so 1 and 0.5 give 1.5.
          foreach(var oiel in kv.Value)
            total += oiel.Scale;
          list[id].AddRow(kv.Value[0].Name + (String.IsNullOrEmpty(kv.Value[0].NoteText) ? "" : "/n" + kv.Value[0].NoteText), total.ToString());
        }
        var printers = Cache<UInt64, PrinterData>.Values;
        foreach(var fragKV in list) {
          // One page per printing group, skipped when a working bartender is viewing that group.
          // Group 0 goes to every default printer, and any other group goes to each printer whose
          // GroupIDs list it, default or not. If no print succeeds, all default printers are
          // tried; if that also fails, the page goes out with no printer name at the default paper
          // width.
          if(!Host.HasWorkingBartenderViewing(BusinessData<PrintingGroup, PrintingGroupData>.Get(fragKV.Key))) {
            int succeed = 0;
            var page = new PrintPage(0, fragment, fragment1, fragment2, fragKV.Value);
            var defaultPrinters = new List<Data.PrinterData>();
            for(int i = 0; i < printers.Length; i++) {
              if(printers[i].IsDefault) defaultPrinters.Add(printers[i]);
              if(fragKV.Key != 0 || printers[i].IsDefault) {
                if(fragKV.Key != 0) {
                  if(Array.IndexOf(printers[i].GroupIDs ?? new UInt64[0], fragKV.Key) < 0) continue;
                }
                page.Width = printers[i].PaperWidth;
                if(page.Print(printers[i].Name)) succeed++;
              }
            }
            if(succeed < 1) {
              for(int i = 0; i < defaultPrinters.Count; i++) {
                page.Width = defaultPrinters[i].PaperWidth;
                if(page.Print(defaultPrinters[i].Name)) succeed++;
              }
            }
            if(succeed < 1) {
              page.Width = Configuration.Data.DefaultPaperWidth;
              page.Print(null);
            }
          }
        }
      } catch(System.TypeInitializationException) {
        // Go fail this operation quietly, it is not a serious issue.
      }
    }

    /// <summary>
    /// Starts a ticket announcing that items moved from one table to another; the parameters reach
    /// DoPrintMoveRequest in this order.
    /// </summary>
    public static void PrintMoveRequest(StaffData staff, DateTime timeUTC, TableData from, TableData to, OrderedItemData[] items) {
      if(!PrintingInformation.CanPerformPrintingOperation) return;
      var thread = new Thread(new ParameterizedThreadStart(DoPrintMoveRequest));
      var parameters = new object[] { staff, timeUTC, from, to, items };
      thread.Start(parameters);
    }

    /// <summary>
    /// Same grouping and printer routing as DoPrintRequest, but without a request number or
    /// strikeout, and headed by the from and to table names. The given UTC time is shifted by
    /// TimeZoneOffset.
    /// </summary>
    private static void DoPrintMoveRequest(object parameters) {
      if(Host.HasWorkingBartenderViewing(null))
        return;
      object[] p = (object[])parameters;
      var staff = (StaffData)p[0];
      var timeUTC = (DateTime)p[1];
      var tableFrom = (TableData)p[2];
      var tableTo = (TableData)p[3];
      var items = (OrderedItemData[])p[4];
      try {
        var fragment = new TableFragment();
        fragment.SetColumns(new string[] { tableFrom.Name + " > " + tableTo.Name });
        fragment.SetAligns(new StringAlignment[] { StringAlignment.Center });
        fragment.CellSpacing = 5;
        fragment.HeaderFont = new Font("Arial", 20);
        var fragment2 = new TableFragment();
        fragment2.SetColumns(new string[] { "", "" });
        fragment2.AddRow(Language.Get("print-label-requested-by"), staff.Name);
        fragment2.AddRow(Language.Get("print-label-requested-at"), timeUTC.AddHours(Configuration.Data.TimeZoneOffset).ToString(Language.Get("print-format-order-time", "hh:mm dd/MM/yy")));
        fragment2.SetEllipsis(new bool[] { false, false });
        fragment2.SetWraps(new bool[] { false, true });
        var list = new Dictionary<UInt64, TableFragment>();
        var iter = new Dictionary<string, List<OrderedItemData>>();
        for(int i = 0; i < items.Length; i++) {
          string key = String.Concat(items[i].MenuItemID, "-", items[i].State & OrderedItemStates.BarRequested, "-", items[i].NoteText);
          if(!iter.ContainsKey(key))
            iter[key] = new List<OrderedItemData>();
          iter[key].Add(items[i]);
        }
        foreach(var kv in iter) {
          var miData = Cache<UInt64, MenuItemData>.Get(kv.Value[0].MenuItemID, null);
          UInt64 id = miData == null ? 0 : miData.PrintingGroupID;
          if(!list.ContainsKey(id)) {
            list[id] = new TableFragment();
            list[id].SetColumns(new string[] { Language.Get("print-label-item-name") + "/" + Language.Get("print-label-item-note"), Language.Get("print-label-item-quantity") });
            list[id].SetAligns(new StringAlignment[] { StringAlignment.Near, StringAlignment.Far });
            list[id].SetEllipsis(new bool[] { false, false });
            list[id].SetWraps(new bool[] { true, false });
            list[id].CellSpacing = 5;
            list[id].DrawHeaderBorder = true;
            list[id].SetFonts(new Font[] { new Font("Arial", 12), new Font("Arial", 12) });
          }
          decimal total = 0;
          foreach(var oiel in kv.Value)
            total += oiel.Scale;
          list[id].AddRow(kv.Value[0].Name + (String.IsNullOrEmpty(kv.Value[0].NoteText) ? "" : "/n" + kv.Value[0].NoteText), total.ToString());
        }
        var printers = Cache<UInt64, PrinterData>.Values;
        foreach(var fragKV in list) {
          if(!Host.HasWorkingBartenderViewing(BusinessData<PrintingGroup, PrintingGroupData>.Get(fragKV.Key))) {
            int succeed = 0;
            var page = new PrintPage(0, fragment, fragment2, fragKV.Value);
            var defaultPrinters = new List<Data.PrinterData>();
            for(int i = 0; i < printers.Length; i++) {
              if(printers[i].IsDefault) defaultPrinters.Add(printers[i]);
              if(fragKV.Key != 0 || printers[i].IsDefault) {
                if(fragKV.Key != 0) {
                  if(Array.IndexOf(printers[i].GroupIDs ?? new UInt64[0], fragKV.Key) < 0) continue;
                }
                page.Width = printers[i].PaperWidth;
                if(page.Print(printers[i].Name)) succeed++;
              }
            }
            if(succeed < 1) {
              for(int i = 0; i < defaultPrinters.Count; i++) {
                page.Width = defaultPrinters[i].PaperWidth;
                if(page.Print(defaultPrinters[i].Name)) succeed++;
              }
            }
            if(succeed < 1) {
              page.Width = Configuration.Data.DefaultPaperWidth;
              page.Print(null);
            }
          }
        }
      } catch(System.TypeInitializationException) {
        // Go fail this operation quietly, it is not a serious issue.
      }
    }

    /// <summary>
    /// Maps a saved order file name to its full path under the orders folder, inside a subfolder
    /// named by its first six characters. Names with invalid file-name characters, which include
    /// directory separators, return null. After both paths are made absolute, the day folder must
    /// sit directly in orders and the file directly in the day folder, compared without case. The
    /// caller must pass at least six characters.
    /// </summary>
    private static string GetOrderFilePath(string file) {
      if(file.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;
      string root = Path.GetFullPath(Path.Combine(GlobalSettings.DataDirectory, "orders"));
      string dir = Path.GetFullPath(Path.Combine(root, file.Substring(0, 6)));
      string path = Path.GetFullPath(Path.Combine(dir, file));
      if(!string.Equals(Path.GetDirectoryName(dir), root, StringComparison.OrdinalIgnoreCase)) return null;
      if(!string.Equals(Path.GetDirectoryName(path), dir, StringComparison.OrdinalIgnoreCase)) return null;
      return path;
    }

    /// <summary>
    /// Returns false for a malformed name or an IOException. File.Delete does not throw for a
    /// missing file, so a name that passes the checks but is absent still gives true.
    /// </summary>
    public static bool DeleteOrder(string file) {
      if(file.IndexOf("-") != 6) return false;  // "-" is at the 7th position.
      string path = GetOrderFilePath(file);
      if(path == null) return false;

      try {
        File.Delete(path);
        return true;
      } catch(IOException e) {
        return false;
      }
    }

    /// <summary>
    /// Returns up to seven days that have a folder with a numeric name, walking the folder list
    /// from its end. Every folder reached after seven have been collected is deleted with its
    /// contents. With yyMMdd names listed in ascending order, the newest seven days are the ones
    /// kept. Deletions that fail for access or IO reasons are skipped.
    /// </summary>
    public static DateTime[] GetFinishedOrderDays() {
      string dir = Path.Combine(GlobalSettings.DataDirectory, "orders");

      string[] paths = Directory.GetDirectories(dir);
      List<DateTime> result = new List<DateTime>();
      for(int i = paths.Length - 1; i > -1; i--) {
        if(result.Count < 7) {
          paths[i] = Path.GetFileName(paths[i]);
          int date;
          if(int.TryParse(paths[i], out date)) {
            // The year is the value divided by 10000 plus 2000, the month the middle two digits
            // and the day the last two. A number that is not a valid date makes the DateTime
            // constructor throw.
            result.Add(new DateTime(date / 10000 + 2000, (date % 10000) / 100, date % 100, 0, 0, 0));
          }
        } else {
          try {
            Directory.Delete(paths[i], true);
          } catch(UnauthorizedAccessException e) {
            continue;
          } catch(IOException e) {
            continue;
          }
        }
      }
      return result.ToArray();
    }

    /// <summary>
    /// Number of .o files in that day's folder, or 0 when the folder does not exist.
    /// </summary>
    public static int CountFinishedOrders(DateTime day) {
      string dir = Path.Combine(GlobalSettings.DataDirectory, "orders");

      dir = Path.Combine(dir, day.ToString("yyMMdd"));
      if(!Directory.Exists(dir)) return 0;
      return Directory.GetFiles(dir, "*.o").Length;
    }

    public static FinishedOrder[] GetFinishedOrders(DateTime day, int limit, int offset) {
      string dir = Path.Combine(GlobalSettings.DataDirectory, "orders");
      var ret = new List<FinishedOrder>();
      dir = Path.Combine(dir, day.ToString("yyMMdd"));
      if(!Directory.Exists(dir)) return new FinishedOrder[0];
      var paths = Directory.GetFiles(dir, "*.o");
      // Pages from the end of the file list: with 25 files, offset 0 and limit 10 read files 24
      // down to 15. Unreadable files are skipped, so fewer than limit may come back, and unlike
      // DoPrintOrder no older item format is tried.
      for(int i = Math.Min(paths.Length, offset + limit), j = offset; j < i; j++) {
        OrderData order = null;
        OrderedItemData[] items = null;
        try {
          MemoryStream stream = new MemoryStream(File.ReadAllBytes(paths[paths.Length - j - 1]));
          order = Serializer.DeserializeWithLengthPrefix<OrderData>(stream);
          items = Serializer.DeserializeWithLengthPrefix<OrderedItemData[]>(stream);
          stream.Close();
        } catch(IOException e) {
          continue;
        } catch(SerializationException e) {
          continue;
        }
        if(order == null || order == null || items == null) continue;
        ret.Add(FinishedOrder.Create(Path.GetFileNameWithoutExtension(paths[paths.Length - j - 1]), order, items, GetOrderFees(order, items)));
      }
      return ret.ToArray();
    }

    /// <summary>
    /// Sums CheckoutPrice of the orders this staff member handled last whose local LastUpdate lies
    /// from from, inclusive, up to to, exclusive, in the default currency. A null staff gives zero.
    /// </summary>
    public static Price GetGrossAmount(Staff staff, DateTime from, DateTime to) {
      var ret = Price.Create(0, ((CurrencyData)Configuration.DefaultCurrency));
      if(staff == null) return ret;
      string dir = Path.Combine(GlobalSettings.DataDirectory, "orders");
      // Day folders are visited from the day of from up to the day of to by comparing yyMMdd text,
      // and only the order record of each file is read.
      while(string.Compare(from.ToString("yyMMdd"), to.ToString("yyMMdd")) <= 0) {
        string dayDir = Path.Combine(dir, from.ToString("yyMMdd"));
        if(!Directory.Exists(dayDir)) {
          // Strips the time of day and adds one day, so from becomes the next midnight; on later
          // days the time filter therefore starts at that midnight.
          from = from.AddHours(-from.Hour).AddMinutes(-from.Minute).AddSeconds(-from.Second).AddMilliseconds(-from.Millisecond).AddDays(1);  // Jump to tomorrow
          continue;
        }
        var paths = Directory.GetFiles(dayDir, "*.o");
        for(int i = 0; i < paths.Length; i++) {
          OrderData order = null;
          try {
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(paths[i]));
            order = Serializer.DeserializeWithLengthPrefix<OrderData>(stream);
            stream.Close();
          } catch(IOException e) {
            continue;
          } catch(SerializationException e) {
            continue;
          }
          if(order == null || order.LastStaffID != staff.ID) continue;
          if(order.LastUpdate.AddHours(Configuration.Data.TimeZoneOffset) >= from && order.LastUpdate.AddHours(Configuration.Data.TimeZoneOffset) < to)
            ret += order.CheckoutPrice;
        }
        from = from.AddHours(-from.Hour).AddMinutes(-from.Minute).AddSeconds(-from.Second).AddMilliseconds(-from.Millisecond).AddDays(1);  // Jump to tomorrow
      }
      return ret;
    }

    /// <summary>
    /// Writes the order and its items to the folder of the business day they fall in and returns
    /// the file name, or null on an IO or serialization failure.
    /// </summary>
    public static string SaveOrder(OrderData order, OrderedItemData[] items) {
      string dir = Path.Combine(GlobalSettings.DataDirectory, "orders");

      DateTime time = order.LastUpdate.AddHours(Configuration.Data.TimeZoneOffset);
      DateTime openTime = time.AddHours(-time.Hour).AddMinutes(-time.Minute).AddMilliseconds(-time.Millisecond).AddHours(Configuration.Data.OpenTime.Hour).AddMinutes(Configuration.Data.OpenTime.Minute);
      // Times before the configured opening time belong to the previous business day: with opening
      // at 06:00, an order at 02:30 is filed under the day before.
      if(time < openTime) time = time.AddDays(-1);

      dir = Path.Combine(dir, time.ToString("yyMMdd"));
      if(!Directory.Exists(dir)) {
        try {
          Directory.CreateDirectory(dir);
        } catch(IOException e) {
          return null;
        }
      }

      TableData table = Cache<ulong, TableData>.Get(order.TableID, null);
      // An existing file for this order ID is reused, so saving again overwrites it and keeps its
      // checkout number.
      string[] list = Directory.GetFiles(dir, "*-" + order.ID + ".o");
      // New names take the form yyMMdd-NNNN-table-orderID.o, which puts - at index 6 as
      // DoPrintOrder and DeleteOrder require. NNNN is the day's file count plus one, so the eighth
      // file gets 0008.
      string fileName = (list.Length != 0) ? Path.GetFileName(list[0]) : time.ToString("yyMMdd") + "-" + GetNextCheckoutID(time).ToString("0000") + "-" + (table == null ? order.TableID + "" : table.Name) + "-" + order.ID + ".o";
      string dest = Path.Combine(dir, fileName);

      try {
        MemoryStream stream = new MemoryStream();
        // Order record first, then the item array, each length-prefixed, which is the order in
        // which the readers in this class parse them.
        Serializer.SerializeWithLengthPrefix<OrderData>(stream, order);
        Serializer.SerializeWithLengthPrefix<OrderedItemData[]>(stream, items);
        File.WriteAllBytes(dest, stream.ToArray());
        stream.Close();
        return fileName;
      } catch(IOException e) {
        return null;
      } catch(SerializationException e) {
        return null;
      }
    }

    /// <summary>
    /// One more than the number of .o files already in the day folder, or 1 when the folder is
    /// missing.
    /// </summary>
    private static int GetNextCheckoutID(DateTime day) {
      string dir = Path.Combine(GlobalSettings.DataDirectory, "orders");

      dir = Path.Combine(dir, day.ToString("yyMMdd"));
      if(!Directory.Exists(dir)) return 1;
      return Directory.GetFiles(dir, "*.o").Length + 1;
    }

    /// <summary>
    /// Synchronized on the type, so concurrent calls run one at a time and each reads and stores
    /// its own counter value.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    private static int GetNextRequestID() {
      DateTime time = Time.UtcNow;
      time = time.AddHours(Configuration.Data.TimeZoneOffset);
      DateTime openTime = time.AddHours(-time.Hour).AddMinutes(-time.Minute).AddMilliseconds(-time.Millisecond).AddHours(Configuration.Data.OpenTime.Hour).AddMinutes(Configuration.Data.OpenTime.Minute);
      if(time < openTime) time = time.AddDays(-1);

      // The counter is keyed by the business day in yyMMdd form, worked out as in SaveOrder from
      // the current time, so numbering restarts at 1 each business day. The cache is saved after
      // each increment.
      int ret = Cache<string, int>.Get(time.ToString("yyMMdd"), 0) + 1;
      Cache<string, int>.Set(time.ToString("yyMMdd"), ret);
      Cache<string, int>.Save(false);
      return ret;
    }
  }
}
