// Stand-in for the Unity engine: Random, a seeded xorshift128 generator, so every run is deterministic.
namespace UnityEngine
{
	public static class Random
	{
		const int DefaultSeed = 1;
		static uint _s0, _s1, _s2, _s3;

		static Random() { InitState(DefaultSeed); }

		/// <summary>Stand-in hook: the engine's reset puts the generator back to its start seed.</summary>
		internal static void ResetSeed() { InitState(DefaultSeed); }

		public static void InitState(int seed)
		{
			_s0 = (uint)seed;
			_s1 = _s0 * 1812433253u + 1u;
			_s2 = _s1 * 1812433253u + 1u;
			_s3 = _s2 * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = _s0 ^ (_s0 << 11);
			_s0 = _s1; _s1 = _s2; _s2 = _s3;
			_s3 = _s3 ^ (_s3 >> 19) ^ t ^ (t >> 8);
			return _s3;
		}

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>An int in [min, max), max excluded; min when the range is empty.</summary>
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return (int)(min + Next() % (uint)((long)max - min));
		}
	}
}
