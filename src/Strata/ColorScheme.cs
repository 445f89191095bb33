/*
 * Looks up a color's palette index with alpha forced to one, returning -1 if absent.
 */
using UnityEngine;

public class ColorScheme : ScriptableObject
{
	public Color[] colors;

	public int GetColorSchemeIndex(Color c)
	{
		c.a = 1;
		return System.Array.IndexOf(colors, c);
	}
}
