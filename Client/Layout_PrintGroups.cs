/*
 * Creates one print group cell per child adapter by index and pins the content 160 in from the
 * right edge, at the bottom.
 */
using UnityEngine;
using System;

[Serializable]
public class Layout_PrintGroups : LayoutList
{
	internal GO_PrintGroups go;
	
	#region Abstract Functions
	protected override void OnOnDoLayout ()
	{
		CreateCellObjects ();
		ReArrange ();
	}
	
	protected override void OnCreateCellObjects ()
	{
		for (int n = 0; n < Cells.Count; n++)
		{
			Cells [n].Init ();
			Cells [n].Adapter = ((GO_PrintGroupsCell)Cells [n]).adapter = go.adapter.curChildAdapters [n];
			Cells [n].LayOuting ();
		}
	}
	
	protected override void OnReArrange()
	{
		// For a 1280 by 800 screen this is (480, -400).
		MT.VecPos2 (go.ContentGr.transform, MGUI.whl.width * 0.5f - 160f, 
		 									MGUI.whl.height * -0.5f);
	}
	#endregion
}
