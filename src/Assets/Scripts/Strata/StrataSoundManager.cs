using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sounds.
/// </summary>
public class StrataSoundManager : MonoBehaviour
{
	public SoundScheme titleSoundScheme;

	private SoundScheme soundScheme;
	public static bool allowSquareBloops = false;
	public AnimationCurve lineFalloffCurve;

    /// <summary>
    /// Singleton instance
    /// </summary>
    private static StrataSoundManager s_Instance = null;
    /// <summary>
    /// Looks up the instance on first access. If the scene has none, it logs and returns null, and
    /// the next access searches again.
    /// </summary>
    public static StrataSoundManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(StrataSoundManager)) as StrataSoundManager;

                if (s_Instance == null)
                {
                    Debug.Log("Error: There needs to be exactly one StrataSoundManager in the scene.");
                }
            }

            return s_Instance;
        }
    }

	/// <summary>
	/// Settings to turn off sound completely for whatever reason.
	/// </summary>
	static public bool SoundEnabled
	{
		get {
			// Sound counts as enabled when the preference has never been stored.
			if(PlayerPrefs.GetInt("soundEnabled", 1) == 1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		set {
			if(value == true)
			{
				PlayerPrefs.SetInt("soundEnabled", 1);
			}
			else
			{
				// Disabling fades the notes already playing over half a second. PlaySound then
				// refuses new ones because of the stored flag.
				StrataSoundManager.Instance.FadeOutAllSounds(0.5f);
				PlayerPrefs.SetInt("soundEnabled", 0);
			}
		}
	}

    /// <summary>
    /// Plays a note belonging to a scheme.
    /// </summary>
    public void PlayLineSound()
	{
		// The scheme is resolved again on every call so sounds follow the current set. Outside a
		// set it falls back to the title scheme.
		SetSoundScheme();
		PlaySound(soundScheme.GetNextLineNote(), lineFalloffCurve);
	}

	/// <summary>
	/// Plays a muted note belonging to a scheme when a line is tracing over an already connected portion.
	/// </summary>
	public void PlayMutedSound()
	{
		SetSoundScheme();
		PlaySound(soundScheme.GetNextMutedNote(), lineFalloffCurve);
	}

	/// <summary>
	/// Plays a sound for the screen wipe transition.
	/// </summary>
	public void PlayTransitionSting()
	{
		SetSoundScheme();
		PlaySound(soundScheme.GetTransitionSting());
	}

	/// <summary>
	/// Plays a sound for when a new wave is loaded.
	/// </summary>
	public void PlayWaveAppearSting()
	{
		SetSoundScheme();
		PlaySound(soundScheme.GetWaveAppearSting());
	}

	/// <summary>
	/// Plays a sound when a Set is completed.
	/// </summary>
	public void PlayWinSting()
	{
		SetSoundScheme();
		PlaySound(soundScheme.GetWinSting());
	}

	/// <summary>
	/// Plays a sound when a perfect completion occurs
	/// </summary>
	public void PlayPerfectSting(float delay = 0)
	{
		SetSoundScheme();
		PlaySound(delay, soundScheme.perfect);
	}

	/// <summary>
	/// Plays a "success" bloop.
	/// </summary>
	public void PlayGoodBloop()
	{
		// Bloops stay silent unless allowSquareBloops is set. The check happens before any scheme
		// lookup.
		if(!StrataSoundManager.allowSquareBloops)
			return;
		SetSoundScheme();
		PlaySound(soundScheme.GetGoodBloop());
	}

	/// <summary>
	/// Plays a "failure" bloop.
	/// </summary>
	public void PlayBadBloop()
	{
		if(!StrataSoundManager.allowSquareBloops)
			return;
		SetSoundScheme();
		PlaySound(soundScheme.GetBadBloop());
	}

	/// <summary>
	/// Plays a sound.
	/// </summary>
	public void PlaySound(float delay, AudioCrumb audioCrumb, AnimationCurve falloff = null)
	{
		if(SoundEnabled == false)
			return;

		// Each sound gets its own child object under the manager. It stays in activeStrataSounds
		// until Update sees that it has stopped playing.
		GameObject soundGO = new GameObject();
		soundGO.transform.parent = this.gameObject.transform;
		StrataSound sound = soundGO.AddComponent<StrataSound>();
		sound.Initialize(delay, audioCrumb, falloff);
		activeStrataSounds.Add(sound);
	}

	/// <summary>
	/// Plays a sound.
	/// </summary>
	public void PlaySound(AudioCrumb audioCrumb, AnimationCurve falloff = null)
	{
		PlaySound(0, audioCrumb, falloff);
	}

	/// <summary>
	/// Fades out all currently playing StrataSound (note) objects.
	/// </summary>
	public void FadeOutAllSounds(float duration = 0)
	{
		// Faded sounds are not removed here. Update drops them once they stop playing.
		foreach(StrataSound sound in activeStrataSounds)
			sound.FadeOut(duration);
	}

    /// <summary>
    /// List of active notes.  If they're not playing, they'll post themselves as to be cleaned up.
    /// </summary>
    private List<StrataSound> activeStrataSounds = new List<StrataSound>();
    private void Update()
    {
        // Removing from activeStrataSounds while enumerating it would throw. Expired entries are
        // therefore collected first and removed in a second pass.
        List<StrataSound> expiredStrataSounds = new List<StrataSound>();
        foreach (StrataSound sound in activeStrataSounds)
        {
            if (!sound.IsPlaying())
            {
                expiredStrataSounds.Add(sound);
            }
        }

        // Must separate iteration and cleanup.  Tch.
        foreach (StrataSound sound in expiredStrataSounds)
        {
            activeStrataSounds.Remove(sound);
            // The object is destroyed after a 0.1 second delay, not at once.
            Destroy(sound.gameObject, 0.1f);
        }
    }

	private void SetSoundScheme()
	{
		if(NavigationManager.CurrentSet != null)
			soundScheme = NavigationManager.CurrentSet.soundScheme;
		else
			soundScheme = titleSoundScheme;
	}
}
