/*
 * Lays out the finished order summary by creating one cell per child adapter and filling the
 * header from the chosen order cell. It builds two parallel label columns of fee names and
 * amounts, ending with the order total. Lines are added to both labels in step, so each name lines
 * up with its value.
 */
using UnityEngine;
using System;
using Coffee.Data;

[Serializable]
public class Layout_FinishedOrderSum : LayoutList
{
    internal GO_FinishedOrderSum go;
	
	// GO_FinishedOrderSum Specifics
	public UILabel lbName;
	public UILabel lbDetail;
	
	public UILabel lbOrderSumLabel;
	public UILabel lbOrderSumVal;
	
	
	#region Abstract Functions
	protected override void OnOnDoLayout ()
	{
		CreateCellObjects ();
		ReArrange ();
		UpdateVisual ();
	}
	
	protected override void OnCreateCellObjects ()
	{
		for (int n = 0; n < Cells.Count; n++)
		{
			Cells [n].Init ();
			// Cells are paired with adapters by index, so Cells must not outnumber
			// curChildAdapters.
			Cells [n].Adapter = ((GO_FinishedOrderSumsCell)Cells [n]).adapter = go.adapter.curChildAdapters [n];
			Cells [n].LayOuting ();
		}
	}
	#endregion
	
	#region Main Functions
	public void UpdateVisual ()
	{
		var faD = go.goFinishedDatesOrders.chosenFOCell.layoutC;
		
		lbName.text = "[sub]" + faD.time + " " + faD.dayOfWeek + " " + faD.date + "[/sub]\n " + faD.tableName;
		lbDetail.text = string.Format ("{0}\n{1}", faD.staffName, faD.oid);
		
		lbOrderSumVal.text =  lbOrderSumLabel.text = string.Empty;
		var fo = go.goFinishedDatesOrders.chosenFOCell.adapter.foData;
		// Without an order, both sum labels stay empty.
		if (fo.Order == null)
			return;
		
		var addInfo = string.Empty;
		var fees = fo.Fees;
		if (fees != null && fees.Length > 0)
		{
			// When there are fees, a blank line separates the fee rows from the final total in
			// both columns.
			addInfo = "\n\n";
			lbOrderSumLabel.text = Localization.Get ("str-TotalAdd").ToUpperInvariant ();
			lbOrderSumVal.text = " " + (string)fo.Order.TotalPrice;
			
			foreach (var curFee in fees)
			{
				// Skip 0 value fee !!
				if (Math.Abs (curFee.ToFixed (fo.Order.TotalPrice).Value) < new decimal (1, 0, 0, false, 2))
					continue;
				
				lbOrderSumLabel.text += "\n" + curFee.Name;
				FeeColor (curFee, fo.Order.TotalPrice);
			}
		}
		
		lbOrderSumLabel.text += addInfo + Localization.Get ("str-OrderTotal").ToUpperInvariant ();
		lbOrderSumVal.text   += addInfo + (string)fo.Order.CheckoutPrice;
	}
	
	private void FeeColor (AppliedFee AF, Price price)
	{
		var val = AF.ToFixed (price).FixedValue;
		// Non-negative amounts get a plus sign and one colour, and negative amounts get another.
		if (val >= 0)
			lbOrderSumVal.text += MT.LbColor ("\n+" + (string)val, "1265ba");
		else
			lbOrderSumVal.text += MT.LbColor ("\n" + (string)val, "db102d");
	}
	#endregion
}
