/*
 * Runs one guide answer animation: Start stretches the widget over MGUI.whl and plays it,
 * NextLabel steps through localized label keys, and DoneShowAnswear reports back to the linked
 * GO_Guides.
 */
using UnityEngine;

public class GuideAnswearPrefab : MonoBehaviour {

	public UIWidget wg;
	public GO_Guides goGuide;
	public UILabel lb;
	public int lbKeyIndex;
	public string[] lbKeys;

	public void Start(){
		wg.SetAnchor(MGUI.whl.transform);
		wg.topAnchor.absolute = wg.bottomAnchor.absolute = wg.leftAnchor.absolute = wg.rightAnchor.absolute = 0;
		this.GetComponent<Animation>().Play(); 
	}
	public void NextLabel(){
		// Once the keys run out, the text stays as it is, but the index still advances and the
		// label animation still replays.
		if (lbKeyIndex <= lbKeys.Length - 1) {
						lb.text = Localization.Get (lbKeys [lbKeyIndex]);
				}

		lbKeyIndex++;
		lb.GetComponent<Animation>().Play(); 
	}


	public void PauseAnim(){
		// A timeScale of zero freezes all scaled time in the game, not just this animation, until
		// ResumeAnim sets it back to 1.
		Time.timeScale = 0;
	}

	public void ResumeAnim(){
		Time.timeScale = 1;
	}

	public void DoneShowAnswear(){
		if (goGuide != null) {
			goGuide.DoneShowAnswear();
		} else {
			Debug.LogWarning("goGuide == null");
				}

	}


	
}
