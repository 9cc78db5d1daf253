/*
 * The editor panel's position tween starts from the last touch position, passed through
 * MT.BotLeftToCenterPerspective.
 */
using UnityEngine;

[System.Serializable]
public class Trans_EditorOrder : Transistor {
   internal GO_EditorOrder go;
   public TweenPosition twPos;

   protected override void OnFindTargetTransform() { this.twPos.from = MT.BotLeftToCenterPerspective(UICamera.lastTouchPosition); }
}
