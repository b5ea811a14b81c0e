using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Loads the prefabs the game instantiates by name from Resources once, at start-up, and hands
	/// them out by that name.
	/// </summary>
	public static class PrefabsLoader
	{
		private static readonly Dictionary<string, string> _paths = new Dictionary<string, string>
		{
			{ "ConsersationUI", "Prefabs/Conversations/ConversationInterfaz" },
		};

		private static Dictionary<string, GameObject> _prefabs;

		/// <summary>
		/// Only the first call loads; GameController calls it again after a user change.
		/// </summary>
		public static void loadPrefabs()
		{
			if(_prefabs != null)
				return;

			_prefabs = new Dictionary<string, GameObject>();
			foreach(KeyValuePair<string, string> prefab in _paths)
				_prefabs[prefab.Key] = Resources.Load<GameObject>(prefab.Value);
		}

		/// <summary>
		/// A prefab that was unloaded since is loaded again.
		/// </summary>
		public static GameObject getPrefab(string prefabName)
		{
			loadPrefabs();

			if(_prefabs[prefabName] == null)
				_prefabs[prefabName] = Resources.Load<GameObject>(_paths[prefabName]);

			return _prefabs[prefabName];
		}
	}
}
