/*
 * Wraps one item of an order. Each read-only property pulls the item's record through Data, so
 * every read is a fresh "Data.Get" lookup, and values read one after another may come from
 * different fetches. State flags are tested with bit masks, and related objects are resolved by ID
 * through their own Get methods. Changes go out as service requests. Each has a blocking form
 * whose fallback result is false and an ASync form that takes an optional handler, and the
 * single-item instance methods wrap the call in a one-element batch.
 */
using Coffee.Common;
using Coffee.Data;
using Shark;
using System.Runtime.Serialization;
using ProtoBuf;
using Shark.Components;

namespace Coffee.Business
{
    using Services = Shark.Services;
	[ProtoContract]
	[DataContract]
	public class OrderedItem: BusinessData<OrderedItem, OrderedItemData>
	{
		[ProtoMember(1)]
		[DataMember]
		public override ulong ID { get; protected set; }

		/// <summary>
		/// Placeholder record used when no stored one is found; its arguments are zeros, an empty
		/// string, nulls, the flagless default state and an empty fee array, with BeginOfTime for
		/// the last two.
		/// </summary>
		protected override OrderedItemData DefaultData
		{
			get
			{
				return OrderedItemData.Create(0,
					0,
					0,
					string.Empty,
					0,
					null,
					0,
					0,
					default(OrderedItemStates),
					new AppliedFee[0],
					null,
					null,
					null,
					GlobalSettings.BeginOfTime,
					GlobalSettings.BeginOfTime);
			}
		}

		public bool IsCanceled
		{
			// Each flag test masks State with one flag, so other flags set alongside it do not
			// change the result.
			get { return (Data.State & OrderedItemStates.Canceled) == OrderedItemStates.Canceled; }
		}

		public bool IsProccessing
		{
			get { return (Data.State & OrderedItemStates.Processing) == OrderedItemStates.Processing; }
		}

		public bool IsOnline
		{
			get { return (Data.State & OrderedItemStates.Sent) == OrderedItemStates.Sent; }
		}

		public bool IsServed
		{
			get { return (Data.State & OrderedItemStates.Served) == OrderedItemStates.Served; }
		}

		public string Name
		{
			get { return Data.Name; }
		}

		public OrderedItemStates State
		{
			get { return Data.State; }
		}

		/// <summary>
		/// With several flags, e.g. Canceled | Served, this is true only if both are set; an empty
		/// mask is always true.
		/// </summary>
		public bool HasAllStates(OrderedItemStates states)
		{
			return (State & states) == states;
		}

		/// <summary>
		/// True if any requested flag is set; for an empty mask the result is false, unlike
		/// HasAllStates.
		/// </summary>
		public bool HasAnyState(OrderedItemStates states)
		{
			return (State & states) > 0;
		}

		/// <summary>
		/// Substitutes a new empty AppliedFee for a null record value, so callers such as
		/// CheckoutPrice never get null.
		/// </summary>
		public AppliedFee ExtraFee
		{
			get
			{
				if (Data.ExtraFee != null)
					return Data.ExtraFee;
				return new AppliedFee();
			}
		}

		public AppliedFee Discount
		{
			get
			{
				if (Data.Discount != null)
					return Data.Discount;
				return new AppliedFee();
			}
		}

		public decimal Scale
		{
			get { return Data.Scale; }
		}

		/// <summary>
		/// Fees and Notes likewise return an empty array instead of null.
		/// </summary>
		public AppliedFee[] Fees
		{
			get
			{
				var fees = Data.Fees;
				if (fees != null)
					return fees;
				return new AppliedFee[0];
			}
		}

		public string[] Notes
		{
			get
			{
				var parts = Data.Notes;
				if (parts != null)
					return parts;
				return new string[0];
			}
		}

		public string NoteText
		{
			get { return Data.NoteText; }
		}

		/// <summary>
		/// Resolves the related order by its stored ID on every read; no object is cached.
		/// </summary>
		public Order Order
		{
			get { return Order.Get(Data.OrderID); }
		}

		public MenuItem MenuItem
		{
			get { return MenuItem.Get(Data.MenuItemID); }
		}

		public ulong MenuItemID
		{
			get { return Data.MenuItemID; }
		}

		public Staff FirstStaff
		{
			get { return Staff.Get(Data.FirstStaffID); }
		}

		public Staff LastStaff
		{
			get { return Staff.Get(Data.LastStaffID); }
		}

		public ulong FirstStaffID
		{
			get { return Data.FirstStaffID; }
		}

		public ulong LastStaffID
		{
			get { return Data.LastStaffID; }
		}

		/// <summary>
		/// A null order gives an empty array; otherwise the order's own Items are returned.
		/// </summary>
		public static OrderedItem[] Get(Order order)
		{
			if (order == null)
				return new OrderedItem[0];

			return order.Items;
		}

