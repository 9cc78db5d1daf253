/*
 * Places the menu group list by display mode. Beside the menu on a wide screen it sits at the top
 * left with no dimming. Otherwise it is a pad pinned to the bottom with a dimming layer.
 */
using UnityEngine;
using System;

[Serializable]
public class Layout_MenuGroups : LayoutList
{
	internal GO_MenuGroups go;
	
	// Button Pad Layer
	public UISprite padBG;
	public GameObject goPadDim;
	
	#region Abstract Functions
	protected override void OnOnDoLayout ()
	{
		CreateCellObjects ();
		ReArrange ();
		
		if (MGUI.ShowMenuGroupsWithMenu && MGUI.WideScreen)
		{
			// Beside the menu the pad background drops behind at depth -10 with the dimmer off; as
			// a pad it sits at depth 16 with the dimmer on.
			padBG.depth = -10;
			goPadDim.SetActive (false);
		}
		else
		{
			padBG.depth = 16;
			goPadDim.SetActive (true);
		}
	}
	
	protected override void OnCreateCellObjects ()
	{
		for (int n = 0; n < Cells.Count; n++)
		{
			Cells [n].Init ();
			Cells [n].Adapter = ((GO_MenuGroupsCell)Cells [n]).adapter = go.adapter.curChildAdapters [n];
			Cells [n].LayOuting ();
		}
	}
	
	protected override void OnReArrange()
	{
		if (MGUI.ShowMenuGroupsWithMenu && MGUI.WideScreen)
		{
			// Button Pad NGUI
			MT.VecPos2 (go.ContentGr.transform, MGUI.whl.width * -0.5f + 130f,
													MGUI.whl.height * 0.5f - 125f);
		}
		else
		{
			// With the menu unlocked on a wide screen, the pad sits 400 further left, in line with
			// the -400 anchors set in Trans_MenuGroups.
			if (MGUI.WideScreen && !go.viewMenu.locked)
				MT.VecPos2 (go.ContentGr.transform, MGUI.whl.width * 0.5f - 560f, 
				 									MGUI.whl.height * -0.5f);
			else
				MT.VecPos2 (go.ContentGr.transform, MGUI.whl.width *  0.5f - 160f, 
				 									MGUI.whl.height * -0.5f);
		}
	}
	#endregion
}
