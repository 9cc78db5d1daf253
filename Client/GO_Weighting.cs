/*
 * Weighing panel that works out the weight and price for the static WeightingItem. When
 * Operator.isOnPC is true, Update reads the scale every 0.3 s and shows the weight. Selecting the
 * weight box, or any run where isOnPC is false, switches to manual mode, where the typed value is
 * parsed every frame. ConfirmWeight goes back, raises the static OnPicked_Decimal event with the
 * weight and then clears every subscriber.
 */
using Coffee.Business;
using Shark;
using UnityEngine;

public class OnPicked_Decimal_EventArgs : System.EventArgs {
   public decimal DecPicked;
   public OnPicked_Decimal_EventArgs(decimal decPicked) { this.DecPicked = decPicked; }
}

public class GO_Weighting : GraphicalObject {
   public static MenuItem WeightingItem;
   public Layout_Weighting layout;
   public Trans_Weighting trans;
   /// <summary>
   /// Realtime of the next scale reading; it starts at zero, so the first shown frame reads the
   /// scale at once.
   /// </summary>
   double nextWeighting;
   internal bool manualWeight;
   internal decimal curWeight;
   internal Coffee.Data.Price curPrice;
   public static event System.EventHandler<OnPicked_Decimal_EventArgs> OnPicked_Decimal;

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
      MGUI.UIState = GUIState.Weighting;
      this.ContentGr.SetActive(true);
      this.Rect.alpha = 0.0F;
      this.layout.butt_Done.SetActive(false);
      this.Trans.FindTargetTransform();
   }

   protected override void OnHide() {
      this.layout.kbBox_Weighting.ReSet();
      MGUI.InTransition = false;
      this.Rect.alpha = 0.0F;
   }

   protected override void OnDoneWaitTransition() {
      if (this.vState == ViewState.Hidden) {
         this.Trans.GrTransObj.SetActive(false);
         this.ContentGr.SetActive(false);
      }
   }

   protected override void OnTurnVisible() { this.Rect.alpha = 1.0F; }

   void Update() {
      if (this.vState != ViewState.Shown) return;
      if (!Operator.isOnPC)
         this.manualWeight = true;
      if (this.manualWeight) {
         // A failed parse sets curWeight to 0, which does not show Done and makes ConfirmWeight
         // refuse.
         decimal.TryParse(this.layout.kbBox_Weighting.strVal, out this.curWeight);
         this.curPrice = this.curWeight * WeightingItem.Price;
         this.layout.DoLayout();
         if (this.curWeight > 0 && !this.layout.butt_Done.activeSelf) this.layout.butt_Done.SetActive(true);
      } else if (Time.realtimeSinceStartup > this.nextWeighting) {
         this.nextWeighting = Time.realtimeSinceStartup + 0.3;
         this.curWeight = Coffee.Business.OrderedItem.DoScale();
         this.curPrice = this.curWeight * WeightingItem.Price;
         if (this.curWeight <= 0) {
            if (this.layout.butt_Done.activeSelf) this.layout.butt_Done.SetActive(false);
         } else if (!this.layout.butt_Done.activeSelf) this.layout.butt_Done.SetActive(true);
         this.layout.DoLayout();
         if (this.layout.kbBox_Weighting.selected) {
            this.manualWeight = true;
            // On the switch to manual, the displayed " kg" suffix is removed so the box holds a
            // plain number that the manual parse can read.
            this.layout.kbBox_Weighting.lb.text = this.layout.kbBox_Weighting.valNote =
               this.layout.kbBox_Weighting.strVal = this.layout.kbBox_Weighting.valNote.Replace(" kg", string.Empty);
            this.layout.DoLayout();
         }
      }
   }

   public void DeselectKeyBox() {
      this.layout.kbBox_Weighting.Selection(false);
      if (MGUI.KeyBoardVisible) MGUI.UICloseKeyBoard();
   }

   public void CloseOrCloseKeyBoard() {
      this.DeselectKeyBox();
      MGUI.UIGoBack();
   }

   protected override void OnReSet() {
      this.manualWeight = false;
      // Clearing the static event drops any subscriber left from an earlier pick, so a reset panel
      // does not report to it.
      GO_Weighting.OnPicked_Decimal = null;
   }

   public void ConfirmWeight() {
      if (this.curWeight <= 0) {
         MGUI.Toast(ToastType.Overide, 2, "Cân nặng không thể nhỏ hơn hoặc bằng 0");
         return;
      }
      this.DeselectKeyBox();
      MGUI.UIGoBack();
      if (GO_Weighting.OnPicked_Decimal != null)
         GO_Weighting.OnPicked_Decimal(this, new OnPicked_Decimal_EventArgs(this.curWeight));
      // Subscribers are cleared after one pick, so each caller must subscribe again before the
      // next weighing.
      GO_Weighting.OnPicked_Decimal = null;
      this.manualWeight = false;
   }
}
