/*
 * Applies the animation speed setting to a set of tweeners. The setting value is rounded to an
 * index into appliedSpeeds. That entry becomes the static TransDuration and the duration of each
 * UITweener found on twTargets.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingExe_AnimSpeed : SettingExecutioner {
   public static int appliedSpeedIndex;
   public static float[] sAppliedSpeeds;
   public static float TransDuration = 0.3F;
   public float[] appliedSpeeds;
   public GameObject[] twTargets;
   List<UITweener> compsTw = new List<UITweener>();

   protected override void OnPreInit() {
      // The tweeners are collected only once, so repeated initialisation does not add the same
      // ones twice.
      if (this.compsTw.Count == 0)
         for (int i = 0; i < this.twTargets.Length; i++) {
            this.compsTw.AddRange(this.twTargets[i].GetComponents<UITweener>());
         }
   }

   protected override void OnPostInit() { this.ChangeSpeed(this.adapter.curValue); }

   protected override void OnPreview() { this.ChangeSpeed(this.adapter.curValue); }

   protected override void OnRevertChanged() {
      if (this.changed)
         this.ChangeSpeed(this.adapter.curValue);
   }

   protected override void OnApply() {
      if (this.changed)
         this.ChangeSpeed(this.adapter.curValue);
   }

   protected override void OnReset() { this.ChangeSpeed(this.adapter.curValue); }

   public void ChangeSpeed(float appliedSpeedIndex) {
      // For example, a value of 1.6 rounds to index 2 and picks appliedSpeeds[2]; the rounded
      // value must be a valid index.
      SettingExe_AnimSpeed.TransDuration = this.appliedSpeeds[Mathf.RoundToInt(appliedSpeedIndex)];
      SettingExe_AnimSpeed.sAppliedSpeeds = this.appliedSpeeds;
      for (int i = 0; i < this.compsTw.Count; i++)
         this.compsTw[i].duration = SettingExe_AnimSpeed.TransDuration;
   }
}
