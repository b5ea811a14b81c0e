// Stand-in for the Unity engine: LayerMask (a bit mask of layers) and the project's layer names.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		int _mask;

		public int value { get { return _mask; } set { _mask = value; } }

		public static implicit operator int(LayerMask m) { return m._mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { _mask = mask }; }

		// Unity's built-in layers, and the game's own: "Ground" is 14 (the scripts raycast the floor with mask 1 << 14);
		// the others take fixed slots clear of the layer numbers the scripts use directly (9, 11, 12, 14).
		static readonly Dictionary<string, int> _layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "Ground", 14 }, { "EntityAttack", 15 }, { "EntityDefense", 16 }, { "EntityPhysic", 17 },
			{ "PlayerAttack", 18 }, { "PlayerDefense", 19 }, { "PlayerLimit", 20 }, { "Projectile", 21 },
		};
		static int _nextFree = 22;

		/// <summary>Layer index of a name; a name not yet known gets the next free slot (stable for the process).</summary>
		public static int NameToLayer(string layerName)
		{
			lock (_layers)
			{
				if (_layers.TryGetValue(layerName, out int layer)) return layer;
				if (_nextFree > 31) return -1;
				_layers[layerName] = _nextFree;
				return _nextFree++;
			}
		}
	}
}
