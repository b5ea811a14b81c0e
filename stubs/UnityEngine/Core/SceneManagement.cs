// Stand-in for the Unity engine: SceneManager, Scene, LoadSceneMode and SceneUtility (UnityEngine.SceneManagement).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
		public string name { get; }
		public int buildIndex { get; }
	}

	/// <summary>
	/// The build list is Resources/BuildScenes.txt next to the program (one scene name a line, the line's index is
	/// the build index). A load is carried out by the Engine at the start of the next frame (see Engine).
	/// </summary>
	public static class SceneManager
	{
		static List<string> _build;
		internal static Scene _active = new Scene("", -1);
		internal static readonly List<AsyncOperation> _pending = new List<AsyncOperation>();

		internal static List<string> Build
		{
			get
			{
				if (_build != null) return _build;
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", "BuildScenes.txt");
				_build = new List<string>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file)) _build.Add(line.Trim());
				return _build;
			}
		}

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		internal static void RaiseLoaded(Scene s, LoadSceneMode m) { sceneLoaded?.Invoke(s, m); }
		internal static void Reset() { sceneLoaded = null; _pending.Clear(); _active = new Scene("", -1); }

		public static int sceneCountInBuildSettings { get { return Build.Count; } }
		public static Scene GetActiveScene() { return _active; }
		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			return buildIndex >= 0 && buildIndex < Build.Count ? new Scene(Build[buildIndex], buildIndex) : new Scene(null, -1);
		}
		internal static Scene Named(string name) { return new Scene(name, Build.IndexOf(name)); }

		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(GetSceneByBuildIndex(sceneBuildIndex).name); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (sceneName == null) { Debug.LogError("Scene couldn't be loaded: no name"); return null; }
			var op = new AsyncOperation { _scene = sceneName, _mode = mode };
			_pending.Add(op);
			return op;
		}
	}

	public static class SceneUtility
	{
		/// <summary>The build index of a scene given by name or path ("Assets/.../Name.unity"), -1 when not in the build list.</summary>
		public static int GetBuildIndexByScenePath(string scenePath)
		{
			return SceneManager.Build.IndexOf(Path.GetFileNameWithoutExtension(scenePath ?? ""));
		}

		/// <summary>The path of the scene at a build index ("Assets/Scenes/Name.unity"), empty when out of range.</summary>
		public static string GetScenePathByBuildIndex(int buildIndex)
		{
			return buildIndex >= 0 && buildIndex < SceneManager.Build.Count ? "Assets/Scenes/" + SceneManager.Build[buildIndex] + ".unity" : "";
		}
	}
}
