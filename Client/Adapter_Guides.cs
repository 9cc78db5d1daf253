/*
 * Picks the guide questions whose context matches the UI state before the current one, and sets
 * the layout's cell count to the number picked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Adapter_Guides : Adapter
{
	internal GO_Guides go;
	
	public Adapter_GuideCell[] Questions;
	public List<Adapter_GuideCell> curChildAdapters = new List<Adapter_GuideCell> ();
	
	protected override void OnBindData ()
	{
		curChildAdapters.Clear ();
		
		// Reads the second-to-last entry of the state history, so the history must hold at least
		// two states. When the order is reached with the menu also in the history, the table
		// order's mode decides which context applies.
		var lastGUIState = MGUI.UIStatesList[MGUI.UIStatesList.Count-2];
		if(lastGUIState == GUIState.ViewOrder && MGUI.UIStatesList.Contains(GUIState.ViewM))
        {
            if(go.GoTableOrder.stt == Stt.Mini)
                lastGUIState = GUIState.ViewM;
            else if(go.GoTableOrder.stt == Stt.Dock || go.GoTableOrder.stt == Stt.Default)
                lastGUIState = GUIState.ViewOrder;
        }
		
		// This must select the same questions that Trans_Guides counts, or the pad size and the
		// cells will disagree.
		for (int n = 0; n < Questions.Length; n++)
			if (Questions [n].context == lastGUIState)
				curChildAdapters.Add (Questions [n]);
		
		go.layoutL.NeededCellCount = curChildAdapters.Count;
	}
	
    protected override void OnReSet()
	{
		curChildAdapters.Clear ();
	}
}
