using System;
using UnityEngine;

/// <summary>
/// Places a panel's widgets. GraphicalObject initialises it once, lays it out after the data is
/// bound and resets it when the panel is reset; subclasses override these hooks and unoverridden
/// steps do nothing.
/// </summary>
public abstract class Layout
{
	internal GraphicalObject GO;

	protected virtual void OnInitLayout() { }
	public void InitLayout() { OnInitLayout(); }
	protected virtual void OnDoLayout() { }
	public void DoLayout() { OnDoLayout(); }
	protected virtual void OnReSet() { }
	public void ReSet() { OnReSet(); }
}

/// <summary>
/// The layout of one list cell. Size is the cell's own size; a cell that sets Size.y is stacked by
/// that height instead of its widgets' bounds.
/// </summary>
[Serializable]
public abstract class LayoutCell : Layout
{
	public Vector2 Size;

	protected virtual void OnOnDoLayout() { }
	protected override void OnDoLayout() { OnOnDoLayout(); }
}
