/*
 * Looks up this object's UILabel and, only when its mFontSize is 44, prints the names of its three
 * nearest ancestors.
 */
using UnityEngine;

public class ChangeFonts : MonoBehaviour {

	public UIFont fontSmall;
	public UIFont fontMed;
	public UIFont fontBig;

	public void DoChange(){
		UILabel lb = gameObject.GetComponent<UILabel>();

		if (lb.mFontSize == 44) {
			print(this.transform.parent.name);
			print(this.transform.parent.parent.name);
			print(this.transform.parent.parent.parent.name);
		}
	 	
	}

}
