/*
 * Builds one cell adapter per printing group behind a leading null-group cell, so the list holds
 * the group count plus one entries. This matches the plus one in Trans_PrintGroups.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Coffee.Business;

[Serializable]
public class Adapter_PrintGroups : Adapter
{
	internal GO_PrintGroups go;
	
	public List<Adapter_PrintGroupsCell> curChildAdapters = new List<Adapter_PrintGroupsCell> ();
	
	/// <summary>
	/// Does not set NeededCellCount; Trans_PrintGroups sets it from the same data.
	/// </summary>
	protected override void OnBindData ()
	{
		curChildAdapters.Clear ();
		// First Index = No Group
		curChildAdapters.Add (new Adapter_PrintGroupsCell ( null ));
		// All from PrintingGroups
		var printGroups = BusinessData<PrintingGroup, Coffee.Data.PrintingGroupData>.All;
		for (int n = 0; n < printGroups.Length; n++)
			curChildAdapters.Add (new Adapter_PrintGroupsCell ( printGroups [n] ));
	}
	
    protected override void OnReSet()
	{
		curChildAdapters.Clear ();
	}
}
