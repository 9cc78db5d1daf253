/*
 * Sizes the print group pad from the group count plus one for the no-group cell, with each row 60
 * plus padding, and caps its clip at the screen height.
 */
using UnityEngine;
using System;

[Serializable]
public class Trans_PrintGroups : Transistor
{
	internal GO_PrintGroups go;
	
    public TweenHeight twPadH;
	public TweenWidth twPadW;
	
    protected override void OnFindTargetTransform ()
    {
		go.layoutL.NeededCellCount = Coffee.Business.BusinessData<Coffee.Business.PrintingGroup, Coffee.Data.PrintingGroupData>.All.Length + 1;
		
		Size.x = 320f;
		Size.y = go.layoutL.Padding;
		// For example, 4 groups and padding 8 give 5 cells and a height of 8 + 5 * 68 + 8 = 356.
		Size.y += go.layoutL.NeededCellCount * (60 + go.layoutL.Padding);
		Size.y += go.layoutL.Padding;
		twPadH.to = (int)Size.y;
		twPadW.to = (int)Size.x;
		
		var clip = GO.ContentGr.GetComponent <UIPanel> ();
		clip.baseClipRegion =  (Size.y < MGUI.whl.height)
							 ? new Vector4 (clip.baseClipRegion.x, clip.baseClipRegion.y, clip.baseClipRegion.z, Size.y) 
							 : new Vector4 (clip.baseClipRegion.x, clip.baseClipRegion.y, clip.baseClipRegion.z, MGUI.whl.height);
    }
}
