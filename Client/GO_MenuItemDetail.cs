/*
 * Shows a detail panel for a menu item entity with the same lifecycle as the other panels. On show
 * the content is activated and the transition target is found. Alpha stays at zero until the
 * transition turns the panel visible, and the content and transition object are deactivated only
 * once the panel is hidden.
 */
using Coffee.Business;
using UnityEngine;

public class GO_MenuItemDetail : GraphicalObject {
   public Adapter_MenuItemDetail adapter;
   public Layout_MenuItemDetail layout;
   public Trans_MenuItemDetail trans;
   public EntityMenu entityMenu;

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
   }

   protected override void OnShow() {
      MGUI.UIState = GUIState.ViewMenuItemDetail;
      this.ContentGr.SetActive(true);
      this.Rect.alpha = 0.0F;
      this.Trans.FindTargetTransform();
   }

   protected override void OnHide() {
      MGUI.InTransition = false;
      this.Rect.alpha = 0.0F;
   }

   protected override void OnDoneWaitTransition() {
      // Deactivation waits for the end of the hide transition, so the panel stays drawn while it
      // animates out.
      if (this.vState == ViewState.Hidden) {
         this.Trans.GrTransObj.SetActive(false);
         this.ContentGr.SetActive(false);
      }
   }

   protected override void OnTurnVisible() { this.Rect.alpha = 1.0F; }
}
