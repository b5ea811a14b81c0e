// Stand-in for the Unity engine: the stand-in's own driver for pressing GUI buttons and UI controls (not Unity API).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// Clicks and typing for the GUI. Click(label) and Type(text) are pending until an enabled
	/// IMGUI control takes them or the frame ends; Click(GameObject) presses a UI control at once.
	/// </summary>
	public static class Gui
	{
		static string _click, _text;
		static bool _typed;
		static List<string> _drawn = new List<string>(), _shown = new List<string>();

		static Gui() { Engine.FrameEnd += () => { _shown = _drawn; _drawn = new List<string>(); }; }

		/// <summary>True when the last frame's OnGUI drew a GUILayout.Label with this text, rich-text tags ignored.</summary>
		public static bool Shown(string label) { return _shown.Contains(label); }

		internal static void Drawn(string text) { _drawn.Add(Regex.Replace(text ?? "", "<[^>]*>", "")); }

		/// <summary>The next enabled GUILayout.Button (or SelectionGrid entry) with this text, rich-text tags ignored, answers true once.</summary>
		public static void Click(string label) { _click = label; Hook(); }

		/// <summary>The next enabled GUILayout.TextArea returns this text once.</summary>
		public static void Type(string text) { _text = text; _typed = true; Hook(); }

		/// <summary>Selects and presses the object's Button (onClick) or Toggle (flips isOn) when it is active and interactable; false if nothing was pressed.</summary>
		public static bool Click(GameObject go)
		{
			Selectable control = go != null ? go.GetComponent<Selectable>() : null;
			return control != null && control.Click();
		}

		internal static bool TakeClick(string label)
		{
			if (_click == null || !GUI.enabled || (label != _click && Regex.Replace(label ?? "", "<[^>]*>", "") != _click)) return false;
			_click = null;
			GUI.changed = true;
			return true;
		}

		internal static string TakeText(string text)
		{
			if (!_typed || !GUI.enabled) return text;
			_typed = false;
			GUI.changed = true;
			return _text;
		}

		static void Hook() { Engine.FrameEnd -= Expire; Engine.FrameEnd += Expire; }
		static void Expire() { _click = null; _typed = false; }
	}
}
