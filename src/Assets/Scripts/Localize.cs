using UnityEngine;

/// <summary>
/// The game's text.  The keys are the English text, which is the language of this build.
/// </summary>
public static class Localize
{
	public static string Get(string key)
	{
		return key;
	}

	// English text keeps the font its mesh was made with.
	public static void SetFont(TextMesh textMesh)
	{
	}
}
