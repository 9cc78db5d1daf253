/*
 * Shows the menu group picker for the menu view and remembers the chosen group and its highlighted
 * cell. Behaviour depends on two flags. With ShowMenuGroupsWithMenu on a wide screen, the list
 * stays beside the menu and choosing a group filters the menu at once. Otherwise it is a pad that
 * applies the chosen group only after it finishes hiding. Highlights are recomputed from
 * curMenuGroup whenever the list turns visible.
 */
using UnityEngine;
using System.Collections.Generic;
using Coffee.Business;

public class GO_MenuGroups : GraphicalObject
{
	// Reactive
	public ViewMenu viewMenu;
	public GO_TableOrder go_TableOrder;
	// GO_MenuGroups specifics
	public Adapter_MenuGroups adapter;
	public Layout_MenuGroups layoutL;
	public Trans_MenuGroups trans;
	
	// Data
    public MenuGroup curMenuGroup;
	/// <summary>
	/// Kept so the previous highlight can be removed when the choice changes.
	/// </summary>
	public Layout_MenuGroupsCell curLayoutMenuGroup;
	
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
		MGUI.UIState = GUIState.ViewGrM;
		ContentGr.SetActive (true);
		Trans.FindTargetTransform ();
		Rect.alpha = 0f;
				
		// Review on Layout Direction of MenuGroup when current context is viewMenu and Resolution is widescreen
		if (MGUI.ShowMenuGroupsWithMenu && MGUI.WideScreen)
		{
			// Beside the menu the list grows from the top; it is rearranged only when the
			// direction actually changes.
			if (!layoutL.TopToBot)
			{
				layoutL.scroll.contentPivot = UIWidget.Pivot.Top;
				layoutL.TopToBot = true;
				layoutL.ReArrange ();
			}
		}
		// As a pad the list is pivoted at the bottom instead.
		if (!MGUI.ShowMenuGroupsWithMenu || !MGUI.WideScreen)
		{ 
			if (layoutL.TopToBot) 
			{
				layoutL.scroll.contentPivot = UIWidget.Pivot.Bottom;
				layoutL.TopToBot = false;
                // from resolution change to wide resolution then from overview shown menu to showing order, list of menugroup appears from the bottom
                layoutL.ReArrange();
			}
		}
	}
	
	protected override void OnHide ()
	{
		// Entering ViewT drops the selection and its highlight, so a later visit starts on no
		// group.
		if (MGUI.UIState == GUIState.ViewT)
		{
			curMenuGroup = null;
			if (curLayoutMenuGroup != null)
				curLayoutMenuGroup.HighLight (false);
			curLayoutMenuGroup = null;
		}
	}
	
	protected override void OnDoneWaitTransition ()
	{
		// This is important !!!
		if (!MGUI.ShowMenuGroupsWithMenu || !MGUI.WideScreen)
		{
			if (vState == ViewState.Hidden)
			{
                if (string.IsNullOrEmpty(viewMenu.curSearch))
                {
                    if (curMenuGroup != null) 
                        viewMenu.ShowGroupedData (curMenuGroup);
                    else
                        viewMenu.ShowNonGroupedData();
                }
				Trans.GrTransObj.SetActive (false);
				ContentGr.SetActive (false);
				return;
			}
		}
		
		// Beside the menu the list stays active, and it is deactivated only when the UI has moved
		// to ViewT.
		if (MGUI.UIState == GUIState.ViewT)
		{
			Trans.GrTransObj.SetActive (false);
			ContentGr.SetActive (false);
		}
	}
	
	protected override void OnTurnVisible ()
	{
		Rect.alpha = 1f;
		
		// Highlights are refreshed only while the table order is docked or mini.
		if (go_TableOrder.stt != Stt.Dock && go_TableOrder.stt != Stt.Mini)
			return;
		
		for (int n = 0; n < layoutL.Cells.Count; n++)
		{
			// A cell is lit when its group ID equals the current one, or when both are null for
			// the no-group cell; every other cell is cleared. Cells must hold
			// Adapter_MenuGroupsCell adapters or the casts throw.
			if (curMenuGroup != null &&
				((Adapter_MenuGroupsCell)layoutL.Cells [n].Adapter).MenuGroup != null &&
				((Adapter_MenuGroupsCell)layoutL.Cells [n].Adapter).MenuGroup.ID == curMenuGroup.ID)
			{
				((GO_MenuGroupsCell)layoutL.Cells [n]).layoutC.HighLight (true);
			}
			else if (curMenuGroup == null &&
					 ((Adapter_MenuGroupsCell)layoutL.Cells [n].Adapter).MenuGroup == null)
			{
				((GO_MenuGroupsCell)layoutL.Cells [n]).layoutC.HighLight (true);
			}
			else
				((GO_MenuGroupsCell)layoutL.Cells [n]).layoutC.HighLight (false);
		}
	}
	
	#region Button Exe
	public void ResolutionChanged ()
	{
		layoutL.ReArrange ();
	}
	
	public void ChooseGroup (Layout_MenuGroupsCell LayoutMenuGroup, MenuGroup gMenuGroup)
	{	
		if (curLayoutMenuGroup != null)
			curLayoutMenuGroup.HighLight (false);
		curLayoutMenuGroup = LayoutMenuGroup;
		if (curLayoutMenuGroup != null)
			curLayoutMenuGroup.HighLight (true);
		
		// Resets the search with the new group before storing it. Beside the menu the data is
		// shown now; otherwise going back hides the pad, and OnDoneWaitTransition shows the data.
		viewMenu.SearchReset(gMenuGroup);
		curMenuGroup = gMenuGroup;
		
		if (MGUI.WideScreen && MGUI.ShowMenuGroupsWithMenu)
		{
            if (curMenuGroup != null)
                viewMenu.ShowGroupedData (curMenuGroup);
            else
                viewMenu.ShowNonGroupedData ();
		}
		else
			MGUI.UIGoBack ();
	}

	public void ResetAndShow ()
	{
		curMenuGroup = null;
		if (curLayoutMenuGroup != null)
			curLayoutMenuGroup.HighLight (false);
		curLayoutMenuGroup = null;
		Show ();
		
		// Runs after Show, which sets UIState to ViewGrM, and then removes that state from the
		// history list.
		MGUI.UIStatesList.Remove (GUIState.ViewGrM);
	}
	
	public void ResetAndHide ()
	{
		// Clears the selection and highlight without hiding anything.
		curMenuGroup = null;
		if (curLayoutMenuGroup != null)
			curLayoutMenuGroup.HighLight (false);
		curLayoutMenuGroup = null;
	}
	#endregion
}
