/*
 * Lays out a prompt by binding each cell to the child adapter at the same index. It then shifts
 * the message label by +Padding, and the detail label and every cell by -Padding, through
 * MT.VecAdd.
 */
using System;
using UnityEngine;

[Serializable]
public class Layout_Prompt : LayoutList
{
	#region ========== VARIABLES ==========

	internal GO_Prompt go;

	public UILabel lbMessage;
	public UILabel lbDetail;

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
			((GO_PromptCell)Cells[i]).AdapterPromptCell = go.adapter.curChildAdapters[i];
			Cells[i].LayOuting();
		}
	}

	protected override void OnReArrange()
	{
		MT.VecAdd(lbMessage.transform,  2, Padding);
		MT.VecAdd(lbDetail.transform , 2, -Padding);

		Int32 i;
		for (i = 0; i < Cells.Count; i++)
		MT.VecAdd(Cells[i].transform, 2, -Padding);
	}

	protected override void OnOnReSet() {
		lbMessage.text = 
		lbDetail.text = string.Empty;
	}

	#endregion
}
