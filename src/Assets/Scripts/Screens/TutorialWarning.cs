/*
 * Shows a tutorial warning with localized body, correct and incorrect captions. Its dismiss button
 * stays inactive until the delayed scale-in ends. The static tutorialWarningShowing flag is set in
 * Start and cleared in AnimateOutHelper just before Destroy.
 */
using UnityEngine;
using System.Collections;

public class TutorialWarning : MonoBehaviour 
{
	public EffectsMesh bodyText;
	public EffectsMesh correctText;
	public EffectsMesh incorrectText;
	public Button dismissButton;
	
	/// <summary>
	/// Static, so it is shared by every instance and keeps its value across scene loads.
	/// </summary>
	public static bool tutorialWarningShowing = false;
	
	public void Start()
	{
		// When a warning is already showing, Start returns before hiding, localizing or animating,
		// and this instance is left as is.
		if( tutorialWarningShowing )
			return;
		tutorialWarningShowing = true;
		
		dismissButton.isActive = false;
		
		gameObject.BroadcastMessage("Hide");
		
		StartCoroutine("AnimateInHelper");
		
		Localize.SetFont( bodyText.GetComponent<TextMesh>() );
		bodyText.Text = Localize.Get(bodyText.Text);
		
		Localize.SetFont( correctText.GetComponent<TextMesh>() );
		correctText.Text = Localize.Get(correctText.Text);
	
		Localize.SetFont( incorrectText.GetComponent<TextMesh>() );
		incorrectText.Text = Localize.Get(incorrectText.Text);
	}
	
	IEnumerator AnimateInHelper()
	{
		Vector3 homeScale = Vector3.one;
		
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
		
		// The button is activated only after the scale settles at one.
		dismissButton.isActive = true;
	}
	
	
	public void AnimateOut()
	{
		StartCoroutine("AnimateOutHelper");
	}
	
	IEnumerator AnimateOutHelper()
	{
		dismissButton.isActive = false;
		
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
		
		// Cleared before Destroy so the next warning's Start can proceed.
		tutorialWarningShowing = false;
		
		Destroy(gameObject);
	}
	
	public void Block()
	{
		Debug.Log("Blocked!");
	}
}
