/*
 * Shows the guide cell's text by localizing the adapter's name key.
 */
using UnityEngine;
using System;

[Serializable]
public class Layout_GuidesCell : LayoutCell
{
	internal GO_GuidesCell go;
	public UILabel lb;
	
	protected override void OnOnDoLayout ()
	{
		lb.text = Localization.Get(go.adapter.nameKey);
	}
}
