/*
 * Estimates an order's checkout price without changing anything. New items are priced at their
 * current menu price with the item fees in force now. Existing items are priced with their own
 * stored fees plus the requested extra fee and discount. Order-level extra fees and discounts are
 * then applied to the running total. A null order means a new order: zero order fee and discount,
 * the default currency, and the order fees in force now.
 */
using System;
using System.Linq;
using Coffee.Business;
using Coffee.Common;
using Coffee.Data;
using Shark.Components;

namespace Coffee.Services
{
    public class OrderGetEstimatedCheckoutPriceHandler : ServiceHandler<object[], Price>
    {
        protected override Price Process(ServiceRequestInfo<object[]> info)
        {
            // Data layout: [0] the Order or null, [1] item updates or null, [2] items being added
            // or null.
            var order = (Order)info.Data[0];
            var items = (OrderedItemUpdateData[])info.Data[1];
            var addingItems = (OrderingItem[])info.Data[2];
            AppliedFee orderExtraFee;
            AppliedFee orderDiscount;
            CurrencyData currency;
            AppliedFee[] orderFees;

            if (order != null)
            {
                orderExtraFee = order.ExtraFee;
                orderDiscount = order.Discount;
                currency = order.CheckoutPrice.Currency;
                // Order fees come from the cached OrderData for that ID, not from the Order object
                // passed in.
                orderFees = Cache<ulong, OrderData>.Get(order.ID).Fees;
            }
            else
            {
                orderExtraFee = AppliedFee.Create(0);
                orderDiscount = AppliedFee.Create(0);
                currency = Configuration.DefaultCurrency;
                // Fees are looked up at local time, which is UTC shifted by TimeZoneOffset hours.
                // With an offset of 7, a request at 10:00 UTC uses the fees in force at 17:00.
                orderFees = HostHelper.GetApplyingFeesAt(Time.UtcNow.AddHours(Configuration.Data.TimeZoneOffset), FeeTypes.Order);
            }

            // Null arrays become empty ones, so the loops below simply run zero times.
            if (items == null)
            {
                items = new OrderedItemUpdateData[0];
            }

            if (addingItems == null)
            {
                addingItems = new OrderingItem[0];
            }

            var itemFees = HostHelper.GetApplyingFeesAt(Time.UtcNow.AddHours(Configuration.Data.TimeZoneOffset), FeeTypes.Item);
            var itemExtraFees = new AppliedFee[] { };
            var itemDiscounts = new AppliedFee[] { };

            // Only Discount and ExtraFee fees are kept. Any other fee type returned here is
            // ignored.
            for (var i = 0; i < itemFees.Length; i++)
            {
                switch (itemFees[i].Type)
                {
                    case FeeTypes.Discount:
                        itemDiscounts += itemFees[i];
                        break;
                    case FeeTypes.ExtraFee:
                        itemExtraFees += itemFees[i];
                        break;
                }
            }

            var result = Price.Create(0, currency);

            for (var i = 0; i < addingItems.Length; i++)
            {
                // Menu items that cannot be found add nothing to the estimate.
                var menuItem = MenuItem.Get(addingItems[i].MenuItemID);

                if (menuItem != null)
                {
                    // Terms are added left to right: scaled price, then current item extra fees,
                    // then the item's own extra fee and discount, then current item discounts.
                    result += addingItems[i].Scale * menuItem.Price + itemExtraFees +
                        (addingItems[i].ExtraFee + addingItems[i].Discount) + itemDiscounts;
                }
            }

            for (var i = 0; i < items.Length; i++)
            {
                // Existing items use their own stored fee list, not the fees in force now, and
                // entries with a null Item are skipped.
                if (items[i].Item != null)
                {
                    var fees = items[i].Item.Fees;
                    var extraFees = new AppliedFee[] { };
                    var discounts = new AppliedFee[] { };

                    if (fees != null)
                    {
                        for (var j = 0; j < fees.Length; j++)
                        {
                            switch (fees[j].Type)
                            {
                                case FeeTypes.Discount:
                                    discounts += fees[j];
                                    break;
                                case FeeTypes.ExtraFee:
                                    extraFees += fees[j];
                                    break;
                            }
                        }
                    }

                    result += items[i].Item.Scale * items[i].Item.Price + extraFees +
                        (items[i].ExtraFee + items[i].Discount) + discounts;
                }
            }


            // The two arrays are reused for order-level fees, and only OrderDiscount and
            // OrderExtra types are collected.
            itemDiscounts = new AppliedFee[] { };
            itemExtraFees = new AppliedFee[] { };

            if (orderFees != null)
            {
                for (var i = 0; i < orderFees.Length; i++)
                {
                    switch (orderFees[i].Type)
                    {
                        case FeeTypes.OrderDiscount:
                            itemDiscounts += orderFees[i];
                            break;
                        case FeeTypes.OrderExtra:
                            itemExtraFees += orderFees[i];
                            break;
                    }
                }
            }

            // Order extra fees come first, then the order's own extra fee and discount, and order
            // discounts last.
            return result + itemExtraFees + (orderExtraFee + orderDiscount) + itemDiscounts;
        }
    }
}
