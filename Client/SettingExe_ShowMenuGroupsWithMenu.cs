/*
 * Sets a global flag from the popup: index 1 shows menu groups with the menu and any other value
 * turns it off. Each time it runs, the menu view is marked uninitialized. It runs on init, preview
 * and reset, and on revert or apply only when the value changed.
 */
using UnityEngine;

/// <summary>
/// Handles NGUI "Menu Groups Style" UIPopupList.
/// </summary>
public class SettingExe_ShowMenuGroupsWithMenu : SettingExecutioner {

    public ViewMenu ViewMenu;

    protected override void OnPostInit() {
        ChangeShowMenuGroupsWithMenu(adapter.curValue);
    }

    protected override void OnPreview() {
        ChangeShowMenuGroupsWithMenu(adapter.curValue);
    }

    protected override void OnRevertChanged() {
        if (changed) {
            ChangeShowMenuGroupsWithMenu(adapter.curValue);
        }
    }

    protected override void OnApply() {
        if (changed) {
            ChangeShowMenuGroupsWithMenu(adapter.curValue);
        }
    }

    protected override void OnReset() {
        ChangeShowMenuGroupsWithMenu(adapter.curValue);
    }

    public void ChangeShowMenuGroupsWithMenu(float appliedModeIndex) {
        // This is an exact float compare, so only a value of exactly 1 enables the flag.
        MGUI.ShowMenuGroupsWithMenu = appliedModeIndex == 1;
        ViewMenu.vState = ViewState.UnInitialized;
    }

}
