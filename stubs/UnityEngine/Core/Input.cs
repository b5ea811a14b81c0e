// Stand-in for the Unity engine: Input and KeyCode, read from UnityEngine.StandIn.InputState.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum KeyCode { A, D, J, K, L, S, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, LeftArrow, RightArrow, Mouse0, Mouse1, Mouse2, Return, Backspace }

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return InputState.GetKey(key); }
		public static bool GetKeyDown(KeyCode key) { return InputState.GetKeyDown(key); }
		/// <summary>A key or an action went down this frame.</summary>
		public static bool anyKeyDown { get { return InputState.AnyDown; } }
		public static float GetAxisRaw(string axisName) { return InputState.GetAxis(axisName); }
		public static Vector3 mousePosition { get { return InputState.mousePosition; } }
		public static string inputString { get { return InputState.Typed; } }
	}
}
