/*
 * Lays out the order editor from the current table and order. The fee and discount boxes share one
 * ExtraEstimation of the order and point at each other as counter boxes. Both are bound to the
 * adapter's edit copies, with a clone of the order's checkout price, or with the table order's
 * current price when there is no order.
 */
using Coffee.Data;
using UnityEngine;

[System.Serializable]
public class Layout_EditorOrder : Layout {
   internal GO_EditorOrder go;
   public UILabel lbName, lbDetail;
   public KBBox kbBoxNote, kbBoxFee, kbBoxDisc;

   protected override void OnDoLayout() {
      this.lbName.text = MGUI.CurTable.Name;
      ExtraEstimation exEstm = new ExtraEstimation(MGUI.CurOrder);
      this.kbBoxDisc.priceOnEditting = this.kbBoxFee.priceOnEditting = exEstm;
      this.kbBoxDisc.counterBox = this.kbBoxFee;
      this.kbBoxFee.counterBox = this.kbBoxDisc;
      if (MGUI.CurOrder != null) {
         this.kbBoxFee.BindData(this.go.adapter.editFee, MGUI.CurOrder.CheckoutPrice.Clone());
         this.kbBoxDisc.BindData(this.go.adapter.editDisc, MGUI.CurOrder.CheckoutPrice.Clone());
      } else {
         this.kbBoxFee.BindData(this.go.adapter.editFee, this.go.go_TableOrder.adapter.curPrice);
         this.kbBoxDisc.BindData(this.go.adapter.editDisc, this.go.go_TableOrder.adapter.curPrice);
      }
      // Online orders hide the note box and place fee and discount with -74 instead of 28; the
      // note is bound and the order ID label is set only offline.
      if (this.go.go_TableOrder.adapter.IsOnline) {
         this.kbBoxNote.gameObject.SetActive(false);
         MT.VecPos(this.kbBoxDisc.transform, 1, -74.0F);
         MT.VecPos(this.kbBoxFee.transform, 1, -74.0F);
      } else {
         this.kbBoxNote.gameObject.SetActive(true);
         this.kbBoxNote.BindData(this.go.adapter.editNote);
         MT.VecPos(this.kbBoxDisc.transform, 1, 28.0F);
         MT.VecPos(this.kbBoxFee.transform, 1, 28.0F);
         this.lbDetail.text = MGUI.CurOrder != null ? Localization.Get("str-OrderID") + " " + MGUI.CurOrder.ID.ToString() : string.Empty;
      }
   }

   protected override void OnReSet() {
      this.kbBoxDisc.ReSet();
      this.kbBoxFee.ReSet();
      this.kbBoxNote.ReSet();
   }
}
