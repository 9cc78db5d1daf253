/*
 * The unlock slider tweens from the converted last touch position, and its end y is 100 below the
 * start y.
 */
using UnityEngine;

[System.Serializable]
public class Trans_OrderUnLock : Transistor {
   internal GO_OrderUnLock go;
   public TweenPosition twPos;

   protected override void OnFindTargetTransform() {
      this.twPos.from = MT.BotLeftToCenterPerspective(UICamera.lastTouchPosition);
      this.twPos.to.y = this.twPos.from.y - 100;
   }
}
