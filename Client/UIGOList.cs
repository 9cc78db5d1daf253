/*
 * Defines the transition, check-out and item-editor pieces of the order screen. Trans_TableOrder
 * works out where the order panel should sit and how large it should be for each state (Float,
 * Dock, Mini, SumDock and SumFloat), measures its header and footer groups, and writes the result
 * into the width, height, position and alpha tweens. Trans_MenuItemFly animates a tapped menu item
 * into that panel. GO_CheckOut and GO_EditorItem each connect their adapter, layout and transistor
 * through back-references in OnInit, so the setup must run before any of them is used. The editor
 * can split an order cell into two cells by quantity.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using Coffee.Business;
using Coffee.Data;


#region Trans
[Serializable]
public class Trans_TableOrder : Transistor
{
	/// <summary>
	/// Owning order view; its stt, laststt, adapter and layoutL drive every target calculation
	/// below.
	/// </summary>
	internal GO_TableOrder go;

	public TweenHeight twH;
	public TweenWidth twW;
	public TweenPosition twPos;
	public TweenAlpha twAlpha;
	
	/// <summary>
	/// Heights of the top and bottom header/footer groups, filled by FindOtherSizes and read by
	/// every height formula and by ApplyTarget.
	/// </summary>
	internal float sizeOtherTop;
	internal float sizeOtherBot;
	internal float contentSizeY;
	public EntityTable entTable;
	public UISprite padBG;
	
	public GameObject grOtherTopList;
	public GameObject grOtherBotList;
	
	public GameObject grOtherTopSum;
	public GameObject grOtherBotSum;
	
	public GameObject buttDeleteCancelledOrder;
	
	/// <summary>
	/// Position and size of the table background the panel grows out of, captured in
	/// OnFindTargetTransform.
	/// </summary>
	internal Vector3 posHid;
	internal Vector3 sizeHid;
	/// <summary>
	/// Floating position and size saved on entering a summary state, so FindTarget_FLOAT(true) can
	/// return the panel to them.
	/// </summary>
	Vector3 posFloat;
	Vector3 sizeFloat;
	bool expanding;
	/// <summary>
	/// Set by FindTarget_EXPAND when the panel only shifts up; StartOtherMovement reads it once to
	/// keep the bottom group visible, then clears it.
	/// </summary>
	bool dontDisableBot;

	float dimAlpha = 0.6f;

	protected override void OnInitTrans()
	{
		GrOtherObjTop.SetActive(false);
		GrOtherObjBot.SetActive(false);
		
		grOtherTopSum.SetActive(false);
		grOtherBotSum.SetActive(false);
	}

	protected override void OnFindTargetTransform()
	{
		// The position tween starts on the table background, so the panel appears to open out of
		// the tapped table.
		twPos.transform.position = entTable.bg.transform.position;
		twPos.SetStartToCurrentValue();
		
		twW.from = entTable.bg.width;
		twH.from = entTable.bg.height;

		MT.VecCopy(twPos.from, out posHid);
		MT.VecCopy(new Vector3(twW.from, twH.from), out sizeHid);
		
		dimAlpha = 0.6f;
		
		// A refresh keeps the current state and recomputes its target; otherwise an empty order
		// closes the reveal menu, and a non-empty one opens floating.
		if (go.refreshing) {
			go.refreshing = false;
			
			if (go.stt == Stt.Float)
			{
				FindTarget_FLOAT(false);
			}
			else if (go.stt == Stt.Dock)
			{
				FindTarget_DOCK();
			}
			else if (go.stt == Stt.SumDock || go.stt == Stt.SumFloat)
			{
				FindTarget_SUM();
			}
		}
		else if (go.adapter.order == null)
		{
			go.UnFocusRevealMenu();
		}
		else
		{
			FindTarget_FLOAT(false);
		}
		
		ApplyTarget();
	}

	public void FindTarget_DOCK()
	{
		if (go.PRINTALL) Debug.Log("trans > DOCK");
		
		FindOtherSizes();
		
		go.stt = Stt.Dock;
		
		padBG.spriteName = "PAD_Shadow_Large";
		padBG.bottomType = UIBasicSprite.AdvancedType.Sliced;
		
		// Docked panels fill a fixed 890 height at the right edge: with a 1024 width, Pos.x = 512
		// - 200 = 312.
		Size.x = 410f;
		Pos.x = MGUI.whl.width * 0.5f - 200;
		Pos.y = 0;
		Size.y = 890f;
		
		// On wide screens the docked panel leaves the rest of the screen undimmed.
		dimAlpha = MGUI.WideScreen ? 0f : 0.6f;
	}
	
	public void FindTarget_MINIMIZED()
	{
		if (go.PRINTALL) Debug.Log("trans > MINI");
		
		FindOtherSizes();
		
		go.stt = Stt.Mini;
		
		padBG.spriteName = "PAD-Round_Shadow";
		padBG.bottomType = UIBasicSprite.AdvancedType.Sliced;

        Pos.x = MGUI.whl.width * 0.5f;
        Pos.y = 170f;
		Size.x = 45f;
		Size.y = 100f;
		
		dimAlpha = 0f;
	}
	
	public void FindTarget_FLOAT(bool returnToFloat)
	{
		if (go.PRINTALL) Debug.Log("trans > FLOAT " + (returnToFloat ? string.Empty : "!"));
		
		FindOtherSizes();
		
		go.stt = Stt.Float;
		
		padBG.spriteName = "PAD-Round_Shadow";
		padBG.bottomType = UIBasicSprite.AdvancedType.Sliced;
		
		if (returnToFloat)
		{
			MT.VecCopy(posFloat, out Pos);
			MT.VecCopy(sizeFloat, out Size);
			return; 
		}
		
		Size.x = 400f;
		// Height is the header and footer plus one 72 + Padding step for each needed cell and half
		// a step more. With top 100, bottom 80, Padding 10 and 3 cells: 180 + 20 = 200, plus 3.5 *
		// 82 = 287, plus 10 gives 497. Anything at or above the screen height becomes the full
		// 890.
		Size.y = (sizeOtherTop + sizeOtherBot) + go.layoutL.Padding * 2;
		Size.y += (go.layoutL.NeededCellCount + 0.5f) * (72 + go.layoutL.Padding);
		Size.y += go.layoutL.Padding;
		Size.y = Size.y < MGUI.whl.height ? Size.y : 890;

		// The panel goes to the left of the table when there is room. With width 1024 (left edge
		// -512) and table x 100, x = -340 and Pos.x = -100; with table x -100, x = -540 and Pos.x
		// is clamped to -292. When x equals the edge exactly, Pos.x keeps its previous value.
		float x = twPos.from.x - 440;

		if (x > MGUI.whl.width * -0.5f)
		{
			Pos.x = twPos.from.x - 200;
		}
		else if (x < MGUI.whl.width * -0.5f)
		{
			Pos.x = MGUI.whl.width * -0.5f + 220;
		}
		
		// y is where the bottom edge would land if the panel's top lined up with the table. If
		// that stays above the screen bottom, the panel is centred so that its top meets the
		// table; otherwise it rests 20 units above the bottom.
		float y = twPos.from.y - Size.y - 20f;
		
		if (Size.y >= 890)
		{
			Pos.y = 0;
		}
		else if (y > MGUI.whl.height * -0.5f)
		{
			Pos.y = ( twPos.from.y - Size.y * 0.5f );
		}
		else if (y < MGUI.whl.height * -0.5f)
		{
			Pos.y = MGUI.whl.height * -0.5f + Size.y * 0.5f + 20f;
		}
	}

	public void FindTarget_EXPAND()
	{
		if (go.PRINTALL) Debug.Log("trans > EXPAND");
		FindOtherSizes();
		
		// Tells StartOtherMovement to leave the content group active while the panel grows.
		expanding = true;
		twAlpha.from = dimAlpha = 0.6f;
		
		// Expanding starts from the current Pos and Size, so a full-height panel only re-centres.
		// A smaller one takes the new height and is pushed back inside the top or bottom edge with
		// a 20 margin.
		if (Size.y >= 890)
		{
			Pos.y = 0;
		}
		else
		{
			Size.y = (sizeOtherTop + sizeOtherBot) + go.layoutL.Padding * 2;
			Size.y += (go.layoutL.NeededCellCount + 0.5f) * (72 + go.layoutL.Padding);
			Size.y += go.layoutL.Padding;
			Size.y = Size.y < MGUI.whl.height ? Size.y : 890;
			
			if (Size.y >= 890)
			{
				Pos.y = 0f;
			}
			else if (Pos.y + Size.y * .5f > MGUI.whl.height * 0.5f)
			{
				Pos.y = MGUI.whl.height * 0.5f - Size.y * 0.5f - 20f;
			}
			else if (Pos.y - Size.y * .5f < MGUI.whl.height * -0.5f)
			{
				Pos.y = MGUI.whl.height * -0.5f + Size.y * 0.5f + 20f;
			}
			else
			{
				// When the taller panel still fits, it moves up by 40 + Padding/2 and keeps its
				// bottom group shown.
				Pos.y += 40 + go.layoutL.Padding * 0.5f;
				dontDisableBot = true;
			}
		}
	}

	public void FindTarget_SUM()
	{
		if (go.PRINTALL) Debug.Log("trans > SUM " );
		
		FindOtherSizes();
		
		// Saves the floating placement only when entering the summary from a non-summary state, so
		// moving between SumDock and SumFloat does not overwrite it.
		if (go.laststt != Stt.SumDock && go.laststt != Stt.SumFloat)
		{
			MT.VecCopy(Pos, out posFloat); 
			MT.VecCopy(Size, out sizeFloat);
		}
		
		Size.x = 500f;
		twAlpha.from = dimAlpha = 0.6f;
		
		if (go.stt == Stt.SumDock)
		{
			padBG.spriteName = "PAD_Shadow_Large";
			padBG.bottomType = UIBasicSprite.AdvancedType.Sliced;
			
			Pos.x = MGUI.whl.width * 0.5f - 250f;
			Pos.y = 0;
			Size.y = 890f;
		}
		else if (go.stt == Stt.SumFloat)
		{
			padBG.spriteName = "PAD_Bill";
			padBG.bottomType = UIBasicSprite.AdvancedType.Tiled;
			
			if (MGUI.whl.width <= 660)
			{
				Pos.x = 0;
			}
			else if (Pos.x - 250 < MGUI.whl.width * -0.5f)
			{
				Pos.x = MGUI.whl.width * -0.5f + 250;
			}
			else if (Pos.x + 250 > MGUI.whl.width * 0.5f)
			{
				Pos.x = MGUI.whl.width * 0.5f - 250;
			}
			
			Size.y = (sizeOtherTop + sizeOtherBot) + go.layoutL.Padding * 2;
			Size.y += (go.layoutL.NeededCellCount + 0.5f) * (72 + go.layoutL.Padding);
			Size.y += go.layoutL.Padding;
			// The floating bill adds 39 per fee plus three more rows when the order has fees: with
			// 2 fees, (2 + 3) * 39 = 195.
			Size.y += (go.adapter.order != null && go.adapter.order.Fees != null && go.adapter.order.Fees.Length > 0) ? ((go.adapter.order.Fees.Length + 3)*39) : 0;
			
			Size.y = Size.y < MGUI.whl.height ? Size.y : 890;
			
			// Bills taller than three quarters of the screen are centred; otherwise the saved
			// floating y is kept, or the bill is lifted to 20 above the screen bottom.
			if (Size.y > MGUI.whl.height * 0.75)
			{
				Pos.y = 0;
			}
			else if (Pos.y - Size.y * 0.5f - 20f > MGUI.whl.height * -0.5f)
			{
				Pos.y = posFloat.y;
			}
			else if (Pos.y - Size.y * 0.5f < MGUI.whl.height * -0.5f)
			{
				Pos.y = MGUI.whl.height * -0.5f + Size.y * 0.5f + 20f;
			}

			// This second horizontal clamp uses a 270 margin and runs after the 250 one, so its
			// result wins when both apply.
			if (MGUI.whl.width < 540)
			{
				Pos.x = 0;
			}
			else if (Pos.x + 270 > MGUI.whl.width * 0.5f)
			{
				Pos.x = MGUI.whl.width * 0.5f - 270f;
			}
			else if (Pos.x - 270 < MGUI.whl.width * -0.5f)
			{
				Pos.x = MGUI.whl.width * -0.5f + 270f;
			}
		}
	}

	
	public void ApplyTarget()
	{

		// Rounded to whole units before the tweens get them; contentSizeY then leaves the height
		// between the two groups, minus a 20 margin.
		Pos.x = Mathf.RoundToInt(Pos.x);
		Pos.y = Mathf.RoundToInt(Pos.y);
		Size.x = Mathf.RoundToInt(Size.x);
		Size.y = Mathf.RoundToInt(Size.y);
		
		contentSizeY = Size.y - sizeOtherTop - sizeOtherBot - 20f;

		twPos.to.x = Pos.x;
		twPos.to.y = Pos.y;
		twAlpha.to = dimAlpha;
		
		twW.to = Mathf.RoundToInt(Size.x);
		// A full-height panel tweens its height to 999 instead of 890.
		twH.to = Size.y >= 890 ? 999 : Mathf.RoundToInt(Size.y);
		
		// Top and bottom groups are pinned to the target's upper and lower edges.
		MT.VecPos2(GrOtherObjTop.transform, Pos.x, Pos.y + Size.y * 0.5f);
		MT.VecPos2(GrOtherObjBot.transform, Pos.x, Pos.y + Size.y * -0.5f);
	}


	public GameObject buttShowSum;
	public GameObject buttOnlineConfirm;
	public GameObject buttOnlineDeliver;
	public GameObject buttCancelOnly;
	/// <summary>
	/// Fills the header labels, shows the action buttons that fit the order's online and delivery
	/// flags, and measures the top and bottom groups into sizeOtherTop and sizeOtherBot. The target
	/// methods call it first because their height formulas depend on these values.
	/// </summary>
	public void FindOtherSizes()
	{
		float olTitleSize = 0f;
		float olDetailSize = 0f;
        float sizeOfOnlineTopDetail = 0f;

		if (go.adapter != null)
		{
			if (go.adapter.IsOnline)
			{
				go.layoutL.lbTitle.gameObject.SetActive(false);
				go.layoutL.lbDetail.gameObject.SetActive(false);
				
				go.layoutL.lbOLTitle.gameObject.SetActive(true);
				go.layoutL.lbOLDetail.gameObject.SetActive(true);
				
				go.layoutL.lbOLTitle.text = go.adapter.OLTitle;
				go.layoutL.lbOLDetail.text = go.adapter.OLDetail;
				
				// Online orders measure title and detail as a sum, while ordinary orders take the
				// larger of the two. Both add 60, and the buttons below are moved by the negated
				// result.
				olTitleSize = NGUIMath.CalculateRelativeWidgetBounds(go.layoutL.lbOLTitle.transform, true).size.y;
				olDetailSize = NGUIMath.CalculateRelativeWidgetBounds(go.layoutL.lbOLDetail.transform, true).size.y;


                sizeOfOnlineTopDetail = olTitleSize + olDetailSize + 60f;
			}
			else
			{
				go.layoutL.lbTitle.gameObject.SetActive(true);
				go.layoutL.lbDetail.gameObject.SetActive(true);
				
				go.layoutL.lbOLTitle.gameObject.SetActive(false);
				go.layoutL.lbOLDetail.gameObject.SetActive(false);

				go.layoutL.lbTitle.text = go.adapter.Title;
				go.layoutL.lbDetail.text = go.adapter.Detail;
				
				olTitleSize = NGUIMath.CalculateRelativeWidgetBounds(go.layoutL.lbTitle.transform, true).size.y;
				olDetailSize = NGUIMath.CalculateRelativeWidgetBounds(go.layoutL.lbDetail.transform, true).size.y;

                sizeOfOnlineTopDetail = Mathf.Max(olTitleSize, olDetailSize) + 60f;
			}
		}
		else
		{
			// With no adapter, all four header labels are cleared.
			go.layoutL.lbTitle.text =
				go.layoutL.lbDetail.text =
					go.layoutL.lbOLTitle.text =
						go.layoutL.lbOLDetail.text = string.Empty;
		}

		if (MGUI.UIState == GUIState.ViewOrder)
		{
			buttShowSum.SetActive(!go.adapter.IsOnline || go.adapter.IsDelivering);
			buttOnlineConfirm.SetActive(go.adapter.IsWaiting && !go.adapter.IsAccepted);
			buttOnlineDeliver.SetActive(go.adapter.IsOnline && !go.adapter.IsDelivering && !go.adapter.IsWaiting);
			buttCancelOnly.SetActive(go.adapter.IsWaiting && go.adapter.IsAccepted);

			MT.VecPos(buttShowSum.transform, 2, sizeOfOnlineTopDetail * -1f);
			MT.VecPos(buttOnlineConfirm.transform, 2, sizeOfOnlineTopDetail * -1f);
			MT.VecPos(buttOnlineDeliver.transform, 2, sizeOfOnlineTopDetail * -1f);
			MT.VecPos(buttCancelOnly.transform, 2, sizeOfOnlineTopDetail * -1f);
		}
		else if (MGUI.UIState == GUIState.ViewOrderSum)
		{
			MT.VecPos(go.layoutL.buttEditOrder.transform, 2, sizeOfOnlineTopDetail * -1f);
		}

		GrTransObj.SetActive(true);
		
		// The groups are activated only for the measurement. Their earlier active state is
		// restored afterwards because the bounds call is passed false, which makes it skip
		// inactive children.
		bool topActive = GrOtherObjTop.activeSelf;
		bool botActive = GrOtherObjBot.activeSelf;
		
		GrOtherObjTop.SetActive(true);
		GrOtherObjBot.SetActive(true);
		
		if (MGUI.UIState == GUIState.ViewOrder)
		{
			// Orders on the trash table hide the top list and show the bottom list and delete
			// button only to staff with the DeleteInTrash permission.
			if (go.adapter.table.ID == MGUI.TrashTableID)
			{
				grOtherTopList.SetActive(false);
				grOtherBotList.SetActive(Staff.CurrentStaff.IsAny(Coffee.Data.StaffPermissions.DeleteInTrash));
				buttDeleteCancelledOrder.SetActive(grOtherBotList.activeSelf);
				go.layoutL.buttSaveOrder.SetActive(Staff.CurrentStaff.IsAny(Coffee.Data.StaffPermissions.DeleteInTrash));
			}
			else
			{
				grOtherTopList.SetActive(true);
				grOtherBotList.SetActive(true);
				buttDeleteCancelledOrder.SetActive(false);
				go.layoutL.buttOpenMenu.SetActive(true);
			}
			
			grOtherTopSum.SetActive(false);
			grOtherBotSum.SetActive(false);
			
			go.layoutL.buttOpenMenu.SetActive(!(go.adapter.table.ID == MGUI.TrashTableID));
			
			// The list view subtracts 18 from both measured heights; the summary view below
			// subtracts 20 and 13.
			sizeOtherTop = NGUIMath.CalculateRelativeWidgetBounds(GrOtherObjTop.transform, false).size.y - 18f;
			sizeOtherBot = NGUIMath.CalculateRelativeWidgetBounds(GrOtherObjBot.transform, false).size.y - 18f;	
		}
		else if (MGUI.UIState == GUIState.ViewOrderSum)
		{
			grOtherTopList.SetActive(false);
			go.trans.grOtherBotList.SetActive(false);
			buttDeleteCancelledOrder.SetActive(false);
			
			grOtherTopSum.SetActive(true);
			go.trans.grOtherBotSum.SetActive(true);
			
			sizeOtherTop = NGUIMath.CalculateRelativeWidgetBounds(GrOtherObjTop.transform, false).size.y - 20f;
			sizeOtherBot = NGUIMath.CalculateRelativeWidgetBounds(GrOtherObjBot.transform, false).size.y - 13f;
		}
		
		GrOtherObjTop.SetActive(topActive);
		GrOtherObjBot.SetActive(botActive);

		go.layoutL.buttOpenMenu.SetActive(false);
	}
	
	/// <summary>
	/// Starts the move to the target already computed: the tweens take their current values as the
	/// start, and the header and footer are hidden while the panel moves.
	/// </summary>
	public void StartOtherMovement()
	{
		ApplyTarget();
		
		twW.SetStartToCurrentValue();
		twH.SetStartToCurrentValue();
		twPos.SetStartToCurrentValue();
		
		GrOtherObjBot.SetActive(dontDisableBot);
		dontDisableBot = false;
		
		GrOtherObjTop.SetActive(false);
		
		if (expanding)
		{
			expanding = false;
		}
		else
		{
			// Content stays visible only when expanding; other moves hide it during the tween.
			go.ContentGr.SetActive(false);
		}
		
		// Cell spawning is paused for the duration of the move.
		go.layoutL.DontSpawnNewCells = true;
		
		go.vState = ViewState.Showing;
		StartShowing();
	}
}

[Serializable]
public class Trans_MenuItemFly : Transistor
{
	/// <summary>
	/// Flies a menu item from its tapped spot into the order panel; it reads go.trans, so the order
	/// panel's target must already be set.
	/// </summary>
	internal GO_TableOrder go;
	
	public TweenWidth twW;
	public TweenHeight twH;
	public TweenPosition twPos;
	
	protected override void OnInitTrans()
	{
		GrTransObj.SetActive(false);
	}

	protected override void OnFindTargetTransform()
	{
		GrTransObj.SetActive(true);

		twW.from = twH.from = go.menuItemSize;
		twPos.transform.position = go.menuItemPos;
		twPos.SetStartToCurrentValue();
		
		twPos.to.x = go.trans.Pos.x;
		
		// A minimized panel receives a 48 square at its centre; otherwise the item lands as a 350
		// by 72 row 70 units below the top group.
		if (go.stt == Stt.Mini)
		{
			twPos.to.y = go.trans.Pos.y;
			twW.to = twH.to = 48;
		}
		else
		{
			twPos.to.y = go.trans.Pos.y + go.trans.Size.y * 0.5f - go.trans.sizeOtherTop - 70f;
			twW.to = 350;
			twH.to = 72;
		}
	}
}
#endregion

#region CheckOut
/// <summary>
/// Check-out view that shows the order total and cash keypad, and closes itself after 40 seconds
/// unless the cash box was used.
/// </summary>
public class GO_CheckOut : GraphicalObject
{
	public Adapter_CheckOut adapter;
	public Layout_CheckOut layout;
	public Trans_CheckOut trans;
	
	public float TimeToBackToTableView = 0f;
	public float autoCloseTime = 0f;
	
	protected override void OnInit()
	{
		Adapter = adapter;
		adapter.GO = adapter.go = this;
		
		Layout = layout;
		layout.GO = layout.go = this;
		
		Trans = trans;
		trans.GO = trans.go = this;

		// Starts transparent and inactive; OnTurnVisible sets alpha to 1 once the transition
		// allows it.
		Rect.alpha = 0f;
		Trans.GrTransObj.SetActive(false);
		ContentGr.SetActive(false);
	}
	
	protected override void OnShow()
	{
		MGUI.UIState = GUIState.ViewCheckOut;
		ContentGr.SetActive(true);
		Rect.alpha = 0f;

		TimeToBackToTableView = 0f;
		
		Trans.FindTargetTransform();
	}
	
	protected override void OnHide()
	{
		// The next position tween runs from a point 1.3 screen heights up, outside the visible
		// area.
		trans.twPos.from = new Vector3(0, MGUI.whl.height * 1.3f, 0f);

		MGUI.InTransition = false;
		Rect.alpha = 0f;
	}
	
	protected override void OnDoneWaitTransition()
	{
		if (vState == ViewState.Shown)
		{
			// The auto-close deadline starts only once the view is fully shown.
			autoCloseTime = RealTime.time + 40f;
			vState = ViewState.Shown;
		}
		else if (vState == ViewState.Hidden)
		{
			Trans.GrTransObj.SetActive(false);
			ContentGr.SetActive(false);
		}
	}
	protected override void OnTurnVisible()
	{
		Rect.alpha = 1f;
	}

	public void DeselectKeyBox()
	{
		layout.kbBoxCash.Selection(false);
		
		if (MGUI.KeyBoardVisible)
		{
			MGUI.UICloseKeyBoard();
		}
	}
	
	public void CloseOrCloseKeyBoard()
	{
		DeselectKeyBox();
		
		MGUI.UIGoBack();
	}

	/// <summary>
	/// Clearing autoCloseTime stops Update from closing the view a second time.
	/// </summary>
	public void BackUntilTable()
	{
		if (MGUI.KeyBoardVisible)
		{
			MGUI.UICloseKeyBoard();
		}
		
		MGUI.UIGoBack();
		
		autoCloseTime = 0f;
	}
	
	
	void Update()
	{
		if (vState != ViewState.Shown) return;
		if (MGUI.UIState != GUIState.ViewCheckOut) return;
		// Zero means no deadline, so the view closes at most once for each time it is shown.
		if (autoCloseTime == 0f) return;
		if (RealTime.time < autoCloseTime) return;
		// Any typing in the cash box turns off auto-close for this showing.
		if (layout.kbBoxCash.hadInteraction) return;

		if (MGUI.KeyBoardVisible)
		{
			MGUI.UICloseKeyBoard();
		}
		
		MGUI.UIGoBack();
		
		autoCloseTime = 0;
	}
}

[Serializable]
public class Adapter_CheckOut : Adapter
{
	public Price curPrice;
	internal GO_CheckOut go;
	public Price checkOutPrice;
	public Price displayPrice;
	
	protected override void OnBindData()
	{
        // The keypad is pre-filled with the smallest suggested cash amount, or 0 when there are no
        // suggestions, in the current order's checkout currency.
        checkOutPrice = curPrice;

		float[] sugg = KBInput.SuggestCash((float)checkOutPrice.Value);
        float minCashSuggestion = sugg.Length> 0? sugg[0]:0;
        for (int i = 1; i < sugg.Length; ++i)
            minCashSuggestion = Math.Min(minCashSuggestion, sugg[i]);
		displayPrice = Price.Create((decimal)minCashSuggestion, MGUI.CurOrder.CheckoutPrice.Currency);
    }
}

[Serializable]
public class Layout_CheckOut : Layout
{
	internal GO_CheckOut go;
	
	public KBInput kbInput;
	public KBBox kbBoxCash;
	
	public UILabel lbTotal;
	public UILabel lbChange;
	public UILabel lbHint;
	
	protected override void OnDoLayout()
	{
		
		// Falls back to a null currency when the current currency index is out of range.
		lbTotal.text = Localization.Get("str-OrderTotal") + ":\n" 
			+ go.adapter.checkOutPrice.ToString(BusinessData<Currency, Coffee.Data.CurrencyData>.All.Length > VALS.CurCurrencyIndex ? BusinessData<Currency, Coffee.Data.CurrencyData>.All[VALS.CurCurrencyIndex] : null);
		
		lbChange.text =
			lbHint.text = string.Empty;
		
		// First clears the change display with "0", then attaches the keypad and loads
		// suggestions, and only then puts in the pre-filled amount, so the suggestion list exists
		// before SuggestionsChose runs.
		kbBoxCash.strVal = "0";
		DisplayChange(kbBoxCash.strVal);
		
		kbInput.curBox = kbBoxCash;
		kbInput.SuggestionsOrSearch();
		
		kbBoxCash.strVal = go.adapter.displayPrice.ToString();
		kbInput.SuggestionsChose(kbBoxCash.strVal);
		kbBoxCash.StringToDATAthenDISPLAY();
		
		// Selects the cash box so the keypad is active right away.
		kbBoxCash.OnClick();
	}
	
	public void DisplayChange(string str)
	{
		decimal rec = new decimal(0);
		decimal change = new decimal(0);
		
		// Every non-digit is removed before parsing, including separators, so "50.000" parses as
		// 50000. Text with no digits leaves rec at 0.
		decimal.TryParse(System.Text.RegularExpressions.Regex.Replace(str, @"([^0-9])", string.Empty),out rec);
		
		decimal totalPrice = new decimal(0);
		
		totalPrice = MT.ShorterDecimal(go.adapter.checkOutPrice.ConvertTo(BusinessData<Currency, Coffee.Data.CurrencyData>.All[VALS.CurCurrencyIndex]).Value);
		
		// Change is shown only when the amount received is above the total; equal or lower amounts
		// clear both labels.
		if (rec <= totalPrice)
		{
			change = new decimal(0);
			lbChange.text = string.Empty;
			lbHint.text = string.Empty;
		}
		else if (rec > totalPrice)
		{
			change = rec - totalPrice;
			lbChange.text = Localization.Get("str-ChkOutChange") + ": " + Price.Create(change, BusinessData<Currency, Coffee.Data.CurrencyData>.All[VALS.CurCurrencyIndex]);
			
			// For the Vietnamese locale, a change that is not a whole multiple of 10000 starts a
			// search for i from 1 to 8, testing whether total minus i * 1000 divides evenly. With
			// total 37000 and 50000 received, change is 13000 (1.3). At i = 7, 30000 / 10000 = 3,
			// so the hint offers 57000 and a change of 20000. Both "." and "," are checked to
			// cover either decimal separator.
			string remainder = (change / new decimal(10000)).ToString();
			if (Localization.language == "Tiếng Việt")
			{
				if (remainder.Contains(".") || remainder.Contains(","))
				{
					for (int i = 1; i < 9; ++i)
					{
						remainder =
							(
								( rec - (change + new decimal(i * 1000)) ) / new decimal(10000)
							).ToString();
						
						if (!remainder.Contains(".") && !remainder.Contains(","))
						{
							lbHint.text = "Gợi ý: Nếu khách đưa " 
								+ Price.Create(rec + (decimal)(i * 1000), BusinessData<Currency, Coffee.Data.CurrencyData>.All[VALS.CurCurrencyIndex]) 
									+ " thì\ntrả lại tròn " + Price.Create((rec + (decimal)(i * 1000)) - totalPrice, BusinessData<Currency, Coffee.Data.CurrencyData>.All[VALS.CurCurrencyIndex]);
							break;
						}
					}
				}
			}
		}
	}

	protected override void OnReSet()
	{
		kbBoxCash.ReSet();
		kbInput.curBox = null;
	}
}

[Serializable]
public class Trans_CheckOut : Transistor
{
	internal GO_CheckOut go;
	
	public TweenPosition twPos;

	protected override void OnFindTargetTransform()
	{
		// The check-out panel tweens in from the last touch point, converted from bottom-left
		// screen coordinates.
		twPos.from = MT.BotLeftToCenterPerspective(UICamera.lastTouchPosition);
	}
}
#endregion

#region Item Editor

/// <summary>
/// Editor for one order cell's quantity, fee, discount and note; it hides the order content while
/// open and restores it when hidden.
/// </summary>
public class GO_EditorItem : GraphicalObject
{
	public Adapter_EditorItem adapter;
	public Layout_EditorItem layout;
	public Trans_EditorItem trans;
	
	public GO_TableOrder go_TableOrder;
	
	protected override void OnInit()
	{
		Adapter = adapter;
		adapter.GO = adapter.go = this;
		
		Layout = layout;
		layout.GO = layout.go = this;
		
		Trans = trans;
		trans.GO = trans.go = this;
		
		// Keypad input made while the editor is shown pushes back the order view's return timer,
		// but only when that timer is running.
		KBInput.OnKBInput += delegate(object sender, GenericEventArgs args) {
			if (vState == ViewState.Shown && go_TableOrder.TimeToBackToTableView != 0) go_TableOrder.ExtendTimeToBackToTableView();
		};
		
		Rect.alpha = 0f;
		Trans.GrTransObj.SetActive(false);
		ContentGr.SetActive(false);
	}
	
	protected override void OnShow()
	{
		MGUI.UIState = GUIState.EditorItem;
		ContentGr.SetActive(true);
		Rect.alpha = 0f;
		
		go_TableOrder.ExtendTimeToBackToTableView();
		go_TableOrder.ContentGr.SetActive(false);
		
		Trans.FindTargetTransform();
	}
	
	protected override void OnHide()
	{
		MGUI.InTransition = false;
		Rect.alpha = 0f;
		
		go_TableOrder.ExtendTimeToBackToTableView();
	}
	protected override void OnDoneWaitTransition()
	{
		if (vState == ViewState.Hidden)
		{
			Trans.GrTransObj.SetActive(false);
			ContentGr.SetActive(false);
			
			go_TableOrder.ContentGr.SetActive(true);
			
			// An unchanged order drops the editor state from the state list, so it does not stay
			// in the back history.
			if (!go_TableOrder.changed)
			{
				MGUI.UIStatesList.Remove(GUIState.EditorItem);
			}
		}
	}
	
	protected override void OnTurnVisible()
	{
		Rect.alpha = 1f;
	}

	public void DeleteItem()
	{
		DeselectKeyBox();
		
		// The permission check runs after the keyboard has been dismissed; ApplyEditItem checks
		// first, so a refused edit leaves the keyboard open.
		if (!MCheck.CanDelete) return;
		
		adapter.DeleteItem();
		Hide();
		
		go_TableOrder.MarkChanged(true);
		// Both actions mark the order changed and pause cell spawning.
		go_TableOrder.layoutL.DontSpawnNewCells = true;
	}
	
	public void ApplyEditItem()
	{
		if (!MCheck.CanEditItem) return;
		
		DeselectKeyBox();
		
		adapter.ApplyEditItem();
		Hide();
		
		go_TableOrder.MarkChanged(true);
		go_TableOrder.layoutL.DontSpawnNewCells = true;
	}
	
	public void DeselectKeyBox()
	{
		layout.kbBoxDisc.Selection(false);
		layout.kbBoxFee.Selection(false);
		layout.kbBoxNote.Selection(false);
		
		if (MGUI.KeyBoardVisible)
		{
			MGUI.UICloseKeyBoard();
		}
	}
	
	public void CloseOrCloseKeyBoard()
	{
		DeselectKeyBox();
		
		MGUI.UIGoBack();
	}
}

[Serializable]
public class Adapter_EditorItem : Adapter
{
	internal GO_EditorItem go;

	public GO_TableOrdersCell curGOTOCell;
	public Adapter_TableOrdersCell curAdapterTOCell;

	public void DeleteItem()
	{
		curAdapterTOCell.Quan = 0;
	}

	public void ApplyEditItem()
	{
		// An entered quantity below the current one splits the cell. The first valQuan ordered
		// items move to a clone that takes the new fee, discount and note, and the original keeps
		// the rest unchanged. For example, Quan 5 with 2 entered gives a new cell of 2 and leaves
		// 3 behind.
		if (go.layout.kbBoxQuan.valQuan < curAdapterTOCell.Quan)
		{// have left or divided?
			int left = curAdapterTOCell.Quan - go.layout.kbBoxQuan.valQuan;
			int taken = go.layout.kbBoxQuan.valQuan;
			
			Adapter_TableOrdersCell newAdapterTOCell = curAdapterTOCell.Clone();

            OrderedItem[] orderedItemBundle = curAdapterTOCell.orderedItems.ToArray();
            curAdapterTOCell.orderedItems.Clear();

            for (int i = 0; i < orderedItemBundle.Length; i++)
			{
                if (i < taken)
				{ 
                    newAdapterTOCell.orderedItems.Add(orderedItemBundle[i]);
                } 
                else 
				{ 
                    curAdapterTOCell.orderedItems.Add(orderedItemBundle[i]); 
                }
			}

            // In the split, fee and discount are rebuilt from their percentage values, while the
            // branch that edits in place clones the whole applied fee.
            newAdapterTOCell.Fee = AppliedFee.Create(go.layout.kbBoxFee.valAF.PercentageValue);
            newAdapterTOCell.Disc = AppliedFee.Create(go.layout.kbBoxDisc.valAF.PercentageValue);

			newAdapterTOCell.Price = curAdapterTOCell.Price.Clone();
			newAdapterTOCell.NoteText = go.layout.kbBoxNote.valNote;
			newAdapterTOCell.Quan = taken;
			
			go.go_TableOrder.AddAdapter(newAdapterTOCell).LayOuting();
			
			curAdapterTOCell.Quan = left;
			
			curGOTOCell.LayOuting();
		}
		else 
		{
			// An equal or larger entered quantity edits the cell in place; this branch does not
			// write the quantity.
			curAdapterTOCell.Fee = go.layout.kbBoxFee.valAF.Clone();
			curAdapterTOCell.Disc = go.layout.kbBoxDisc.valAF.Clone();
			curAdapterTOCell.NoteText = go.layout.kbBoxNote.valNote;
			curGOTOCell.unSaved = true;
			
			curGOTOCell.LayOuting();
		}
	}
}

[Serializable]
public class Layout_EditorItem : Layout
{
	internal GO_EditorItem go;
	
	public UILabel lbName;
	
	public KBBox kbBoxNote;
	public KBBox kbBoxFee;
	public KBBox kbBoxDisc;
	public KBBox kbBoxQuan;
	
	protected override void OnDoLayout()
	{
		lbName.text = go.adapter.curAdapterTOCell.Name;
		
		// Fee and discount estimates are based on the first ordered item when one exists, and
		// otherwise on the cell price.
		ExtraEstimation priceOnEditting = go.adapter.curAdapterTOCell.orderedItems.Count > 0 ? new ExtraEstimation(go.adapter.curAdapterTOCell.orderedItems[0]) : new ExtraEstimation(go.adapter.curAdapterTOCell.Price);
		
		kbBoxDisc.priceOnEditting = kbBoxFee.priceOnEditting = priceOnEditting;
		// Fee and discount boxes reference each other as counter boxes.
		kbBoxDisc.counterBox = kbBoxFee;
		kbBoxFee.counterBox = kbBoxDisc;
		
		// A missing fee or discount is bound as a zero applied fee, so the boxes always receive a
		// value.
		if (go.adapter.curAdapterTOCell.Fee != null)
		{
			kbBoxFee.BindData(go.adapter.curAdapterTOCell.Fee.Clone(), go.adapter.curAdapterTOCell.Price.Clone());
		}
		else
		{
			kbBoxFee.BindData(AppliedFee.Create(new decimal(0)), go.adapter.curAdapterTOCell.Price.Clone());
		}
		
		if (go.adapter.curAdapterTOCell.Disc != null)
		{
            kbBoxDisc.BindData(go.adapter.curAdapterTOCell.Disc.Clone(), go.adapter.curAdapterTOCell.Price.Clone());
        }
        else
		{
			kbBoxDisc.BindData(AppliedFee.Create(new decimal(0)), go.adapter.curAdapterTOCell.Price.Clone());
		}
		
		kbBoxNote.BindData(go.adapter.curAdapterTOCell.NoteText);
		
		// The current quantity is passed as both arguments.
		kbBoxQuan.BindData(go.adapter.curAdapterTOCell.Quan, go.adapter.curAdapterTOCell.Quan);
	}

	protected override void OnReSet()
	{
		kbBoxDisc.ReSet();
		kbBoxFee.ReSet();
		kbBoxNote.ReSet();
		kbBoxQuan.ReSet();
	}
}

[Serializable]
public class Trans_EditorItem : Transistor
{
	internal GO_EditorItem go;
	
	public TweenPosition twPos;

	protected override void OnFindTargetTransform()
	{
		// The editor starts 40 units away from the edited cell's position, using component 2 of
		// MT.VecAdd.
		twPos.transform.position = go.adapter.curGOTOCell.transform.position;
		MT.VecAdd(twPos.transform, 2, -40f);
		twPos.SetStartToCurrentValue();
	}
}
#endregion