		/// <summary>
		/// Packs each entry as a row {Item, NoteText}, so one "OrderedItem.Note.Update" request
		/// carries the whole batch; an empty call sends zero rows.
		/// </summary>
		public static bool UpdateNote(params OrderedItemUpdateData[] data)
		{
			var tmp = new object[data.Length][];
			for (var i = 0; i < data.Length; i++)
			{
				tmp[i] = new object[] {data[i].Item, data[i].NoteText};
			}

			return Services.Process<object[][], bool>("OrderedItem.Note.Update", new ServiceRequestInfo<object[][]>(tmp), false);
		}

		/// <summary>
		/// Builds the same rows as UpdateNote and sends them with ProcessASync; the result goes to
		/// handler, which the params overload passes as null.
		/// </summary>
		public static void UpdateNoteASync(OrderedItemUpdateData[] data, OnSimpleResponseHandler<bool> handler)
		{
			var tmp = new object[data.Length][];
			for (var i = 0; i < data.Length; i++)
			{
				tmp[i] = new object[] { data[i].Item, data[i].NoteText };
			}

			Services.ProcessASync<object[][], bool>("OrderedItem.Note.Update", new ServiceRequestInfo<object[][]>(tmp), false, handler);
		}

		public static void UpdateNoteASync(params OrderedItemUpdateData[] data)
		{
			UpdateNoteASync(data, null);
		}

		/// <summary>
		/// Instance form: a one-entry batch for this item.
		/// </summary>
		public bool UpdateNote(string noteText)
		{
			return UpdateNote(new OrderedItemUpdateData(this, noteText));
		}

		public void UpdateNoteASync(string noteText, OnSimpleResponseHandler<bool> handler = null)
		{
			UpdateNoteASync(new[] { new OrderedItemUpdateData(this, noteText) }, handler);
		}

		/// <summary>
		/// Sends a request with no payload and yields 0 when the service gives its fallback.
		/// </summary>
		public static decimal DoScale()
		{
			return Services.Process<string, decimal>("OrderedItem.Scale", new ServiceRequestInfo<string>(null), 0);
		}

		/// <summary>
		/// Rows are {Item, Scale}; the note and fee fields of each entry are not sent.
		/// </summary>
		public static bool UpdateScale(params OrderedItemUpdateData[] data)
		{
			var tmp = new object[data.Length][];
			for (var i = 0; i < data.Length; i++)
			{
				tmp[i] = new object[] {data[i].Item, data[i].Scale};
			}

			return Services.Process<object[][], bool>("OrderedItem.Scale.Update", new ServiceRequestInfo<object[][]>(tmp), false);
		}

		public static void UpdateScaleASync(OrderedItemUpdateData[] data, OnSimpleResponseHandler<bool> handler)
		{
			var tmp = new object[data.Length][];
			for (var i = 0; i < data.Length; i++)
			{
				tmp[i] = new object[] { data[i].Item, data[i].Scale };
			}

			Services.ProcessASync<object[][], bool>("OrderedItem.Scale.Update", new ServiceRequestInfo<object[][]>(tmp), false, handler);
		}

		/// <summary>
		/// Rows are {Item, ExtraFee, Discount} and go to "OrderedItem.ExtraFee.Update", so the
		/// discount is set by the same request.
		/// </summary>
		public static bool UpdateFee(params OrderedItemUpdateData[] data)
		{
			var tmp = new object[data.Length][];
			for (var i = 0; i < data.Length; i++)
			{
				tmp[i] = new object[] {data[i].Item, data[i].ExtraFee, data[i].Discount};
			}

			return Services.Process<object[][], bool>("OrderedItem.ExtraFee.Update", new ServiceRequestInfo<object[][]>(tmp), false);
		}

		public static void UpdateFeeASync(OrderedItemUpdateData[] data, OnSimpleResponseHandler<bool> handler)
		{
			var tmp = new object[data.Length][];
			for (var i = 0; i < data.Length; i++)
			{
				tmp[i] = new object[] { data[i].Item, data[i].ExtraFee, data[i].Discount };
			}

			Services.ProcessASync<object[][], bool>("OrderedItem.ExtraFee.Update", new ServiceRequestInfo<object[][]>(tmp), false, handler);
		}

		public static void UpdateFeeASync(params OrderedItemUpdateData[] data)
		{
			UpdateFeeASync(data, null);
		}

		public bool UpdateFee(AppliedFee extraFee, AppliedFee discount)
		{
			return UpdateFee(new OrderedItemUpdateData(this, extraFee, discount));
		}

		public void UpdateFeeASync(AppliedFee extraFee, AppliedFee discount, OnSimpleResponseHandler<bool> handler = null)
		{
			UpdateFeeASync(new[] { new OrderedItemUpdateData(this, extraFee, discount) }, handler);
		}

