using UnityEngine;

/// <summary>
/// A sound of a scheme: its clip and the volume to play it at.
/// </summary>
[System.Serializable]
public class AudioCrumb
{
	public AudioClip clip;
	public float volume = 1f;
}
