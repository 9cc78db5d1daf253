/*
 * The weighing panel's tween starts at the static StartVector3, shifted by MT.VecAdd with -40, so
 * whatever sets StartVector3 decides where the panel opens.
 */
using UnityEngine;

[System.Serializable]
public class Trans_Weighting : Transistor {
   internal GO_Weighting go;
   public TweenPosition twPos;
   public static Vector3 StartVector3;

   protected override void OnFindTargetTransform() {
      this.twPos.transform.position = StartVector3;
      MT.VecAdd(this.twPos.transform, 2, -40);
      this.twPos.SetStartToCurrentValue();
   }
}
