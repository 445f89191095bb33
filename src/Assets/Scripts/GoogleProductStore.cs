using UnityEngine;

/// <summary>
/// The products sold through Google Play billing: the sold sets (by their purchase key) and hint packs.
/// A bought set is recorded as its key + "Purchased" (PurchaseKey, Set), bought hints are added to
/// HintsUI.HintsRemaining, and any purchase sets "Spent Real World Money" (AdManager).
/// </summary>
public static class GoogleProductStore
{
	[System.Serializable]
	public class GoogleProduct
	{
		public string product_id;
		public PurchaseKey purchaseKey;
		public int hints;
	}

	public static GoogleProduct[] products = new GoogleProduct[0];

	public static GoogleProduct FindProductByPurchaseKey(PurchaseKey purchaseKey)
	{
		if (purchaseKey == null)
			return null;
		return System.Array.Find(products, p => p.purchaseKey != null && p.purchaseKey.key == purchaseKey.key);
	}

	public static void BuyProduct(string productId)
	{
		// Subscribed once, however often the player asks before the answer comes.
		GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;
		GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
		GoogleIAB.purchaseProduct(productId);
	}

	public static void ShowHintsStoreDialog()
	{
		GoogleProduct hintPack = System.Array.Find(products, p => p.hints > 0);
		if (hintPack == null)
		{
			Debug.LogError("There are no hints for sale!");
			return;
		}
		BuyProduct(hintPack.product_id);
	}

	static void PurchaseSucceeded(string productId)
	{
		GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;

		GoogleProduct product = System.Array.Find(products, p => p.product_id == productId);
		if (product == null)
			return;
		if (product.purchaseKey != null)
			PlayerPrefs.SetInt(product.purchaseKey.key + "Purchased", 1);
		if (product.hints > 0)
			HintsUI.HintsRemaining += product.hints;
		PlayerPrefs.SetInt("Spent Real World Money", 1);
		PlayerPrefs.Save();
	}

	static void PurchaseFailed(string error)
	{
		GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;

		Debug.Log("Purchase failed: " + error);
	}
}
