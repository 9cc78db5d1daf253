/*
 * A settings row that steps a numeric curValue left or right inside a wrapping range. Each step
 * asks the row's SettingExecutioner to preview the change, then redraws the row. The row shows a
 * localized title and a localized value: an option name for list settings, or Yes/No for boolean
 * settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class GO_AppSettingsCell : GraphicalObject {
	public GO_AppSettings goAppSettings;
	public Adapter_AppSettingsCell adapter;
	public Layout_AppSettingsCell layoutC;
	
	protected override void OnInit(){
		this.Layout = layoutC;
		layoutC.GO = layoutC.go = this;
		this.Adapter = adapter;
		adapter.GO = adapter.go=this;
		if(adapter.valueType == SettingValueType.sList){
			// List settings range over option indexes; with three option keys the range is 0..2.
			// Other value types keep their serialized limitRange.
			adapter.limitRange = new Vector2( 0, adapter.optionnamekeys.Count-1);
		}else if(adapter.valueType == SettingValueType.sBool){
			adapter.limitRange = new Vector2( 0, 1 );
		}
	}

	public void ClickLeft(){
		if(adapter.curValue > 0){
			adapter.curValue--;
		}else{
			// Wraps to the top of the range. The bottom of the wrap is always 0, not limitRange.x.
			// With three options, one left click from 0 gives 2.
			adapter.curValue = adapter.limitRange.y;
		}
		adapter.executioner.PreviewSetting();
		LayOuting();
	}

	public void ClickRight(){
		if(adapter.curValue < adapter.limitRange.y){
			adapter.curValue++;
		}else{
			// Past limitRange.y the value wraps to 0, so on a boolean setting a right click turns
			// 1 into 0.
			adapter.curValue = 0;
		}
		adapter.executioner.PreviewSetting();
		LayOuting();
	}
}

[System.Serializable]
public class Adapter_AppSettingsCell : Adapter{
	internal GO_AppSettingsCell go;
	public string namekey;
	public SettingValueType valueType;
	public Vector2 limitRange;
	public float defaultValue;
	public float curValue;
	public SettingExecutioner executioner;
	public List<string> optionnamekeys = new List<string>();
}
[System.Serializable]
public class Layout_AppSettingsCell :LayoutCell{
	internal GO_AppSettingsCell go;
	public UILabel lbTitle;
	public UILabel lbValue;
	
	protected override void OnOnDoLayout(){
		lbTitle.text = Localization.Get(go.adapter.namekey);
		if(go.adapter.valueType == SettingValueType.sList){
			// curValue is a float, so it is rounded to pick the option key.
			lbValue.text = Localization.Get(go.adapter.optionnamekeys[Mathf.RoundToInt(go.adapter.curValue)]);
		}else if(go.adapter.valueType == SettingValueType.sBool){
			// Only an exact 1 counts as Yes; any other value shows No.
			lbValue.text = Localization.Get(go.adapter.curValue == 1 ? "st-var-Yes" : "st-var-No");
		}
	}
}
