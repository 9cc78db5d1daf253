/*
 * Builds one cell adapter per menu group, preceded by a cell whose group is null for no group.
 * Index 0 is that entry, and the list holds one more cell than there are groups, which matches the
 * plus one in Trans_MenuGroups.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Coffee.Business;

[Serializable]
public class Adapter_MenuGroups : Adapter
{
	internal GO_MenuGroups go;
	
	public List<Adapter_MenuGroupsCell> curChildAdapters = new List<Adapter_MenuGroupsCell> ();
	
	protected override void OnBindData ()
	{
		curChildAdapters.Clear ();
		// First Index = No Group
		curChildAdapters.Add (new Adapter_MenuGroupsCell ( null ));
		// All from MenuGroups
		var menuGroups = BusinessData<MenuGroup, Coffee.Data.MenuGroupData>.All;
		for (int n = 0; n < menuGroups.Length; n++)
			curChildAdapters.Add (new Adapter_MenuGroupsCell ( menuGroups [n] ));
	}
	
    protected override void OnReSet()
	{
		curChildAdapters.Clear ();
	}
}
