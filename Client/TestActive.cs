/*
 * Logs a colour-tagged warning with the object's name and MGUI.UIState whenever the object is
 * enabled, disabled or clicked, but only when the matching test flag is set.
 */
using UnityEngine;

public class TestActive : MonoBehaviour {


	public bool testEnable;
	public bool testDisable;
	public bool testClick;

	
	void OnEnable () {
		if (testEnable) {
						Debug.LogWarning("<color=green><b> ### Enabled: "+ this.gameObject.name + "</b></color>\n" + MGUI.UIState );
				}

	}

	void OnDisable () {
		if (testDisable){
			Debug.LogWarning("<color=red><b> ### Disable: "+ this.gameObject.name +  "</b></color>\n" + MGUI.UIState);
		}
	}
	void OnClick () {
		if (testClick) {
			Debug.LogWarning("<color=yellow><b> ### Click: "+  this.gameObject.name +  "</b></color>\n" + MGUI.UIState);
		}
	}
}
