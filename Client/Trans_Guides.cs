/*
 * Sizes and places the guides pad before it appears. The tween starts at the last touch, and the
 * cell count is recounted with the same state rule as Adapter_Guides. The pad height and clip come
 * from that count.
 */
using UnityEngine;
using System;

[Serializable]
public class Trans_Guides : Transistor
{
	internal GO_Guides go;
	
    public TweenHeight twPadH;
	public TweenWidth twPadW;
	public TweenPosition twPos;
	
    protected override void OnFindTargetTransform ()
    {
		twPos.from = MT.BotLeftToCenterPerspective (UICamera.lastTouchPosition);
		
		// Reset before counting, so that repeated shows don't accumulate.
		go.layoutL.NeededCellCount = 0;
		
		var lastGUIState = MGUI.UIStatesList[MGUI.UIStatesList.Count-2];
		if(lastGUIState == GUIState.ViewOrder && MGUI.UIStatesList.Contains(GUIState.ViewM))
        {
            if(go.GoTableOrder.stt == Stt.Mini)
                lastGUIState = GUIState.ViewM;
            else if(go.GoTableOrder.stt == Stt.Dock || go.GoTableOrder.stt == Stt.Default)
                lastGUIState = GUIState.ViewOrder;
        }		
		for (int n = 0; n < go.adapter.Questions.Length; n++)
			if (go.adapter.Questions [n].context == lastGUIState)
				go.layoutL.NeededCellCount++;
				
		Size.x = 455f;
		Size.y = go.layoutL.Padding;
		// For example, 3 questions, 1 prefix object and padding 10 give 10 + 4 * 70 + 10 = 300.
		Size.y += (go.layoutL.NeededCellCount + go.layoutL.PrefixObjs.Length) * (60 + go.layoutL.Padding);
		Size.y += go.layoutL.Padding;
			
		twPadH.to = (int)Size.y;
		twPadW.to = (int)Size.x;
		
		var clip = GO.ContentGr.GetComponent <UIPanel> ();
		// The clip height is capped at the screen height.
		clip.baseClipRegion =  (Size.y < MGUI.whl.height)
							 ? new Vector4 (clip.baseClipRegion.x, clip.baseClipRegion.y, clip.baseClipRegion.z, Size.y) 
							 : new Vector4 (clip.baseClipRegion.x, clip.baseClipRegion.y, clip.baseClipRegion.z, MGUI.whl.height);
    }
}
