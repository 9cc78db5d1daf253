using UnityEngine;

/// <summary>
/// This script is used just for prototype testing. Once the game is up and running you won't be using it.
/// It's meant to show off how all the system can work together.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment eq = GetComponent<InvEquipment>();
			// An InvEquipment is added when missing, so the items have somewhere to be equipped.
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// The int overload of Random.Range excludes the maximum, so quality ranges from 0 to
			// 11.
			int qualityMax = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem bi = InvDatabase.FindByID(id);

				if (bi != null)
				{
					InvGameItem item = new InvGameItem(id, bi);
					item.quality = (InvGameItem.Quality)Random.Range(0, qualityMax);
					item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
					eq.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}
		// The component removes itself after one run, whether or not any IDs were set.
		Destroy(this);
	}
}
