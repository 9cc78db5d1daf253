/*
 * Numbers each kind of shop record from 0 (no data) to 15, and gives most plural kinds a singular
 * name with the same value.
 */
using System;
namespace Coffee.Data
{
    [Flags]
    public enum DataTypes
    {
        NoDataRequired = 0,

		Staffs = 1,

		MenuItems = 2,

		MenuGroups = 3,

		Tables = 4,

		TableGroups = 5,

		TableLocks = 6,

		Orders = 7,

		OrderedItems = 8,

		Fees = 9,

		Currencies = 10,

		Configuration = 11,

		Notes = 12,

		Printers = 13,

		PrintingGroups = 14,

        QueuedOrders = 15,

        // Singular names used for the declared types.
        Staff = Staffs,
        MenuItem = MenuItems,
        MenuGroup = MenuGroups,
        Table = Tables,
        TableGroup = TableGroups,
        TableLock = TableLocks,
        /// <summary>
        /// TableLock and TableLockInfo both equal TableLocks, so all three compare equal and cannot
        /// be told apart once stored.
        /// </summary>
        TableLockInfo = TableLocks,
        Order = Orders,
        OrderedItem = OrderedItems,
        Fee = Fees,
        Currency = Currencies,
        Note = Notes,
        Printer = Printers,
        PrintingGroup = PrintingGroups,
	}
}
