/*
 * Presents a localized notice whose button sends navigation to the set at setIndexToShow through
 * NavCrawler. It then dismisses itself with the same fade, double-size scale-out and destroy
 * sequence. Start localizes both texts before starting the delayed scale-in.
 */
using UnityEngine;
using System.Collections;

public class NewSetDialog : MonoBehaviour 
{
	public EffectsMesh bodyText;
	public EffectsMesh buttonText;
	/// <summary>
	/// Inspector-set set index, defaulting to 3, passed unchanged to NavCrawler.CrawlToSet.
	/// </summary>
	public int setIndexToShow = 3;
	
	public void More()
	{
		// The crawl target is set before StartCrawl. AnimateOut only starts a coroutine, so the
		// dialog's exit runs alongside the crawl.
		NavCrawler.CrawlToSet(setIndexToShow);
    	NavCrawler.StartCrawl();
		
		AnimateOut();
	}
	
	public void Start()
	{
		Localize.SetFont( bodyText.GetComponent<TextMesh>() );
		bodyText.Text = Localize.Get(bodyText.Text);
	
		Localize.SetFont( buttonText.GetComponent<TextMesh>() );
		buttonText.Text = Localize.Get(buttonText.Text);
		
		StartCoroutine("AnimateInHelper");
	}
	
	IEnumerator AnimateInHelper()
	{
		Vector3 homeScale = Vector3.one;
		
		// A quarter-second pause before fading in, matching the hint and tutorial dialogs.
		yield return new WaitForSeconds(0.25f);
		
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
	}
	
	public void AnimateOut()
	{
		StartCoroutine("AnimateOutHelper");
	}
	
	IEnumerator AnimateOutHelper()
	{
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
}
