/// <summary>
/// A toast message posted through MGUI.Toast and shown by ToastLoadingDisplay.
/// </summary>
public class AToast {
	public readonly ToastType type;
	/// <summary>
	/// Seconds on screen; a KeepOn toast stays until the next one.
	/// </summary>
	public readonly float duration;
	public readonly string message;

	public AToast(ToastType gType, float gDuration, string gMessage) {
		type = gType;
		duration = gDuration;
		message = gMessage;
	}
}

/// <summary>
/// Values shared by the key boxes and panels.
/// </summary>
public static class VALS {
	/// <summary>
	/// Index into Currency.All of the currency amounts are typed and shown in. KBInput moves it and
	/// wraps it around, so it stays within the currency list.
	/// </summary>
	public static int CurCurrencyIndex;
}
