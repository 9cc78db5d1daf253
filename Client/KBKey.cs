/*
 * Makes a UI button act as one keyboard key: clicks go to KBInput by key type, and holding the
 * button repeats the click. Alphabet keys can also switch their letter case.
 */
using UnityEngine;
using Localization = I2.Loc.Localize;

public class KBKey : MonoBehaviour
{
	public	UILabel		label;
	public	KBInput		kbInput;
	public	KeyType		type;
	public	string		valueStr;
	public	int			valueInt;
	
	bool pressDown;
	float nextPressTrigger;
	float pressTriggerSpeed;
	
	/// <summary>
	/// Text keys send valueStr, digit and Thousand keys send valueInt, and all other keys send only
	/// their type.
	/// </summary>
	void OnClick()
	{
		if (type == KeyType.Alphabet)
		{
			kbInput.KeyInput(type, valueStr);
		}
		else if (type == KeyType.Numeric || type == KeyType.Thousand)
		{
			kbInput.KeyInput(type, valueInt);
		}
		else
		{
			kbInput.KeyInput(type);
		}
	}
	
	bool upper = true;
	public void ChangeCase()
	{
		if (type != KeyType.Alphabet) return;
		
		if (label == null)
		{
			Debug.Log("MISSING LABEL " + name);
		}
		
		// upper starts true, so the first call lowercases both the label and the value.
		upper =! upper;
		if (upper) label.text = valueStr = label.text.ToUpperInvariant();
		else label.text = valueStr = label.text.ToLowerInvariant();
	}
	
	void OnPress(bool isDown)
	{
		pressDown = isDown;
		if(pressDown)
		{
			nextPressTrigger = RealTime.time + 0.5f;
		}
		else
		{
			nextPressTrigger = pressTriggerSpeed = 0;
		}
	}
	
	/// <summary>
	/// The first repeat fires 0.5 s after press, then every 0.1 s plus pressTriggerSpeed. For
	/// backspace that extra delay grows more negative each repeat, so deletion speeds up while
	/// held.
	/// </summary>
	void Update()
	{
		if (!pressDown) return;
		
		if (RealTime.time < nextPressTrigger) return;
		
		nextPressTrigger = RealTime.time + 0.1f + pressTriggerSpeed;

		if (type == KeyType.BackSpace) {
			pressTriggerSpeed -= Time.deltaTime;
		}
		
		OnClick();
		
	}
}
public enum KeyType
{
	ALL		= -1,
	BackSpace,
	Shilf,
	Space,
	Enter,
	Numeric,
	Thousand,
	Alphabet,
	SwitchNumeric,
	SwitchAlphabet,
	Empty,
	
	Percent,
	CurrencyCrsl,
	Clear,
}
