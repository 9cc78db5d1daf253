using UnityEngine;

/// <summary>
/// A tile of an MCPage grid (a table or a menu item), bound to one data object. The page binds,
/// resizes and resets it; the subclass draws it in the hooks.
/// </summary>
public abstract class MCEntity<T> : MonoBehaviour {
	/// <summary>
	/// The bound object, or null for an empty tile.
	/// </summary>
	[System.NonSerialized]
	public T dbRef;
	public UILabel lb;
	public UIWidget wg;
	/// <summary>
	/// The smallest tile size in centimetres; MCPage converts it with the screen's dpi.
	/// </summary>
	public Vector2 minSize;
	/// <summary>
	/// Set when the image must be loaded again (after a reset or a newer image) and cleared once it
	/// is, so the next binding reloads it.
	/// </summary>
	internal bool hasNotLoadIMGAfterReset;

	protected virtual void OnBindDBRef() { }
	protected virtual void OnResize(Vector2 gNewSize) { }
	protected virtual void OnReSet() { }
	protected virtual void OnLoadIMG(bool force) { }

	public void BindDBRef(T gDBRef) {
		dbRef = gDBRef;
		OnBindDBRef();
	}

	public void ReSize(Vector2 gNewSize) { OnResize(gNewSize); }

	public void ReSet() { OnReSet(); }

	public void LoadIMG(bool force) { OnLoadIMG(force); }
}
