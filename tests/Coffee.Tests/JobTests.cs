/*
 * Exercises the coffee shop's business layer end to end on a host device, through the same static
 * facades the client app calls: staff login, table locks, ordering and price totals, bar
 * processing, moving, merging and splitting orders, checkout history, online orders, configuration
 * and host client bindings. All tests share one ShopFixture through the "Shop" collection, so the
 * shop state carries over between tests. For that reason tests unlock tables and check out or
 * cancel the orders they create. Helpers reached through the static import (Table, Item, Staff,
 * Wait, LoginManager) look up seeded data and poll. PlaceOrder, Checkout and Settle wrap the lock,
 * add and unlock steps.
 */
using System;
using System.IO;
using System.Linq;
using Coffee.Business;
using Coffee.Data;
using Xunit;
using static Coffee.Tests.ShopFixture;

namespace Coffee.Tests
{
    /// <summary>
    /// The shop's jobs on the host device, through the business facade as the client app calls it.
    /// </summary>
    [Collection("Shop")]
    public class JobTests
    {
        /// <summary>
        /// Builds update data that keeps every item's current extra fee and discount. An estimate
        /// made with it therefore reflects no edits to existing items, only the items passed as
        /// additions.
        /// </summary>
        static OrderedItemUpdateData[] Unchanged(Order order)
        {
            return order.Items.Select(i => new OrderedItemUpdateData(i, i.ExtraFee, i.Discount)).ToArray();
        }

        /// <summary>
        /// xUnit injects one fixture instance for the whole "Shop" collection, so every test sees
        /// the same host, data and clock.
        /// </summary>
        readonly ShopFixture shop;

        public JobTests(ShopFixture shop)
        {
            this.shop = shop;
            // xUnit constructs a new JobTests for every test, so this login runs before each test.
            LoginManager();
        }

        [Fact]
        public void ShopLoginHostsAndReceivesTheSeededData()
        {
            Assert.True(shop.WrongPasswordRefused);
            Assert.True(Shop.HostStarted);
            Assert.True(Shop.ClientStarted);
            Assert.Equal(3, Coffee.Business.Staff.All.Length);
            Assert.Equal(new[] { "", "T1", "T2", "T3", "T4", "T5", "T6" }, Coffee.Business.Table.All.Select(t => t.Name).OrderBy(n => n).ToArray());
            Assert.Equal(2, TableGroup.All.Length);
            Assert.Equal(4, MenuItem.All.Length);
            Assert.Equal(2, MenuGroup.All.Length);
            Assert.Equal(2, Currency.All.Length);
            Assert.Equal(2, Fee.All.Length);
            Assert.Equal(3, Note.All.Length);
            Assert.Equal(2, PrintingGroup.All.Length);
            Assert.Equal("Coffee Corner", Configuration.Data.ShopName);
            Assert.Equal("VND", Configuration.DefaultCurrency.Name);
            // The shop clock is expected to read UTC plus seven hours, within one minute either
            // way.
            Assert.InRange((Shop.Now - DateTime.UtcNow.AddHours(7)).TotalMinutes, -1, 1);
        }

        [Fact]
        public void StaffLogsInWithThePinAndOut()
        {
            var staff = Staff("Bảo");
            Assert.Equal(LoginResultStates.PasswordNotCorrect, staff.Login("9999"));
            Assert.Equal(LoginResultStates.Succeed, staff.Login("3333"));
            Assert.Equal(staff.ID, Coffee.Business.Staff.CurrentStaff.ID);
            Assert.True(staff.Logout());
            Assert.Null(Coffee.Business.Staff.CurrentStaff);
        }

        [Fact]
        public void TableLocksAndUnlocks()
        {
            var table = Table("T6");
            Assert.True(table.Lock());
            Assert.True(table.IsLockedByCurrentClient);
            Assert.True(table.Unlock());
            Assert.False(table.IsLockedByCurrentClient);

            // Of two tables locked together, unlocking one keeps the other's lock until it is
            // unlocked in turn.
            var other = Table("T3");
            Assert.True(Coffee.Business.Table.Lock(table, other));
            Assert.True(table.Unlock());
            Assert.True(other.IsLockedByCurrentClient);
            Assert.True(other.Unlock());
            Assert.Null(other.Locker);
        }

