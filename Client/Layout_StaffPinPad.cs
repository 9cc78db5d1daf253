/*
 * Resets the PIN pad on each layout: input is shown, loading is hidden and the PIN is cleared. The
 * chosen staff cell's name and image are copied in.
 */
using UnityEngine;

[System.Serializable]
public class Layout_StaffPinPad : Layout {
   internal GO_StaffPinPad go;
   public GameObject pinInputGr, pinLoadingGr;
   public UILabel lb, lbPin;
   public UITexture img;

   protected override void OnDoLayout() {
      MT.VecPos(this.go.ContentGr.transform, 1, this.go.trans.twPos.transform.localPosition.x);
      this.pinLoadingGr.SetActive(false);
      this.pinInputGr.SetActive(true);
      this.lb.text = this.go.chosenCell.adapter.Name;
      this.img.mainTexture = this.go.chosenCell.layoutC.img.mainTexture;
      this.go.ClearPin();
   }
}
