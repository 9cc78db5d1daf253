/*
 * Fires four MGUI.Toast calls on a timer to try each toast type, at about 2, 6, 7 and 12 seconds
 * after Start.
 */
using UnityEngine;
using System.Collections;

public class TestToast : MonoBehaviour {

	IEnumerator Start () {
		yield return new WaitForSeconds(2);
		MGUI.Toast(ToastType.Normal, 2, "Normal 2 sec _ 111111111111111111111111111111111111111\n11111111111111111111111111111111111111111111111111111111");
		yield return new WaitForSeconds(4);
		
		MGUI.Toast(ToastType.Normal, 10, "Normal 10 sec _  22222222222222222\n22222222\n2222222222222222222222222222");
		yield return new WaitForSeconds(1);

		// Sent one second after the toast whose text says 10 sec, with a duration argument of 0.
		MGUI.Toast(ToastType.KeepOn, 0, "KeepOn 4444\n4444444444444444444\n444444444444");

		yield return new WaitForSeconds(5);
		MGUI.Toast(ToastType.Overide, 2, "Overide 2 sec _  333333333333333333333333333333333333333333333333333333333333333333");

	}

	
}