        [Fact]
        public void OrderingCreatesTheOrderAddsAndCancelsItemsAndTheTotalsAgree()
        {
            var table = Table("T1");
            // The host creates an order only for the client that holds the table's lock.
            Assert.False(table.AddItems(new[] { Item("Espresso").ToOrderingItem(null, null, 2, "No ice") }));
            Assert.Null(table.Order);
            Assert.True(table.Lock());
            Assert.True(table.AddItems(new[] { Item("Espresso").ToOrderingItem(null, null, 2, "No ice") }));
            var order = table.Order;
            Assert.NotNull(order);
            var adding = new[] { Item("Bánh mì").ToOrderingItem(null, null, 1, null), Item("Cookies by weight").ToOrderingItem(null, null, 0.25m, null) };
            // Estimated before the items are added, then compared with the real checkout price
            // once the host has applied them.
            var estimate = Order.GetEstimatedCheckoutPrice(order, Unchanged(order), adding);
            Assert.True(table.AddItems(adding));
            Assert.Equal(3, order.Items.Length);
            Assert.Equal(estimate.Value, order.CheckoutPrice.Value);
            // Two espressos at 25000 each, one bánh mì at 20000, and a 0.25 weight of cookies
            // counting 50000, giving 120000.
            Assert.Equal(2 * 25000 + 20000 + 50000, order.TotalPrice.Value);

            var espresso = order.Items.Single(i => i.Name == "Espresso");
            // The note was entered as "No ice" but is expected back as "No Ice".
            Assert.Equal("No Ice", espresso.NoteText);
            Assert.True(espresso.UpdateNote("Ít đường"));
            Assert.True(espresso.UpdateFee(AppliedFee.Create(10), null));
            Assert.True(order.Update(null, AppliedFee.Create(-10)));
            Assert.True(order.Update("Birthday"));
            Assert.True(order.Items.Single(i => i.Name == "Bánh mì").Cancel());

            Assert.Equal(2, order.Items.Length);
            Assert.Equal("Birthday", order.NoteText);
            // After the edits and the cancel, re-estimating with nothing added must reproduce the
            // stored checkout price.
            Assert.Equal(order.CheckoutPrice.Value, Order.GetEstimatedCheckoutPrice(order, Unchanged(order), new OrderingItem[0]).Value);
            // The checkout price equals the item total plus the fixed value of each applied fee.
            Assert.Equal(order.CheckoutPrice.Value, order.TotalPrice.Value + order.Fees.Sum(f => f.FixedValue.Value));
            // The order editor's estimate of the order's extra fee and discount.
            var discount = order.Discount;
            // The editor's estimator takes the discount by ref and must arrive at the same
            // checkout price from the order's current extra fee and discount.
            Assert.Equal(order.CheckoutPrice.Value, new ExtraEstimation(order).GetCheckoutPrice(ref discount, order.ExtraFee).Value);
            Assert.True(table.Unlock());
        }

        [Fact]
        public void TheBarMarksItemsProcessingAndServedAndRecordsTheGroupAStaffViews()
        {
            var table = Table("T4");
            Assert.True(table.Lock());
            Assert.True(table.AddItems(new[] { Item("Espresso").ToOrderingItem(null, null, 1, null), Item("Bánh mì").ToOrderingItem(null, null, 1, null) }));
            var items = table.Order.Items;
            Assert.True(OrderedItem.MarkAsProcessing(items));
            Assert.True(items.All(i => i.IsProccessing));
            Assert.True(OrderedItem.MarkAsServed(items[0]));
            // TryGetState returns flags, so Served is tested with a bitwise AND rather than
            // equality.
            Assert.True((OrderedItem.TryGetState(items[0].ID) & OrderedItemStates.Served) != 0);
            Assert.False(items[1].IsServed);

            var bar = PrintingGroup.All.Single(g => g.Name == "Bar");
            Assert.True(Coffee.Business.Staff.ViewPrintingGroup(bar));
            Assert.True(Coffee.Networking.Host.HasWorkingBartenderViewing(bar));
            // A null printing group reports no bartender viewing.
            Assert.False(Coffee.Networking.Host.HasWorkingBartenderViewing(null));
            // Checking out here leaves T4 without an open order for the rest of the shared
            // fixture's tests.
            Assert.True(Checkout(table, false));
        }

