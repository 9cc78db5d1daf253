/*
 * Maps the bar input setting value to a static BarInputMode and applies it to the bar view. Values
 * 0 to 3 select None, Mouse, Touch and EachItem, and any other value leaves the mode unchanged.
 * The mode is pushed to GoBar only while the bar view is in the UI state list. Outside a preview,
 * the change is then marked and applied as a setting.
 */
using Coffee.Business;
using UnityEngine;

public class SettingExe_BarInput : SettingExecutioner {
   public GO_Bar GoBar;
   public static BarInputMode mode = BarInputMode.None;
   private bool previewing;

   protected override void OnPostInit() {
      this.GoBar.settingExeBarInput = this;
      this.ChangeInputMode(this.adapter.curValue);
   }

   protected override void OnPreview() {
      // previewing is set only for this call, so ChangeInputMode skips marking and applying.
      this.previewing = true;
      this.ChangeInputMode(this.adapter.curValue);
      this.previewing = false;
   }

   protected override void OnRevertChanged() {
      if (this.changed)
         this.ChangeInputMode(this.adapter.curValue);
   }

   protected override void OnApply() {
      if (this.changed)
         this.ChangeInputMode(this.adapter.curValue);
   }

   protected override void OnReset() { this.ChangeInputMode(this.adapter.curValue); }

   public void ChangeInputMode(float appliedModeIndex) {
      if (appliedModeIndex == 0.0F)
         SettingExe_BarInput.mode = BarInputMode.None;
      else if (appliedModeIndex == 1.0F)
         SettingExe_BarInput.mode = BarInputMode.Mouse;
      else if (appliedModeIndex == 2.0F)
         SettingExe_BarInput.mode = BarInputMode.Touch;
      else if (appliedModeIndex == 3.0F)
         SettingExe_BarInput.mode = BarInputMode.EachItem;
      if (!MGUI.UIStatesList.Contains(GUIState.ViewBar)) return;
      if (SettingExe_BarInput.mode == BarInputMode.Mouse) {
         this.GoBar.ForceUseMouse();
         // The value written back keeps the setting aligned with the mode the bar was forced into.
         this.adapter.curValue = 1.0F;
      } else if (SettingExe_BarInput.mode == BarInputMode.EachItem) {
         this.GoBar.ForceClickOnEachItem();
         this.adapter.curValue = 3.0F;
      } else if (SettingExe_BarInput.mode == BarInputMode.Touch) {
         this.GoBar.ForceUseTouch();
         this.adapter.curValue = 2.0F;
      }
      // A preview is not saved, so a revert can still restore the previous mode.
      if (this.previewing) return;
      this.changed = true;
      this.ApplySetting();
   }

   public void CheckInput() {
      // With no mode chosen, touch hardware selects Touch at once. Otherwise, on the bar view, a
      // prompt lets the user pick, and it calls ChooseTouch or ChooseMouse on GoBar.
      if (SettingExe_BarInput.mode == BarInputMode.None) {
         if (MGUI.HasTouch)
            ChangeInputMode(2);
         else {
            if (MGUI.UIState != GUIState.ViewBar) return;
            MGUI.Prompt(false, Localization.Get("str-BarInputChoseTitle"), Localization.Get("str-BarInputChoseBody"),
               new string[] {Localization.Get("str-Touch"), Localization.Get("str-Mouse")},
               new MonoBehaviour[] {this.GoBar, this.GoBar}, new string[] {"ChooseTouch", "ChooseMouse"});
         }
      }
   }
}
