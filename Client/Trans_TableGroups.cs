/*
 * Computes the chooser's target size before it opens. The width is 320, and the height is one row
 * of 60 plus Padding per table group and for the no-group entry, with extra Padding above and
 * below. The panel is clipped to the smaller of that height and the screen height.
 */
using System;
using UnityEngine;
using Coffee.Business;
using Coffee.Data;

[Serializable]
public class Trans_TableGroups : Transistor
{
	#region ========== VARIABLES ==========

	internal GO_TableGroups go;

	public TweenHeight twPadH;
	public TweenWidth twPadW;

	#endregion

	#region ========== PROTECTED METHODS ==========

	protected override void OnFindTargetTransform()
	{
		// The extra one accounts for the null entry that Adapter_TableGroups places first.
		go.layoutL.NeededCellCount = BusinessData<TableGroup, TableGroupData>.All.Length +1;

		Size.x=
		320;

		Size.y=
		go.layoutL.Padding;
		Size.y += go.layoutL.NeededCellCount * (60+ go.layoutL.Padding);
		Size.y += go.layoutL.Padding;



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
