using System;

namespace Coffee.Data
{
    /// <summary>
    /// Stores the estimation of order's total price, including applied fees and discounts from multiple steps, like menu selection
    /// or order checkout.
    /// </summary>
    public class ExtraEstimation
    {
        Price totalWithFees = new Price();
        AppliedFee[] beforeExtra = new AppliedFee[0];
        AppliedFee[] afterExtra = new AppliedFee[0];
        
        /// <summary>
        /// Build up extra fee and discount estimation from a given price object. This type of fee and discounts will be considered apply
        /// before extra fees and discounts.
        /// </summary>
        /// <param name="price">A price (estimation) with potential fees and discounts, e.g. OrderItem.TotalPrice.</param>
        public ExtraEstimation(Price price)
        {
            totalWithFees = price;
        }

        /// <summary>
        /// Build up extra fee and discount estimation from a given business ordered item object. This is the same as build up from its Price property.
        /// </summary>
        /// <param name="item">A business object of Coffee.Business.OrderedItem.</param>
        public ExtraEstimation(Coffee.Business.OrderedItem item)
        {
            // A null item leaves the total as an empty Price, so the estimation still works
            // without an item.
            if (item == null) return;

            totalWithFees = item.Price;
        }

        /// <summary>
        /// Build up extra fee and discount estimation from a given business order object. This is the same as build up from its TotalPrice property.
        /// </summary>
        /// <param name="order">A business object of Coffee.Business.Order.</param>
        public ExtraEstimation(Coffee.Business.Order order)
        {
            if (order == null) return;

            // The order's total price times zero gives a zero starting total. Each item's own
            // total is then added to it in the loop below.
            totalWithFees = order.TotalPrice * 0M;
            // Items must not be null here. Only each item's Fees array is checked for null.
            for (var i = 0; i < order.Items.Length; i++)
            {
                var itemFee = order.Items[i].Fees;
                var before = new AppliedFee[0];
                var after = new AppliedFee[0];
                if (itemFee != null)
                {
                    for (int j = 0; j < itemFee.Length; j++)
                    {
                        // Only item-level before/after fees are collected. Any other fee type on
                        // an item is ignored.
                        switch (itemFee[j].Type)
                        {
                            case FeeTypes.BeforeItemExtra:
                                before += itemFee[j];
                                break;
                            case FeeTypes.AfterItemExtra:
                                after += itemFee[j];
                                break;
                        }
                    }
                }

                // Each item adds its price, its collected fees, its extra fee and its discount to
                // the running total.
                totalWithFees += (order.Items[i].Scale * order.Items[i].Price
                                  + after
                                  + (order.Items[i].ExtraFee + order.Items[i].Discount)
                                  + before);
            }

            var orderFee = ((OrderData)order).Fees;
            // A null Fees array on the order means no order-level extras.
            if (orderFee != null)
            {
                for (int i = 0; i < orderFee.Length; i++)
                {
                    switch (orderFee[i].Type)
                    {
                        case FeeTypes.BeforeExtra:
                            afterExtra += orderFee[i];
                            break;
                        case FeeTypes.AfterExtra:
                            beforeExtra += orderFee[i];
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Get checkout price from the extra estimation combining it with checkout fee and discount. Ref argument subject may be
        /// recomputed here.
        /// </summary>
        /// <param name="subject">A withcheckout AppliedFee in type of ApplyFeeTo_Item or ApplyFeeTo_Order .</param>
        /// <param name="addition">An additional withcheckout AppliedFee in type of ApplyFeeTo_Item or ApplyFeeTo_Order .</param>
        /// <returns>The price of the checkout order.</returns>
        public Price GetCheckoutPrice(ref AppliedFee subject, AppliedFee addition)
        {
            // Checkout fees are applied after the before-extras and before the after-extras.
            Price beforeTotal = this.totalWithFees + this.beforeExtra;
            Price result = beforeTotal + (subject + addition) + this.afterExtra;

            // If the total is negative, subject is recomputed so that it alone cancels everything
            // else. For example, with beforeTotal 10, addition 0, afterExtra 0 and subject -15,
            // the result is -5 and compute is -10.
            if (result < 0M)
            {
                AppliedFee compute = (AppliedFee)(Price.Create(0M, result.Currency) - this.afterExtra - (beforeTotal + addition));
                // A percentage subject stays a percentage, worked out against beforeTotal.
                // Otherwise it becomes a fixed amount.
                subject = (subject.PercentageValue != 0M ? compute.ToPercentage(beforeTotal) : compute);
            }

            return result;
        }
    }
}
