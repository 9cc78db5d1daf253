using UnityEngine;

/// <summary>
/// This script is used just for prototype testing. Once the game is up and running you won't be using it.
/// It's meant to show off how all the system can work together.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;
		// Only the first database in InvDatabase.list is drawn from.
		var db = InvDatabase.list[0];

		// Set a random item into a random slot
		var items = db.items;
		if (items.Count == 0) return;
		int qualityMax = 12;

		// The int overload of Random.Range excludes items.Count, so the index always stays inside
		// the list.
		int index = Random.Range(0, items.Count);
		var bi = items[index];
		var gi = new InvGameItem(index, bi);

		// For prototyping sake, using random quality, item level, and stats here
		gi.quality = (InvGameItem.Quality)Random.Range(0, qualityMax);
		gi.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

		equipment.Equip(gi);
	}
}
