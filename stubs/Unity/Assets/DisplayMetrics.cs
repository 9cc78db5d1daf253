// Stand-in for the native DisplayMetrics utility: the screen's density and status bar.
/// <summary>Screen density in dots per inch and the iOS status bar height in pixels.</summary>
public static class DisplayMetrics
{
    public static int DensityDPI { get { return 160; } }
    public static int StatusBarHeight { get { return 0; } }
}
