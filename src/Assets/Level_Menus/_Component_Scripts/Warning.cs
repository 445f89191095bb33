/*
 * A flashing warning marker. Initialize starts a repeating pulse on bloopSquare and shows the
 * tutorial dialog while the "TutorialDialog" PlayerPrefs count is below two. Destroy turns off the
 * button, stops the pulse, broadcasts FadeOut and removes the object after the fade.
 */
using UnityEngine;
using System.Collections;

public class Warning : MonoBehaviour {
    public TutorialWarning warningDialog;
    public EffectsMesh bloopSquare;
    public Button button;

	// Use this for initialization
	public void Initialize () {
        // Started by name so that Destroy can stop it by name.
        StartCoroutine("WarningLoop");

        // Showed first tutorial notification
        if (PlayerPrefs.GetInt("TutorialDialog", 0) < 2)
        {
            ShowDialog();
        }
	}
    
    /// <summary>
    /// Coroutine that flashes the warning graphics
    /// </summary>
    IEnumerator WarningLoop()
    {
        // One cycle fades in to 0.8 alpha over 0.2 s, grows by up to 0.75 while fading out over
        // 0.4 s, then waits 1.5 s, about 2.1 s per flash.
        Vector3 startScale = bloopSquare.transform.localScale;
        float scaleFactor = 0.75f;
        
        float timer = 0;
        float duration = 0.2f;
        while (timer < duration) {
            bloopSquare.alpha = Mathf.Lerp(0, 0.8f, timer / duration);
            timer += Time.deltaTime;
            yield return null;
        }
        
        timer = 0;
        duration = 0.4f;
        while (timer < duration) {
            bloopSquare.transform.localScale = startScale + Vector3.one * Mathfx.Coserp(0f, scaleFactor, timer / duration);
            bloopSquare.alpha = Mathf.Lerp(0.8f, 0, timer / duration);
            timer += Time.deltaTime;
            yield return null;
        }
        
        bloopSquare.transform.localScale = startScale;
        bloopSquare.alpha = 0;
        
        yield return new WaitForSeconds(1.5f);
        // Each cycle starts a fresh coroutine under the same name, so StopCoroutine("WarningLoop")
        // in Destroy still matches the running one.
        StartCoroutine("WarningLoop");
    }

    public void ShowDialog()
    {
        // A call skipped here does not raise the stored count.
        if (NavigationManager.Instance.CurrentScreen().screenType == NavigationManager.ScreenType.Tutorial || TutorialWarning.tutorialWarningShowing)
            return;
        // The count rises before the dialog appears, so after two shows Initialize stops calling
        // ShowDialog, though direct callers still can.
        int tutorialShowCount = PlayerPrefs.GetInt("TutorialDialog", 0) + 1;
        PlayerPrefs.SetInt("TutorialDialog", tutorialShowCount);
        TutorialWarning warning = Instantiate(warningDialog) as TutorialWarning;
        warning.transform.position = Camera.mainCamera.transform.position + Vector3.forward * 5;
    }
    
    public void Destroy()
    {
        button.isActive = false;
        StopCoroutine("WarningLoop");
        gameObject.BroadcastMessage("FadeOut", 0.5f);
        // The 0.6 s delay outlasts the 0.5 s fade.
        Destroy(gameObject, 0.6f);
    }
}
