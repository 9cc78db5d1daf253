using System.Collections.Generic;
using Coffee.Business;
using Coffee.Data;

/// <summary>
/// An ordered item together with its equal copies.
/// </summary>
public class SplitItem
{
	/// <summary>
	/// The name.
	/// </summary>
	public string Name;

	/// <summary>
	/// The identifier.
	/// </summary>
	public ulong ID;

	/// <summary>
	/// The fee.
	/// </summary>
	public AppliedFee Fee;

	/// <summary>
	/// The disc.
	/// </summary>
	public AppliedFee Disc;

	/// <summary>
	/// The price.
	/// </summary>
	public Price Price;

	/// <summary>
	/// The references.
	/// </summary>
	public List<OrderedItem> refs;

	/// <summary>
	/// The quan.
	/// </summary>
	public int Quan=1;

	/// <summary>
	/// Initializes a new instance of the <see cref="SplitItem"/> class.
	/// </summary>
	/// <param name="reff">Reff.</param>
	public SplitItem(OrderedItem reff)
	{
		// The first item's ID, fee, discount and price become the reference that IsEqual compares
		// every later item against.
		ID = reff.MenuItemID;
		Name = reff.Name;
		Fee = reff.ExtraFee.Clone();
		Disc = reff.Discount.Clone();
		Price = reff.Price.Clone();
		// The group starts with the item it was built from, matching the default Quan of 1.
		refs = new List<OrderedItem>();
		refs.Add(reff);
	}

	/// <summary>
	/// Determines if is equal.
	/// </summary>
	/// <returns>The equal.</returns>
	/// <param name="other">Other.</param>
	public bool IsEqual(OrderedItem other)
	{
		// Items group only when the menu item ID matches and MT.AppliedFeeAreEqual accepts both
		// the extra fee and the discount. The name is not compared.
		if (ID != other.MenuItemID)
		{
			return false;
		}
		if (!MT.AppliedFeeAreEqual(Fee, Price, other.ExtraFee, other.Price))
		{
			return false;
		}
		if (!MT.AppliedFeeAreEqual(Disc, Price, other.Discount, other.Price))
		{
			return false;
		}
		return true;
	}
}
