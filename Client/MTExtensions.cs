using UnityEngine;

/// <summary>
/// MT's transform and label helpers as extension methods, for the layouts that call them on the
/// object (transform.VecPos(2, y)).
/// </summary>
public static class MTExtensions {
	/// <summary>Sets one local axis (1 x, 2 y); see MT.VecPos.</summary>
	public static void VecPos(this Transform target, int direction, float value) { MT.VecPos(target, direction, value); }

	/// <summary>Adds to one local axis; see MT.VecAdd.</summary>
	public static void VecAdd(this Transform target, int direction, float value) { MT.VecAdd(target, direction, value); }

	/// <summary>Sets the local x and y; see MT.VecPos2.</summary>
	public static void VecPos2(this Transform target, float x, float y) { MT.VecPos2(target, x, y); }

	/// <summary>Wraps the text in NGUI colour markup; see MT.LbColor.</summary>
	public static string LbColor(this string input, Color color) { return MT.LbColor(input, color); }
}
