// Stand-in for the Unity engine: Time, Application, PlayerPrefs and Debug (settings come from environment variables).
using System;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>Each frame lasts 1/60 s times timeScale (fixed when the frame starts); one fixed step a frame, of the same length.</summary>
	public static class Time
	{
		internal const float Step = 1f / 60f;
		internal static double _time, _unscaled;
		internal static float _delta = Step;
		internal static int _frame;

		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return _delta; } }
		public static float smoothDeltaTime { get { return _delta; } }
		public static float fixedDeltaTime { get { return _delta; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float time { get { return (float)_time; } }
		public static float unscaledTime { get { return (float)_unscaled; } }

		internal static void Reset() { _time = _unscaled = 0; _delta = Step; _frame = 0; timeScale = 1f; }
		internal static void Advance() { _frame++; _delta = Step * timeScale; _time += _delta; _unscaled += Step; }
	}

	public enum RuntimePlatform { WindowsEditor, WindowsPlayer, PS4, XboxOne }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
	public enum ThreadPriority { Low, BelowNormal, Normal, High }

	public static class Application
	{
		static T Setting<T>(string variable, T fallback) where T : struct
		{
			return Enum.TryParse(Environment.GetEnvironmentVariable(variable), true, out T v) ? v : fallback;
		}
		/// <summary>GALDANO_PLATFORM: WindowsPlayer (default), PS4 or XboxOne.</summary>
		public static RuntimePlatform platform { get { return Setting("GALDANO_PLATFORM", RuntimePlatform.WindowsPlayer); } }
		/// <summary>GALDANO_LANGUAGE: English (default) or another SystemLanguage name.</summary>
		public static SystemLanguage systemLanguage { get { return Setting("GALDANO_LANGUAGE", SystemLanguage.English); } }
		/// <summary>GALDANO_DATA, else a folder under the system temp folder; created when missing.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GALDANO_DATA");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "galdano-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		/// <summary>Sends OnApplicationQuit to the live behaviours and sets Engine.QuitRequested; the host ends.</summary>
		public static void Quit()
		{
			if (Engine.QuitRequested) return;
			Engine.QuitRequested = true;
			Engine.Broadcast("OnApplicationQuit");
		}

		public static int loadedLevel { get { return SceneManager.GetActiveScene().buildIndex; } }
		public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }
		public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
		public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
		public static AsyncOperation LoadLevelAsync(string name) { return SceneManager.LoadSceneAsync(name); }
	}

	/// <summary>Preferences live in a file in the persistent data folder.</summary>
	public static class PlayerPrefs
	{
		public static void DeleteAll() { File.Delete(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")); }
	}

	/// <summary>Prints to the console (nothing when Engine.Quiet).</summary>
	public static class Debug
	{
		public static void Log(object message) { Engine.Print("", message); }
		public static void LogWarning(object message) { Engine.Print("Warning: ", message); }
		public static void LogError(object message) { Engine.Print("Error: ", message); }
		public static void Break() { }
		public static void ClearDeveloperConsole() { }
	}
}
