/*
 * Changes an order's extra fee and discount. The client handler unpacks an object array into an
 * update request and sends it to the host. Holding the table, order and staff locks, the host
 * handler checks the order, the staff permission and the client's table lock. It then stores the
 * new fees, recomputes the checkout price, logs the old and new totals, and queues both for
 * synchronization before updating local data.
 */
using System;
using Coffee.Common;
using Coffee.Data;
using Coffee.Business;
using Coffee.Synchronization;
using Coffee.Networking;
using Shark.Components;

namespace Coffee.Services
{
	public class OrderExtraFeeUpdateHandler : ServiceHandler<object[], Boolean>
	{
        protected override bool Process(ServiceRequestInfo<object[]> info)
        {
	        // Elements are expected in this order: order, extra fee, discount. A different type at
	        // any position throws InvalidCastException.
	        OrderExtraFeeUpdateData data = new OrderExtraFeeUpdateData((Business.Order)info.Data[0], (AppliedFee)info.Data[1], (AppliedFee)info.Data[2]);

            OrderData order = Client.Request<OrderExtraFeeUpdateData, OrderData>("Host.UpdateOrderExtraFee", data);

			if (order != null && !Host.Started)
			{
				DataHelper<OrderData>.Update(order);
			}

			return order != null;
        }
	}

    public class HostUpdateOrderExtraFeeHandler : CoffeePrivateLanServiceHandler<OrderExtraFeeUpdateData, OrderData>
    {
        protected override OrderData Process(Business.Staff staff, Int32 client, OrderExtraFeeUpdateData data)
        {
            if (!Synchronizer.Ready)
            {
                return null;
            }

            lock (DataHelper<TableData>.Locker)
            {
                lock (DataHelper<OrderData>.Locker)
                {
                    lock (DataHelper<StaffData>.Locker)
                    {
                        // Fees cannot change on orders that have no table, are unavailable, or are
                        // already in checkout.
                        if (data.Order == null || data.Order.TableID == 0 || !data.Order.Available || (data.Order.State & OrderStates.Checkout) > 0)
                        {
                            return null;
                        }

                        // Online orders need the pad-acceptance permission instead of the general
                        // modify permission.
                        if (data.Order.IsOnline)
                        {
                            if (!staff.IsAny(StaffPermissions.AcceptOnlineOrderViaPad))
                            {
                                return null;
                            }
                        }
                        else
                        {
                            if (!staff.IsAny(StaffPermissions.ModifyOrder))
                            {
                                return null;
                            }
                        }

			            // Captured before any change so the log can show the previous combined
			            // fee.
			            AppliedFee oldFee = new AppliedFee() + data.Order.ExtraFee + data.Order.Discount;
			            Table table = data.Order.Table;

			            // The requesting client must already hold the lock on the order's table.
			            if (!client.HasLocks(table))
			            {
				            return null;
			            }

                        OrderData newOrder = IndexedCache<OrderData>.GetClone(data.Order.ID);

                        newOrder.State |= OrderStates.ExtraFeeUpdated;
                        newOrder.LastStaffID = staff.ID;
                        newOrder.LastUpdate = Time.UtcNow;

						// With free extra and discount allowed, the extra keeps only its positive
						// part and the discount only its negative part, each independently.
						// Otherwise the two are combined first and the combined fee's positive and
						// negative parts are stored. Both are cleared when the combination is
						// null.
						if (Configuration.Data.AllowFreeExtraAndDiscount)
						{
							newOrder.ExtraFee = data.Extra == null ? null : data.Extra.PositiveFee;
							newOrder.Discount = data.Discount == null ? null : data.Discount.NegativeFee;
						}
						else
						{
							AppliedFee fee = data.Extra + data.Discount;

							newOrder.ExtraFee = fee == null ? null : fee.PositiveFee;
							newOrder.Discount = fee == null ? null : fee.NegativeFee;
						}

			            AppliedFee newFee = new AppliedFee() + newOrder.ExtraFee + newOrder.Discount;

                        // Computed from newOrder only after the fees are set, so the price
                        // reflects them.
                        newOrder.CheckoutPrice = HostHelper.GetOrderCheckoutPrice(newOrder) ^ Configuration.DefaultCurrency;
						OrderLog newLog = OrderLog.Create(newOrder, OrderActions.ExtraFeeUpdated, ((String)oldFee) + " -> " + ((String)newFee));

                        if (!Synchronizer.Queue(new UpdateOrdersInstruction(newOrder), new AddOrderLogsInstruction(newLog)))
                        {
                            return null;
                        }

						DataHelper<OrderData>.Update(newOrder);

                        return newOrder;
                    }
                }
            }
        }
    }
}
