/// <summary>
/// Handles NGUI "Swipe Sensitive" UIPopupList.
/// </summary>
public class SettingExe_SwipeSensitive : SettingExecutioner {

    public SwipeRecognizer swipeRecognizer;

    protected override void OnPostInit() {
        ChangeMinSwipe(adapter.curValue);
    }

    protected override void OnPreview() {
        ChangeMinSwipe(adapter.curValue);
    }

    /// <summary>
    /// Init, preview and reset always reapply the current value, but revert and apply do so only
    /// when the value changed.
    /// </summary>
    protected override void OnRevertChanged() {
        if (changed) {
            ChangeMinSwipe(adapter.curValue);
        }
    }

    protected override void OnApply() {
        if (changed) {
            ChangeMinSwipe(adapter.curValue);
        }
    }

    protected override void OnReset() {
        ChangeMinSwipe(adapter.curValue);
    }

    public void ChangeMinSwipe(float swipeValueIndex) {
        // Maps the popup index to centimeter thresholds: 2 is easy with distance 1 and velocity 2,
        // 1 is normal with 2 and 5, and 0 is hard with 5 and 10. Any other value, such as a
        // fraction, leaves the recognizer unchanged.
        if (swipeValueIndex == (float)2) {
            // Easy
            swipeRecognizer.DistanceUnit = DistanceUnit.Centimeters;
            swipeRecognizer.MinDistance = 1;
            swipeRecognizer.MinVelocity = 2;

        } else if (swipeValueIndex == (float)1) {
            // Normal
            swipeRecognizer.DistanceUnit = DistanceUnit.Centimeters;
            swipeRecognizer.MinDistance = (float)2;
            swipeRecognizer.MinVelocity = (float)5;

        } else if (swipeValueIndex == (float)0) {
            // Hard
            swipeRecognizer.DistanceUnit = DistanceUnit.Centimeters;
            swipeRecognizer.MinDistance = (float)5;
            swipeRecognizer.MinVelocity = (float)10;

        }
    }

}
