/*
 * Makes the palette set on a scene component available as statics: MyColors.Init, called from
 * MGUI.GuiInit, copies its five colors into MC, whose helpers return brighter, darker or gray
 * variants, each with alpha 1.
 */
using UnityEngine;

public class MyColors : MonoBehaviour
{
	public Color JalmezaOrange;
	public Color Green;
	public Color Cyan;
	public Color Purple;
	public Color Red;

	public void Init ()
	{
		MC.JalmezaOrange = this.JalmezaOrange;
		
		MC.Green = this.Green;

		MC.Cyan = this.Cyan;

		MC.Purple = this.Purple;

		MC.Red = this.Red;
	}
}
public class MC
{
	public static Color JalmezaOrange;
	public static Color Green;
	public static Color Cyan;
    public static Color Purple;
    public static Color Red;

    public static Color mJalmezaOrange(float brightStep = 0)
    {
		// Each brightStep adds 0.1 to every channel, so a negative step darkens; e.g. step 2 turns
		// (0.5, 0.3, 0.1) into (0.7, 0.5, 0.3). mCyan, mGreen and mRed work the same way on their
		// own colors.
		return new Color(JalmezaOrange.r + 0.1f * brightStep, 
                         JalmezaOrange.g + 0.1f * brightStep, 
                         JalmezaOrange.b + 0.1f * brightStep, 1);
    }

    public static Color mCyan(float brightStep = 0)
    {
		return new Color(Cyan.r + 0.1f * brightStep, 
                         Cyan.g + 0.1f * brightStep, 
                         Cyan.b + 0.1f * brightStep, 1);
    }
    public static Color mGreen(float brightStep = 0)
    {
        return new Color(Green.r + 0.1f * brightStep,
                         Green.g + 0.1f * brightStep,
                         Green.b + 0.1f * brightStep, 1);
    }

    public static Color mRed(float brightStep)
    {
        return new Color(Red.r + 0.1f*brightStep, 
                         Red.g + 0.1f * brightStep, 
                         Red.b + 0.1f * brightStep, 1);
    }

    public static Color Gray(float brightness)
    {
        return new Color(brightness, brightness, brightness, 1);
    }

    public static Color ColLighter(Color c)
    {
        return new Color(c.r + 0.1f, c.g + 0.1f, c.b + 0.1f, 1);
    }
    public static Color ColDarker(Color c)
    {
        // Subtracts 0.1 per channel and clamps to 0..1, e.g. (0.05, 0.4, 0.9) becomes (0, 0.3,
        // 0.8).
        float r= Mathf.Clamp(c.r - 0.1f, 0, 1),
              g = Mathf.Clamp(c.g - 0.1f, 0, 1),
              b = Mathf.Clamp(c.b - 0.1f, 0, 1);
        return new Color(r,g,b, 1);
    }

    public static Color ColDarker(Color c ,int times)
    {
        // Subtracts 0.1 times times before clamping, so times 3 removes 0.3 from each channel.
        float r = Mathf.Clamp(c.r - 0.1f * times, 0, 1),
              g = Mathf.Clamp(c.g - 0.1f * times, 0, 1),
              b = Mathf.Clamp(c.b - 0.1f * times, 0, 1);
        return new Color(r, g, b, 1);
    }
}
