/*
 * Works out which configured fees apply at a given moment and what an order costs at checkout.
 * GetApplyingFeesAt filters the cached fee definitions by type, weekday bit, month, day and hour
 * windows. The price methods gather an order's items from the item cache, optionally adding or
 * leaving out given items, and pass them to GetOrderCheckoutPrice, which sums item prices and item
 * fees, then applies the order-level fees and adjustments. GetOrderFees walks through the same
 * stages but turns each fee into a fixed amount against the running total and merges the amounts
 * by fee name for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.IO;

using System.Runtime.Serialization.Formatters.Binary;

using Coffee.Business;
using Coffee.Data;
using Shark.Common;

namespace Coffee.Common {
  partial class HostHelper {
    /// <summary>
    /// Returns a new AppliedFee for every cached fee whose type shares a bit with the requested
    /// type and whose weekday, month, day and hour windows all contain the given time. Each window
    /// bound is inclusive, and a window whose start is greater than its end wraps around.
    /// </summary>
    public static AppliedFee[] GetApplyingFeesAt(DateTime time, FeeTypes type) {
      var all = Cache<UInt64, FeeData>.Values;
      var ret = new List<AppliedFee>();
      for(int i = 0; i < all.Length; i++) {
        if((all[i].Type & type) == FeeTypes.None) continue;
        // ApplyingDays is a bit mask matched against the DOW table, so a fee that should apply on
        // Sunday needs bit 128 set.
        if(((int)all[i].ApplyingDays & DOW[time.DayOfWeek]) == 0) continue;
        // Wrapped month window: with start 11 and end 2, months 3 to 10 are skipped, while
        // November through February pass.
        if(all[i].StartMonth > all[i].EndMonth) {
          if(all[i].EndMonth < time.Month && time.Month < all[i].StartMonth) continue;
        } else {
          if(time.Month < all[i].StartMonth || all[i].EndMonth < time.Month) continue;
        }
        if(all[i].StartDay > all[i].EndDay) {
          if(all[i].EndDay < time.Day && time.Day < all[i].StartDay) continue;
        } else {
          if(time.Day < all[i].StartDay || all[i].EndDay < time.Day) continue;
        }
        // Minutes become a fraction of an hour, so 18:45 is 18.75. With start 22 and end 2, a
        // clock of 23.5 passes and 14.0 is skipped.
        var clock = time.Hour + time.Minute / 60.0;
        if(all[i].StartHour > all[i].EndHour) {
          if(all[i].EndHour < clock && clock < all[i].StartHour) continue;
        } else {
          if(clock < all[i].StartHour || all[i].EndHour < clock) continue;
        }
        ret.Add(AppliedFee.Create(all[i]));
      }
      return ret.ToArray();
    }

    /// <summary>
    /// This function will return selected + previous + extra + discount
    /// </summary>
    public static Price GetOrderCheckoutPriceWith(OrderData order, params OrderedItemData[] items) {
      OrderedItemData[] all = Cache<UInt64, OrderedItemData>.Values;
      UInt64[] selectedIDs = new UInt64[items.Length];
      List<OrderedItemData> used = new List<OrderedItemData>();
      for(int i = 0; i < selectedIDs.Length; i++) {
        used.Add(items[i]);
        selectedIDs[i] = items[i].ID;
      }
      // The given items come first and keep their given values. Cached items of the same order are
      // added only if their ID is not among them, so a passed item replaces its cached copy.
      // Passed items need not belong to the order.
      for(int i = 0; i < all.Length; i++) {
        if(all[i].OrderID == order.ID && Array.IndexOf<UInt64>(selectedIDs, all[i].ID) < 0) {
          used.Add(all[i]);
        }
      }
      return HostHelper.GetOrderCheckoutPrice(order, used.ToArray());
    }

    /// <summary>
    /// This function will return previous + extra + discount - selected
    /// </summary>
    public static Price GetOrderCheckoutPriceWithout(OrderData order, params OrderedItemData[] items) {
      OrderedItemData[] all = Cache<UInt64, OrderedItemData>.Values;
      UInt64[] selectedIDs = new UInt64[items.Length];
      for(int i = 0; i < selectedIDs.Length; i++) {
        selectedIDs[i] = items[i].ID;
      }
      var used = new List<OrderedItemData>();
      // Only cached items of this order are used, and any cached item whose ID matches a given
      // item is left out.
      for(int i = 0; i < all.Length; i++) {
        if(all[i].OrderID == order.ID && Array.IndexOf<UInt64>(selectedIDs, all[i].ID) < 0) {
          used.Add(all[i]);
        }
      }
      return HostHelper.GetOrderCheckoutPrice(order, used.ToArray());
    }

    /// <summary>
    /// With no extra items, this totals every cached item of the order.
    /// </summary>
    public static Price GetOrderCheckoutPrice(OrderData order) {
      return GetOrderCheckoutPriceWith(order, new OrderedItemData[0]);
    }

    /// <summary>
    /// For each item the sum is built in this order: scale times unit price, then DrinkFee fees,
    /// then the item's extra fee and discount, then DrinkNonFee fees. GetOrderFees follows the same
    /// order. Fees whose type matches neither case exactly are ignored.
    /// </summary>
    public static Price GetOrderCheckoutPrice(OrderData order, OrderedItemData[] items) {
      var ret = new Price();
      for(int i = 0; i < items.Length; i++) {
        var fees = items[i].Fees;
        var fixedTypeFees = new AppliedFee[0];
        var nonFixedTypeFees = new AppliedFee[0];
        if(fees != null) {
          for(int j = 0; j < fees.Length; j++) {
            switch(fees[j].Type) {
              case FeeTypes.DrinkFee: fixedTypeFees += fees[j]; break;
              case FeeTypes.DrinkNonFee: nonFixedTypeFees += fees[j]; break;
            }
          }
        }
        ret += items[i].Scale * items[i].Price + fixedTypeFees + (items[i].ExtraFee + items[i].Discount) + nonFixedTypeFees;
      }
      var orderedTotalFees = new AppliedFee[0];
      var flatTotalFees = new AppliedFee[0];
      if(order.Fees != null)
        for(int j = 0; j < order.Fees.Length; j++) {
          switch(order.Fees[j].Type) {
            case FeeTypes.TotalFee: orderedTotalFees += order.Fees[j]; break;
            case FeeTypes.TotalNonFee: flatTotalFees += order.Fees[j]; break;
          }
        }
      // Order-level fees follow the same pattern on the summed total: TotalFee fees, then the
      // order's extra fee and discount, then TotalNonFee fees.
      ret = ret + orderedTotalFees + (order.ExtraFee + order.Discount) + flatTotalFees;
      // A total of zero or below comes back as zero in the total's currency.
      return (ret > 0) ? ret : Price.Create(0, ret.Currency);
    }

    /// <summary>
    /// Returns one entry per fee name, holding its summed fixed amount across all items and the
    /// order level. Item fees are fixed against each item's running price. Order-level fees are
    /// fixed against the running sum of all items, in the same stage order as
    /// GetOrderCheckoutPrice.
    /// </summary>
    public static AppliedFee[] GetOrderFees(OrderData order, OrderedItemData[] items) {
      Dictionary<string, AppliedFee> all = new Dictionary<string, AppliedFee>();
      // Zero in the order total's currency, used as the running sum.
      Price newPrice = (order.TotalPrice * 0);

      for(int i = 0; i < items.Length; i++) {
        var fees = items[i].Fees;
        var fixedTypeFees = new AppliedFee[0];
        var nonFixedTypeFees = new AppliedFee[0];
        if(fees != null) {
          for(int j = 0; j < fees.Length; j++) {
            switch(fees[j].Type) {
              case FeeTypes.DrinkFee: fixedTypeFees += fees[j]; break;
              case FeeTypes.DrinkNonFee: nonFixedTypeFees += fees[j]; break;
            }
          }
        }

        // Order of calculating: fixed fee -> extra fee -> non fixed fee
        Price ret = items[i].Price.Clone() * items[i].Scale;
        AppliedFee[] fixedList = ret.GetFixedFees(fixedTypeFees);
        AppliedFee extraFee = new AppliedFee() + items[i].ExtraFee + items[i].Discount;
        // Rebuilt from the percentage part alone; the fixed part of the extra fee and discount is
        // added separately on the next price line.
        extraFee = AppliedFee.Create(extraFee.PercentageValue);
        for(int j = 0; j < fixedList.Length; j++) {
          // A name seen for the first time gets a zero entry, which is then updated in place, so
          // same-named fees from different items add up.
          if(!all.ContainsKey(fixedList[j].Name))
            all[fixedList[j].Name] = AppliedFee.Create(fixedList[j].Name, 0);
          all[fixedList[j].Name].FixedValue += fixedList[j].FixedValue + extraFee;
        }
        ret = ret + fixedList + extraFee + (new AppliedFee() + items[i].ExtraFee + items[i].Discount).FixedValue;

        // Non-fixed item fees are computed on the price after the fixed fees and the extra fee
        // have been added.
        fixedList = ret.GetFixedFees(nonFixedTypeFees);
        for(int j = 0; j < fixedList.Length; j++) {
          if(!all.ContainsKey(fixedList[j].Name))
            all[fixedList[j].Name] = AppliedFee.Create(fixedList[j].Name, 0);
          all[fixedList[j].Name].FixedValue += fixedList[j].FixedValue;
        }

        newPrice += ret + fixedList;
      }

      var orderedTotalFees = new AppliedFee[0];
      var flatTotalFees = new AppliedFee[0];
      if(order.Fees != null)
        for(int j = 0; j < order.Fees.Length; j++) {
          switch(order.Fees[j].Type) {
            case FeeTypes.TotalFee: orderedTotalFees += order.Fees[j]; break;
            case FeeTypes.TotalNonFee: flatTotalFees += order.Fees[j]; break;
          }
        }
      var totalFees = newPrice.GetFixedFees(orderedTotalFees);
      for(int i = 0; i < totalFees.Length; i++) {
        if(!all.ContainsKey(totalFees[i].Name))
          all[totalFees[i].Name] = AppliedFee.Create(totalFees[i].Name, 0);
        all[totalFees[i].Name].FixedValue += totalFees[i].FixedValue;
      }

      newPrice += totalFees;
      AppliedFee fee = new AppliedFee() + order.ExtraFee + order.Discount;
      // The order's extra fee and discount become one fixed amount against the running total. A
      // positive amount is labelled as an extra fee and a negative one as a discount, and the
      // label includes the percentage it represents.
      AppliedFee paddingFee = fee.ToFixed(newPrice);
      if(paddingFee.FixedValue != 0) {
        string name = Language.Get(paddingFee.FixedValue > 0 ? "print-label-order-extra-fee" : "print-label-order-discount") + " (" + (string)fee.ToPercentage(newPrice) + ")";
        if(!all.ContainsKey(name)) {
          paddingFee.Name = name;
          all[name] = paddingFee;
        } else {
          all[name].FixedValue += paddingFee.FixedValue;
        }
        newPrice += paddingFee;
      }

      // Flat total fees are computed last, on a total that already includes the padding fee.
      totalFees = newPrice.GetFixedFees(flatTotalFees);
      for(int i = 0; i < totalFees.Length; i++) {
        if(!all.ContainsKey(totalFees[i].Name))
          all[totalFees[i].Name] = AppliedFee.Create(totalFees[i].Name, 0);
        all[totalFees[i].Name].FixedValue += totalFees[i].FixedValue;
      }

      AppliedFee[] retList = new AppliedFee[all.Count];
      all.Values.CopyTo(retList, 0);
      return retList;
    }
  }
}
