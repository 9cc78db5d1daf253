/*
 * Panel that takes a password and logs the shop out of the server, hiding the app settings content
 * while it is open. A log-out request makes the panel transparent, shows a toast and runs
 * ExecuteShopLogOut 0.32 s later. On success it closes this panel, the settings and the action
 * view, clears the UI state list and shows the shop login input. On failure it restores the panel
 * and shows a failure toast.
 */
using Coffee.Business;
using UnityEngine;

public class GO_ShopLogOut : GraphicalObject {
   public Operator op;
   public GO_Action goAction;
   public GO_AppSettings goAppSettings;
   public Layout_ShopLogOut layout;
   public Trans_ShopLogOut trans;
   public KBBox kbBoxPass;

   protected override void OnInit() {
      this.Layout = this.layout;
      this.layout.GO = this.layout.go = this;
      this.Trans = this.trans;
      this.trans.GO = this.trans.go = this;
      this.Rect.alpha = 0.0F;
      this.Trans.GrTransObj.SetActive(false);
      this.ContentGr.SetActive(false);
   }

   protected override void OnShow() {
      MGUI.UIState = GUIState.ShopLogOut;
      this.goAppSettings.ContentGr.SetActive(false);
      this.ContentGr.SetActive(true);
      this.Rect.alpha = 0.0F;
      this.Trans.FindTargetTransform();
   }

   protected override void OnHide() {
      // The password box is reset on every hide, so a typed password is not left for the next
      // opening.
      this.kbBoxPass.ReSet();
      MGUI.InTransition = false;
      this.Rect.alpha = 0.0F;
   }

   protected override void OnDoneWaitTransition() {
      if (this.vState == ViewState.Hidden) {
         this.Trans.GrTransObj.SetActive(false);
         // Settings content comes back only after the hide transition ends, matching where OnShow
         // hid it.
         this.goAppSettings.ContentGr.SetActive(true);
         this.ContentGr.SetActive(false);
      }
   }

   protected override void OnTurnVisible() { this.Rect.alpha = 1.0F; }

   public void DeselectKeyBox() {
      this.kbBoxPass.Selection(false);
      if (MGUI.KeyBoardVisible) MGUI.UICloseKeyBoard();
   }

   public void CloseOrCloseKeyBoard() {
      this.DeselectKeyBox();
      MGUI.UIGoBack();
   }

   public void ShopLogOut() {
      this.Rect.alpha = 0.0F;
      MGUI.Toast(ToastType.Overide, 2, Localization.Get("ac-bt-LogOut"));
      // The IsInvoking check keeps repeated taps from queuing a second log-out.
      if (!this.IsInvoking("ExecuteShopLogOut")) this.Invoke("ExecuteShopLogOut", 0.32F);
   }

   private void ExecuteShopLogOut() {
      var resu = Coffee.Business.Shop.ServerLogout(this.kbBoxPass.strVal);
      Debug.Log("ShopLogOut result " + resu);
      if (resu) {
         this.DeselectKeyBox();
         this.Hide();
         this.goAppSettings.Hide();
         this.goAction.Hide();
         MGUI.UIStatesList.Clear();
         MGUI.LastShopState = ShopDisplayStates.NotLoggedIn;
         this.op.ShowShopLoginInput();
      } else {
         this.Rect.alpha = 1.0F;
         MGUI.Toast(ToastType.Overide, 2, Localization.Get("Prmt-ShopLogOutFailed"));
      }
   }
}
