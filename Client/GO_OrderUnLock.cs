/*
 * Unlock slider shown over a locked table order, with its drag pad placed at -185 on show.
 * Dragging the pad past x 185 hides the slider and unlocks the table order. It also refreshes the
 * table order's lock visual and extends its return timer. Releasing the pad short of 185 sets
 * movingBack, and Update then calls MT.VecLerp toward -185 each frame until the pad is back.
 */
using UnityEngine;

public class GO_OrderUnLock : GraphicalObject {
   public GO_TableOrder go_TableOrder;
   public Trans_OrderUnLock trans;
   public Transform dragPad;
   private bool movingBack, dragable;

   protected override void OnInit() {
      this.Trans = this.trans;
      this.trans.GO = this.trans.go = this;
      this.Rect.alpha = 0.0F;
      this.Trans.GrTransObj.SetActive(false);
      this.ContentGr.SetActive(false);
   }

   protected override void OnShow() {
      this.ContentGr.SetActive(true);
      this.Rect.alpha = 0.0F;
      MT.VecPos(this.dragPad, 1, -185);
      // dragable lets the unlock run only once per showing, and it is re-armed here.
      this.dragable = true;
      this.Trans.FindTargetTransform();
   }

   protected override void OnHide() {
      MGUI.InTransition = false;
      this.Rect.alpha = 0.0F;
   }

   protected override void OnDoneWaitTransition() {
      if (this.vState == ViewState.Hidden) {
         this.Trans.GrTransObj.SetActive(false);
         this.ContentGr.SetActive(false);
      }
   }

   protected override void OnTurnVisible() {
      MT.VecPos(this.ContentGr.transform, 2, this.trans.twPos.to.y);
      this.Rect.alpha = 1.0F;
   }

   internal void Update() {
      if (!this.movingBack) return;
      MT.VecLerp(this.dragPad, 1, -185);
      // The return ends once x is at -184 or below, and the pad is then placed exactly at -185.
      if (this.dragPad.localPosition.x <= -184) {
         MT.VecPos(this.dragPad, 1, -185);
         this.movingBack = false;
      }
   }

   public void OnDragEnd() { if (this.dragPad.localPosition.x < 185) this.movingBack = true; }

   public void OnDrag() {
      if (this.dragable && this.dragPad.localPosition.x > 185) {
         this.dragable = false;
         this.Hide();
         MT.VecPos(this.dragPad, 1, -185);
         this.go_TableOrder.ExtendTimeToBackToTableView();
         this.go_TableOrder.locked = false;
         this.go_TableOrder.layoutL.UpdateVisual_LockOrder();
      } else if (this.dragable && this.dragPad.localPosition.x <= -185) MT.VecPos(this.dragPad, 1, -185);
   }
}