        [Fact]
        public void OrdersMoveMergeAndSplitBetweenTables()
        {
            // Both orders are placed and their tables unlocked before the move, merge and split
            // begin.
            PlaceOrder(Table("T1"), "Espresso");
            PlaceOrder(Table("T2"), "Bánh mì");
            var first = Table("T1").Order;
            Assert.True(Table("T1").MoveOrderTo(Table("T5")));
            Settle();
            Assert.Null(Table("T1").Order);
            Assert.Equal(first.ID, Table("T5").Order.ID);

            Assert.True(Table("T2").MergeOrderTo(Table("T5")));
            Settle();
            Assert.Null(Table("T2").Order);
            Assert.Equal(2, Table("T5").Order.Items.Length);
            // After the merge T5 holds the espresso (25000) and the bánh mì (20000): 45000.
            Assert.Equal(45000, Table("T5").Order.TotalPrice.Value);

            var banhMi = Table("T5").Order.Items.Where(i => i.Name == "Bánh mì").ToArray();
            Assert.True(Table("T5").SplitOrderTo(Table("T2"), banhMi));
            Settle();
            Assert.Equal("Bánh mì", Table("T2").Order.Items.Single().Name);
            // Splitting the bánh mì back to T2 leaves only the espresso's 25000 on T5.
            Assert.Equal(25000, Table("T5").Order.TotalPrice.Value);
            Assert.True(Checkout(Table("T2"), false) && Checkout(Table("T5"), false));
        }

        [Fact]
        public void CheckoutFreesTheTableKeepsTheOrderForTheDayAndCountsForTheStaff()
        {
            var manager = Coffee.Business.Staff.CurrentStaff;
            // Counted before placing the order because other tests in the collection also check
            // out orders on the same day.
            var before = FinishedOrder.Count(Shop.Now.Date);
            PlaceOrder(Table("T6"), "Espresso");
            var price = Table("T6").Order.CheckoutPrice.Value;
            Assert.True(Checkout(Table("T6"), true));
            Assert.Null(Table("T6").Order);

            Assert.Contains(Shop.Now.Date, FinishedOrder.AllDays);
            Assert.Equal(before + 1, FinishedOrder.Count(Shop.Now.Date));
            var finished = FinishedOrder.Get(Shop.Now.Date, 100, 0);
            Assert.Contains(finished, f => f.Order.CheckoutPrice.Value == price);
            Assert.True(finished[0].Reprint());
            // The staff's takings are the checked-out orders the staff closed that day.
            var takings = FinishedOrder.Get(Shop.Now.Date, 100, 0).Where(f => f.Order.LastStaffID == manager.ID).Sum(f => f.Order.CheckoutPrice.Value);
            // Checked through Wait, which repeats the check, rather than a single assert.
            Wait(() => manager.TodayGrossAmount.Value == takings, "the staff's gross amount");
            Assert.Equal(takings, manager.GetGrossAmount(Shop.Now.Date, Shop.Now.Date.AddDays(1)).Value);

            PlaceOrder(Table("T6"), "Bánh mì");
            // Cancelling, unlike checkout, adds no finished order to compare. The test only
            // expects the table to end up without an order.
            Assert.True(Table("T6").Order.Cancel());
            Settle();
            Assert.Null(Table("T6").Order);
        }

        [Fact]
        public void OnlineOrdersArriveOnTableZeroAndAreAcceptedDeliveredOrCancelled()
        {
            // Waits until exactly two online orders are listed as waiting or accepted.
            Wait(() => Order.AllWaitingAndAccepted.Length == 2, "the online orders");
            var lan = Order.AllWaitingAndAccepted.Single(o => o.DeliveryContactName == "Lan");
            var minh = Order.AllWaitingAndAccepted.Single(o => o.DeliveryContactName == "Minh");
            // Online orders carry table ID 0, not a real table.
            Assert.Equal(0UL, lan.TableID);
            Assert.Equal(3, lan.Items.Length); // one row per unit: 2 + 1
            Assert.Equal("0901234567", lan.DeliveryContactNumber);
            Assert.True(lan.Accept(), "accept");
            Assert.True(lan.IsAccepted, "accepted");
            Assert.True(lan.Delivery(), "delivery");
            Assert.Contains(Order.AllDelivering, o => o.ID == lan.ID);
            Assert.True(minh.Cancel(), "cancel");
            Assert.DoesNotContain(Order.AllWaitingAndAccepted, o => o.ID == minh.ID);
        }

