using UnityEngine;
using System;

[Serializable]
public class Trans_MenuGroups : Transistor
{
	internal GO_MenuGroups go;
	
    public TweenHeight twPadH;
	public TweenWidth twPadW;
	
    protected override void OnFindTargetTransform ()
    {
        // This value has to be the cell size + first index manually added to accomodate no group
		go.layoutL.NeededCellCount = Coffee.Business.BusinessData<Coffee.Business.MenuGroup, Coffee.Data.MenuGroupData>.All.Length + 1;
		
		var clip = GO.ContentGr.GetComponent <UIPanel> ();
		
		
		if (MGUI.ShowMenuGroupsWithMenu && MGUI.WideScreen)
		{
			Size.x = 260f;
			twPadW.to = (int)Size.x;
			
			// Making sure (anchors) NGUI has this List be beside Bill (OrderData)
			go.trans.GrTransObj.GetComponent <UIWidget> ().rightAnchor.absolute = -MGUI.whl.width + 260;
			go.trans.GrTransObj.GetComponent <UIWidget> ().leftAnchor.absolute = -MGUI.whl.width + 260;
			
			// Beside the menu, the list fills the screen height less 105 and does not depend on
			// the cell count.
			Size.y = MGUI.whl.height - 105;
            
            twPadH.to = MGUI.whl.height;
			clip.baseClipRegion = new Vector4 (clip.baseClipRegion.x, clip.baseClipRegion.y, Size.x, Size.y);
		}
		else
		{
			Size.x =  320f;
			twPadW.to = (int)Size.x;
			
			if (MGUI.WideScreen && !go.viewMenu.locked)
			{
				go.trans.GrTransObj.GetComponent <UIWidget> ().rightAnchor.absolute = -400;
				go.trans.GrTransObj.GetComponent <UIWidget> ().leftAnchor.absolute = -400;
			}
			else
			{
				go.trans.GrTransObj.GetComponent <UIWidget> ().rightAnchor.absolute = 0;
				go.trans.GrTransObj.GetComponent <UIWidget> ().leftAnchor.absolute = 0;
			}
			
			Size.y = go.layoutL.Padding;
			// For example, 4 groups plus "no group" with padding 10 give 10 + 5×70 + 10 = 370.
			Size.y += go.layoutL.NeededCellCount * (60 + go.layoutL.Padding);
			Size.y += go.layoutL.Padding;
			twPadH.to = (int)Size.y;
			// We Control the size of Clip not to exeed size of screen height
			
			clip.baseClipRegion =  (Size.y < MGUI.whl.height)
								 ? new Vector4 (clip.baseClipRegion.x, clip.baseClipRegion.y, clip.baseClipRegion.z, Size.y) 
								 : new Vector4 (clip.baseClipRegion.x, clip.baseClipRegion.y, clip.baseClipRegion.z, MGUI.whl.height);
		}
    }
}
