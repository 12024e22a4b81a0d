/*
 * Color helpers: comparison with a small per-channel tolerance, lookup of a matching named color
 * among the properties of Color and SystemColors, and lightness, saturation and hue changes done
 * through Shlwapi's HLS conversion functions. Most HLS helpers call ColorToHLS, change one
 * component and rebuild the color with FromHLS. GetHueColor reads the static SetLumValue and
 * SetSatValue, so SetHueValues must run before it.
 */
using System;
using System.Drawing;
using System.Collections;

public static class Colors
{
	/// <summary>
	/// Lists built once in the static constructor from Reflected.GetProperties on Color and
	/// SystemColors; GetKnown casts every entry to Color.
	/// </summary>
	internal static ArrayList webColors;
	internal static ArrayList sysColors;
	[System.Runtime.InteropServices.DllImport("Shlwapi.dll")]
	public static extern int ColorHLSToRGB(int hue, int lum, int sat);

	[System.Runtime.InteropServices.DllImport("Shlwapi.dll")]
	public static extern void ColorRGBToHLS(int rgb, out int hue, out int lum, out int sat);

	[System.Runtime.InteropServices.DllImport("Shlwapi.dll")]
	public static extern int ColorAdjustLuma(int rgb, int data, bool scale);

	static Colors()
	{
		webColors = Reflected.GetProperties(typeof(Color));
		sysColors = Reflected.GetProperties(typeof(SystemColors));
	}

	/// <summary>
	/// Returns the first named color that matches within 1 per channel, trying web colors before
	/// system colors; a color that is already known, or that matches nothing, comes back unchanged.
	/// </summary>
	public static Color GetKnown(Color color)
	{
		if (!color.IsKnownColor)
		{
			color = GetKnown(color, webColors);
		}
		if (!color.IsKnownColor)
		{
			color = GetKnown(color, sysColors);
		}
		return color;
	}

	public static Color GetKnown(Color color, ArrayList colors)
	{
		int getKnown = 0;
		while (getKnown < colors.Count)
		{
			Color known = (Color)colors[getKnown++];
			if (Equals(color, known))
			{
				return known;
			}
		}
		return color;
	}

	public static string ToString(Color color)
	{
		return Converters.ToString(GetKnown(color));
	}

	/// <summary>
	/// True for an empty Color and also for any color within 1 per channel of Color.Empty, alpha
	/// included.
	/// </summary>
	public static bool IsEmpty(Color color)
	{
		return color.IsEmpty || Equals(color, Color.Empty);
	}

	public static bool DontUse(Color color)
	{
		return IsEmpty(color) || Equals(color, Color.Transparent);
	}


	public static bool Equals(Color color1, Color color2)
	{
		return Equals(color1, color2, (byte)1);
	}

	/// <summary>
	/// Alpha is compared too, so colors whose transparency differs by more than delta are not
	/// equal.
	/// </summary>
	public static bool Equals(Color color1, Color color2, byte delta)
	{
		return Equals(color1.A, color2.A, delta) && Equals(color1.R, color2.R, delta) &&
			Equals(color1.G, color2.G, delta) && Equals(color1.B, color2.B, delta);
	}

	/// <summary>
	/// The subtraction is done on int, so it cannot wrap; e.g. 3 and 250 differ by 247.
	/// </summary>
	public static bool Equals(byte part1, byte part2, byte delta)
	{
		return Math.Abs(part1 - part2) <= delta;
	}

	public static void Swap(ref Color color1, ref Color color2)
	{
		Color color3 = color1;
		color1 = color2;
		color2 = color3;
	}

	/// <summary>
	/// Copies the non-empty colors to the front of a same-length array in their order; the
	/// remaining slots keep the default value.
	/// </summary>
	public static Color[] Arrange(Color[] colors)
	{
		Color[] array = new Color[colors.Length];
		int i = 0;
		foreach (Color color in colors)
		{
			if (!IsEmpty(color))
			{
				array[i++] = color;
			}
		}
		return array;
	}

	public static Color FromHLS(int hue, int lum, int sat)
	{
		return FromRGB(ColorHLSToRGB(hue, lum, sat));
	}

	/// <summary>
	/// Reads the int in Color.ToArgb byte order on a little-endian machine: byte 0 is blue, 1
	/// green, 2 red. Alpha is not read, so the result is opaque.
	/// </summary>
	public static Color FromRGB(int rgb)
	{
		byte[] buf = BitConverter.GetBytes(rgb);
		return Color.FromArgb(buf[2], buf[1], buf[0]);
	}

