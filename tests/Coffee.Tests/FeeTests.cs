using System;
using System.Linq;
using System.Reflection;
using Coffee.Data;
using Xunit;

namespace Coffee.Tests
{
    /// <summary>
    /// Guards fee application: a fee adds its percentage and then its fixed part; fees of one group
    /// share a base while later groups compound; checkout applies each fee kind on its side of the
    /// extra fee or discount, and the estimation sorts the same kinds to the same sides.
    /// </summary>
    public class FeeTests
    {
        static readonly DateTime Now = DateTime.UtcNow;

        static AppliedFee Percent(FeeTypes type, uint group, decimal percent)
        {
            return AppliedFee.Create(0, group, type, type.ToString(), percent);
        }

        // HostHelper is internal to Coffee; its checkout sum reads nothing but its arguments.
        static Price CheckoutPrice(OrderData order, params OrderedItemData[] items)
        {
            MethodInfo method = typeof(OrderData).Assembly.GetType("Coffee.Common.HostHelper", true)
                .GetMethod("GetOrderCheckoutPrice", new[] { typeof(OrderData), typeof(OrderedItemData[]) });
            return (Price)method.Invoke(null, new object[] { order, items });
        }

        [Fact]
        public void AFeeAddsItsPercentageThenItsFixedPartAndSubtractingItUndoesIt()
        {
            var fee = AppliedFee.Create(10m) + AppliedFee.Create(Price.Create(5));

            Assert.Equal(115m, (Price.Create(100) + fee).Value);
            Assert.Equal(100m, decimal.Round((Price.Create(115) - fee).Value, 2));
        }

        [Fact]
        public void FeesOfOneGroupShareABaseAndLaterGroupsCompound()
        {
            var oneGroup = new[] { Percent(FeeTypes.Item, 1, 10), Percent(FeeTypes.Item, 1, 10) };
            var twoGroups = new[] { Percent(FeeTypes.Item, 2, 10), Percent(FeeTypes.Item, 1, 10) };

            Assert.Equal(120m, (Price.Create(100) + oneGroup).Value);
            Assert.Equal(121m, (Price.Create(100) + twoGroups).Value);
            Assert.Equal(100m, decimal.Round((Price.Create(121) - twoGroups).Value, 2));
            Assert.Equal(new[] { 10m, 11m }, Price.Create(100).GetFixedFees(twoGroups).Select(f => f.FixedValue.Value));
        }

        [Fact]
        public void CheckoutAppliesFeesBeforeTheExtraFeeOrDiscountAndNonFeesAfter()
        {
            var item = OrderedItemData.Create(1, 1, 1, "Latte", 1, Price.Create(100), 1, 1, OrderedItemStates.Ordered,
                new[] { Percent(FeeTypes.DrinkNonFee, 0, 50), Percent(FeeTypes.DrinkFee, 0, 10) },
                AppliedFee.Create(Price.Create(10)), null, "", Now, Now);
            var plainOrder = OrderData.Create(1, 1, 1, "", Now);
            var order = OrderData.Create(1, 1, OrderStates.Serving,
                new[] { Percent(FeeTypes.TotalNonFee, 0, 50), Percent(FeeTypes.TotalFee, 0, 10) },
                null, AppliedFee.Create(Price.Create(-20)), 1, 1, "", null, null, Now, Now);

            // (100 + 10%) + 10 extra fee, then + 50%
            Assert.Equal(180m, CheckoutPrice(plainOrder, item).Value);
            // (180 + 10%) - 20 discount, then + 50%
            Assert.Equal(267m, CheckoutPrice(order, item).Value);
        }

        [Fact]
        public void ACheckoutDiscountBeyondTheTotalIsCutBackToCancelItKeepingItsKind()
        {
            var estimation = new ExtraEstimation(Price.Create(10));
            var percent = AppliedFee.Create(-150m);
            var amount = AppliedFee.Create(Price.Create(-15));

            estimation.GetCheckoutPrice(ref percent, null);
            estimation.GetCheckoutPrice(ref amount, null);

            Assert.Equal(-100m, percent.PercentageValue);
            Assert.Equal(-10m, amount.FixedValue.Value);
        }
    }
}
