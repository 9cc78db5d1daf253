/*
 * Builds the child adapter list for the table-group chooser, with a null-group entry first and
 * then one entry per stored table group. Reset clears the list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Coffee.Business;
using Coffee.Data;

[Serializable]
public class Adapter_TableGroups : Adapter
{
	#region ========== VARIABLES ==========

	internal GO_TableGroups go;

	public List<Adapter_TableGroupsCell> curChildAdapters = new List<Adapter_TableGroupsCell>();


	#endregion

	#region ========== PROTECTED METHODS ==========

	protected override void OnBindData() {
		curChildAdapters.Clear();

		// The null entry stands for no grouping, and GO_TableGroups highlights it when no group is
		// chosen.
		curChildAdapters.Add(new Adapter_TableGroupsCell(null));
		var tableGroups = BusinessData <TableGroup, TableGroupData>.All;
		for (Int32 i = 0; i < tableGroups.Length; i++) {
			curChildAdapters.Add(new Adapter_TableGroupsCell(tableGroups[i]));
		}
	}

	protected override void OnReSet() {
		curChildAdapters.Clear();
	}

	#endregion
}
