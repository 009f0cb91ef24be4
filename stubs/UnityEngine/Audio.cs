// Part of the Unity engine stand-in: audio sources and clips (nothing is heard; playing lasts the clip's length).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
	}

	public class AudioSource : Behaviour
	{
		float m_volume = 1f;
		bool m_playing;
		float m_startTime;

		public AudioClip clip;

		/// <summary>Kept within 0..1, as the engine does.</summary>
		public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }

		/// <summary>From Play until Stop or until the clip's length has passed; never without a clip.</summary>
		public bool isPlaying => m_playing && clip != null && Time.time - m_startTime < clip.length;

		public void Play()
		{
			m_playing = clip != null;
			m_startTime = Time.time;
		}

		public void Stop() { m_playing = false; }
	}
}
