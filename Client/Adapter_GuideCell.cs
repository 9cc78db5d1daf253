/*
 * Holds a guide cell's localization key, GUI context and optional answer prefab.
 */
using UnityEngine;
using System;

[Serializable]
public class Adapter_GuideCell : Adapter
{
	public string nameKey;
	public GUIState context;
	public GameObject answearPrefab;
}
