/*
 * Static debug helpers that turn an array into a comma-separated string and estimate a texture's
 * memory from its size padded up to powers of two.
 */
using UnityEngine;

public static class DebugUtils
{
	public static void Assert (bool condition, string message)
	{
	}
	
	
	#region Texture debugging

	private struct TextureInfo {
		public float memoryUsage;
		public int allocCount;
	}
	
	public static string ArrayToString<T> (T[] array)
	{
		string text = string.Empty;
		for (int q = 0; q < array.Length; q++) {
			if (array[q] != null) {
				text += array[q].ToString () + ", ";
			} else {
				text += "(null), ";
			}
		}
		// Drops the trailing separator, so [1, null] gives "1, (null)"; an empty array returns an
		// empty string.
		if (text.EndsWith (", ")) {
			text = text.Substring (0, text.LastIndexOf (", "));
		}
		return text;
	}

	public static int GetTextureMemoryBytes (Texture2D texture)
	{
		// RGB24 counts 3 bytes per pixel and every other format counts 4.
		int bytesPerPixel = (texture.format == TextureFormat.RGB24) ? 3 : 4;
		// Example: a 100 by 60 RGB24 texture counts as 128 * 64 * 3 = 24576 bytes.
		return Mathf.NextPowerOfTwo (texture.width) * Mathf.NextPowerOfTwo (texture.height) * bytesPerPixel;
	}
	
	public static void PrintTextureMemoryInfo (Texture2D texture, bool alloc)
	{
	}
	
	public static void PrintTextureMemorySummary ()
	{
	}
	#endregion
}
