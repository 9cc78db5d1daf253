/*
 * Sets tween start points for the finished orders view according to the UI state. The dates panel
 * slides from near the bottom right, and the orders background grows from the chosen date cell at
 * the prefab's size. When a transition ends with the view shown and the state back on dates, it
 * returns to the dates list.
 */
using UnityEngine;
using System;

[Serializable]
public class Trans_FinishedDatesOrders : Transistor
{
	internal GO_FinishedDatesOrders go;
	
    public TweenWidth twW;
	public TweenHeight twH;
	public TweenPosition twPosDA;
	public TweenPosition twPosFO;
	
    protected override void OnFindTargetTransform ()
    {		
		GrTransObj.SetActive (true);
		
		if (MGUI.UIState == GUIState.ViewFODates)
		{
			go.layoutGF.bgDA.gameObject.SetActive (true);
			go.layoutGF.bgFO.gameObject.SetActive (false);
			
			twPosDA.from = new Vector3 (MGUI.whl.width * 0.5f - 300f, MGUI.whl.height * -0.5f + 30f);
		}
		else if (MGUI.UIState == GUIState.ViewFO)
		{
			go.layoutGF.bgFO.gameObject.SetActive (true);
		
			// Sets both the background size and the tween start, so growth begins exactly at the
			// cell size.
			twW.from = go.layoutGF.bgFO.width = Mathf.RoundToInt (go.layoutGF.prefabSize.x);
			twH.from = go.layoutGF.bgFO.height = Mathf.RoundToInt (go.layoutGF.prefabSize.y);
			// Starts at the chosen cell's centre, half the prefab width right and half its height
			// down from its local position.
			twPosFO.from = new Vector3 (go.chosenDACell.transform.localPosition.x + go.layoutGF.prefabSize.x * 0.5f,
			                            go.chosenDACell.transform.localPosition.y + go.layoutGF.prefabSize.y * -0.5f);
		}
    }

    protected override void OnDoneTransition() 
    {
		if (go.vState == ViewState.Shown &&  MGUI.UIState == GUIState.ViewFODates)
			go.BackToDAFromFO ();
    }
}
