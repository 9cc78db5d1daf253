using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A layout with a list of cells, one per child adapter. CreateCellObjects makes the cell count
/// match NeededCellCount, copying CellPrefab under CellParent or destroying the last cells (unless
/// DontSpawnNewCells, which leaves the cells as they are); the subclass then binds and lays out
/// each cell. ReArrange stacks the prefix objects, the active cells and the suffix objects with
/// Padding between them: downward from the parent's origin when TopToBot, otherwise ending at it.
/// </summary>
[Serializable]
public abstract class LayoutList : Layout
{
	public List<GraphicalObject> Cells = new List<GraphicalObject>();
	public int NeededCellCount;
	public float Padding;
	public GameObject CellParent;
	public GameObject CellPrefab;
	public bool DontSpawnNewCells;
	public bool TopToBot = true;
	public UIScrollView scroll;
	/// <summary>
	/// Placed above the cells, in order.
	/// </summary>
	public Transform[] PrefixObjs = new Transform[0];
	/// <summary>
	/// Placed below the cells, in order.
	/// </summary>
	public Transform[] SurFixObjs = new Transform[0];

	protected virtual void OnOnInitLayout() { }
	protected override void OnInitLayout() { OnOnInitLayout(); }

	protected virtual void OnOnDoLayout() { }
	protected override void OnDoLayout() { OnOnDoLayout(); }

	protected virtual void OnCreateCellObjects() { }
	public void CreateCellObjects() {
		if (!DontSpawnNewCells) {
			while (Cells.Count > NeededCellCount) {
				GraphicalObject last = Cells[Cells.Count - 1];
				Cells.RemoveAt(Cells.Count - 1);
				UnityEngine.Object.Destroy(last.gameObject);
			}
			while (Cells.Count < NeededCellCount) {
				GameObject cell = NGUITools.AddChild(CellParent, CellPrefab);
				cell.SetActive(true);
				Cells.Add(cell.GetComponent<GraphicalObject>());
			}
		}
		OnCreateCellObjects();
	}

	protected virtual void OnReArrange() { }
	public void ReArrange() {
		PlaceCells();
		OnReArrange();
	}

	/// <summary>
	/// Sets the local y of each stacked object; heights come from LayoutCell.Size.y when set,
	/// otherwise from the widgets' bounds.
	/// </summary>
	protected virtual void PlaceCells() {
		var items = new List<Transform>(PrefixObjs);
		for (int i = 0; i < Cells.Count; i++)
			if (Cells[i].gameObject.activeSelf) items.Add(Cells[i].transform);
		items.AddRange(SurFixObjs);

		var heights = new float[items.Count];
		float total = 0;
		for (int i = 0; i < items.Count; i++) {
			GraphicalObject cell = items[i].GetComponent<GraphicalObject>();
			LayoutCell lc = cell != null ? cell.Layout as LayoutCell : null;
			heights[i] = lc != null && lc.Size.y > 0 ? lc.Size.y : NGUIMath.CalculateRelativeWidgetBounds(items[i], false).size.y;
			total += heights[i] + (i > 0 ? Padding : 0);
		}
		float y = TopToBot ? 0 : total;
		for (int i = 0; i < items.Count; i++) {
			MT.VecPos(items[i], 2, y);
			y -= heights[i] + Padding;
		}
	}

	protected virtual void OnOnReSet() { }
	/// <summary>
	/// The cells are destroyed, so the next layout starts from fresh copies of the prefab.
	/// </summary>
	protected override void OnReSet() {
		for (int i = 0; i < Cells.Count; i++)
			if (Cells[i] != null) UnityEngine.Object.Destroy(Cells[i].gameObject);
		Cells.Clear();
		OnOnReSet();
	}
}

/// <summary>
/// A list whose cells fill a fixed grid: GridRect is the area and prefabSize one cell, so the grid
/// holds SplitCount.x columns by SplitCount.y rows. Cells are placed row by row from the area's
/// top-left corner, each cell's position being its top-left corner.
/// </summary>
[Serializable]
public abstract class LayoutGridFixed : LayoutList
{
	public Vector2 SplitCount;
	public Vector2 prefabSize;
	public Rect GridRect;

	/// <summary>
	/// Works out how many whole cells fit (at least one each way) and asks for that many cells.
	/// </summary>
	public void FindSplitCount() {
		SplitCount = new Vector2(Fit(GridRect.width, prefabSize.x), Fit(GridRect.height, prefabSize.y));
		NeededCellCount = Mathf.RoundToInt(SplitCount.x * SplitCount.y);
	}

	static float Fit(float area, float cell) {
		return cell > 0 ? Mathf.Max(1, Mathf.Floor(area / cell)) : 1;
	}

	protected override void PlaceCells() {
		int cols = Math.Max(1, Mathf.RoundToInt(SplitCount.x));
		for (int i = 0; i < Cells.Count; i++)
			MT.VecPos2(Cells[i].transform, GridRect.x + (i % cols) * prefabSize.x, GridRect.y - (i / cols) * prefabSize.y);
	}
}
