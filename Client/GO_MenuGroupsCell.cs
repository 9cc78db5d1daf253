/*
 * A menu group filter cell: on init it links its layout to itself. A click reads the adapter from
 * the base Adapter property and passes both its layout and its group to the parent chooser.
 */
using UnityEngine;

using S = Coffee.Business;
using System;

public class GO_MenuGroupsCell : GraphicalObject
{
	public GO_MenuGroups GoMenuGroups;
	public Adapter_MenuGroupsCell adapter;
	
	public Layout_MenuGroupsCell layoutC;

	protected override void OnInit()
	{
		this.Layout = layoutC;
		layoutC.GO = layoutC.go = this;
	}
	
	public void OnClick()
	{
		// The typed field is refreshed from the base Adapter property on each click, because
		// OnInit does not assign it here.
		adapter = (Adapter_MenuGroupsCell)this.Adapter;
		GoMenuGroups.ChooseGroup(this.layoutC, adapter.MenuGroup);
	}
}

[Serializable]
public class Adapter_MenuGroupsCell : Adapter
{
	internal GO_MenuGroupsCell go;
	
	internal S.MenuGroup MenuGroup;
	
	/// <summary>
	/// A null group makes the "all" entry: it gets a localized label, and MenuGroup stays null, so
	/// the chooser receives null for it.
	/// </summary>
	public Adapter_MenuGroupsCell(S.MenuGroup gMenuGroup)
	{
		if(gMenuGroup == null)
		{
			MenuGroup = null;
			Name = Localization.Get("grMe-bt-All");
			return;
		}
		
		MenuGroup = gMenuGroup;
		Name = MenuGroup.Name;
	}
}
