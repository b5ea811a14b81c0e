// Stand-in for the Unity engine: ParticleSystem. No particles; the play state is kept.
// As Unity's defaults, a system plays when its object becomes active (playOnAwake) and loops; when main.loop is
// false it stops main.duration seconds (scaled time) after Play. Play and Stop reach the child systems too.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool _prewarm, _loop = true, _playOnAwake = true, _playing;
		float _duration = 5f, _time;

		// A view on the system's settings: writing through a copy changes the system, as Unity's module.
		public struct MainModule
		{
			readonly ParticleSystem _ps;
			internal MainModule(ParticleSystem ps) { _ps = ps; }
			public bool prewarm { get { return _ps._prewarm; } set { _ps._prewarm = value; } }
			public bool loop { get { return _ps._loop; } set { _ps._loop = value; } }
			public bool playOnAwake { get { return _ps._playOnAwake; } set { _ps._playOnAwake = value; } }
			public float duration { get { return _ps._duration; } set { _ps._duration = value; } }
		}

		public MainModule main { get { return new MainModule(this); } }
		public bool isPlaying { get { return _playing; } }

		void OnEnable() { if (_playOnAwake && !_playing) Play(false); }
		void OnDisable() { _playing = false; }

		public void Play(bool withChildren = true)
		{
			_time = 0f;
			_playing = true;
			if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.Play(false);
		}

		public void Stop(bool withChildren = true)
		{
			_playing = false;
			if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this) ps.Stop(false);
		}

		public void Clear(bool withChildren = true) { }

		void Update()
		{
			if (!_playing || _loop) return;
			_time += Time.deltaTime;
			if (_time >= _duration) _playing = false;
		}
	}
}
