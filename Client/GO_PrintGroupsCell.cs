/*
 * A print group filter cell: on init it links its layout to itself. A click reads the adapter from
 * the base Adapter property and passes its printing group to the parent chooser.
 */
using UnityEngine;

using S = Coffee.Business;
using System;

public class GO_PrintGroupsCell : GraphicalObject
{
	public GO_PrintGroups Go_PrintGroups;
	public Adapter_PrintGroupsCell adapter;
	
	public Layout_PrintGroupsCell layoutC;

	protected override void OnInit()
	{
		this.Layout = layoutC;
		layoutC.GO = layoutC.go = this;
	}
	
	public void OnClick()
	{
		adapter = (Adapter_PrintGroupsCell)this.Adapter;
		Go_PrintGroups.ChooseGroup(adapter.printGroup);
	}
}

[Serializable]
public class Adapter_PrintGroupsCell : Adapter
{
	internal GO_PrintGroupsCell go;
	
	internal S.PrintingGroup printGroup;
	
	/// <summary>
	/// A null group makes the "all" entry: it gets a localized label, and printGroup stays null, so
	/// the chooser receives null.
	/// </summary>
	public Adapter_PrintGroupsCell(S.PrintingGroup gPrintGroup)
	{
		if(gPrintGroup == null)
		{
			printGroup = null;
			Name = Localization.Get("grPrint-bt-All");
			return;
		}
		
		printGroup = gPrintGroup;
		Name = printGroup.Name;
	}
}
