/*
 * Runs the panel that edits an order's fee, discount and note over the table-order view. Showing
 * it hides the table-order content and nulls the adapter's buffers, so the next bind reloads them
 * from the current order. Applying copies the key-box values back into the buffers and marks the
 * table order changed. After the hide transition ends, a changed table order is saved; otherwise
 * its content is shown again.
 */
using Coffee.Business;
using UnityEngine;

public class GO_EditorOrder : GraphicalObject {
   public Adapter_EditorOrder adapter;
   public Layout_EditorOrder layout;
   public Trans_EditorOrder trans;
   public GO_TableOrder go_TableOrder;

   protected override void OnInit() {
      this.Adapter = this.adapter;
      this.adapter.GO = this.adapter.go = this;
      this.Layout = this.layout;
      this.layout.GO = this.layout.go = this;
      this.Trans = this.trans;
      this.trans.GO = this.trans.go = this;
      this.Rect.alpha = 0.0F;
      this.Trans.GrTransObj.SetActive(false);
      this.ContentGr.SetActive(false);
      // Any keyboard input while the panel is shown pushes back the table order's return timer,
      // but only while that timer is non-zero.
      KBInput.OnKBInput += (s, a) => {
         if (this.vState == ViewState.Shown && this.go_TableOrder.TimeToBackToTableView != 0.0F)
            this.go_TableOrder.ExtendTimeToBackToTableView();
      };
   }

   protected override void OnShow() {
      MGUI.UIState = GUIState.EditorOrder;
      this.ContentGr.SetActive(true);
      this.Rect.alpha = 0.0F;
      this.go_TableOrder.ExtendTimeToBackToTableView();
      this.go_TableOrder.ContentGr.SetActive(false);
      // Nulling these makes Adapter_EditorOrder.OnBindData rebuild the buffers from the current
      // order instead of reusing the last edit.
      this.adapter.editFee = this.adapter.editDisc = this.adapter.bufFee = this.adapter.bufDisc = null;
      this.adapter.bufNote = this.adapter.editNote = string.Empty;
      this.Trans.FindTargetTransform();
   }

   protected override void OnHide() {
      MGUI.InTransition = false;
      this.Rect.alpha = 0.0F;
      this.go_TableOrder.ExtendTimeToBackToTableView();
   }

   protected override void OnDoneWaitTransition() {
      if (this.vState == ViewState.Hidden) {
         this.Trans.GrTransObj.SetActive(false);
         this.ContentGr.SetActive(false);
         if (this.go_TableOrder.changed)
            this.go_TableOrder.SaveOrderEdit();
         else {
            this.go_TableOrder.ContentGr.SetActive(true);
            MGUI.UIStatesList.Remove(GUIState.EditorItem);
         }
      }
   }

   protected override void OnTurnVisible() { this.Rect.alpha = 1.0F; }

   public void DeselectKeyBox() {
      this.layout.kbBoxDisc.Selection(false);
      this.layout.kbBoxFee.Selection(false);
      this.layout.kbBoxNote.Selection(false);
      if (MGUI.KeyBoardVisible) MGUI.UICloseKeyBoard();
   }

   public void CloseOrCloseKeyBoard() {
      this.DeselectKeyBox();
      MGUI.UIGoBack();
   }

   public void DeleteOrder() {
      this.DeselectKeyBox();
      if (!MCheck.CanDelete) return;
      MGUI.Toast(ToastType.Overide, 1, Localization.Get("Tst-DeleteOrder"));
      // The cancel runs 0.3 s later, and the IsInvoking check keeps repeated taps from queuing it
      // twice.
      if (!this.IsInvoking("DoDeleteOrder")) this.Invoke("DoDeleteOrder", 0.3F);
   }

   private void DoDeleteOrder() {
      if (MGUI.CurOrder.Cancel()) {
         // On a successful cancel, going back is flagged to continue until the table view.
         MGUI.BackUntilTable = true;
         MGUI.UIGoBack();
         MGUI.UIGoBackCallBack();
      } else
         MGUI.Toast(ToastType.Overide, 2, Localization.Get("Tst-DeleteFailed"));
   }

   public void ApplyEditOrder() {
      if (!MCheck.CanEditOrder) return;
      this.DeselectKeyBox();
      this.adapter.bufFee = this.layout.kbBoxFee.valAF.Clone();
      this.adapter.bufDisc = this.layout.kbBoxDisc.valAF.Clone();
      this.adapter.bufNote = this.layout.kbBoxNote.valNote;
      // Unlike a delete, applying goes back only to the table order, and OnDoneWaitTransition then
      // saves it because changed is set.
      MGUI.BackUntilTable = false;
      this.go_TableOrder.changed = true;
      this.Hide();
   }
}
