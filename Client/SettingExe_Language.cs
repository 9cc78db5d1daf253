using UnityEngine;

/// <summary>
/// Handles NGUI "Language" UIPopupList.
/// </summary>
public class SettingExe_Language : SettingExecutioner {

    public ViewMenu viewMenu;
    public ViewTable viewTable;

    /// <summary>
    /// Picks the default option index by substring match on option keys; when several keys match,
    /// the last one wins.
    /// </summary>
    protected override void OnPreInit() {
        // Update the UIPopupList with available database languages and try to select the applied language.
        if (Application.systemLanguage == SystemLanguage.Vietnamese) {

            // If running application's language is VI, Let's select it as default.
            for (int i = 0; i < adapter.optionnamekeys.Count; i++) {
                if (adapter.optionnamekeys[i].Contains("iệt")) {
                    adapter.defaultValue = i;
                }
            }

        } else {
            // Else, default to english.
            for (int i = 0; i < adapter.optionnamekeys.Count; i++) {
                if (adapter.optionnamekeys[i].Contains("eng")) {
                    adapter.defaultValue = i;
                }
            }
        }
    }

    protected override void OnPostInit() {
        ChangeLanguage();
    }

    protected override void OnPreview() {
        ChangeLanguage();
    }

    protected override void OnRevertChanged() {
        if (changed) {
            ChangeLanguage();
        }
    }

    protected override void OnReset() {
        ChangeLanguage();
    }

    /// <summary>
    /// The option index comes from the rounded adapter value, so it must stay within
    /// optionnamekeys. Only the visible view's top label is refreshed.
    /// </summary>
    void ChangeLanguage() {
        Localization.language = adapter.optionnamekeys[Mathf.RoundToInt(adapter.curValue)];
        goAppSetting.layoutL.UpdateVisual();

        if (MGUI.UIStatesList.Contains(GUIState.ViewM)) {
            viewMenu.ChangeTopLabel();
        } else {
            viewTable.ChangeTopLabel();
        }
    }

}
