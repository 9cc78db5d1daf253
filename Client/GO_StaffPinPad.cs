/*
 * Four-digit PIN pad for logging in a chosen staff member. Digits from the buttons or the keyboard
 * are added to curPin and shown as asterisks. At four digits the loading group replaces the input,
 * any current staff member is logged out and an asynchronous login starts. The callback only
 * stores the result and raises a flag, and Update handles it on a later frame. Success starts the
 * action view's login coroutine, a wrong PIN plays the pad's animation and reopens input, and any
 * other result hides the pad with an error toast.
 */
using UnityEngine;

public class GO_StaffPinPad : GraphicalObject {
   public GO_Action goAction;
   public GO_ActionCell chosenCell;
   public Layout_StaffPinPad layout;
   public Trans_StaffPinPad trans;
   string curPin;
   Event curEvent;
   /// <summary>
   /// Shared by the login callback and Update; because it is static, every instance of this class
   /// sees the same result.
   /// </summary>
   static Coffee.Data.LoginResultStates staffState;
   static volatile bool staffStateChanged = false;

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
      MGUI.UIState = GUIState.ViewAPinPad;
      this.goAction.ContentGr.SetActive(false);
      this.ContentGr.SetActive(true);
      this.Rect.alpha = 0.0F;
      this.Trans.FindTargetTransform();
   }

   protected override void OnHide() {
      MGUI.InTransition = false;
      this.Rect.alpha = 0.0F;
      // If the chosen staff member is now the current staff, the hide tween is retargeted to a
      // logged-in exit.
      if (Coffee.Business.Staff.CurrentStaff != null && Coffee.Business.Staff.CurrentStaff.ID == this.chosenCell.adapter.staff.ID)
         this.trans.FindTargetLoggedInSuccess();
   }

   protected override void OnDoneWaitTransition() {
      if (this.vState == ViewState.Hidden) {
         this.Trans.GrTransObj.SetActive(false);
         this.goAction.ContentGr.SetActive(true);
         this.ContentGr.SetActive(false);
      }
   }

   protected override void OnTurnVisible() {
      this.Rect.alpha = 1.0F;
      MGUI.Toast(ToastType.Overide, 1, Localization.Get("Tst-PinInut"));
   }

   public void PinInput(string str) {
      this.curPin += str;
      this.layout.lbPin.text += "*";
      if (this.curPin.Length == 4) {
         this.layout.pinLoadingGr.SetActive(true);
         this.layout.pinInputGr.SetActive(false);
         if (Coffee.Business.Staff.CurrentStaff != null)
            Coffee.Business.Staff.CurrentStaff.Logout();
         this.chosenCell.adapter.staff.LoginASync(this.curPin, this.LoginASyncCallBack);
         // The PIN is cleared as soon as the login starts, so the label is already empty when
         // input reopens after a wrong PIN.
         this.ClearPin();
      }
   }

   void LoginASyncCallBack(Coffee.Data.LoginResultStates result) {
      // The state is written before the flag is raised, and the volatile flag keeps this ordered
      // across threads.
      staffState = result;
      staffStateChanged = true;
   }

   void Update() {
      if (staffStateChanged) {
         // The flag is cleared first, so each result is handled only once.
         staffStateChanged = false;
         if (staffState == Coffee.Data.LoginResultStates.Success) {
            this.goAction.Rect.alpha = 0.0F;
            this.goAction.StartCoroutine(this.goAction.LoginSuccess());
         } else if (staffState == Coffee.Data.LoginResultStates.WrongPIN)
            LoginFailed("<SL>2");
         else
            LoginFailed("error<SL>3" + Localization.Get("Tst-LoginFailed") + "\n" + staffState.ToString());
      }
   }

   /// <summary>
   /// The &lt;SL&gt;2 and &lt;SL&gt;3 markers select the case. For &lt;SL&gt;3 the marker is
   /// removed and the rest of the string becomes the toast text.
   /// </summary>
   private void LoginFailed(string str) {
      if (str.Contains("<SL>2")) {
         MGUI.Toast(ToastType.Overide, 1, Localization.Get("Tst-WrongPin"));
         this.layout.pinLoadingGr.SetActive(false);
         this.layout.pinInputGr.SetActive(true);
         this.trans.GrTransObj.GetComponent<Animation>().Play();
      } else if (str.Contains("<SL>3")) {
         MGUI.Toast(ToastType.Overide, 3, str.Replace("<SL>3", string.Empty));
         this.Hide();
      }
   }

   public void ClearPin() { this.layout.lbPin.text = this.curPin = string.Empty; }

   void OnGUI() {
      // Keys are taken only while the pad is shown, a cell is chosen and the input group is
      // active, so nothing is typed during loading.
      if (this.vState != ViewState.Shown || this.chosenCell == null || !this.layout.pinInputGr.activeInHierarchy) return;
      this.curEvent = Event.current;
      if (!this.curEvent.isKey) {
         this.curEvent = null;
         return;
      }
      if (Input.GetKeyUp(KeyCode.Backspace))
         this.ClearPin();
      else if (char.IsNumber(this.curEvent.character)) this.PinInput(this.curEvent.character.ToString());
   }
}
