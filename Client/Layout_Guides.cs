/*
 * Creates each guide cell from the picked questions by index, gives it the guides view, and then
 * arranges the list; Cells must not outnumber curChildAdapters.
 */
using UnityEngine;
using System;

[Serializable]
public class Layout_Guides : LayoutList
{
	internal GO_Guides go;
	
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
			Cells [n].Adapter = ((GO_GuidesCell)Cells [n]).adapter = go.adapter.curChildAdapters [n];
			((GO_GuidesCell)Cells [n]).goGuides = go;
			Cells [n].LayOuting ();
		}
	}
	#endregion
}
