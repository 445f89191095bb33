using UnityEngine;

/// <summary>
/// The NOOK store, where the full version is sold under its EAN.
/// </summary>
public static class FortumoManager
{
	// The full version's EAN in the NOOK store.
	public static string EAN = "2940000000000";

	public static void DirectToNOOKStore(string ean)
	{
		Application.OpenURL("http://www.barnesandnoble.com/s/" + ean);
	}
}
