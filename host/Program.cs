using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// The start: does what Unity does when the game starts. It registers what the first scenes hold,
/// loads PreIntro, runs the frame loop and reads one command a line from standard input, then
/// prints the active scene and the texts that changed on screen.
/// </summary>
public static class Program
{
	static readonly Dictionary<Component, string> _shown = new Dictionary<Component, string>();
	static string _scene;

	public static int Main(string[] args)
	{
		Scenes.Register();
		SceneManager.LoadScene("PreIntro");
		Engine.RunFrames(1);
		report();
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line);
			if (!apply(line))
			{
				break;
			}
			report();
		}
		return 0;
	}

	/// <summary>
	/// Applies one command to the stand-in input and runs the frames it asks for; false ends the
	/// program.
	/// </summary>
	static bool apply(string line)
	{
		string[] parts = line.Split(' ', 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		switch (parts[0])
		{
			case "press":
				InputState.Press(arg);
				break;
			case "release":
				InputState.Release(arg);
				break;
			case "axis":
				string[] axis = arg.Split(' ');
				InputState.SetAxis(axis[0], float.Parse(axis[1], System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
				InputState.PressKey(key);
				Engine.RunFrames(1);
				InputState.ReleaseKey(key);
				break;
			case "type":
				InputState.Type(arg);
				break;
			case "click":
				GameObject target = GameObject.Find(arg);
				if (target == null || !Gui.Click(target))
				{
					Gui.Click(arg);
				}
				break;
			case "frames":
				Engine.RunFrames(int.Parse(arg));
				return true;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + parts[0]);
				return true;
		}
		Engine.RunFrames(1);
		return true;
	}

	/// <summary>
	/// Prints the active scene when it changed and every shown text whose content changed.
	/// </summary>
	static void report()
	{
		string scene = SceneManager.GetActiveScene().name;
		if (scene != _scene)
		{
			_scene = scene;
			Console.WriteLine("[scene] " + scene);
		}
		List<Component> texts = new List<Component>();
		texts.AddRange(UnityEngine.Object.FindObjectsOfType<Text>());
		texts.AddRange(UnityEngine.Object.FindObjectsOfType<TextMesh>());
		foreach (Component c in texts)
		{
			string text = c is Text ? ((Text)c).text : ((TextMesh)c).text;
			if (!c.gameObject.activeInHierarchy || string.IsNullOrEmpty(text))
			{
				continue;
			}
			string before;
			if (!_shown.TryGetValue(c, out before) || before != text)
			{
				_shown[c] = text;
				string name = c.transform.parent != null ? c.transform.parent.name + "/" + c.name : c.name;
				Console.WriteLine("[text] " + name + ": " + text.Replace("\n", " "));
			}
		}
		if (Engine.QuitRequested)
		{
			Console.WriteLine("[quit]");
		}
	}
}
