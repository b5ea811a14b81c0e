// Stand-in for the Unity engine: the physics step shared by 2D and 3D (no simulation).
// Each Engine.FixedStep: bodies move by velocity * fixedDeltaTime (constraints respected). Gravity is IGNORED
// (Physics.gravity and gravityScale are kept, never applied): with no contact resolution a falling body would
// fall through every floor. Then the axis-aligned bounds of enabled colliders on active objects are compared
// pairwise (2D ignores z); a pair counts when one side has a simulated rigidbody, the two are not on the same
// rigidbody, and either one is a trigger or one body is dynamic. Enter/Stay/Exit messages go to both colliders'
// objects and to their rigidbodies' objects when those differ. A contact whose collider is disabled, deactivated
// or destroyed ends with an Exit to the side still active.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	internal static class PhysicsWorld
	{
		internal static readonly List<Collider2D> colliders2D = new List<Collider2D>();
		internal static readonly List<Collider> colliders3D = new List<Collider>();
		internal static readonly List<Rigidbody2D> bodies2D = new List<Rigidbody2D>();
		internal static readonly List<Rigidbody> bodies3D = new List<Rigidbody>();
		static readonly Dictionary<(Component, Component), (Side, Side, bool)> _contacts2D = new Dictionary<(Component, Component), (Side, Side, bool)>();
		static readonly Dictionary<(Component, Component), (Side, Side, bool)> _contacts3D = new Dictionary<(Component, Component), (Side, Side, bool)>();
		static long _serial;

		// Called from the components' Awake; returns a serial that orders colliders (never copied by Instantiate).
		internal static long Register<T>(List<T> list, T item)
		{
			if (!list.Contains(item)) list.Add(item);
			Engine.FixedStep -= Step;
			Engine.FixedStep += Step;
			return ++_serial;
		}

		internal static bool Live(Component c) { return c != null && c.gameObject.activeInHierarchy; }

		static void Step()
		{
			float dt = Time.fixedDeltaTime;
			bodies2D.RemoveAll(b => b == null);
			bodies3D.RemoveAll(b => b == null);
			colliders2D.RemoveAll(c => c == null);
			colliders3D.RemoveAll(c => c == null);
			foreach (var b in bodies2D.ToArray()) if (Live(b)) b.Move(dt);
			foreach (var b in bodies3D.ToArray()) if (Live(b)) b.Move(dt);
			var sides = new List<Side>();
			foreach (var c in colliders2D)
			{
				if (!c.enabled || !Live(c)) continue;
				var rb = c.attachedRigidbody;
				if (rb != null && !rb.simulated) continue;
				Bounds b = c.bounds;
				sides.Add(new Side
				{
					col = c, body = rb, trigger = c.isTrigger, serial = c.serial,
					dynamic = rb != null && rb.bodyType == RigidbodyType2D.Dynamic,
					min = new Vector3(b.min.x, b.min.y, float.NegativeInfinity), max = new Vector3(b.max.x, b.max.y, float.PositiveInfinity)
				});
			}
			Overlaps(sides, _contacts2D, "2D");
			sides.Clear();
			foreach (var c in colliders3D)
			{
				if (!c.enabled || !Live(c)) continue;
				var rb = c.attachedRigidbody;
				Bounds b = c.bounds;
				sides.Add(new Side
				{
					col = c, body = rb, trigger = c.isTrigger, serial = c.serial, dynamic = rb != null && !rb.isKinematic, min = b.min, max = b.max
				});
			}
			Overlaps(sides, _contacts3D, "");
		}

		// One side of a contact, 2D or 3D alike.
		struct Side
		{
			public Component col, body; public bool trigger, dynamic; public long serial; public Vector3 min, max;
		}

		static void Overlaps(List<Side> sides, Dictionary<(Component, Component), (Side, Side, bool)> contacts, string suffix)
		{
			sides.Sort((a, b) => a.serial.CompareTo(b.serial));
			var now = new Dictionary<(Component, Component), (Side, Side, bool)>();
			for (int i = 0; i < sides.Count; i++)
				for (int j = i + 1; j < sides.Count; j++)
				{
					Side a = sides[i], b = sides[j];
					if (a.body == null && b.body == null || a.body != null && a.body == b.body) continue;
					bool trigger = a.trigger || b.trigger;
					if (!trigger && !a.dynamic && !b.dynamic) continue;
					if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z) continue;
					now[(a.col, b.col)] = (a, b, trigger);
				}
			foreach (var kv in now)
			{
				var (a, b, trigger) = kv.Value;
				string phase = contacts.TryGetValue(kv.Key, out var was) && was.Item3 == trigger ? "Stay" : "Enter";
				contacts[kv.Key] = kv.Value;
				Send(a, b, trigger, phase + suffix);
				Send(b, a, trigger, phase + suffix);
			}
			foreach (var key in new List<(Component, Component)>(contacts.Keys))
			{
				if (now.ContainsKey(key)) continue;
				var (a, b, trigger) = contacts[key];
				contacts.Remove(key);
				Send(a, b, trigger, "Exit" + suffix);
				Send(b, a, trigger, "Exit" + suffix);
			}
		}

		// Messages for one side: to the collider's object, and to its rigidbody's object when that is another.
		static void Send(Side self, Side other, bool trigger, string phase)
		{
			bool toCol = Live(self.col), toBody = Live(self.body) && self.body.gameObject != self.col.gameObject;
			if (!toCol && !toBody) return;
			object arg = trigger ? other.col : self.col is Collider2D ? new Collision2D((Collider2D)other.col, Contact(self, other))
				: (object)new Collision((Collider)other.col, Contact(self, other));
			string name = (trigger ? "OnTrigger" : "OnCollision") + phase;
			if (toCol) self.col.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
			if (toBody) self.body.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
		}

		// The contact point is the middle of the overlap (z 0 in 2D).
		static Vector3 Contact(Side self, Side other)
		{
			Vector3 lo = Vector3.Max(self.min, other.min), hi = Vector3.Min(self.max, other.max);
			return new Vector3((lo.x + hi.x) / 2, (lo.y + hi.y) / 2, float.IsInfinity(hi.z - lo.z) ? 0 : (lo.z + hi.z) / 2);
		}

		// Ray against an axis-aligned box (slab test); a ray starting inside hits at distance 0.
		internal static bool RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float dist)
		{
			float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			float tmin = 0, tmax = float.PositiveInfinity;
			dist = 0;
			for (int i = 0; i < 3; i++)
			{
				if (float.IsInfinity(lo[i]) && float.IsInfinity(hi[i])) continue;
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			dist = tmin;
			return true;
		}

		internal static bool InMask(GameObject go, int mask) { return (mask & (1 << go.layer)) != 0; }
	}
}
