// Stand-in for the NGUI UI library (UIFont): a small working replacement of the members the game calls.
using UnityEngine;

/// <summary>
/// A font with fixed-width glyphs: each character is GlyphWidth wide and each line one unit high
/// (NGUI's printed sizes are in units of the font's line height).
/// </summary>
public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	public const float GlyphWidth = 0.5f;

	/// <summary>
	/// Width of the longest line times GlyphWidth by the number of lines ('\n'). With encoding, the
	/// colour codes are not printed and are not counted.
	/// </summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (text == null)
		{
			text = string.Empty;
		}
		if (encoding)
		{
			text = NGUITools.StripSymbols(text);
		}
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		return new Vector2(longest * GlyphWidth, lines.Length);
	}
}
