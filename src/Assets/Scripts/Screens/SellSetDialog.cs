/*
 * Offers to buy the current set. Start counts every lattice across the set's waves, builds a
 * localized purchase prompt with that count, keeps the restore label inactive and starts the
 * scale-in. Yes looks up the Google product tied to the first lattice's purchase key and starts a
 * purchase, leaving the dialog open. Update closes the dialog once the set reports AllPurchased,
 * and dismissed stops that close from repeating. No forces an undo on the previous SetInstance's
 * active wave line and closes.
 */
using UnityEngine;
using System.Collections;

public class SellSetDialog : MonoBehaviour 
{
	public Button yesButton;
	public Button noButton;
	
	public EffectsMesh yesLabel;
	public EffectsMesh noLabel;
	public EffectsMesh restoreLabel;

	public TextMesh text;
	
	/// <summary>
	/// Set when the purchase-triggered close begins. Otherwise Update would start a new AnimateOut
	/// coroutine every frame while AllPurchased stays true.
	/// </summary>
	bool dismissed;
	
	public void Start()
	{
		yesButton.isActive = false;
		noButton.isActive = false;
		
		gameObject.BroadcastMessage("Hide");
		
		StartCoroutine("AnimateInHelper");
		
		// Counts lattices across all waves. For example, waves holding 4 and 6 lattices give 10.
		int numberOfLattices = 0;
		
		foreach (Wave wave in NavigationManager.CurrentSet.waves)
		{
			foreach (Lattice lattice in wave.lattices)
			{
				numberOfLattices++;
			}
		}
	
		
		Localize.SetFont( text );
		// The set name is passed through Localize.Get as a key. The count goes on a second line in
		// parentheses, e.g. "(10 " plus the localized puzzles word and ")".
		text.text =  Localize.Get("Purchase") + ": " + Localize.Get(NavigationManager.CurrentSet.setName) + "\n(" + numberOfLattices.ToString() + " " + Localize.Get("puzzles") + ")";
		
		Localize.SetFont( yesLabel.GetComponent<TextMesh>() );
		yesLabel.Text = Localize.Get(yesLabel.Text);
		
		Localize.SetFont( noLabel.GetComponent<TextMesh>() );
		noLabel.Text = Localize.Get(noLabel.Text);
		
		restoreLabel.Text = Localize.Get(restoreLabel.Text);
		Localize.SetFont( restoreLabel.GetComponent<TextMesh>() );
		// The restore label is localized but deactivated, so it does not appear.
		restoreLabel.gameObject.SetActive(false);
	}
	
	void Update()
	{
		// Purchase completion is detected by polling each frame, not through a callback, so the
		// dialog closes whatever started the purchase.
		if( NavigationManager.CurrentSet.AllPurchased && !dismissed )
		{
			dismissed = true;
			AnimateOut();
		}
	}
	
	IEnumerator AnimateInHelper()
	{
		Vector3 homeScale = Vector3.one;
		
		gameObject.BroadcastMessage("FadeIn", 0.5f);
		
		float localTime = 0f;
		float duration = 0.75f;
		while (localTime < duration)
		{
			gameObject.transform.localScale = homeScale + Vector3.one*Mathfx.Berp(-0.5f, 0f, localTime/duration);
			
			localTime += Time.deltaTime;
			yield return null;
		}
		
		gameObject.transform.localScale = homeScale;
		
		yesButton.isActive = true;
		noButton.isActive = true;
	}
	
	public void AnimateOut()
	{
		StartCoroutine("AnimateOutHelper");
	}
	
	IEnumerator AnimateOutHelper()
	{
		yesButton.isActive = false;
		noButton.isActive = false;

		Vector3 homeScale = Vector3.one;
		
		gameObject.BroadcastMessage("FadeOut", 0.4f);
		
		float localTime = 0f;
		float duration = 0.5f;
		while (localTime < duration)
		{
			gameObject.transform.localScale = Vector3x.Coserp(homeScale, homeScale*2f, localTime/duration);
			
			localTime += Time.deltaTime;
			yield return null;
		}
		
		gameObject.transform.localScale = homeScale;
		
		Destroy(gameObject);
	}
	
	public void Block()
	{
		Debug.Log("Blocked!");
	}
	
	public void OnPressedNo()
	{
		(NavigationManager.Instance.PreviousScreen() as SetInstance).GetActiveWaveLine().ForceUndo();
		AnimateOut();
	}
	
	public void OnPressedYes()
	{
		// The whole set's purchase key is read from the first lattice of the first wave, so the
		// set needs at least one wave with one lattice.
		PurchaseKey PK = NavigationManager.CurrentSet.waves[0].lattices[0].purchaseKey;
		GoogleProductStore.GoogleProduct product = GoogleProductStore.FindProductByPurchaseKey(PK);
		// With no matching product, the error is logged and the dialog stays open with its buttons
		// active.
		if (product == null)
		{
			Debug.LogError("Could not find purchase key to buy this set!");
			return;
		}
		// The dialog is not closed here; closing waits for Update to see AllPurchased.
		GoogleProductStore.BuyProduct(product.product_id);

	}
	
	public void OnPressedRestore()
	{
	}
}
