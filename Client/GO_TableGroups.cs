/*
 * Drives a table-group chooser attached to a ViewTable. Init links the adapter, layout and
 * transition back to this object and hides the content. Showing sets the GUI state and sizes the
 * transition. Once visible, it highlights the cell whose group matches curTableGroup, or the null
 * cell when no group is chosen. Choosing a group resets the table's search, records the group and
 * goes back. When the hide transition ends, the table shows grouped or ungrouped data unless a
 * search text is present.
 */
using UnityEngine;

using Coffee.Data;
using Coffee.Business;

public class GO_TableGroups : GraphicalObject
{
	#region ========== VARIABLES ==========

	public ViewTable viewTable;
	public Adapter_TableGroups adapter;
	public Layout_TableGroups layoutL;
	public Trans_TableGroups trans;

	public TableGroup curTableGroup;

	#endregion

	#region ========== PROTECTED METHODS ==========

	protected override void OnInit() {
		Adapter = adapter;
		adapter.GO = adapter.go = this;
		Layout = layoutL;
		layoutL.GO = layoutL.go = this;
		Trans = trans;
		trans.GO = trans.go = this;

		Rect.alpha = 0f;
		Trans.GrTransObj.SetActive(false);
		ContentGr.SetActive(false);
	}

	protected override void OnShow()
	{
		MGUI.UIState = GUIState.ViewGrT;
		ContentGr.SetActive(true);
		Trans.FindTargetTransform();
		Rect.alpha = 0f;
	}

	protected override void OnDoneWaitTransition() {
		// The table refresh only runs after hiding, and it is skipped whenever curSearch holds
		// text.
		if (vState == ViewState.Hidden) {
			if (string.IsNullOrEmpty(viewTable.curSearch)) {
				if (curTableGroup != null) {
					viewTable.ShowGroupedData(curTableGroup);
				}
				else viewTable.ShowNonGroupedData();
			}

			Trans.GrTransObj.SetActive(false);
			ContentGr.SetActive(false);
		}
	}
	protected override void OnTurnVisible() {
		Rect.alpha = 1f;
		for(var i=0;i< layoutL.Cells.Count;i++){
			if(curTableGroup!=null && ((Adapter_TableGroupsCell)layoutL.Cells[i].Adapter).tableGroup!=null && ((Adapter_TableGroupsCell)layoutL.Cells[i].Adapter).tableGroup.ID == curTableGroup.ID){
				((GO_TableGroupsCell)layoutL.Cells[i]).layoutC.HighLight(true);
			}else if(curTableGroup==null && ((Adapter_TableGroupsCell)layoutL.Cells[i].Adapter).tableGroup==null ){
				((GO_TableGroupsCell)layoutL.Cells[i]).layoutC.HighLight(true);
			}else{
				((GO_TableGroupsCell)layoutL.Cells[i]).layoutC.HighLight(false);
			}
		}
	}

	#endregion

	#region ========== PUBLIC METHODS ==========

	public void ResolutionChanged() {
		layoutL.ReArrange();
	}

	public void ChooseGroup(TableGroup gTableGroup){
		viewTable.SearchReset(gTableGroup);
		// This is set after SearchReset, so the grouping applied when the hide transition ends
		// uses the new group.
		curTableGroup = gTableGroup;
		MGUI.UIGoBack();
	}

	#endregion
}
