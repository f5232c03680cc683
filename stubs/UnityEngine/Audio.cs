// Stand-in for Unity's audio: AudioSource, AudioClip and AudioListener keep their state; a clip "plays" for its length in unscaled time; nothing sounds.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public AudioClip() { }
		public float length { get; internal set; }
	}

	public sealed class AudioSource : Behaviour
	{
		float started, pausedAt = -1f;
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;

		static float Now { get { return Time.realtimeSinceStartup; } }

		public bool isPlaying
		{
			get
			{
				if (playing && pausedAt < 0f && !loop && (!clip || Now - started >= clip.length)) playing = false;
				return playing && pausedAt < 0f;
			}
		}

		public void Play() { if (!clip) return; started = Now; pausedAt = -1f; playing = true; }
		public void Stop() { playing = false; pausedAt = -1f; }
		public void Pause() { if (isPlaying) pausedAt = Now; }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
