// Stand-in for the Unity engine: the one input state behind UnityEngine.Input and the Rewired stand-in (not Unity API).
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// Actions (buttons by name), axes, keys, typed text and the mouse position, set by the host or a test.
	/// A press or release is seen as "down"/"up" during the next frame; edges and typed text are cleared at the end of each frame.
	/// </summary>
	public static class InputState
	{
		static readonly HashSet<string> _held = new HashSet<string>(), _down = new HashSet<string>(), _up = new HashSet<string>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>(), _keysUp = new HashSet<KeyCode>();
		static string _typed = "";

		public static Vector3 mousePosition { get; set; }

		public static void Press(string action) { if (_held.Add(action)) _down.Add(action); }
		public static void Release(string action) { if (_held.Remove(action)) _up.Add(action); }
		public static void SetAxis(string action, float value) { _axes[action] = value; }
		public static bool GetButton(string action) { return _held.Contains(action); }
		public static bool GetButtonDown(string action) { return _down.Contains(action); }
		public static bool GetButtonUp(string action) { return _up.Contains(action); }
		public static float GetAxis(string action) { return _axes.TryGetValue(action, out float v) ? v : 0f; }

		public static void PressKey(KeyCode key) { if (_keys.Add(key)) _keysDown.Add(key); }
		public static void ReleaseKey(KeyCode key) { if (_keys.Remove(key)) _keysUp.Add(key); }
		public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }
		/// <summary>Input.inputString for the next frame.</summary>
		public static void Type(string text) { _typed += text; }

		internal static bool AnyDown { get { return _keysDown.Count > 0 || _down.Count > 0; } }
		internal static string Typed { get { return _typed; } }

		internal static void EndFrame() { _down.Clear(); _up.Clear(); _keysDown.Clear(); _keysUp.Clear(); _typed = ""; }
		internal static void Reset()
		{
			EndFrame();
			_held.Clear(); _axes.Clear(); _keys.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
