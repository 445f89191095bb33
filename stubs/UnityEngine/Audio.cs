// Stand-in for Unity's audio: clips are blank placeholders with a length; a source's time advances with the
// frames once it plays, and it stops at the end of its clip. Nothing is heard: each clip played is printed.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float time;
		float m_StartTime = float.MaxValue;

		public void PlayDelayed(float delay)
		{
			m_StartTime = Time.time + delay;
			time = 0f;
			Debug.Log("AudioSource: " + (clip != null ? clip.name : "no clip") + " at volume " + volume + (delay > 0 ? " in " + delay + " s" : string.Empty));
			Audio.s_Sources.Add(this);
		}

		internal void Advance()
		{
			if (clip != null && Time.time > m_StartTime && time < clip.length)
				time = System.Math.Min(clip.length, time + Time.deltaTime);
		}
	}

	static class Audio
	{
		internal static readonly System.Collections.Generic.List<AudioSource> s_Sources = new System.Collections.Generic.List<AudioSource>();

		internal static void Advance()
		{
			s_Sources.RemoveAll(s => s.m_Destroyed);
			foreach (AudioSource s in s_Sources)
				if (s.enabled && s.gameObject.activeInHierarchy) s.Advance();
		}
	}
}