		/// <summary>
		/// Unlike the update methods, the item array itself is the request payload, with no row
		/// packing.
		/// </summary>
		public static bool Cancel(params OrderedItem[] items)
		{
			return Services.Process<OrderedItem[], bool>("OrderedItem.Cancel", new ServiceRequestInfo<OrderedItem[]>(items), false);
		}

		public static void CancelASync(OrderedItem[] items, OnSimpleResponseHandler<bool> handler)
		{
			Services.ProcessASync<OrderedItem[], bool>("OrderedItem.Cancel", new ServiceRequestInfo<OrderedItem[]>(items), false, handler);
		}

		public static void CancelASync(params OrderedItem[] items)
		{
			CancelASync(items, null);
		}

		public bool Cancel()
		{
			return Cancel(this);
		}

		public void CancelASync(OnSimpleResponseHandler<bool> handler = null)
		{
			CancelASync(new OrderedItem[] {this}, handler);
		}

		public bool Process()
		{
			return MarkAsProcessing(this);
		}

		public void ProcessASync(OnSimpleResponseHandler<bool> handler = null)
		{
			MarkAsProcessingASync(handler, this);
		}

		/// <summary>
		/// Sends {items, Processing} to "OrderedItem.State.Add"; MarkAsServed uses the same service
		/// and differs only in the flag.
		/// </summary>
		public static bool MarkAsProcessing(params OrderedItem[] items)
		{
			return Services.Process<object[], bool>("OrderedItem.State.Add",
				new ServiceRequestInfo<object[]>(new object[] {items, OrderedItemStates.Processing}),
				false);
		}

		public static void MarkAsProcessingASync(params OrderedItem[] items)
		{
			Services.ProcessASync<object[], bool>("OrderedItem.State.Add",
				new ServiceRequestInfo<object[]>(new object[] { items, OrderedItemStates.Processing }),
				false,
				null);
		}

		/// <summary>
		/// The handler comes first because a params array must be the last parameter.
		/// </summary>
		public static void MarkAsProcessingASync(OnSimpleResponseHandler<bool> handler, params OrderedItem[] items)
		{
			Services.ProcessASync<object[], bool>("OrderedItem.State.Add",
				new ServiceRequestInfo<object[]>(new object[] { items, OrderedItemStates.Processing }),
				false,
				handler);
		}

		/// <summary>
		/// Serve and ServeASync mirror Process and ProcessASync, using the Served flag.
		/// </summary>
		public bool Serve()
		{
			return MarkAsServed(this);
		}

		public void ServeASync(OnSimpleResponseHandler<bool> handler = null)
		{
			MarkAsServedASync(handler, this);
		}

		public static bool MarkAsServed(params OrderedItem[] items)
		{
			return Services.Process<object[], bool>("OrderedItem.State.Add",
				new ServiceRequestInfo<object[]>(new object[] {items, OrderedItemStates.Served}),
				false);
		}

		public static void MarkAsServedASync(params OrderedItem[] items)
		{
			Services.ProcessASync<object[], bool>("OrderedItem.State.Add",
				new ServiceRequestInfo<object[]>(new object[] { items, OrderedItemStates.Served }),
				false,
				null);
		}

		public static void MarkAsServedASync(OnSimpleResponseHandler<bool> handler, params OrderedItem[] items)
		{
			Services.ProcessASync<object[], bool>("OrderedItem.State.Add",
				new ServiceRequestInfo<object[]>(new object[] { items, OrderedItemStates.Served }),
				false,
				handler);
		}

		public Price Price
		{
			get { return Data.Price; }
		}

		public Price CheckoutPrice
		{
			// ExtraFee and Discount are combined first, and the sum is added to Price multiplied
			// by Scale; each of these values comes from its own Data lookup.
			get { return Scale*Price + (ExtraFee + Discount); }
		}

		/// <summary>
		/// On the fallback path this returns default(OrderedItemStates), the value with no bits
		/// set, so no flag reads as set.
		/// </summary>
		public static OrderedItemStates TryGetState(ulong itemID)
		{
			return Services.Process<ulong, OrderedItemStates>("OrderedItem.GetState",
				new ServiceRequestInfo<ulong>(itemID),
				default(OrderedItemStates));
		}

		/// <summary>
		/// Sends the same request as TryGetState; the state arrives through handler.
		/// </summary>
		public static void TryGetStateASync(ulong itemID, OnSimpleResponseHandler<OrderedItemStates> handler=null)
		{
			Services.ProcessASync<ulong, OrderedItemStates>("OrderedItem.GetState",
				new ServiceRequestInfo<ulong>(itemID),
				default(OrderedItemStates),
				handler);
		}
	}
}
