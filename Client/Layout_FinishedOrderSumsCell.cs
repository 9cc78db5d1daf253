/*
 * Shows one summed line of a finished order: the quantity in colour before the item name, the
 * discount and extra fee as percentages of the price when they are non-zero, and the line total,
 * which is quantity times price.
 */
using UnityEngine;

using Data = Coffee.Data;
using System;

[Serializable]
public class Layout_FinishedOrderSumsCell : LayoutCell
{
	internal GO_FinishedOrderSumsCell go;
	
	public UILabel lbName;
	public UILabel lbPercent;
	public UILabel lbPrice;

	protected override void OnOnDoLayout ()
	{
		lbName.text = MT.LbColor(go.adapter.quan+"", MC.JalmezaOrange) +"x  " + go.adapter.Name;

		Data.OrderedItemData od = go.adapter.orderedItemData;
		// A discount or fee is shown only if its fixed amount on the price is non-zero, and the
		// fee gets a "+" prefix. For example, quan 2 at price 30 shows "60".
		string discount = od.Discount != null && od.Discount.ToFixed(od.Price).Value != 0 ?  od.Discount.ToPercentage(od.Price) + "" : "";
		string fee = od.ExtraFee != null && od.ExtraFee.ToFixed(od.Price).Value != 0 ? "+" + od.ExtraFee.ToPercentage(od.Price) + "" : "";
		
		lbPercent.text = discount + fee;
		
		lbPrice.text = go.adapter.quan * od.Price + "";
	}
}
