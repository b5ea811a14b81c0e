// Stand-in for the Unity engine: audio (AudioSource, AudioClip, AudioListener). Nothing sounds; state is kept.
// A playing source stays playing until Stop, or, when not looping, until its clip's length has run (real time,
// times pitch). A blank clip is 0 s long, so a non-looping blank clip stops on the source's next Update.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f, time;
		public bool loop;
		bool _playing, _paused;
		float _delay, _volume = 1f;

		/// <summary>Clamped to 0..1, as in Unity.</summary>
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }

		public bool isPlaying { get { return _playing && !_paused; } }

		public void Play() { PlayDelayed(0f); }
		public void PlayDelayed(float delay)
		{
			if (clip == null) return;
			_playing = true; _paused = false; _delay = delay; time = 0f;
		}
		public void Stop() { _playing = _paused = false; time = 0f; }
		public void Pause() { _paused = true; }
		public void UnPause() { _paused = false; }

		void Update()
		{
			if (!_playing || _paused) return;
			float dt = Time.unscaledDeltaTime;
			if (_delay > 0f) { _delay -= dt; return; }
			time += dt * pitch;
			if (clip == null || !loop && time >= clip.length) Stop();
			else if (loop) time = clip.length > 0f ? time % clip.length : 0f;
		}
	}
}
