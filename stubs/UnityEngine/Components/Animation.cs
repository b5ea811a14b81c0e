// Stand-in for the Unity engine: Animator, its parameters and current state, and StateMachineBehaviour.
// There are no controller assets: every state name exists, holds one clip whose length and looping come from
// UnityEngine.StandIn.AnimatorStates (default 1 s, not looping), and carries the StateMachineBehaviour types and
// clip events listed there. Play takes effect in the Animator's own Update (exit the old state, enter the new one, as Unity
// does after the scripts' Update); the state's time then advances by deltaTime * speed. One layer: the layer
// argument is taken as layer 0. No transitions: a state stays current until the next Play.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.StandIn
{
	public static class AnimatorStates
	{
		/// <summary>StateMachineBehaviour types every state carries (one instance of each per Animator).</summary>
		public static readonly List<Type> Behaviours = new List<Type>();
		/// <summary>Clip length in seconds and looping, by state name; a state not listed uses DefaultLength, not looping.</summary>
		public static readonly Dictionary<string, (float length, bool loop)> Clips = new Dictionary<string, (float, bool)>();
		public static float DefaultLength = 1f;
		/// <summary>A clip's animation events by state name: once the state's time passes `time` seconds the Animator sends
		/// `function` (with `parameter`, if not null) to its object, as Unity's clip events do.</summary>
		public static readonly Dictionary<string, (float time, string function, object parameter)[]> Events = new Dictionary<string, (float, string, object)[]>();
	}
}

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class AnimatorControllerParameter
	{
		public string name;
		public int nameHash { get { return Animator.StringToHash(name); } }
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime, length;
		public bool loop;
		public int shortNameHash { get { return Animator.StringToHash(name); } }
		public bool IsName(string n) { return name != null && (n == name || n == "Base Layer." + name); }
	}

	public class AnimationEvent
	{
		public string stringParameter;
		public int intParameter;
	}

	public abstract class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public bool applyRootMotion;
		public AnimatorUpdateMode updateMode;
		List<AnimatorControllerParameter> _params = new List<AnimatorControllerParameter>();
		Dictionary<int, float> _values = new Dictionary<int, float>();
		string _state, _pending;
		float _time, _pendingTime;
		StateMachineBehaviour[] _behaviours;
		static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

		// Instantiate copies fields shallowly: a copy gets its own parameters and behaviours.
		void Awake() { _params = new List<AnimatorControllerParameter>(_params); _values = new Dictionary<int, float>(_values); _behaviours = null; }
		// As Unity (keepAnimatorStateOnDisable off): a disabled Animator starts over when enabled again.
		void OnDisable() { _state = null; }

		// Unity's hash of a name: the CRC-32 of its characters.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (char ch in name ?? "")
			{
				crc ^= (byte)ch;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			int hash = (int)~crc;
			lock (_names) _names[hash] = name;
			return hash;
		}

		static string NameOf(int hash) { lock (_names) return _names.TryGetValue(hash, out string n) ? n : hash.ToString(); }

		public AnimatorControllerParameter[] parameters { get { return _params.ToArray(); } }
		public int parameterCount { get { return _params.Count; } }

		// A parameter exists once it is set (there is no controller to declare it); triggers stay set (no transitions).
		void Set(string name, float value)
		{
			int hash = StringToHash(name);
			if (!_values.ContainsKey(hash)) _params.Add(new AnimatorControllerParameter { name = name });
			_values[hash] = value;
		}

		public void SetBool(string name, bool value) { Set(name, value ? 1f : 0f); }
		public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
		public void SetTrigger(string name) { Set(name, 1f); }
		public void ResetTrigger(string name) { Set(name, 0f); }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			StringToHash(stateName);
			_pending = stateName;
			_pendingTime = normalizedTime;
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(NameOf(stateNameHash), layer, normalizedTime); }

		// Unity's old Stop ended the recorder's playback; with no recorder there is nothing to stop.
		public void Stop() { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var clip = Clip(_state);
			float len = clip.length;
			return new AnimatorStateInfo
			{
				name = _state, loop = clip.loop, length = speed != 0f ? len / Math.Abs(speed) : len,
				normalizedTime = _state == null ? 0f : len > 0f ? _time / len : 1f
			};
		}

		static (float length, bool loop) Clip(string state)
		{
			return state != null && AnimatorStates.Clips.TryGetValue(state, out var c) ? c : (AnimatorStates.DefaultLength, false);
		}

		StateMachineBehaviour[] Behaviours()
		{
			if (_behaviours == null)
				_behaviours = AnimatorStates.Behaviours.ConvertAll(t => (StateMachineBehaviour)Activator.CreateInstance(t)).ToArray();
			return _behaviours;
		}

		void Update()
		{
			float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			if (_pending != null)
			{
				string next = _pending;
				_pending = null;
				if (next != _state || !float.IsNegativeInfinity(_pendingTime))
				{
					if (_state != null) foreach (var b in Behaviours()) b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
					_state = next;
					_time = float.IsNegativeInfinity(_pendingTime) ? 0f : _pendingTime * Clip(next).length;
					foreach (var b in Behaviours()) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
					return;
				}
			}
			if (_state == null) return;
			_time += dt;
			string state = _state;
			if (AnimatorStates.Events.TryGetValue(state, out var events))
				foreach (var e in events)
					if (state == _state && e.time > _time - dt && e.time <= _time) gameObject.SendMessage(e.function, e.parameter, SendMessageOptions.DontRequireReceiver);
			foreach (var b in Behaviours()) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
		}
	}
}
