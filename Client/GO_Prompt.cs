/*
 * Displays the prompt queued in MGUI.CurPrompt. On show it takes that adapter, binds it to itself
 * and clears the slot, so a queued prompt is taken once. It has no adapter at init. Hiding clears
 * the transition flag and removes Prompt from the state history.
 */
using UnityEngine;

public class GO_Prompt : GraphicalObject
{
	// GO_Prompt Specifics
	public Adapter_Prompt adapter;
	public Layout_Prompt layoutL;
	public Trans_Prompt trans;
	
	protected override void OnInit ()
	{
		adapter = null;

		Layout = layoutL;
		layoutL.GO = layoutL.go = this;
		Trans = trans;
		trans.GO = trans.go = this;
		
		Rect.alpha = 0f;
		Trans.GrTransObj.SetActive (false);
		ContentGr.SetActive (false);
	}
	
    protected override void OnShow ()
    {
		if (MGUI.UIState != GUIState.PromptUpdate)
			MGUI.UIState = GUIState.Prompt;
		
		ContentGr.SetActive (true);
		
		// MGUI.CurPrompt must be set before showing, or Adapter.GO fails on null.
		Adapter = adapter = MGUI.CurPrompt;
		Adapter.GO = this;
		MGUI.CurPrompt = null;
		
		Trans.FindTargetTransform ();
		Rect.alpha = 0f;
    }
	
    protected override void OnHide ()
    {	
		MGUI.InTransition = false;
		MGUI.UIStatesList.Remove (GUIState.Prompt);
    }
	
	protected override void OnDoneWaitTransition ()
	{
		if (vState == ViewState.Hidden)
		{
			Trans.GrTransObj.SetActive (false);
			ContentGr.SetActive (false);
		}
	}
    
	protected override void OnTurnVisible ()
	{
		Rect.alpha = 1f;
	}
	
	protected override void OnReSet ()
	{
		adapter = null;
	}
}
