/*
 * Runs a yes/no upgrade prompt. Start disables both buttons, hides the children, localizes the
 * three text meshes and starts a 0.75-second scale-in that re-enables the buttons when it ends.
 * Every answer calls AnimateOut, which disables the buttons, fades the children, scales the dialog
 * up to twice its size and destroys it. The plain yes and no handlers first force an undo on the
 * previous screen's active wave line. The hint variants skip that undo and, for yes, open a store
 * directly.
 */
using UnityEngine;
using System.Collections;

public class FullVersionDialog : MonoBehaviour 
{
	public Button yesButton;
	public Button noButton;
	
	public EffectsMesh yesLabel;
	public EffectsMesh noLabel;
	
	public TextMesh text;
	
	public void Start()
	{
		// Buttons stay off until AnimateInHelper finishes, so they are inert during the scale-in.
		yesButton.isActive = false;
		noButton.isActive = false;
		
		gameObject.BroadcastMessage("Hide");
		
		StartCoroutine("AnimateInHelper");
		
		Localize.SetFont( text );
		text.text = Localize.Get(text.text);
		
		Localize.SetFont( yesLabel.GetComponent<TextMesh>() );
		yesLabel.Text = Localize.Get(yesLabel.Text);
		
		Localize.SetFont( noLabel.GetComponent<TextMesh>() );
		noLabel.Text = Localize.Get(noLabel.Text);
	}
	
	IEnumerator AnimateInHelper()
	{
		Vector3 homeScale = Vector3.one;
		
		gameObject.BroadcastMessage("FadeIn", 0.5f);
		
		float localTime = 0f;
		float duration = 0.75f;
		while (localTime < duration)
		{
			// The same offset is added to all three axes, so the dialog scales uniformly.
			// localTime/duration runs from 0 toward 1.
			gameObject.transform.localScale = homeScale + Vector3.one*Mathfx.Berp(-0.5f, 0f, localTime/duration);
			
			localTime += Time.deltaTime;
			yield return null;
		}
		
		// The loop ends on the first frame with localTime >= 0.75, so the last ratio applied is
		// below 1. This snaps the scale to exactly one.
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
	
	/// <summary>
	/// Requires the previous screen to be a SetInstance; the `as` cast gives null for any other
	/// type.
	/// </summary>
	public void OnPressedNo()
	{
		(NavigationManager.Instance.PreviousScreen() as SetInstance).GetActiveWaveLine().ForceUndo();
		AnimateOut();
	}
	
	public void OnPressedNoFromHints()
	{
		AnimateOut();
	}
	
	public void OnPressedYes()
	{
		(NavigationManager.Instance.PreviousScreen() as SetInstance).GetActiveWaveLine().ForceUndo();
		AnimateOut();
		
		PlatformSettings.Upsell();
	}
	
	public void OnPressedYesFromHints()
	{
		AnimateOut();
		
		// NOOK goes through FortumoManager with its EAN. Every other platform opens
		// PlatformSettings.StoreLinkURL with Application.OpenURL.
		if( PlatformSettings.Platform == Platform.NOOK )
		{
			FortumoManager.DirectToNOOKStore(FortumoManager.EAN);
		}
		else
		{
			Application.OpenURL(PlatformSettings.StoreLinkURL);
		}
	}
}
