/*
 * Marks the current swipe to be ignored whenever this object is dragged.
 */
using UnityEngine;

public class GestureIgnore : MonoBehaviour {

	void OnDrag(Vector2 delta)
	{
		GestureManager.IgnoreThisSwipe = true;
	}
}
