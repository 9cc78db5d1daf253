using UnityEngine;

/// <summary>
/// An example script showing how items can be dragged & dropped onto equipment slots.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	/// <summary>
	/// What item should the slot be showing?
	/// </summary>

	protected override InvGameItem observedItem
	{
		// Without an equipment reference the slot shows nothing.
		get { return (equipment != null) ? equipment.GetItem(slot) : null; }
	}

	/// <summary>
	/// Item can be placed in the slot if it matches the slot's equipment type.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item)
	{
		// Without equipment the offered item is returned unchanged, as if nothing was placed.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
