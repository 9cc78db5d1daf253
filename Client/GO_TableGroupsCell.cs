/*
 * A table group filter cell: on init it links its layout to itself. A click reads the adapter from
 * the base Adapter property and passes its table group to the parent chooser.
 */
using UnityEngine;

using S = Coffee.Business;
using System;

public class GO_TableGroupsCell : GraphicalObject

{
	public GO_TableGroups GoTableGroups;
	public Adapter_TableGroupsCell adapter;
	
	public Layout_TableGroupsCell layoutC;

	protected override void OnInit()
	{
		this.Layout = layoutC;
		layoutC.GO = layoutC.go = this;
	}

	public void OnClick()
	{
		adapter = (Adapter_TableGroupsCell)this.Adapter;
		GoTableGroups.ChooseGroup(adapter.tableGroup);
	}

	}

[Serializable]
public class Adapter_TableGroupsCell : Adapter
{
	internal GO_TableGroupsCell go;

	internal S.TableGroup tableGroup;

	/// <summary>
	/// A null group makes the "all" entry: it gets a localized label, and tableGroup stays null, so
	/// the chooser receives null.
	/// </summary>
	public Adapter_TableGroupsCell(S.TableGroup gTableGroup)
	{
		if(gTableGroup == null)
		{
			tableGroup = null;
			Name = Localization.Get("grTabl-bt-All");
			return;
		}

		tableGroup = gTableGroup;
		Name = tableGroup.Name;
	}
}
