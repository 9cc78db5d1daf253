/*
 * Lays out a fixed grid of day or order cells and refreshes the header, the page range label and
 * the prev/next buttons. It uses the adapter's offsets and totals and the last bound positions
 * that OnBindData writes into this object.
 */
using UnityEngine;
using System;
using Coffee.Business;
using Coffee.Data;

[Serializable]
public class Layout_FinishedDatesOrders : LayoutGridFixed
{
    internal GO_FinishedDatesOrders go;

	public int lastBoundAdapterDA; // DA = DayorderArea
	public int lastBoundAdapterFO; // FO = FinishedOrders
	public UILabel lbView;
	public UILabel lbPage;
	public UISprite bgDA;
	public UISprite bgFO;
	public GameObject buttPrev;
	public GameObject buttNext;
    protected override void OnOnDoLayout()
    {
        CreateCellObjects();
        ReArrange();
		UpdateVisual();
    }

    /// <summary>
    /// Cells beyond curChildAdapters keep their earlier adapter. Every cell gets its layoutC wired
    /// back to itself and is laid out.
    /// </summary>
    protected override void OnCreateCellObjects()
    {
        for (int i = 0; i < Cells.Count; i++)
        {
            Cells[i].Init();
			if(i < go.adapter.curChildAdapters.Count)
                Cells[i].Adapter = ((GO_FinishedDatesOrdersCell)Cells[i]).adapter = go.adapter.curChildAdapters[i];

            Cells[i].Layout = ((GO_FinishedDatesOrdersCell)Cells[i]).layoutC;
            Cells[i].Layout.GO = ((GO_FinishedDatesOrdersCell)Cells[i]).layoutC.go = (GO_FinishedDatesOrdersCell)Cells[i];

            Cells[i].LayOuting();
        }
    }

    protected override void OnReArrange()
    {
    }

	/// <summary>
	/// The page label reads first position, last bound position and total. For example, offset 12
	/// with 20 orders in 12 slots shows 13 … 20 / 20, and Next hides because last equals total.
	/// </summary>
	public void UpdateVisual() {
		int page = 0;
		int total = 0;

		if (MGUI.UIState == GUIState.ViewFODates) 
		{
			page = go.adapter.offsetDA+1;
			total = go.adapter.totalDA;
            lbView.text = Localization.Get("fo-lb-VwName");
			lbPage.text = page + " [arrow] " + lastBoundAdapterDA + " [c][bbbbbb]/ " + total;
			if (lastBoundAdapterDA == total)
				buttNext.SetActive(false);
			else
				buttNext.SetActive(true);

			// When everything fits on one page, the page label hides and lbView gets 320 rather
			// than 360 passed to MT.VecPos.
			if (page <= 1
				&& lastBoundAdapterDA == total) 
			{
				lbPage.gameObject.SetActive(false);
				MT.VecPos(lbView.transform, 2, 320f);
			} 
			else 
			{
				lbPage.gameObject.SetActive(true);
				MT.VecPos(lbView.transform, 2, 360f);
			}
		} 
		else if (MGUI.UIState == GUIState.ViewFO) 
		{
			page = go.adapter.offsetFO+1;
			total = go.adapter.totalFO;
			bgDA.color = bgFO.color;
            lbView.text = MT.LocalizedDayOfWeek(go.chosenDACell.adapter.daData.Value.DayOfWeek) + "[c][999999] " + go.chosenDACell.adapter.daData.Value.ToString("dd/MM");
			lbPage.text = page + " [arrow] " + lastBoundAdapterFO + " [c][bbbbbb]/ " + total;
			if (lastBoundAdapterFO == total)
				buttNext.SetActive(false);
			else
				buttNext.SetActive(true);

			if (page <= 1
				&& lastBoundAdapterFO == total) 
			{
				lbPage.gameObject.SetActive(false);
				MT.VecPos(lbView.transform, 2, 320f);
			} 
			else 
			{
				lbPage.gameObject.SetActive(true);
				MT.VecPos(lbView.transform, 2, 360f);
			}
		}
		if (page <= 1)
			buttPrev.SetActive(false);
		else
			buttPrev.SetActive(true);
		// An empty total overrides the buttons and shows the noData text instead of the range.
		if (total == 0) 
		{
			buttNext.SetActive(false);
			buttPrev.SetActive(false);
			lbPage.gameObject.SetActive(true);
			lbPage.text = Localization.Get("noData");
		}
		// bgFO stays active only while a flip is running.
		if (!go.flipping)
		{
			bgFO.gameObject.SetActive(false);
		}

		bgDA.gameObject.SetActive(true);
	}
}
