/*
 * Binds each chooser cell to the child adapter at the same index, and places the content group
 * from the current screen width and height.
 */
using System;
using UnityEngine;

[Serializable]
public class Layout_TableGroups : LayoutList
{
	#region ========== VARIABLES ==========

	internal GO_TableGroups go;

	#endregion

	#region ========== PROTECTED METHODS ==========

	protected override void OnOnDoLayout()
	{
		CreateCellObjects();
		ReArrange();
	}

	protected override void OnCreateCellObjects() {
		for (Int32 i = 0; i < Cells.Count; i++) {
			Cells[i].Init();
			Cells[i].Adapter =
			( (GO_TableGroupsCell)Cells[i] ).adapter = go.adapter.curChildAdapters[i];
			Cells[i].LayOuting();
		}
	}

	protected override void OnReArrange()
	{
		// On a screen 1280 wide and 720 high, the content is placed at x 480 and y -360.
		MT.VecPos2( go.ContentGr.transform,
		            MGUI. whl.width * 0.5f - 160
		            ,MGUI. whl.height * - 0.5f
		           );
	}
	#endregion
}