	/// <summary>
	/// Scales saturation by percent with a floor of 2: sat 50 at 30 gives 15, while sat 5 at 10
	/// gives 0 and is raised to 2.
	/// </summary>
	public static Color Grayed(Color color, int percent)
	{
		int hue, lum, sat;
		ColorToHLS(color, out hue, out lum, out sat);
		sat = sat * percent / 100;
		if (sat < 2)
		{
			sat = 2;
		}
		return FromHLS(hue, lum, sat);
	}

	/// <summary>
	/// Only a color on the wrong side of AppConfig.Brightness changes: for dark mode its lightness
	/// becomes Brightness - 8, for light mode Brightness + 8.
	/// </summary>
	public static Color ModeColor(Color color, bool dark)
	{
		if (dark != IsDarkColor(color))
		{
			return GetLumColor(color, AppConfig.Brightness + (dark ? -8 : 8));
		}
		return color;
	}

	public static bool IsBlackness(Color color)
	{
		return GetLumValue(color) < AppConfig.WhiteTexts;
	}

	public static bool IsDarkColor(Color color)
	{
		return GetLumValue(color) < AppConfig.Brightness;
	}

	public static int GetLumValue(Color color)
	{
		int hue, lum, sat;
		ColorToHLS(color, out hue, out lum, out sat);
		return lum;
	}

	public static Color GetLumColor(Color color, int lum)
	{
		int hue, prevLum, sat;
		ColorToHLS(color, out hue, out prevLum, out sat);
		return FromHLS(hue, lum, sat);
	}

	/// <summary>
	/// lum is multiplied by 10 before the ColorAdjustLuma call with scaling on, so 3 is passed as
	/// 30; 0 skips the call.
	/// </summary>
	public static Color GetRelColor(Color color, int lum)
	{
		if (lum != 0)
		{
			return FromRGB(ColorAdjustLuma(color.ToArgb(), lum * 10, true));
		}
		return color;
	}
	public static void ColorToHLS(Color color, out int hue, out int lum, out int sat)
	{
		ColorRGBToHLS(color.ToArgb(), out hue, out lum, out sat);
	}

	/// <summary>
	/// Results of SetHueValues, shared by every caller and read by GetHueColor.
	/// </summary>
	public static int SetSatValue = 0;
	public static int SetLumValue = 0;

	/// <summary>
	/// Picks lightness and saturation for a theme: lum below 8 becomes 66 (dark) or 226 (light),
	/// and lum below min is raised to 16 or AppConfig.Brightness; sat below 8 becomes 99 or 124,
	/// and sat below mul is raised to 32 or 64.
	/// </summary>
	public static void SetHueValues(Color color, bool dark)
	{
		int hue, lum, sat;

		ColorToHLS(color, out hue, out lum, out sat);
		int mul = dark ? 32 : 64;
		int min = dark ? 16 : AppConfig.Brightness;
		int min2 = dark ? 66 : 226;
		int max2 = dark ?  99 : 124;

		SetLumValue = (lum < 8 ? min2 : (lum < min ? min : lum));
		SetSatValue = (sat < 8 ? max2 : (sat < mul ? mul : sat));
	}

	/// <summary>
	/// Keeps the hue but takes lightness from SetLumValue; saturation is 2 or 4 for near-gray input
	/// (sat under 3), 32 or 64 for input under 16, otherwise SetSatValue.
	/// </summary>
	public static Color GetHueColor(Color color, bool dark)
	{
		int hue, lum, sat;

		ColorToHLS(color, out hue, out lum, out sat);

		color = FromHLS(hue, SetLumValue, (sat < 3 ? (dark ? 2 : 4) : (sat < 16 ? (dark ? 32 : 64) : SetSatValue)));
		if (dark && sat < 3)
		{
			// In dark mode a near-gray input is flattened to a true gray by averaging its
			// channels, keeping alpha.
			int max = (color.R + color.G + color.B) / 3;
			color = Color.FromArgb(color.A, max, max, max);
		}
		return ModeColor(color, dark);
	}

	/// <summary>
	/// Averages red, green and blue over the pixels whose alpha is not 0, using long sums so large
	/// images cannot overflow; the result is opaque, and an image with no such pixels gives
	/// Color.Empty.
	/// </summary>
	public static Color AverageColor(Bitmap image)
	{
		Color color;
		int pixel, row;
		int count = 0;
		int height = image.Height;
		int width = image.Width;
		long gAver = 0;
		long bAver = 0;
		long rAver = 0;

		for (pixel = 0; pixel < width; pixel++)
		{
			for (row = 0; row < height; row++)
			{
				color = image.GetPixel(pixel, row);
				if (color.A != 0)
				{
					rAver += color.R;
					bAver += color.B;
					gAver += color.G;
					count++;
				}
			}
		}
		if (count != 0)
		{
			return Color.FromArgb((byte)(rAver / count), (byte)(gAver / count), (byte)(bAver / count));
		}
		return Color.Empty;
	}
}
