/*
 * Replaces an order's note text. The client handler builds the request from info.Data[0] (the
 * order) and info.Data[1] (the text) and applies the returned order when this device is not the
 * host. The host handler requires a ready synchronizer, valid data, management permission, the
 * caller's lock on a real table and an order that is not online. It then queues the change with a
 * log and updates local data.
 */
using System.Collections.Generic;
using Shark;
using Shark.Networking;
using Shark.Common;
using Shark.Components;
using ProtoBuf;
using Coffee.Printing;
using Coffee.Business;
using Coffee.Data;
using Coffee.Printing;
using Coffee.Common;
using Coffee.Networking;
using Coffee.Synchronization;

namespace Coffee.Services
{
	public class OrderNoteUpdateHandler : ServiceHandler<object[], bool>
	{
		protected override bool Process(ServiceRequestInfo<object[]> info)
		{
			OrderNoteUpdateData data = new OrderNoteUpdateData((Order)info.Data[0], (string)info.Data[1]);
			if(!data.IsValid)
				return false;

			OrderData result = Client.Request<OrderNoteUpdateData, OrderData>("Host.UpdateOrderNotes", data);
			
			if(result != null && !Host.Started)
				DataHelper<OrderData>.Update(result);

			return result != null;
		}
	}

	public class HostUpdateOrderNotesHandler : CoffeePrivateLanServiceHandler<OrderNoteUpdateData, OrderData>
	{
		protected override OrderData Process(Business.Staff staff, int client, OrderNoteUpdateData data)
		{
			lock(DataHelper<TableData>.Locker)
			lock(DataHelper<OrderData>.Locker)
			lock(DataHelper<OrderedItemData>.Locker)
			lock(DataHelper<StaffData>.Locker)
			{
				// must be online and valid order data object
				if(!Synchronizer.Ready || !data.IsValid || !staff.IsAny(StaffPermissions.MANAGEMENT) || !client.HasLocks(data.Order.Table) || data.Order.TableID == 0)
					return null;

				// the order must not be online
				if(data.Order.IsOnline)
					return null;

				// update data
				OrderData orderData = IndexedCache<OrderData>.GetClone(data.Order.ID);
				// Online orders are refused above; their notes hold the customer details that
				// OnlineOrder writes.
				orderData.NoteText = data.NoteText;
				orderData.LastStaffID = staff.ID;
				orderData.LastUpdate = Time.UtcNow;

				// The log records only the old and new lengths: replacing a 12-character note with
				// null logs "12 -> 0".
				if(!Synchronizer.Queue
					(
						new UpdateOrdersInstruction(null, orderData),
						new AddOrderLogsInstruction(OrderLog.Create(orderData, OrderActions.NoteUpdated, (data.Order.NoteText == null ? 0 : data.Order.NoteText.Length) + " -> " + (orderData.NoteText == null ? 0 : orderData.NoteText.Length)))
					)
				)
					return null;

				DataHelper<OrderData>.Update(orderData);

				return orderData;
			}
		}
	}
}
