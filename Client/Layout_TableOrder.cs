/*
 * Drives the order panel of a GO_TableOrder, reading its data from go.adapter and its mode from
 * go.stt. OnOnDoLayout runs UpdateVisual for labels and buttons, then CreateCellObjects to bind
 * cells to child adapters by index. It then resizes cells for list or summary mode, runs ReArrange
 * for positions and the clip region, and finally lays out each cell. Each mode (Dock, Float, Mini,
 * SumFloat/SumDock) has its own UpdateVisual_ and ReArrange_ helper. UpdateVisual_LockOrder moves
 * and resizes widgets by relative amounts that are reversed on unlock, so lock and unlock calls
 * need to alternate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Layout_TableOrder : LayoutList
{
	internal GO_TableOrder go;

	public KBInput kbInput;

	public UILabel lbTitle;
	public UILabel lbDetail;
	public UILabel lbTopPrice;
	public UILabel lbBotPrice;
	public UILabel lbFeesLabel;
	public UILabel lbFeesVal;
	public UILabel lbOLTitle;
	public UILabel lbOLDetail;

	public GameObject buttOpenMenu;

	public GameObject buttSaveOrder;
	public GameObject iconArrow;
	public UISprite bgButtShowSum;

	public UILabel lbButtEditOrder;
	public UI2DSprite iconButtEditOrder;
	public UISprite dimBG;
	public Transform sepeTopSum;

	public UI2DSprite iconButtLock;
	public Sprite iconLock;
	public Sprite iconUnlock;
	/// <summary>
	/// Taken from the panel position when locking and applied again with the opposite sign when
	/// unlocking, so a lock/unlock pair moves the content back to where it started.
	/// </summary>
	private Vector2 offsetFromCenter;
	/// <summary>
	/// Height given to the clip region, set by the ReArrange_ helpers. It stays 0 in Mini mode.
	/// </summary>
	private float clipZ;
	/// <summary>
	/// False only in Mini mode, where it hides the content and the top and bottom groups.
	/// </summary>
	private bool activeness;


	public UIScrollView scrll;
	public MGUICenterOnChild childSnapper;
	/// <summary>
	/// Snap offsets used for list modes (ListTop/ListBot) and summary modes (SumTop/SumBot).
	/// </summary>
	public int childSnapOffSetListTop = 0;
	public int childSnapOffSetListBot = -73;
	public int childSnapOffSetSumTop = 0;
	public int childSnapOffSetSumBot = -66;//child snap offsets

	public UIWidget bgButtCheckoutA;
	public UIWidget bgButtCheckoutB;
	public UIWidget bgButtCheckoutBb;

	public GameObject buttEditOrder;
	public GameObject buttCloseSum;
	public GameObject grFeesFinal;


	string strTotal = string.Empty;

	#region LayoutList Methods

	protected override void OnOnDoLayout()
	{
		UpdateVisual();

		CreateCellObjects();

		if (go.stt == Stt.Dock || go.stt == Stt.Float)
		{
			for (int i = 0; i < Cells.Count; i++)
			{
				((Layout_TableOrdersCell)Cells[i].Layout).ReSizeForList();
			}
		}

		if (go.stt == Stt.SumFloat || go.stt == Stt.SumDock)
		{
			for (int i = 0; i < Cells.Count; i++)
			{
				((Layout_TableOrdersCell)Cells[i].Layout).ReSizeForSum();
			}
		}

		ReArrange();

		for (int i = 0; i < Cells.Count; i++)
		{
			Cells[i].gameObject.SetActive(true);
			Cells[i].LayOuting();
			// The last cell's background is hidden.
			if (i == Cells.Count - 1)
			{
				((Layout_TableOrdersCell)Cells[i].Layout).bg.gameObject.SetActive(false);
			}
		}

		// Snapping to cells is only turned on when there are more than 8 cells.
		childSnapper.enabled = Cells.Count > 8;
	}

	public void UpdateVisual()
	{
		// The price is recomputed only in these two UI states. Other states keep the earlier
		// labels.
		if (MGUI.UIState == GUIState.ViewOrder || MGUI.UIState == GUIState.EditorItem)
		{
			grFeesFinal.SetActive(false);
			go.adapter.UpdateTotalPrice();
			// If the currency index is out of range, null is passed to ConvertTo.
			strTotal = (go.adapter.curPrice != null) ?
				 Localization.Get("viewOrderSum") + ":  " + go.adapter.curPrice.ConvertTo(Coffee.Business.Currency.All.Length > VALS.CurCurrencyIndex ? Coffee.Business.Currency.All[VALS.CurCurrencyIndex] : null) : null;

			// A null total shows the "noOrderedItem" text instead of a price.
			lbTopPrice.text = string.IsNullOrEmpty(strTotal) ? Localization.Get("noOrderedItem") : strTotal + "    [pop]";
			buttSaveOrder.SetActive(go.changed);

			MGUI.UIStatesList.Remove(GUIState.EditorItem);
			MGUI.UIStatesList.Remove(GUIState.EditorOrder);
		}

		if (go.stt == Stt.Dock)
		{
			UpdateVisual_DOCK();
		}
		else if (go.stt == Stt.Float)
		{
			UpdateVisual_FLOAT();
		}
		else if (go.stt == Stt.Mini)
		{
			UpdateVisual_MINIMIZED();
		}
		else if (go.stt == Stt.SumFloat || go.stt == Stt.SumDock)
		{
			UpdateVisual_SUM();
		}

		// The delete button for cancelled orders shows only on the trash table, and only while
		// both the save and open-menu buttons are hidden. It therefore depends on the mode helpers
		// above having already set those buttons.
		go.trans.buttDeleteCancelledOrder.SetActive(!buttSaveOrder.activeSelf && !buttOpenMenu.activeSelf && go.adapter.table.ID == MGUI.TrashTableID);
		
		iconArrow.SetActive(go.stt == Stt.Mini);
		
		if (go.adapter.table.ID == MGUI.TrashTableID)
		{
			bgButtShowSum.gameObject.SetActive(false);
		}
		else
		{
			bgButtShowSum.gameObject.SetActive(true);
			// Cyan for online orders, orange for the rest.
			bgButtShowSum.color = ((go.adapter != null) && (go.adapter.IsOnline) ? MC.mCyan() : MC.JalmezaOrange);
		}
	}

	private void UpdateVisual_DOCK()
	{
		if (go.PRINTALL)
		{
			Debug.Log("UV _DOCK");
		}
	}
	private void UpdateVisual_MINIMIZED()
	{
		if (go.PRINTALL)
		{
			Debug.Log("UV _MINI");
		}
	}
	private void UpdateVisual_FLOAT()
	{
		if (go.PRINTALL)
		{
			Debug.Log("UV _FLOAT");
		}
		// The menu button shows only when the panel has no menu and the table is not the trash
		// table.
		buttOpenMenu.SetActive(!go.hasMenu && go.adapter.table.ID != MGUI.TrashTableID);
	}
	private void UpdateVisual_SUM()
	{
		if (go.PRINTALL)
		{
			Debug.Log("UV _SUM");
		}
		bool isO = go.adapter != null && go.adapter.IsOnline;
		bgButtCheckoutA.color = isO ? MC.mCyan() : MC.mGreen();
		lbButtEditOrder.color = isO ? MC.mCyan() : MC.JalmezaOrange;
		lbButtEditOrder.text = isO ? Localization.Get("orderFeeDisc") : Localization.Get("orderNoteFeeDisc");
		iconButtEditOrder.color = isO ? MC.mCyan() : MC.JalmezaOrange;

		buttOpenMenu.SetActive(false);
		buttSaveOrder.SetActive(false);

		// Both columns start with one blank line, and every row is added to both. Skipped fees add
		// to neither, so label and value lines stay paired. The note is added to the label column
		// only.
		lbFeesLabel.text = lbFeesVal.text = "\n";

		if (go != null && go.adapter != null && go.adapter.order != null)
		{
			lbBotPrice.text = go.adapter.order.CheckoutPrice;
			if (go.adapter.order.Fees != null)
			{
				var _fees = go.adapter.order.Fees;
				if (_fees.Length > 0)
				{
					grFeesFinal.SetActive(true);
					lbFeesLabel.text += Localization.Get("str-TotalAdd").ToUpperInvariant();
					lbFeesVal.text += go.adapter.order.TotalPrice;
					for (int i = 0; i < _fees.Length; i++)
					{
						// The decimal here is 0.01. A fee whose fixed value against the total is
						// smaller than that in magnitude, such as 0.004, gets no row.
						if (Math.Abs(_fees[i].ToFixed(go.adapter.order.TotalPrice).Value) < new decimal(1, 0, 0, false, 2))
						{
							continue;
						}
						lbFeesLabel.text += "\n" + _fees[i].Name;
						lbFeesVal.text += MT.FeeLBcolor(_fees[i], go.adapter.order.TotalPrice);
					}
					lbFeesLabel.text += "\n";
					lbFeesVal.text += "\n";
					lbFeesLabel.text += go.adapter.order.NoteText;
				}
				else
				{
					grFeesFinal.SetActive(false);
				}
			}
			else
			{
				grFeesFinal.SetActive(false);
			}
		}
	}
	public void UpdateVisual_LockOrder()
	{
		buttEditOrder.SetActive(!go.locked);
		buttCloseSum.SetActive(!go.locked);
		bgButtCheckoutA.transform.parent.gameObject.SetActive(!go.locked);
		bgButtCheckoutB.transform.parent.gameObject.SetActive(!go.locked);

		dimBG.color = go.locked ? new Color(0.25f, 0.25f, 0.25f, 1) : new Color(0, 0, 0, 0.6f);

		// Below 999 the height moves by 100 each way. At 999 or above it is set outright, so
		// locking at 999 gives 855, and unlocking from 855 gives 955 (855 + 100).
		if (go.trans.padBG.height < 999)
		{
			go.trans.padBG.height += go.locked ? -100 : 100; 
		}
		else
		{
			go.trans.padBG.height = go.locked ? 855 : 999;
		}

		iconButtLock.sprite2D = go.locked ? iconLock : iconUnlock;
		lbDetail.transform.VecAdd(1, go.locked ? 40 : -40);

		// The offset is captured only when locking. Unlocking reuses the stored value.
		if (go.locked)
		{
			offsetFromCenter = new Vector2(go.trans.Pos.x, go.trans.Pos.y);
		}

		go.ContentGr.transform.VecAdd(1, offsetFromCenter.x * (go.locked ? -1 : 1));
		go.ContentGr.transform.VecAdd(2, offsetFromCenter.y * (go.locked ? -1 : 1));

		go.trans.GrTransObj.transform.VecAdd(1, offsetFromCenter.x * (go.locked ? -1 : 1));
		go.trans.GrTransObj.transform.VecAdd(2, offsetFromCenter.y * (go.locked ? -1 : 1));

		// Tall panels (890 or more) grow the clip region by 73 and shift the top, separator and
		// bottom groups by different amounts than shorter panels.
		if (go.trans.Size.y >= 890f)
		{
			var panel = GO.ContentGr.GetComponent<UIPanel>();
			panel.baseClipRegion = new Vector4(panel.baseClipRegion.x, panel.baseClipRegion.y, panel.baseClipRegion.z, panel.baseClipRegion.w + (go.locked ? 73 : -73));

			go.trans.GrOtherObjTop.transform.VecAdd(2, go.locked ? -21.5f : 21.5f);
			sepeTopSum.VecAdd(2, go.locked ? 56.5f : -56.5f);
			go.trans.GrOtherObjBot.transform.VecAdd(2, go.locked ? -37.5f : +37.5f);
		}
		else
		{
			go.trans.GrOtherObjTop.transform.VecAdd(2, go.locked ? -50 : 50);
			sepeTopSum.VecAdd(2, go.locked ? 50 : -50);
		}

		scrll.ResetPosition();
	}

	protected override void OnCreateCellObjects()
	{
		if (DontSpawnNewCells)
		{
			return;
		}
		// Assumes Cells holds no more entries than curChildAdapters, whose count the adapter
		// passes on through NeededCellCount.
		for (int i = 0; i < Cells.Count; i++)
		{
			Cells[i].Init();
			Cells[i].Adapter = ((GO_TableOrdersCell)Cells[i]).adapter = go.adapter.curChildAdapters[i];
		}
	}

	protected override void OnReArrange()
	{
		UIPanel pan = GO.ContentGr.GetComponent<UIPanel>();
		clipZ = 0;
		activeness = true;

		// Positions, heights and clip values are first reset to their defaults here, and the mode
		// helper below then overrides them.
		if (MGUI.UIState == GUIState.ViewOrder)
		{
			lbTitle.transform.VecPos(1, -183f);
			lbDetail.transform.VecPos(1, 139f);
		}
		bgButtCheckoutA.transform.VecPos(2, -0.5f);
		bgButtCheckoutB.transform.VecPos(2, -0.5f);
		bgButtCheckoutA.height = bgButtCheckoutB.height = 98;
		bgButtCheckoutBb.height = 90;

		if (go.stt == Stt.Dock)
		{
			ReArrange_DOCK();
		}
		else if (go.stt == Stt.Float)
		{
			ReArrange_FLOAT();
		}
		else if (go.stt == Stt.Mini)
		{
			ReArrange_MINIMIZED();
		}
		else if (go.stt == Stt.SumFloat || go.stt == Stt.SumDock)
		{
			ReArrange_SUM();
		}

		pan.baseClipRegion = new Vector4(pan.baseClipRegion.x, pan.baseClipRegion.y, pan.baseClipRegion.z, clipZ);
		// Puts the panel below the top area: center y + half height - top size - 10. With Pos.y 0,
		// Size.y 800 and sizeOtherTop 100, this gives 290.
		pan.transform.VecPos2(go.trans.Pos.x, go.trans.Pos.y + go.trans.Size.y * 0.5f - go.trans.sizeOtherTop - 10f);
		// A negative half of the content height, paired with the clip height set from clipZ.
		pan.clipOffset = new Vector2(0, go.trans.contentSizeY * -0.5f);

		GO.ContentGr.SetActive(activeness);
		go.trans.GrOtherObjTop.SetActive(activeness);
		go.trans.GrOtherObjBot.SetActive(activeness);

		scrll.DisableSpring();
	}

	private void ReArrange_DOCK()
	{
		if (go.PRINTALL)
		{
			Debug.LogWarning("RE _DOCK");
		}

		clipZ = go.trans.contentSizeY;
		childSnapper.manualOffsetTop = childSnapOffSetListTop;
		childSnapper.manualOffsetBot = childSnapOffSetListBot;
	}
	private void ReArrange_MINIMIZED()
	{
		if (go.PRINTALL)
		{
			Debug.LogWarning("RE _MINI");
		}
		activeness = false;
	}
	private void ReArrange_FLOAT()
	{
		if (go.PRINTALL)
		{
			Debug.LogWarning("RE _FLOAT");
		}
		clipZ = go.trans.contentSizeY;
		childSnapper.manualOffsetTop = childSnapOffSetListTop;
		childSnapper.manualOffsetBot = childSnapOffSetListBot;
	}
	private void ReArrange_SUM()
	{
		if (go.PRINTALL)
		{
			Debug.LogWarning("RE _SUM");
		}
		lbTitle.transform.VecPos(1, -183f);
		lbDetail.transform.VecPos(1, 189f);
		// Tall summary panels lower both checkout buttons and make them taller (198 and 110
		// instead of 98 and 90).
		if (go.trans.Size.y >= 890f)
		{
			bgButtCheckoutA.transform.VecPos(2, -100f);
			bgButtCheckoutB.transform.VecPos(2, -100f);

			bgButtCheckoutA.height = bgButtCheckoutB.height = 198;
			bgButtCheckoutBb.height = 110;
		}
		clipZ = go.trans.contentSizeY;
		childSnapper.manualOffsetTop = childSnapOffSetSumTop;
		childSnapper.manualOffsetBot = childSnapOffSetSumBot;
	}

	protected override void OnOnReSet()
	{
		// Restores the buttons to their starting state for the next order: save hidden, menu
		// shown.
		DontSpawnNewCells = false;
		buttSaveOrder.SetActive(false); 
		buttOpenMenu.SetActive(true);
	}
	#endregion LayoutList Methods
}
