/*
 * A guide list cell that links its layout and adapter on init; a click opens the adapter's answer
 * prefab through the parent guides view, but only when one is set.
 */
using UnityEngine;

public class GO_GuidesCell : GraphicalObject {
	
	public Layout_GuidesCell layoutC;
	public Adapter_GuideCell adapter;
	public GO_Guides goGuides;
	
	protected override void OnInit()
	{
		this.Layout = layoutC;
		layoutC.GO = layoutC.go = this;
		
		this.Adapter = adapter;
		adapter.GO = this;
	}
	
	void OnClick()
	{
		if(adapter.answearPrefab != null)
		{
			goGuides.ShowAnswear(adapter.answearPrefab);
		}
	}
}
