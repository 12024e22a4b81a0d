using System;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// Colour helpers over the Shlwapi HLS conversions, where hue, luminance and saturation each run
/// from 0 to 240.
/// </summary>
internal static class Colors
{
	[DllImport("Shlwapi.dll")]
	public static extern int ColorHLSToRGB(int hue, int lum, int sat);

	[DllImport("Shlwapi.dll")]
	static extern void ColorRGBToHLS(int rgb, out int hue, out int lum, out int sat);

	[DllImport("Shlwapi.dll")]
	static extern int ColorAdjustLuma(int rgb, int data, bool scale);

	/// <summary>
	/// A colour whose luminance is below this is dark (MenuLightFrom in the settings).
	/// </summary>
	public static int LightFrom = 120;

	public static bool IsDarkColor(Color color)
	{
		int hue, lum, sat;
		ColorToHLS(color, out hue, out lum, out sat);
		return lum < LightFrom;
	}

	public static void ColorToHLS(Color color, out int hue, out int lum, out int sat)
	{
		ColorRGBToHLS(ColorTranslator.ToWin32(color), out hue, out lum, out sat);
	}

	public static Color GetRelColor(Color color, int lum)
	{
		if (lum != 0)
		{
			// Shlwapi takes the relative change in tenths of a percent, so lum 5 becomes 50, a 5%
			// change.
			return ColorTranslator.FromWin32(ColorAdjustLuma(ColorTranslator.ToWin32(color), lum * 10, true));
		}
		return color;
	}

	public static Color ToGrayColor(Color color)
	{
		int hue, lum, sat;
		ColorToHLS(color, out hue, out lum, out sat);
		return ColorTranslator.FromWin32(ColorHLSToRGB(hue, lum, 0));
	}
}
