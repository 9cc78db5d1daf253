/*
 * Flag set of staff roles, one bit each from OrderTaker (0x01) to Online (0x40), followed by task
 * names that each map to the role or roles the task needs. A staff member's permissions combine
 * roles with bitwise OR.
 */
using System;

namespace Coffee.Data
{
    [Flags]
    public enum StaffPermissions
    {
        Unknown = 0x0000,
        OrderTaker = 0x0001,
        Runner = 0x0002,
        Bartender = 0x0004,
        Cashier = 0x0008,
        Manager = 0x0010,
        Security = 0x0020,
        Online = 0x0040,
        // What each task needs, named after the task.
        CanLockTable = OrderTaker,
        CanEditOrderItems = OrderTaker,
        EditOrder = OrderTaker,
        UpdateOrder = OrderTaker,
        ManageSeatOrders = OrderTaker,
        Servicing = OrderTaker,
        CompleteOrder = Runner,
        DELIVERING = Runner,
        /// <summary>
        /// Carries two bits (0x06). A check that needs all bits, such as HasFlag, wants both roles,
        /// while a test for any overlap accepts either role.
        /// </summary>
        UpdateOrderedItemStates = Bartender | Runner,
        Billing = Cashier,
        CASHIERING = Cashier,
        Checkout = Cashier,
        ViewFinishedOrders = Cashier | Manager,
        CanEditTables = Manager,
        MANAGEMENT = Manager,
        ModifyOrder = Manager,
        Modifying = Manager,
        ReportOrders = Manager,
        ViewIncome = Manager,
        /// <summary>
        /// Root is 0x30: Manager plus Security.
        /// </summary>
        Root = Manager | Security,
        AcceptOnlineOrderViaPad = Online,
        CanEditOnlineOrderItems = Online,
        /// <summary>
        /// Staff sets all seven role bits, which gives 0x7F.
        /// </summary>
        Staff = OrderTaker | Runner | Bartender | Cashier | Manager | Security | Online,
        // Task names the client uses.
        WaiterOperations = OrderTaker,
        CreateTable = OrderTaker,
        CreateOrder = OrderTaker,
        AddOrderedItems = OrderTaker,
        ViewOrder = OrderTaker | Runner,
        ProcessOrder = Bartender,
        EditOrderForSelf = Bartender,
        CheckOut = Cashier,
        ManageOrders = Manager,
        EditOrderForAll = Manager,
        RoomDesign = Manager,
        ViewOrderMinus = Manager,
        DeleteInTrash = Manager,
        Back__Manage_Floor_Plan = Manager,
        ManageOnlineOrders = Online,
    }
}
