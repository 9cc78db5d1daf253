using System;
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
        static OrderedItemUpdateData[] Unchanged(Order order)
        {
            return order.Items.Select(i => new OrderedItemUpdateData(i, i.ExtraFee, i.Discount)).ToArray();
        }

        readonly ShopFixture shop;

        public JobTests(ShopFixture shop)
        {
            this.shop = shop;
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
        }

        [Fact]
        public void OrderingCreatesTheOrderAddsAndCancelsItemsAndTheTotalsAgree()
        {
            var table = Table("T1");
            Assert.True(table.Lock());
            Assert.True(table.AddItems(new[] { Item("Espresso").ToOrderingItem(null, null, 2, "No ice") }));
            var order = table.Order;
            Assert.NotNull(order);
            var adding = new[] { Item("Bánh mì").ToOrderingItem(null, null, 1, null), Item("Cookies by weight").ToOrderingItem(null, null, 0.25m, null) };
            var estimate = Order.GetEstimatedCheckoutPrice(order, Unchanged(order), adding);
            Assert.True(table.AddItems(adding));
            Assert.Equal(3, order.Items.Length);
            Assert.Equal(estimate.Value, order.CheckoutPrice.Value);
            Assert.Equal(2 * 25000 + 20000 + 50000, order.TotalPrice.Value);

            var espresso = order.Items.Single(i => i.Name == "Espresso");
            Assert.Equal("No Ice", espresso.NoteText);
            Assert.True(espresso.UpdateNote("Ít đường"));
            Assert.True(espresso.UpdateFee(AppliedFee.Create(10), null));
            Assert.True(order.Update(null, AppliedFee.Create(-10)));
            Assert.True(order.Update("Birthday"));
            Assert.True(order.Items.Single(i => i.Name == "Bánh mì").Cancel());

            Assert.Equal(2, order.Items.Length);
            Assert.Equal("Birthday", order.NoteText);
            Assert.Equal(order.CheckoutPrice.Value, Order.GetEstimatedCheckoutPrice(order, Unchanged(order), new OrderingItem[0]).Value);
            Assert.Equal(order.CheckoutPrice.Value, order.TotalPrice.Value + order.Fees.Sum(f => f.FixedValue.Value));
            Assert.True(table.Unlock());
        }
    }
}
