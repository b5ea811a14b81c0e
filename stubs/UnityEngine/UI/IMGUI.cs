// Stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIContent, Event) and TextAnchor. Nothing is drawn; buttons and text areas answer through UnityEngine.StandIn.Gui.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	/// <summary>The GUI event; src only declares a field of this type.</summary>
	public sealed class Event { }

	public class GUIContent
	{
		public string text;
		public GUIContent() : this("") { }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyle
	{
		/// <summary>Estimated size of the text: 7 pixels a character, 16 a line, with a margin.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content == null || content.text == null ? "" : content.text).Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.Length);
			return new Vector2(longest * 7f + 12f, lines.Length * 16f + 6f);
		}
	}

	public class GUISkin
	{
		public GUIStyle window = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;
		internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);
		public static bool enabled = true;
		public static bool changed;
		public static GUISkin skin = new GUISkin();
		public static void Box(Rect position, string text) { }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { Gui.Drawn(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return Gui.TakeClick(text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return Gui.TakeText(text); }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static void Space(float pixels) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }

		/// <summary>A pending stand-in click on one of the texts selects it.</summary>
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++) if (Gui.TakeClick(texts[i])) return i;
			return selected;
		}

		/// <summary>The window's contents run at once, so buttons inside it can be clicked.</summary>
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, params GUILayoutOption[] options)
		{
			func(id);
			return screenRect;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption("MinWidth", width); }
		public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption("MaxWidth", width); }
		public static GUILayoutOption MinHeight(float height) { return new GUILayoutOption("MinHeight", height); }
		public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption("MaxHeight", height); }
	}
}
