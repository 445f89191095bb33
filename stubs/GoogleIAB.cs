// Stand-in for Google Play billing as GoogleProductStore uses it (GoogleIAB and its GoogleIABManager events).
// A purchase always answers unpaid, on the next frame; only a test's own call to AnswerPaid makes it answer paid.
using System;
using UnityEngine;

public static class GoogleIAB
{
	static bool s_AnswerPaid;

	/// <summary>For tests only: make purchases succeed (true) or fail as unpaid (false, the default).</summary>
	public static void AnswerPaid(bool paid) { s_AnswerPaid = paid; }

	public static void purchaseProduct(string productId)
	{
		Debug.Log("Google Play billing: purchase " + productId);
		Scene.Later(() => GoogleIABManager.Raise(s_AnswerPaid, productId));
	}
}

public static class GoogleIABManager
{
	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;

	internal static void Raise(bool paid, string productId)
	{
		if (paid && purchaseSucceededEvent != null) purchaseSucceededEvent(productId);
		if (!paid && purchaseFailedEvent != null) purchaseFailedEvent("unpaid: " + productId);
	}
}