        [Fact]
        public void ConfigurationCurrenciesNotesAndImages()
        {
            var data = Configuration.Data;
            // Rebuilds the configuration with every field copied and only the shop name changed.
            Configuration.Data = ConfigurationData.Create(data.ShopID, data.DefaultCurrencyID, data.DefaultCurrencyFormat, data.HideIncomeMode, data.AllowFreeExtraAndDiscount,
                data.UseBartenderMode, data.CancelablePeriod, data.WorkingDays, data.OpenTime, data.CloseTime, data.TimeZoneOffset, data.NumberDecimalSeparator,
                data.NumberGroupSeparator, data.NumberGroupSize, data.DefaultPaperWidth, "Coffee Corner 2", data.ShopAddress, data.PrintOptions, data.LanguageName,
                data.BillFooter, data.MenuBackgroundColor, data.CreationTime, data.LastUpdate);
            Assert.Equal("Coffee Corner 2", Configuration.Data.ShopName);
            // Restores the original data so later tests in the shared fixture still see "Coffee
            // Corner".
            Configuration.Data = data;

            var usd = Currency.All.Single(c => c.Name == "USD");
            // The ^ operator converts 1 USD into the default currency, expected to be 25000.
            Assert.Equal(25000m, (Price.Create(1, usd) ^ Configuration.DefaultCurrency).Value);
            // The search for "it duong" is expected to find the note "Ít Đường" despite the
            // missing diacritics and different case.
            Assert.Equal("Ít Đường", Note.Search("it duong").Single().Text);

            Wait(() => Item("Espresso").ImageData != null && Staff("Mai Anh").ImageData != null, "the images");
            // The espresso image must match the server's menu-item-2.png byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(shop.Server.Folder, "images", "menu-item-2.png")), Item("Espresso").ImageData);
        }

        [Fact]
        public void TheHostBindsAStaffToOneClientUntilThatClientLeaves()
        {
            var bartender = Staff("Bảo");
            // Two client IDs are registered with loopback endpoints on matching ports.
            Assert.True(Coffee.Networking.Host.AddClient(9001, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 9001)));
            Assert.True(Coffee.Networking.Host.AddClient(9002, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 9002)));
            Assert.True(Coffee.Networking.Host.SetCredential(9001, bartender));
            // A staff already bound to client 9001 cannot be bound to 9002 as well.
            Assert.False(Coffee.Networking.Host.SetCredential(9002, bartender));
            Assert.Equal(9001, Coffee.Networking.Host.GetClientID(bartender));
            Assert.True(Coffee.Networking.Host.RemoveClient(9001));
            // After client 9001 is removed, the same staff can be bound to 9002.
            Assert.True(Coffee.Networking.Host.SetCredential(9002, bartender));
            Assert.True(Coffee.Networking.Host.RemoveClient(9002));
            // With no client left holding the staff, GetClientID returns 0.
            Assert.Equal(0, Coffee.Networking.Host.GetClientID(bartender));
        }

        /// <summary>
        /// Locks, adds one unit of the named item, and unlocks, so the table is free for whatever
        /// the test does next.
        /// </summary>
        static void PlaceOrder(Table table, string item)
        {
            Assert.True(table.Lock());
            Assert.True(table.AddItems(new[] { Item(item).ToOrderingItem(null, null, 1, null) }));
            Assert.True(table.Unlock());
        }

        static bool Checkout(Table table, bool print)
        {
            // Checkout locks the table itself and unlocks it when done.
            var done = table.Order.Checkout(print);
            // Waits for the background unlock before the caller touches the table again.
            Settle();
            return done;
        }

        /// <summary>
        /// Waits for the unlocks that an operation leaves running in the background.
        /// </summary>
        static void Settle()
        {
            // Waits until no table is still locked by this client.
            Wait(() => Coffee.Business.Table.All.All(t => !t.IsLockedByCurrentClient), "the tables to be unlocked");
        }
    }
}
