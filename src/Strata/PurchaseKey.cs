using UnityEngine;

/// <summary>
/// The key of something sold.  A purchase is recorded in PlayerPrefs under key + "Purchased", where Set reads a
/// bought set: a set's key is its name.
/// </summary>
public class PurchaseKey : ScriptableObject
{
	public string key;

	public bool IsPurchased
	{
		get { return PlayerPrefs.GetInt(key + "Purchased", 0) == 1; }
	}
}
