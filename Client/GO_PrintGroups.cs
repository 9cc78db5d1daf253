/*
 * Shows the printing group picker for the bar and highlights the group in use. Choosing a group
 * stores it, goes back through MGUI, and then has GO_Bar switch to it. Highlights are recomputed
 * from curPrintGroup each time the list turns visible.
 */
using UnityEngine;
using Coffee.Business;

public class GO_PrintGroups : GraphicalObject
{
	// Reactive
	public MGUI mgui;
	public GO_Bar go_Bar;
	// GO_PrintGroups specifics
	public Adapter_PrintGroups adapter;
	public Layout_PrintGroups layoutL;
	public Trans_PrintGroups trans;
	
	// Data
    public PrintingGroup curPrintGroup;
	
	protected override void OnInit ()
	{
		Adapter = adapter;
		adapter.GO = adapter.go = this;
		Layout = layoutL;
		layoutL.GO = layoutL.go = this;
		Trans = trans;
		trans.GO = trans.go = this;
		
		Rect.alpha = 0f;
		Trans.GrTransObj.SetActive (false);
		ContentGr.SetActive (false);
	}
	
	protected override void OnShow ()
	{
		MGUI.UIState = GUIState.ViewGrP;
		ContentGr.SetActive (true);
		Trans.FindTargetTransform ();
		Rect.alpha = 0f;
	}
	
	protected override void OnDoneWaitTransition ()
	{
		if (vState == ViewState.Hidden)
		{
			Trans.GrTransObj.SetActive (false);
			ContentGr.SetActive (false);
		}
	}
	
	protected override void OnTurnVisible ()
	{
		Rect.alpha = 1f;
		
		for (int n = 0; n < layoutL.Cells.Count; n++)
		{
			// Matches by ID, and the null-group cell is lit when no group is chosen. Cells must
			// hold Adapter_PrintGroupsCell adapters or the casts throw.
			if (curPrintGroup != null &&
				((Adapter_PrintGroupsCell)layoutL.Cells [n].Adapter).printGroup != null &&
				((Adapter_PrintGroupsCell)layoutL.Cells [n].Adapter).printGroup.ID == curPrintGroup.ID)
			{
				((GO_PrintGroupsCell)layoutL.Cells [n]).layoutC.HighLight (true);
			}
			else if (curPrintGroup == null &&
					 ((Adapter_PrintGroupsCell)layoutL.Cells [n].Adapter).printGroup == null)
			{
				((GO_PrintGroupsCell)layoutL.Cells [n]).layoutC.HighLight (true);
			}
			else
				((GO_PrintGroupsCell)layoutL.Cells [n]).layoutC.HighLight (false);
		}
	}
	
	#region Button Exe
	public void ResolutionChanged ()
	{
		layoutL.ReArrange ();
	}
	
	public void ChooseGroup (PrintingGroup gPrintGroup)
	{
		curPrintGroup = gPrintGroup;
		
		// Navigates back first, and then the bar switches to the stored group.
		mgui.DoGoBack ();
		go_Bar.SwitchPrintGroup (curPrintGroup);
	}
	#endregion
}
