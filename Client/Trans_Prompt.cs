/*
 * Before the prompt opens, this starts the position tween from the last touch point and fills both
 * labels from the adapter. It then computes the target size: 455 wide, and tall enough for both
 * labels, the cells and the padding. The panel clip height is capped at the screen height.
 */
using System;
using UnityEngine;

[Serializable]
public class Trans_Prompt : Transistor
{
	#region ========== VARIABLES ==========

	internal GO_Prompt go;

	public TweenHeight twPadH;
	public TweenWidth twPadW;
	public TweenPosition twPos;

	#endregion

	#region ========== PROTECTED METHODS ==========

	protected override void OnFindTargetTransform()
	{
		twPos.from =	(Vector3)MT.BotLeftToCenterPerspective( UICamera.lastTouchPosition );

		go.layoutL.NeededCellCount = go.adapter.curChildAdapters.Count;

		go.layoutL.lbMessage.text = 
		"\n" + go.adapter.message;

		go.layoutL.lbDetail.text =
		go.adapter.detail + "\n";

		Size.x = 
		455;

		Size.y = 
		0;
		Size.y += NGUIMath.CalculateRelativeWidgetBounds(go.layoutL.lbMessage.transform , true).size.y;
		Size.y += NGUIMath.CalculateRelativeWidgetBounds(go.layoutL.lbDetail.transform , true).size.y;
		// Each cell counts as 60 plus Padding, so 2 cells with Padding 10 add 140, and the next
		// step adds 40 more.
		Size.y += go.layoutL.NeededCellCount * (60 + go.layoutL.Padding);
		Size.y += go.layoutL.Padding *4;


		twPadH.to = (Int32)Size.y;
		twPadW.to = (Int32)Size.x;

		var panel = GO.ContentGr.GetComponent<UIPanel>();
		panel.baseClipRegion = Size.y < MGUI.whl.height
		? new Vector4( panel.baseClipRegion.x,  panel.baseClipRegion.y,
			panel.baseClipRegion.z,  Size.y )
		: new Vector4( panel.baseClipRegion.x,  panel.baseClipRegion.y,
			panel.baseClipRegion.z,  MGUI.whl.height );
	}

	#endregion
}
