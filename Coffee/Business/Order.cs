/*
 * Wraps an order's data record in business properties and sends every order operation to named
 * services. Reads come from the wrapped Data; some of them re-read the order's free-text note by
 * line position. Changes such as accept, move, merge, split, checkout and cancel are not applied
 * locally: each packs its arguments and calls Services.Process, or its ProcessASync twin, with the
 * same service key and a false default. FinishedOrder is a separate, serialisable snapshot of a
 * completed order. Its static members page through the finished orders that the services hold.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Coffee.Common;
using Coffee.Data;
using ProtoBuf;
using Shark.Common;
using Shark.Components;
using Shark;

namespace Coffee.Business
{
    using Services = Shark.Services;
    /// <summary>
    /// OrderDataを実体とする、注文クラス
    /// </summary>
    [ProtoContract]
    [DataContract]
    public class Order :
        BusinessData<Order, OrderData>, ISecurable
    {
        /// <summary>
        /// An order on a table needs the lock of that table.
        /// </summary>
        public bool NeedsLock(int clientID)
        {
            // The order needs a lock only when it sits on a table, which means TableID is not
            // zero, and the calling client does not already hold the locks for that table. An
            // order whose TableID is 0 never needs a lock.
            return this.Data.TableID != 0 && !Coffee.Common.HostHelper.ClientHasLocks(clientID, this.Table);
        }

        /// <summary>
        /// 注文のIDを取得します
        /// </summary>
        /// <returns></returns>
        [ProtoMember(1)]
        [DataMember]
        public override ulong ID { get; protected set; }

        /// <summary>
        /// この型の代替データを取得します
        /// </summary>
        protected override OrderData DefaultData { get { return OrderData.Create(0, 0, 0, null, Coffee.Common.GlobalSettings.BeginOfTime); } }

        /// <summary>
        /// 暗黙的にOrderDataに変換する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static implicit operator OrderData(Order data)
        {
            // The conversion hands out the result of Data.Clone(), not Data itself. A null Order
            // fails here when it is dereferenced.
            return data.Data.Clone();
        }

        /// <summary>
        /// 注文項目の配列を取得します
        /// </summary>
        public OrderedItem[] Items
        {
            // Each read makes a new "Order.Items" call, and an empty array is the default.
            // IsEmpty, MarkAsProcessing and MarkAsServed all read through this property, so each
            // use fetches the items at that moment.
            get { return this.Call<OrderedItem[]>("Order.Items", new OrderedItem[0]); }
        }

        /// <summary>
        /// 適用済みの手数料の配列を取得します
        /// </summary>
        public AppliedFee[] Fees
        {
            // The current data record is the request, and an empty array is the default when the
            // service yields nothing.
            get { return Services.Process<OrderData, AppliedFee[]>("Order.Fees", new ServiceRequestInfo<OrderData>(this.Data), new AppliedFee[0]); }
        }

        /// <summary>
        /// 注文項目に手数料を加えた概算値段を取得します
        /// </summary>
        /// <param name="order"></param>
        /// <param name="allItems"></param>
        /// <param name="addingItems"></param>
        /// <returns></returns>
        public static Price GetEstimatedCheckoutPrice(Order order, OrderedItemUpdateData[] allItems, OrderingItem[] addingItems)
        {
            // The service receives the arguments as a positional array: order, allItems,
            // addingItems.
            var args = new object[] { order, allItems, addingItems };
            // The default result is the order's current CheckoutPrice, or an empty Price when no
            // order is given.
            return Services.Process<object[], Price>("Order.GetEstimatedCheckoutPrice", new ServiceRequestInfo<object[]>(args), order == null ? new Price() : order.CheckoutPrice);
        }

        /// <summary>
        /// メモを取得します
        /// </summary>
        public string NoteText
        {
            // Callers always get a string, even when no note is stored.
            get { return this.Data.NoteText ?? string.Empty; }
        }

        /// <summary>
        /// 追加手数料を取得します
        /// </summary>
        public AppliedFee ExtraFee
        {
            // A missing fee is replaced by a new AppliedFee, so callers never receive null.
            get { return this.Data.ExtraFee ?? new AppliedFee(); }
        }

        /// <summary>
        /// 割引を取得します
        /// </summary>
        public AppliedFee Discount
        {
            // A missing discount is replaced the same way, by a new AppliedFee.
            get { return this.Data.Discount ?? new AppliedFee(); }
        }

        /// <summary>
        /// 注文項目の値段の合計を取得します
        /// 注文項目が変更された際にも値は更新されます
        /// </summary>
        public Price TotalPrice
        {
            get
            {
                // A stored price is combined with Configuration.DefaultCurrency through Price's ^
                // operator before it is returned.
                var price = this.Data.TotalPrice;
                // 値が空である場合は0で表示
                return price == null ? Price.Create(0, Configuration.DefaultCurrency) : price ^ Configuration.DefaultCurrency;
            }
        }

        /// <summary>
        /// 手数料の合計が適用された値段を取得します
        /// チェックアウト時に確定されます
        /// </summary>
        public Price CheckoutPrice
        {
            get
            {
                var price = this.Data.CheckoutPrice;
                // Uses the same null-to-zero and currency handling as TotalPrice, but applied to
                // the stored checkout price.
                return price == null ? Price.Create(0, Configuration.DefaultCurrency) : price ^ Configuration.DefaultCurrency;
            }
        }

        /// <summary>
        /// 最初に受け取ったスタッフを取得します
        /// </summary>
        public Staff FirstStaff
        {
            // Resolves the staff member through Staff.Get on every read, from the ID stored in the
            // data.
            get { return Staff.Get(this.Data.FirstStaffID); }
        }

        /// <summary>
        /// 最後に受け取ったスタッフを取得します
        /// </summary>
        public Staff LastStaff
        {
            get { return Staff.Get(this.Data.LastStaffID); }
        }

        /// <summary>
        /// 最初に受け取ったスタッフのIDを取得します
        /// </summary>
        public ulong FirstStaffID
        {
            get { return this.Data.FirstStaffID; }
        }

        /// <summary>
        /// 最後に受け取ったスタッフのIDを取得します
        /// </summary>
        public ulong LastStaffID
        {
            get { return this.Data.LastStaffID; }
        }

        /// <summary>
        /// 注文のステートを取得します
        /// </summary>
        public OrderStates State { get { return this.Data.State; } }

        /// <summary>
        /// 注文の項目が存在するかどうかを判断します
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Cancelled items do not count. The order is empty when it has no items or when
                // every item is cancelled. For example, three items that are all cancelled give
                // true, and one live item among them gives false.
                foreach (var item in this.Items)
                {
                    if (!item.IsCanceled) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// オンライン配達での注文かどうかを取得します
        /// </summary>
        public bool IsOnline
        {
            // State is a flag set. This and the next two properties each test a single bit.
            get { return (this.Data.State & OrderStates.Online) > 0; }
        }

        /// <summary>
        /// 配達中かどうかを取得します
        /// </summary>
        public bool IsDelivering
        {
            get { return (this.Data.State & OrderStates.Delivering) > 0; }
        }

        /// <summary>
        /// 配達待ちかどうかを取得します
        /// </summary>
        public bool IsWaiting
        {
            get { return (this.Data.State & OrderStates.Waiting) > 0; }
        }

        /// <summary>
        /// 受け付けられた注文かどうかを習得します
        /// </summary>
        public bool IsAccepted
        {
            // Orders that are not online always count as accepted. Online orders count as accepted
            // only once the Accepted flag is set.
            get { return !this.IsOnline || (this.Data.State & OrderStates.Accepted) > 0; }
        }

        /// <summary>
        /// 配達状態を更新することが出来るかどうかを取得します
        /// </summary>
        public bool IsProcessible
        {
            // An order can be processed only while it carries neither the Waiting flag nor the
            // Delivering flag.
            get { return !this.IsWaiting && !this.IsDelivering; }
        }

        /// <summary>
        /// 配達先の連絡先の名前を返します
        /// </summary>
        public string DeliveryContactName
        {
            get
            {
                if (!this.IsOnline) return "";
                return this.Data.NoteText.Split('\n')[0];
            }
        }
        
        /// <summary>
        /// 配達先の連絡先の番号を返します
        /// </summary>
        public string DeliveryContactNumber
        {
            get
            {
                if (!this.IsOnline) return "";
                return this.Data.NoteText.Split('\n')[1];
            }
        }

        /// <summary>
        /// 配達先住所を返します
        /// </summary>
        public string DeliveryAddress
        {
            get
            {
                if (!this.IsOnline) return "";
                return this.Data.NoteText.Split('\n')[2];
            }
        }

        /// <summary>
        /// 配達完了日時を返します
        /// </summary>
        public DateTime ReservationDate
        {
            get
            {
                if (this.IsOnline)
                {
                    var dateString = this.Data.NoteText.Split('\n')[3];
                    // Splitting on '/', space and ':' turns that form into exactly five parts:
                    // day, month, year, hour, minute. An extra space adds an empty part, which
                    // makes six parts and leads to the fallback.
                    var splited = dateString.Split('/', ' ', ':');
                    int year, month, day, hour, minute;
                    // Every part must parse as an integer. Note that the year is part 2 and the
                    // day is part 0.
                    if (splited.Length == 5 &&
                         int.TryParse(splited[2], out year) &&
                         int.TryParse(splited[1], out month) &&
                         int.TryParse(splited[0], out day) &&
                         int.TryParse(splited[3], out hour) &&
                         int.TryParse(splited[4], out minute))
                    {
                        // Values that parse but are out of range, such as month 13, make the
                        // DateTime constructor throw ArgumentOutOfRangeException.
                        return new DateTime(year, month, day, hour, minute, 0);
                    }
                }
                // Orders that are not online, and notes that cannot be parsed, fall back to the
                // order's CreationTime.
                return this.CreationTime;
            }
        }

        /// <summary>
        /// 配達完了日時の文字列を返します
        /// </summary>
        public string[] ReservationDateStrings
        {
            get
            {
                if (!this.IsOnline)
                {
                    // Always returns two entries, so callers can index [0] and [1] safely.
                    return new[] { "", "" };
                }
                var dateString = this.Data.NoteText.Split('\n')[3];
                var splited = dateString.Split('/', ' ', ':');

                // Uses the same five-part check as ReservationDate. The parts are not checked to
                // be numbers here.
                if (splited.Length != 5) return new[] { "", "" };

                // Rebuilds "day/month" and "hour:minute" from the parts and drops the year. For
                // example, the parts dd, MM, yyyy, HH, mm give "dd/MM" and "HH:mm".
                return new[] 
                {
                    splited[0] + "/" + splited[1],
                    splited[3] + ":" + splited[4],
                };
            }
        }

        /// <summary>
        /// 配達の距離を返します
        /// </summary>
        public double DeliveryDistance
        {
            get
            {
                if (!this.IsOnline) return 0;
                var distance = 0d;
                double.TryParse(this.Data.NoteText.Split('\n')[4], out distance);
                return distance;
            }
        }

        /// <summary>
        /// テーブルを取得します
        /// </summary>
        public Table Table
        {
            // The order's own ID is passed to Table.Get together with its TableID.
            get { return Table.Get(this.Data.TableID, this.ID); }
        }

        /// <summary>
        /// テーブルのIDを取得します
        /// </summary>
        public ulong TableID
        {
            get { return this.Data.TableID; }
        }

        /// <summary>
        /// 注文を受け取ります
        /// </summary>
        /// <returns></returns>
        public bool Accept()
        {
            // Runs synchronously and returns false as the default result.
            return Services.Process<Order, bool>("Order.Accept", new ServiceRequestInfo<Order>(this), false);
        }

        /// <summary>
        /// 注文の受け取りを非同期的に取得します
        /// </summary>
        /// <param name="handler"></param>
        public void AcceptASync(OnSimpleResponseHandler<bool> handler = null)
        {
            // The async twin uses the same service key and default. The handler may be null.
            Services.ProcessASync<Order, bool>("Order.Accept", new ServiceRequestInfo<Order>(this), false, handler);
        }

        /// <summary>
        /// 配達を受け取ります
        /// </summary>
        /// <returns></returns>
        public bool Delivery()
        {
            return Services.Process<Order, bool>("Order.Delivery", new ServiceRequestInfo<Order>(this), false);
        }

        /// <summary>
        /// 配達の受け取りを非同期的に取得します
        /// </summary>
        /// <param name="handler"></param>
        public void DeliveryASync(OnSimpleResponseHandler<bool> handler = null)
        {
            Services.ProcessASync<Order, bool>("Order.Delivery", new ServiceRequestInfo<Order>(this), false, handler);
        }

        /// <summary>
        /// テーブルを移動します
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public bool MoveTo(Table table)
        {
            // The current table is read when the call is made and is sent as the source, followed
            // by the target.
            var args = new object[] { this, this.Table, table };
            return Services.Process<object[], bool>("Order.Move", new ServiceRequestInfo<object[]>(args), false);
        }

        /// <summary>
        /// テーブルの移動を非同期的に取得します
        /// </summary>
        /// <param name="table"></param>
        /// <param name="handler"></param>
        public void MoveToASync(Table table, OnSimpleResponseHandler<bool> handler = null)
        {
            var args = new object[] { this, this.Table, table };
            Services.ProcessASync<object[], bool>("Order.Move", new ServiceRequestInfo<object[]>(args), false, handler);
        }

        /// <summary>
        /// 二つの注文をまとめます
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool MergeTo(Order target)
        {
            // This order comes first in the array and the target second. The service relies on
            // that order.
            var args = new object[] { this, target };
            return Services.Process<object[], bool>("Order.Merge", new ServiceRequestInfo<object[]>(args), false);
        }

        /// <summary>
        /// 二つの注文を非同期的にまとめます
        /// </summary>
        /// <param name="target"></param>
        /// <param name="handler"></param>
        public void MergeToASync(Order target, OnSimpleResponseHandler<bool> handler = null)
        {
            var args = new object[] { this, target };
            Services.ProcessASync<object[], bool>("Order.Merge", new ServiceRequestInfo<object[]>(args), false, handler);
        }

        /// <summary>
        /// 指定した注文項目を指定したテーブルに分割します
        /// </summary>
        /// <param name="table"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public bool SplitTo(Table table, OrderedItem[] items)
        {
            // Sends the current table rather than the order itself, then the target table, then
            // the items to move.
            var args = new object[] { this.Table, table, items };
            return Services.Process<object[], bool>("Order.Split", new ServiceRequestInfo<object[]>(args), false);
        }

        /// <summary>
        /// 指定した注文項目を指定したテーブルに非同期的に分割します
        /// </summary>
        /// <param name="table"></param>
        /// <param name="items"></param>
        /// <param name="handler"></param>
        public void SplitToASync(Table table, OrderedItem[] items, OnSimpleResponseHandler<bool> handler = null)
        {
            var args = new object[] {this.Table, table, items};
            Services.ProcessASync<object[], bool>("Order.Split", new ServiceRequestInfo<object[]>(args), false, handler);
        }

        /// <summary>
        /// 必要な注文項目を追加します
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public bool AddItems(OrderingItem[] items)
        {
            // Goes through the OrderedItem service key, not an Order key, with this order as the
            // owner of the new items.
            var args = new object[] { this, items };
            return Services.Process<object[], bool>("OrderedItem.Add", new ServiceRequestInfo<object[]>(args), false);
        }

        /// <summary>
        /// いくつかの必要な注文項目を追加します
        /// </summary>
        /// <param name="items"></param>
        /// <param name="handler"></param>
        public void AddItemsASync(OrderingItem[] items, OnSimpleResponseHandler<bool> handler = null)
        {
            var args = new object[] { this, items };
            Services.ProcessASync<object[], bool>("OrderedItem.Add", new ServiceRequestInfo<object[]>(args), false, handler);
        }
        /// <summary>
        /// 指定された注文をチェックアウトして締め切ります
        /// </summary>
        /// <param name="print">伝票を印刷するかどうか</param>
        public bool Checkout(bool print)
        {
            // The print flag travels with the order as the second array element.
            var args = new object[] { this, print };
            return Services.Process<object[], bool>("Order.Checkout", new ServiceRequestInfo<object[]>(args), false);
        }

        /// <summary>
        /// 指定された注文をチェックアウトして非同期処理で締め切ります
        /// </summary>
        /// <param name="print">伝票を印刷するかどうか</param>
        /// <param name="handler">処理後、コールバックされるメソッドデリゲート</param>
        public void CheckoutASync(bool print, OnSimpleResponseHandler<bool> handler = null)
        {
            var args = new object[] { this, print };
            Services.ProcessASync<object[], bool>("Order.Checkout", new ServiceRequestInfo<object[]>(args), false, handler);
        }

        /// <summary>
        /// 取消済みの状態にします
        /// </summary>
        public bool Cancel()
        {
            return Services.Process<Order, bool>("Order.Cancel", new ServiceRequestInfo<Order>(this), false);
        }

        /// <summary>
        /// 取消済みの状態にします
        /// </summary>
        /// <param name="handler">処理後、コールバックされるメソッドデリゲート</param>
        public void CancelASync(OnSimpleResponseHandler<bool> handler = null)
        {
            Services.ProcessASync<Order, bool>("Order.Cancel", new ServiceRequestInfo<Order>(this), false, handler);
        }

        /// <summary>
        /// 追加手数料と割引を更新します
        /// </summary>
        /// <param name="extra"></param>
        /// <param name="discount"></param>
        /// <returns></returns>
        public bool Update(AppliedFee extra, AppliedFee discount)
        {
            var args = new object[]{this, extra, discount};
            // The fee-and-discount overload and the note overload of Update use different service
            // keys. Only the parameter types decide which one runs.
            return Services.Process<object[], bool>("Order.ExtraFee.Update", new ServiceRequestInfo<object[]>(args), false);
        }

        /// <summary>
        /// 追加手数料と割引を非同期的に更新します
        /// </summary>
        /// <param name="extra"></param>
        /// <param name="discount"></param>
        /// <param name="handler"></param>
        public void UpdateASync(AppliedFee extra, AppliedFee discount, OnSimpleResponseHandler<bool> handler = null)
        {
            var args = new object[] { this, extra, discount };
            Services.ProcessASync<object[], bool>("Order.ExtraFee.Update", new ServiceRequestInfo<object[]>(args), false, handler);
        }

        /// <summary>
        /// メモを更新します
        /// </summary>
        /// <param name="noteText"></param>
        /// <returns></returns>
        public bool Update(string noteText)
        {
            var args = new object[] { this, noteText };
            return Services.Process<object[], bool>("Order.Note.Update", new ServiceRequestInfo<object[]>(args), false);
        }

        /// <summary>
        /// メモを非同期的に更新します
        /// </summary>
        /// <param name="noteText"></param>
        /// <param name="handler"></param>
        public void UpdateASync(string noteText, OnSimpleResponseHandler<bool> handler = null)
        {
            var args = new object[] { this, noteText };
            Services.ProcessASync<object[], bool>("Order.Note.Update", new ServiceRequestInfo<object[]>(args), false, handler);
        }

        /// <summary>
        /// 注文項目の状態を準備中にします
        /// </summary>
        /// <returns></returns>
        public bool MarkAsProcessing()
        {
            // Fetches the items afresh through Items and hands the whole array, cancelled items
            // included, to OrderedItem.
            return OrderedItem.MarkAsProcessing(this.Items);
        }

        /// <summary>
        /// 注文項目の状態を非同期的に準備中にします
        /// </summary>
        /// <returns></returns>
        public void MarkAsProcessingASync(OnSimpleResponseHandler<bool> handler = null)
        {
            // The async variant takes the handler first and the items second, which reverses the
            // argument order of this method.
            OrderedItem.MarkAsProcessingASync(handler, this.Items);
        }

        /// <summary>
        /// 注文項目の状態を提供済みにします
        /// </summary>
        /// <returns></returns>
        public bool MarkAsServed()
        {
            return OrderedItem.MarkAsServed(this.Items);
        }

        /// <summary>
        /// 注文項目の状態を非同期的に提供済みにします
        /// </summary>
        /// <returns></returns>
        public void MarkAsServedASync(OnSimpleResponseHandler<bool> handler)
        {
            OrderedItem.MarkAsServedASync(handler, this.Items);
        }

        /// <summary>
        /// 注文の状態を取得します
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public static OrderStates TryGetState(ulong orderID)
        {
            // OrderStates.None is the default when the service cannot give a state.
            return Services.Process<ulong, OrderStates>("Order.GetState", new ServiceRequestInfo<ulong>(orderID), OrderStates.None);
        }

        /// <summary>
        /// 注文の状態を非同期的に取得します
        /// </summary>
        /// <param name="orderID"></param>
        /// <param name="handler"></param>
        public static void TryGetStateASync(ulong orderID, OnSimpleResponseHandler<OrderStates> handler = null)
        {
            Services.ProcessASync<ulong, OrderStates>("Order.GetState", new ServiceRequestInfo<ulong>(orderID), OrderStates.None, handler);
        }

        /// <summary>
        /// 注文を状態で絞って取得します
        /// </summary>
        /// <param name="hasStates"></param>
        /// <param name="noStates"></param>
        /// <returns></returns>
        public static Order[] GetWithStates(OrderStates hasStates, OrderStates noStates = OrderStates.None)
        {
            // Filters locally over every order that BusinessData holds, rather than calling a
            // service.
            var origin = BusinessData<Order, OrderData>.All;
            var list = new List<Order>();
            for (var i = 0; i < origin.Length; i++)
            {
                // An order matches only if it has every flag in hasStates and none in noStates.
                // For example, hasStates = Online|Waiting with noStates = Delivering keeps an
                // online waiting order and drops one that is also delivering. A hasStates of None
                // matches every order.
                if ((origin[i].State & hasStates) == hasStates
                    && (origin[i].State & noStates) == OrderStates.None)
                {
                    list.Add(origin[i]);
                }
            }
            // The result keeps the order of All and may be empty.
            return list.ToArray();
        }

        /// <summary>
        /// システム上で管理されているすべての配達待ちの注文を取得します
        /// </summary>
        public static Order[] AllWaitingAndAccepted { get { return GetWithStates(OrderStates.Waiting); } }

        /// <summary>
        /// システム上で管理されているすべての配達中の注文を取得します
        /// </summary>
        public static Order[] AllDelivering { get { return GetWithStates(OrderStates.Delivering); } }

        /// <summary>
        /// 新しいIDでOrderを初期化します
        /// </summary>
        public Order()
        {
        }
    }

    /// <summary>
    /// 完了したOrderの不変データ
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FinishedOrder
    {
        /// <summary>
        /// 注文のデータを取得します
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public OrderData Order { get; private set; }
        
        /// <summary>
        /// 注文項目のデータを取得します
        /// </summary>
        [ProtoMember(2)]
        [DataMember]
        public OrderedItemData[] Items { get; private set; }
        
        /// <summary>
        /// 適用された手数料のデータを取得します
        /// </summary>
        [ProtoMember(3)]
        [DataMember]
        public AppliedFee[] Fees { get; private set; }

        /// <summary>
        /// 人間が読み取れる名前を取得します
        /// </summary>
        [ProtoMember(4)]
        [DataMember]
        public string FriendlyName { get; private set; }

        /// <summary>
        /// 空の注文を初期化します
        /// </summary>
        private FinishedOrder()
        {

        }

        /// <summary>
        /// 注文が存在する日を取得します
        /// </summary>
        public static DateTime[] AllDays
        {
            get 
            {
                // Passes a null request, and the default result is an empty array.
                var all = Services.Process<object, DateTime[]>("Order.AllFinishedDays", new ServiceRequestInfo<object>(null), new DateTime[0]);
                // A null result is still turned into an empty array, so callers never see null.
                if (all != null)
                {
                    return all;
                }
                return new DateTime[] { };
            }
        }

        /// <summary>
        /// 指定した日に注文がいくつあるかを取得します
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        public static int Count(DateTime day)
        {
            // Zero is the default result.
            return Services.Process<DateTime, int>("Order.CountFinishedOrders", new ServiceRequestInfo<DateTime>(day), 0);
        }

        /// <summary>
        /// 指定した日付で完了した注文を取得します
        /// </summary>
        /// <param name="day"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static FinishedOrder[] Get(DateTime day, int limit, int offset)
        {
            // The service receives day, limit and offset in that order for paging.
            var args = new object[] { day, limit, offset };
            var all = Services.Process<object[], FinishedOrder[]>("Order.GetFinishedOrders", new ServiceRequestInfo<object[]>(args), new FinishedOrder[0]);
            // A null result from the service is replaced by an empty array.
            if(all != null)
            {
                return all;
            }
            return new FinishedOrder[0];
        }

        /// <summary>
        /// 伝票構成します
        /// </summary>
        public bool Reprint()
        {
            // The friendly name is the only thing sent to identify which slip to reprint.
            return Services.Process<string, bool>("Order.Reprint", new ServiceRequestInfo<string>(this.FriendlyName), false);
        }

        /// <summary>
        /// 非同期的に伝票構成します
        /// </summary>
        /// <param name="handler"></param>
        public void ReprintASync(OnSimpleResponseHandler<bool> handler = null)
        {
            Services.ProcessASync<string, bool>("Order.Reprint", new ServiceRequestInfo<string>(this.FriendlyName), false, handler);
        }

        /// <summary>
        /// 人間が読み取れる名前を返します
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns FriendlyName, which Create guarantees is not null for instances it builds.
            return this.FriendlyName;
        }

        /// <summary>
        /// Orderの情報からFinishedOrderを作成します
        /// </summary>
        /// <param name="friendlyName"></param>
        /// <param name="order"></param>
        /// <param name="items"></param>
        /// <param name="fees"></param>
        /// <returns></returns>
        public static FinishedOrder Create(string friendlyName, OrderData order, OrderedItemData[] items, AppliedFee[] fees)
        {
            // Because the constructor is private, Create is the only way to build an instance in
            // code. It returns null when the name, order or items are missing. A null fees array
            // is accepted.
            if (friendlyName == null || order == null || items == null) return null;

            // The properties have private setters, so they are filled here, and the instance
            // cannot be changed once it is returned.
            var instance = new FinishedOrder();
            instance.FriendlyName = friendlyName;
            instance.Order = order;
            instance.Items = items;
            instance.Fees = fees;
            return instance;
        }
    }
}
