// Stand-in for NGUI 3's "Examples/Inventory" scripts (InvBaseItem, InvGameItem, InvDatabase, InvEquipment, UIItemSlot): only the members the client's leftover example scripts call.
using System.Collections.Generic;
using UnityEngine;

/// <summary>An item definition.</summary>
public class InvBaseItem
{
    public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket }

    public int id16;
    public Slot slot;
    public int minItemLevel = 1;
    public int maxItemLevel = 50;
}

/// <summary>An item instance made from a definition.</summary>
public class InvGameItem
{
    public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary }

    public Quality quality = Quality.Sturdy;
    public int itemLevel = 1;
    public readonly InvBaseItem baseItem;

    public InvGameItem(int id, InvBaseItem bi) { baseItem = bi; }
}

/// <summary>A list of item definitions; every loaded database is in <see cref="list"/>.</summary>
public class InvDatabase : MonoBehaviour
{
    public static InvDatabase[] list = new InvDatabase[0];
    public List<InvBaseItem> items = new List<InvBaseItem>();

    /// <summary>The definition with the id across the databases, or null.</summary>
    public static InvBaseItem FindByID(int id)
    {
        foreach (var db in list) foreach (var bi in db.items) if (bi.id16 == id) return bi;
        return null;
    }
}

/// <summary>The items worn, one per slot.</summary>
public class InvEquipment : MonoBehaviour
{
    readonly Dictionary<InvBaseItem.Slot, InvGameItem> items = new Dictionary<InvBaseItem.Slot, InvGameItem>();

    /// <summary>Puts the item into its slot and returns what was there.</summary>
    public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
    {
        InvGameItem prev = GetItem(slot);
        items[slot] = item;
        return prev;
    }

    public InvGameItem Equip(InvGameItem item) { return Replace(item.baseItem.slot, item); }

    public InvGameItem GetItem(InvBaseItem.Slot slot)
    {
        InvGameItem item;
        return items.TryGetValue(slot, out item) ? item : null;
    }
}

/// <summary>Base of an inventory slot widget.</summary>
public abstract class UIItemSlot : MonoBehaviour
{
    protected abstract InvGameItem observedItem { get; }
    protected abstract InvGameItem Replace(InvGameItem item);
}
