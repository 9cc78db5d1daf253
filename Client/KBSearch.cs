/*
 * Slides a search bar in and out. Once the slide finishes, it either hands its box to KBInput or
 * restores the current view's title. Show and Hide start the tween and set open, and
 * DoneTransition, run after the tween, acts on that flag.
 */
using UnityEngine;

public class KBSearch : MonoBehaviour
{
	public ViewTable	viewTable;
	public ViewMenu		viewMenu;
	public KBInput 		kbInput;
	public KBBox 		sreachBox;
	public UIWidget 	whl;
	
	public TweenPosition  twPos;
    public UIPlayTween   twPlay;
	
	public GameObject 	objGr;
	
	public bool open;
	
	void Start()
	{
		MGUI.ObjGrSearch = objGr;
	}
	
	/// <summary>
	/// Clears the red colour, then places the bar's tween and anchors 120 units from the left edge
	/// of whl before sliding in.
	/// </summary>
	public void Show()
	{
		kbInput.SearchIsEmpty(false);
		if (null != sreachBox.wg) {
			twPos.from.x = twPos.to.x = whl.width * -0.5f+120;

			sreachBox.wg.leftAnchor.absolute = 120;
			sreachBox.wg.rightAnchor.absolute = -95;
			sreachBox.wg.UpdateAnchors();
		}

	    twPlay.Play(true);
		open = true;
	}
	
	public void Hide()
	{
        if (MGUI.KeyBoardVisible)
            MGUI.UICloseKeyBoard();

		// Clears the search box before sliding out.
		sreachBox.ReSet();

		twPlay.Play(false);
        
		open = false;
	}
	
	/// <summary>
	/// When open, the search box becomes curBox and the keyboard opens for it. When closed, the
	/// clear button shows only if a search is active, and the title shows the quoted search, else
	/// the group name, else the localized all label.
	/// </summary>
	public void DoneTransition()
	{
		if (open)
		{
			kbInput.curBox = sreachBox;
			kbInput.OpenKeyBoard();

            viewTable.buttClearSearch.SetActive(true);
            if (null != sreachBox.wg) {
                sreachBox.wg.leftAnchor.absolute = 120;
                sreachBox.wg.rightAnchor.absolute = -95;
                sreachBox.wg.UpdateAnchors();
            }
		}
		else
		{
			if (MGUI.UIState == GUIState.ViewT)
			{
				viewTable.buttClearSearch.SetActive(!string.IsNullOrEmpty(viewTable.curSearch));
				viewTable.topLabel.text = string.IsNullOrEmpty(viewTable.curSearch) ? 
					(string.IsNullOrEmpty(viewTable.curRefsGroupName) ? I2.Loc.Localize.Get("grTabl-bt-All") :
					viewTable.curRefsGroupName) : "\""+viewTable.curSearch+"\"";
			}
			if (MGUI.UIState == GUIState.ViewM || MGUI.UIState == GUIState.ViewOrder)
			{
				viewMenu.buttClearSearch.SetActive(!string.IsNullOrEmpty(viewMenu.curSearch));
				viewMenu.topLabel.text = string.IsNullOrEmpty(viewMenu.curSearch) ? 
					(string.IsNullOrEmpty(viewMenu.curRefsGroupName) ? I2.Loc.Localize.Get("grMe-bt-All") :
					viewMenu.curRefsGroupName) : "\""+viewMenu.curSearch+"\"";
			}
		}
	}
}
