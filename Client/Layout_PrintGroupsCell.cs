using UnityEngine;

using S = Coffee.Business;
using System;

/// <summary>
/// A print group cell whose label shows the adapter name. HighLight takes index 0 from both colour
/// arrays when highlighted and index 1 otherwise.
/// </summary>
[Serializable]
public class Layout_PrintGroupsCell : LayoutCell
{
	internal GO_PrintGroupsCell go;
	public UILabel lb;
	public UISprite bg;
	public Color[] lbColors;
	public Color[] bgColors;
	
	protected override void OnOnDoLayout ()
	{
		lb.text = GO.Adapter.Name;
	}

	public void HighLight(bool doHighLight)
	{
		int color = doHighLight ? 0 : 1;
		lb.color = lbColors[color];
		bg.color = bgColors[color];
	}
}
