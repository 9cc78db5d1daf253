/*
 * The PIN pad tweens from the chosen staff cell with the same -40 shift and ends 80 units left of
 * that start in x. After a successful login, the hide tween's y start becomes 1.3 times
 * MGUI.whl.height.
 */
using UnityEngine;

[System.Serializable]
public class Trans_StaffPinPad : Transistor {
   internal GO_StaffPinPad go;
   public TweenPosition twPos;

   protected override void OnFindTargetTransform() {
      this.twPos.transform.position = this.go.chosenCell.transform.position;
      MT.VecAdd(this.twPos.transform, 2, -40);
      this.twPos.SetStartToCurrentValue();
      this.twPos.to.x = this.twPos.transform.localPosition.x - 80;
   }

   public void FindTargetLoggedInSuccess() { this.twPos.from.y = MGUI.whl.height * 1.3F; }
}
