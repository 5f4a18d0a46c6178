using UnityEngine;

/// <summary>
/// Small helpers for the interface: short number text, colours from hex text, reparenting and the
/// size of the interface in UI units.
/// </summary>
public static class UnityHelper
{
	/// <summary>
	/// The UI is laid out for a screen 960 units high; the width follows the screen's aspect.
	/// </summary>
	private const float UI_HEIGHT = 960f;

	/// <summary>
	/// Shortens a number for a narrow label, cutting (not rounding) to at most one decimal:
	/// 950 gives "950", 1500 gives "1.5K", 1999 gives "1.9K", 25000 gives "25K", 123456 gives
	/// "123K" and 2500000 gives "2.5M".
	/// </summary>
	public static string Truncate(int value)
	{
		if (value < 1000)
		{
			return value.ToString();
		}
		if (value < 1000000)
		{
			return Shorten(value, 1000) + "K";
		}
		if (value < 1000000000)
		{
			return Shorten(value, 1000000) + "M";
		}
		return Shorten(value, 1000000000) + "B";
	}

	/// <summary>
	/// Reads "rrggbb" or "rrggbbaa", with or without a leading '#'; without alpha the colour is
	/// opaque.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		hex = hex.TrimStart('#');

		float r = System.Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
		float g = System.Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
		float b = System.Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
		float a = hex.Length >= 8 ? System.Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;

		return new Color(r, g, b, a);
	}

	/// <summary>
	/// Puts child under newParent keeping its local position, rotation and scale, as a fresh
	/// instance of a prefab is laid out, rather than its place in the world.
	/// </summary>
	public static void ReparentTransform(Transform child, Transform newParent)
	{
		Vector3 localPosition = child.localPosition;
		Quaternion localRotation = child.localRotation;
		Vector3 localScale = child.localScale;

		child.parent = newParent;

		child.localPosition = localPosition;
		child.localRotation = localRotation;
		child.localScale = localScale;
	}

	/// <summary>
	/// The screen's size in UI units: 960 high, and as wide as the aspect gives, so a 640x960
	/// screen gives 640 x 960 and a 1136x640 screen 1704 x 960.
	/// </summary>
	public static Vector2 CalculateUIResolution()
	{
		return new Vector2(UI_HEIGHT * Screen.width / Screen.height, UI_HEIGHT);
	}

	/// <summary>
	/// value in whole units, with one decimal kept below 100 units.
	/// </summary>
	private static string Shorten(int value, int unit)
	{
		int whole = value / unit;
		if (whole >= 100)
		{
			return whole.ToString();
		}

		int tenths = value / (unit / 10) % 10;
		return tenths == 0 ? whole.ToString() : whole + "." + tenths;
	}
}
