/*
 * Controls the title screen's sound toggle and achievements button. OnEnable syncs the sound icon
 * with StrataSoundManager.SoundEnabled. It picks the achievement icon by platform and destroys
 * that button on every other platform, which AnimateIn and Hide then skip. An achievement press
 * with no signed-in player starts PlayGameServices authentication, and achievements are shown only
 * from the success callback. Both callbacks unsubscribe both handlers.
 */
using UnityEngine;

public class TitleOptionsController : MonoBehaviour
{
	public EffectsMesh soundButton;
	public EffectsMesh achievementButton;
	
	public Material soundOn;
	public Material soundOff;
	
	public Material gameCenter;
	public Material googlePlay;
	
	void OnEnable()
	{
		SetSoundButtonMaterial();
		
		Debug.Log("OnEnable Fired");
		if( PlatformSettings.Instance.platform == Platform.MacAppStore || PlatformSettings.Instance.platform == Platform.iOS )
		{
			achievementButton.renderer.material = gameCenter;
		}
		else if( PlatformSettings.Instance.platform == Platform.GooglePlay )
		{
			achievementButton.renderer.material = googlePlay;
		}
		else //otherwise, destroy this gameObject
		{
			// Once destroyed, Unity's overloaded equality makes achievementButton compare equal to
			// null. The null checks in AnimateIn and Hide rely on that.
			Destroy(achievementButton.gameObject);
		}
	}
	
	public void AnimateIn()
	{
		soundButton.renderer.enabled = true;
		// The renderer is re-enabled and alpha reset to zero before Fade, so the fade starts from
		// invisible even after Hide.
		soundButton.alpha = 0f;
		soundButton.Fade(1f, 1f);
		
		if( achievementButton != null )
		{
			achievementButton.renderer.enabled = true;
			achievementButton.alpha = 0f;
			achievementButton.Fade(1f, 1f);
		}
	}
	
	public void Hide()
	{
		soundButton.Hide();
		if( achievementButton != null )
		{
			achievementButton.Hide();
		}
	}
	
	public void SoundTogglePressed()
	{
		Debug.Log("Sound Toggle Pressed");
		
		if( StrataSoundManager.SoundEnabled )
		{
			StrataSoundManager.SoundEnabled = false;
		}
		else
		{
			StrataSoundManager.SoundEnabled = true;
		}
		
		// The icon is refreshed after every toggle so it always matches the flag just written.
		SetSoundButtonMaterial();
	}
	
	void SetSoundButtonMaterial()
	{
		if( StrataSoundManager.SoundEnabled ){
			soundButton.renderer.material = soundOn;
		}
		else{
			soundButton.renderer.material = soundOff;
		}
	}
	
	public void AchievementButtonPressed()
	{
		if( !PlayGameServices.isSignedIn() )
		{
			PlayGameServices.authenticate();
			
			// Removing before adding leaves exactly one subscription of each handler when the
			// button is pressed repeatedly before authentication reports back.
			GPGManager.authenticationSucceededEvent -= AuthenticatedSuccess;
			GPGManager.authenticationFailedEvent -= AuthenticatedFailed;
			GPGManager.authenticationSucceededEvent += AuthenticatedSuccess;
			GPGManager.authenticationFailedEvent += AuthenticatedFailed;		
		
		} else {
			// Already signed in: achievements open only on Google Play; other platforms do
			// nothing.
			if( PlatformSettings.Instance.platform == Platform.GooglePlay )
				PlayGameServices.showAchievements();
		}
	}
	
	void AuthenticatedSuccess( string s )
	{
		PlayGameServices.showAchievements();
		
		// Unsubscribing here keeps a later authentication elsewhere from reopening achievements.
		GPGManager.authenticationSucceededEvent -= AuthenticatedSuccess;
		GPGManager.authenticationFailedEvent -= AuthenticatedFailed;
	}
	
	void AuthenticatedFailed( string s )
	{
		GPGManager.authenticationSucceededEvent -= AuthenticatedSuccess;
		GPGManager.authenticationFailedEvent -= AuthenticatedFailed;	
	}
}
