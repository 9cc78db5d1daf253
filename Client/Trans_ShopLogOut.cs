/// <summary>
/// The log-out panel's tween starts at the settings log-out button, shifted by MT.VecAdd with -40,
/// and that spot is recorded as the start value.
/// </summary>
[System.Serializable]
public class Trans_ShopLogOut : Transistor {
   internal GO_ShopLogOut go;
   public TweenPosition twPos;
   public UnityEngine.Transform buttSettingShopLogOut;

   protected override void OnFindTargetTransform() {
      this.twPos.transform.position = this.buttSettingShopLogOut.position;
      MT.VecAdd(this.twPos.transform, 2, -40);
      this.twPos.SetStartToCurrentValue();
   }
}
