/*
 * Starts the detail panel's tweens from the tapped entity's image. Width and height come from the
 * image size, and position from the entity's position offset by the image's local position.
 * Nothing changes when no entity is set.
 */
using UnityEngine;

[System.Serializable]
public class Trans_MenuItemDetail : Transistor {
   internal GO_MenuItemDetail go;
   public TweenWidth twW;
   public TweenHeight twH;
   public TweenPosition twPos;

   protected override void OnFindTargetTransform() {
      if (this.go.entityMenu == null) return;
      this.twW.from = this.go.entityMenu.img.width;
      this.twH.from = this.go.entityMenu.img.height;
      this.twPos.transform.position = this.go.entityMenu.transform.position;
      this.twPos.transform.localPosition += this.go.entityMenu.img.transform.localPosition;
      this.twPos.SetStartToCurrentValue();
   }
}
