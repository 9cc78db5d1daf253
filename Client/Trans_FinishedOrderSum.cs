/*
 * Starts the summary's grow transition from the chosen finished order cell, taking the size from
 * its widget and the position from its centre.
 */
using UnityEngine;
using System;

[Serializable]
public class Trans_FinishedOrderSum : Transistor
{
	internal GO_FinishedOrderSum go;
	
    public TweenWidth twW;
	public TweenHeight twH;
	public TweenPosition twPos;
	
    protected override void OnFindTargetTransform ()
    {
		twW.from = Mathf.RoundToInt (go.goFinishedDatesOrders.chosenFOCell.GetComponent <UIWidget> ().width);
		twH.from = Mathf.RoundToInt (go.goFinishedDatesOrders.chosenFOCell.GetComponent <UIWidget> ().height);
		
		twPos.transform.position = go.goFinishedDatesOrders.chosenFOCell.transform.position;
		// Offsets by half the width and by minus half the height before the tween captures this
		// position as its start.
		MT.VecAdd (twPos.transform, 1, twW.from * 0.5f);
		MT.VecAdd (twPos.transform, 2, twH.from * -0.5f);
		
		twPos.SetStartToCurrentValue ();
    }
}
