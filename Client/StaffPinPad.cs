/*
 * When clicked, passes this key's strVal to the linked GO_StaffPinPad, and does nothing if none is
 * assigned.
 */
using UnityEngine;

public class StaffPinPad : MonoBehaviour {

	public GO_StaffPinPad goPinPad;
	public string strVal;


	void OnClick(){
		if (goPinPad != null) {
			goPinPad.PinInput(strVal);
		}
	}
}
