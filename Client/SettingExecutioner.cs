/*
 * Base for how one setting loads, previews, saves, resets and reverts its value. Init reads
 * PlayerPrefs under adapter.namekey, falls back to defaultValue, and remembers the result for
 * reverting. adapter must be assigned before Init, and subclasses hook into every step.
 */
using UnityEngine;

public abstract class SettingExecutioner : MonoBehaviour {
	internal GO_AppSettings goAppSetting;
	internal Adapter_AppSettingsCell adapter;

	public bool changed;
	public float initialValue;
	/// <summary>
	/// Static, so it holds the result of whichever Init ran last.
	/// </summary>
	public static bool HasKey = false;

	protected virtual void OnPreInit(){}
	protected virtual void OnPostInit(){}
	public void Init(){
		goAppSetting = gameObject.GetComponent<GO_AppSettings>();
		OnPreInit();
		HasKey =  PlayerPrefs.HasKey(adapter.namekey);

		if(HasKey){
			adapter.curValue = PlayerPrefs.GetFloat(adapter.namekey);
		}else{
			adapter.curValue = adapter.defaultValue;
		}
		initialValue = adapter.curValue;
		OnPostInit();
	}

	protected virtual void OnPreview(){}
	public void PreviewSetting(){
		// Marks both this setting and the whole settings screen as changed, then redraws the
		// screen.
		goAppSetting.adapter.changed = changed = true;
		goAppSetting.layoutL.UpdateVisual();
		OnPreview();
	}

	protected virtual void OnReset(){}
	public void ResetSetting(){
		adapter.curValue = adapter.defaultValue;
		// Resetting saves the default right away, with no separate apply step.
		PlayerPrefs.SetFloat(adapter.namekey, adapter.curValue);
		changed = false;
		OnReset();
	}

	protected virtual void OnApply(){}
	public void ApplySetting(){
		// Only previewed changes are written to PlayerPrefs.
		if(changed){
			PlayerPrefs.SetFloat(adapter.namekey, adapter.curValue);
		}
		changed = false;
		OnApply();
	}

	protected virtual void OnRevertChanged(){}
	public void RevertChangedSetting(){
		// Restores the value loaded by Init without saving; the hook runs before changed is
		// cleared.
		adapter.curValue = initialValue;
		OnRevertChanged();
		changed = false;
	}
}
