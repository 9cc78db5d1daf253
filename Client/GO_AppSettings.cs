/*
 * Runs the settings panel. Each child adapter holds an executioner; it is initialized once in
 * OnInit and then applies, resets or reverts its setting. Showing the panel hides the action
 * panel's content, and that content returns after the hide transition. Hiding with unapplied
 * changes reverts them. While in the settings state, Update refreshes the layout visuals every
 * half second.
 */
using UnityEngine;
using System.Collections.Generic;
using Shark;
using Coffee.Common;
using Coffee.Business;
using Coffee.Data;

public class GO_AppSettings : GraphicalObject {
	public GO_Action goAction;

	public Adapter_AppSettings adapter;
	public Layout_AppSettings layoutL;
	public Trans_AppSettings trans;

	internal float timeToUpdateButtUpdate;

	public GameObject devModeTriggerer;
	public UI2DSprite devModeMark;
	int devModeTriggerCount;

	private void DevModeInit() {
		Operator.DevModeInit();
		this.devModeTriggerer.SetActive(Operator.DevModeEnabled);
	}

	#region Override Method
	protected override void OnInit() {
		this.DevModeInit();
		// The module and data directories both point at the operator's work path.
		Shark.Common.GlobalSettings.ModuleDirectory = Shark.Common.GlobalSettings.DataDirectory = Operator.WorkPath;
		if (Application.platform == RuntimePlatform.Android)
			Updator.Platform = Platforms.Android;

		// The version is parsed from the version name string, which must be in System.Version
		// format.
		Updator.CurrentVersion = new System.Version(Operator.SAppVersionName);

		adapter.GO = adapter.go = this;
		this.Adapter = adapter;
		layoutL.GO = layoutL.go = this;
		this.Layout = layoutL;
		trans.GO = trans.go = this;
		this.Trans = trans;

		this.Rect.alpha = 0f;
		this.Trans.GrTransObj.SetActive(false);
		this.ContentGr.SetActive(false);

		// Each executioner gets its adapter before Init.
		for (int i = 0; i < adapter.curChildAdapters.Count; i++) {
			adapter.curChildAdapters[i].executioner.adapter = adapter.curChildAdapters[i];
			adapter.curChildAdapters[i].executioner.Init();
		}
	}
	protected override void OnShow() {
		MGUI.UIState = GUIState.ViewSettings;

		this.goAction.ContentGr.SetActive(false);
		this.ContentGr.SetActive(true);

		this.Trans.FindTargetTransform();
		this.Rect.alpha = 0f;
	}
	/// <summary>
	/// Changes are reverted only when flagged. The flag is cleared either way.
	/// </summary>
	protected override void OnHide() {
		if (adapter.changed) {
			for (int i = 0; i < adapter.curChildAdapters.Count; i++) {
				adapter.curChildAdapters[i].executioner.RevertChangedSetting();
			}
		}

		this.adapter.changed = false;
	}
	protected override void OnDoneWaitTransition() {
		if (this.vState == ViewState.Hidden) {
			this.Trans.GrTransObj.SetActive(false);
			this.ContentGr.SetActive(false);
			this.goAction.ContentGr.SetActive(true);
		}
	}
	protected override void OnTurnVisible() {
		this.Rect.alpha = 1f;
		// The first refresh comes once RealTime.time passes 1. A value of 0 disables refreshing.
		this.timeToUpdateButtUpdate = 1f;
	}
	#endregion

	/// <summary>
	/// changed is cleared before going back, so OnHide will not revert the settings that were just
	/// applied. ResetSetting follows the same order.
	/// </summary>
	public void ApplySetting() {
		for (int i = 0; i < adapter.curChildAdapters.Count; i++) {
			adapter.curChildAdapters[i].executioner.ApplySetting();
		}

		this.adapter.changed = false;
		MGUI.UIGoBack();
	}
	public void ResetSetting() {
		for (int i = 0; i < adapter.curChildAdapters.Count; i++) {
			adapter.curChildAdapters[i].executioner.ResetSetting();
		}

		this.adapter.changed = false;
		MGUI.UIGoBack();
	}
	
	void Update() {
		if (MGUI.UIState != GUIState.ViewSettings) { return; }

		if (this.timeToUpdateButtUpdate == 0f || RealTime.time < this.timeToUpdateButtUpdate) { return; }
		this.timeToUpdateButtUpdate = RealTime.time + 0.5f;
		layoutL.UpdateVisual();
	}

	/// <summary>
	/// Each tap toggles the mark, and each tap that turns it on adds one while dev mode is off.
	/// After five such taps (taps 1, 3, 5, 7 and 9), tap 10 turns dev mode on, logs the shop state
	/// and the UI state history, and resets the counter.
	/// </summary>
	public void TriggerDevMode() {
		this.devModeMark.gameObject.SetActive(!this.devModeMark.gameObject.activeSelf);
		this.devModeMark.color = (MGUI.DevMode) ? Color.red : MC.mJalmezaOrange(1f);

		if (MGUI.DevMode == false && devModeTriggerCount < 5 && this.devModeMark.gameObject.activeSelf == true) {
			devModeTriggerCount++;
		} else if (MGUI.DevMode == false && devModeTriggerCount == 5) {
			Debug.LogWarning(MT.List(Shop.HostStarted, Shop.ClientStarted, Shop.ServerLoggedIn, Shop.DisplayState));
			MGUI.DevMode = true;
			this.devModeMark.gameObject.SetActive(false);
			devModeTriggerCount = 0;
			
			string t_str = string.Empty;
			for (int i = 0; i < MGUI.UIStatesList.Count; i++) {
				t_str +=  MGUI.UIStatesList[i] + "/ ";
			}
			Debug.LogWarning(t_str);
		}
	}
}

[System.Serializable]
public class Adapter_AppSettings : Adapter {
	internal GO_AppSettings go;
	public bool changed;

	public List<Adapter_AppSettingsCell> curChildAdapters = new List<Adapter_AppSettingsCell>();

	#region Override Methods
	/// <summary>
	/// There is one cell per configured child adapter.
	/// </summary>
	protected override void OnBindData() {
		go.layoutL.NeededCellCount = curChildAdapters.Count;
	}
	#endregion
}
