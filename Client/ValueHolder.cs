/*
 * Holds one bool, one int and one uint, which defaults to 1, as plain public fields.
 */
using UnityEngine;

public class ValueHolder : MonoBehaviour {

	public bool thisBool;
	public int thisInt;
	public uint thisUInt =1;
	
}
