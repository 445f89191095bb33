/*
 * Plays an AudioCrumb clip on an AudioSource it adds to itself, scaling the crumb's volume each
 * physics step by a falloff curve sampled at the playback time. FadeOut switches that step to a
 * linear fade instead. Initialize must run before FixedUpdate reads the crumb.
 */
using UnityEngine;

public class StrataSound : MonoBehaviour {
	
	private AnimationCurve falloff;
	private AudioCrumb audioCrumb;

	public bool IsPlaying() {
		return (audio.volume > 0 && audio.time < audio.clip.length);
	}

	public void Initialize(AudioCrumb _audioCrumb, AnimationCurve _falloff = null) {
		Initialize(0, _audioCrumb, _falloff);
	}

	public void Initialize(float _delay, AudioCrumb _audioCrumb, AnimationCurve _falloff = null) {
		if(_falloff == null) {
			_falloff = AnimationCurve.Linear(0,1,1,1);
		}
		audioCrumb = _audioCrumb;
		gameObject.AddComponent<AudioSource>();
		audio.clip = audioCrumb.clip;
		audio.volume = audioCrumb.volume;
		falloff = _falloff;

		audio.PlayDelayed(_delay);
	}

	bool isFading = false;
	float fadeSpeed;
	public void FadeOut(float duration = 0.5f) {
		isFading = true;
		// The rate empties the current volume over the duration: 0.8 over 0.5 seconds drops 1.6
		// per second.
		fadeSpeed = audio.volume/duration;
	}

	void FixedUpdate() {
		if(!isFading) {
			audio.volume = falloff.Evaluate(audio.time) * audioCrumb.volume;
		} else {	
			audio.volume -= Time.fixedDeltaTime * fadeSpeed;
		}

	}
}
