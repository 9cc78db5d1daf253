/*
 * Shows the guide questions for the previous screen and can swap the question list for an answer
 * prefab. ShowAnswear adds the answer as a child of the display panel and hides the list and
 * transition object. DoneShowAnswear restores them and destroys the answer.
 */
using UnityEngine;

public class GO_Guides : GraphicalObject
{
	// Reactive
	public GameObject grDisplayParentPanel;
	public GO_TableOrder GoTableOrder;
	// GO_Guides specifics
	public Adapter_Guides adapter;
	public Layout_Guides layoutL;
	public Trans_Guides trans;
	//
	public GameObject answearObj;
	
	protected override void OnInit ()
	{
		adapter.GO = adapter.go = this;
		Adapter = adapter;
		
		layoutL.GO = layoutL.go = this;
		Layout = layoutL;
		
		trans.GO = trans.go = this;
		Trans = trans;
		
		Rect.alpha = 0f;
		grDisplayParentPanel.SetActive (false);
	}
	
	protected override void OnShow ()
	{
		MGUI.UIState = GUIState.GuideQuestions;
		grDisplayParentPanel.SetActive (true);
		ContentGr.SetActive (true);
		
		// Clears an answer still open from a previous showing.
		if (answearObj != null)
			Destroy (answearObj);
		
		Trans.FindTargetTransform ();
		Rect.alpha = 0f;
	}
	
	protected override void OnDoneWaitTransition ()
	{
		if (vState == ViewState.Hidden)
		{
			grDisplayParentPanel.SetActive (false);
		}
	}
	
	protected override void OnTurnVisible ()
	{
		Rect.alpha = 1f;
	}
	
	// Show Answear
	public void ShowAnswear (GameObject gAnswearPrefab)
	{
		answearObj = NGUITools.AddChild (grDisplayParentPanel, gAnswearPrefab);
		// The answer prefab must carry a GuideAnswearPrefab component, which is given this panel.
		answearObj.GetComponent <GuideAnswearPrefab> ().goGuide = this;
		trans.GrTransObj.SetActive (false);
		ContentGr.SetActive (false);
	}
	
	public void DoneShowAnswear ()
	{
		ContentGr.SetActive (true);
		trans.GrTransObj.SetActive (true);
		Destroy (answearObj);
	}
}
