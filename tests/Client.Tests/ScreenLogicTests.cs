using System.Linq;
using Coffee.Business;
using Coffee.Data;
using Shark;
using Shark.Components;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
    /// <summary>Prices an order edit at 10 for every item kept or added, so the test sees which items the panel sent.</summary>
    class EstimateByCount : ServiceHandler<object[], Price>
    {
        protected override Price Process(ServiceRequestInfo<object[]> info)
        {
            var updates = (OrderedItemUpdateData[])info.Data[1];
            var adds = (OrderingItem[])info.Data[2];
            return Price.Create(10m * (updates.Length + adds.Length), null);
        }
    }

    public class ScreenLogicTests
    {
        public ScreenLogicTests()
        {
            FakeShop.Clear();
            MGUI.CurPrompt = null;
            MGUI.CurTable = null;
            MGUI.CurOrder = null;
        }

        static Adapter_Bar BindBar(Adapter_Bar bar)
        {
            bar.BindData();
            return bar;
        }

        [Fact]
        public void BarGroupsItemsIntoTicketsAndKeepsTicketNumbers()
        {
            FakeShop.AddTable(3, "T3");
            FakeShop.AddTable(4, "T4");
            FakeShop.AddOrder(1, 3);
            FakeShop.AddOrder(2, 4);
            FakeShop.AddItem(11, 1, 100, 0);
            FakeShop.AddItem(12, 1, 100, 0);
            FakeShop.AddItem(13, 1, 200, 5);
            FakeShop.AddItem(21, 2, 100, 0);
            var bar = new Adapter_Bar { go = new GameObject().AddComponent<GO_Bar>() };

            // Same time and table: one ticket; the two equal coffees show as one row of 2.
            var tickets = BindBar(bar).adapter_Tickets;
            Assert.Equal(3, tickets.Count);
            var first = tickets.Single(t => t.TableID == 3 && t.adapter_Items.Count == 2);
            Assert.Equal(new[] { 2, 0 }, first.adapter_Items.Select(i => i.quan));
            Assert.Equal(BarState.New, first.bState);
            Assert.Equal("T3", first.Name);
            Assert.Equal(new[] { 1, 2, 3 }, tickets.Select(t => t.number).OrderBy(n => n));
            int numFirst = first.number, numGone = tickets.Single(t => t.TableID == 4).number;

            // Table 4's order leaves the bar and a later round comes for table 3.
            Store<OrderData>.ById.Remove(2);
            FakeShop.AddItem(14, 1, 300, 10);
            tickets = BindBar(bar).adapter_Tickets;
            Assert.Equal(numFirst, tickets.Single(t => t.key == first.key).number);
            Assert.Equal(4, tickets.Single(t => t.adapter_Items[0].OIID == 14).number);

            // The next new ticket takes the number that was freed.
            FakeShop.AddItem(15, 1, 300, 15, OrderedItemStates.Processing);
            tickets = BindBar(bar).adapter_Tickets;
            var latest = tickets.Single(t => t.adapter_Items[0].OIID == 15);
            Assert.Equal(numGone, latest.number);
            Assert.Equal(BarState.Processed, latest.bState);

            // A cancelled item of an order still at the bar shows once, however often it binds.
            FakeShop.AddItem(16, 1, 400, 20, OrderedItemStates.Cancelled);
            BindBar(bar);
            Assert.Equal(1, BindBar(bar).adapter_Items.Count(i => i.OIID == 16));
            Object.Destroy(bar.go.gameObject);
        }

        [Fact]
        public void TableOrderGroupsEqualItemsAndPricesTheEditedRows()
        {
            Services.Register("Order.GetEstimatedCheckoutPrice", typeof(EstimateByCount));
            MGUI.CurTable = FakeShop.AddTable(3, "T3");
            MGUI.CurOrder = FakeShop.AddOrder(1, 3);
            FakeShop.AddItem(11, 1, 100, 0);
            FakeShop.AddItem(12, 1, 100, 0);
            FakeShop.AddItem(13, 1, 100, 0, discount: AppliedFee.Create(10m));
            var go = new GameObject().AddComponent<GO_TableOrder>();
            go.layoutL = new Layout_TableOrder();
            var adapter = new Adapter_TableOrder { go = go };

            adapter.BindData();
            Assert.Equal(2, adapter.curChildAdapters.Count);
            Assert.Equal(2, go.layoutL.NeededCellCount);
            var plain = adapter.curChildAdapters.Single(r => r.orderedItems.Count == 2);
            Assert.Equal(2, plain.Quan);

            // One more plain coffee (not saved yet) and the discounted one taken off.
            go.changed = true;
            plain.Quan = 3;
            adapter.curChildAdapters.Single(r => r != plain).Quan = 0;
            adapter.UpdateTotalPrice();
            Assert.Equal(30m, adapter.curPrice.Value);
            Object.Destroy(go.gameObject);
        }

        [Fact]
        public void PermissionsFollowTheStaffRolesAndPromptOnRefusal()
        {
            Assert.False(MCheck.Permission(StaffPermissions.CheckOut));
            Assert.Null(MGUI.CurPrompt);

            FakeShop.LogIn(StaffPermissions.Bartender);
            Assert.True(MCheck.Permission(StaffPermissions.ProcessOrder));
            Assert.False(MCheck.Permission(StaffPermissions.AddOrderedItems));
            Assert.NotNull(MGUI.CurPrompt);

            MGUI.CurOrder = FakeShop.AddOrder(1, 3);
            Assert.False(MCheck.CanDelete);
            FakeShop.LogIn(StaffPermissions.OrderTaker);
            Assert.True(MCheck.CanDelete);
        }

        [Fact]
        public void CashSuggestionsCoverTheBill()
        {
            // "3" typed for a bill of 37: the next round amounts from 30 upward.
            Assert.Equal(new[] { 40f, 37f }, KBInput.SuggestCash(37, 3));
            // Nothing typed: one suggestion for each of 1, 2 and 5 as leading digit.
            Assert.Equal(new[] { 100f, 200f, 50f }, KBInput.SuggestCash(37));
            Assert.Empty(KBInput.SuggestCash(0));
            // The bill the change is worked out from keeps every digit when rounded to cents.
            Assert.Equal(12345678.91m, MT.ShorterDecimal(12345678.912m));
        }

        [Fact]
        public void SplitRowsTakeOnlyItemsWithTheSameDishAndFees()
        {
            FakeShop.AddOrder(1, 3);
            var row = new SplitItem(FakeShop.AddItem(11, 1, 100, 0));

            Assert.True(row.IsEqual(FakeShop.AddItem(12, 1, 100, 3)));
            Assert.False(row.IsEqual(FakeShop.AddItem(13, 1, 100, 0, discount: AppliedFee.Create(10m))));
            Assert.False(row.IsEqual(FakeShop.AddItem(14, 1, 200, 0)));
        }
    }
}
