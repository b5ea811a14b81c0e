// Stand-in for the Unity engine: UnityEngine.Object (Unity's null for destroyed objects, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Object
	{
		internal string _name = "";
		internal bool _destroyed, _dying;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return _name; }
		internal virtual void SetName(string value) { _name = value; }

		// Unity's null: a destroyed object compares equal to null.
		static bool Dead(Object o) { return (object)o == null || o._destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && _destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return Dead(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		// Instantiate: a GameObject (or a component's GameObject) is copied with its children and components.
		public static Object Instantiate(Object original) { return Engine.Clone(original, null, false, default, default); }
		public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent, false, default, default); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false, default, default); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, false, default, default); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, null, true, position, rotation); }

		// Destroy happens in the frame's destroy phase (after the delay, in scaled time); DestroyImmediate at once.
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) Engine.DestroyLater(obj, t); }
		public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!go) return;
			// A child object is handled through its root here; Unity instead warns that
			// DontDestroyOnLoad only works for root objects.
			go = go.transform.root.gameObject;
			go._keep = true;
			go._scene = SceneManagement.SceneManager.Named("DontDestroyOnLoad");
		}

		// Searches the components of active live objects (GameObject when T is GameObject).
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { Object[] all = Find(type, true); return all.Length > 0 ? all[0] : null; }
		public static Object[] FindObjectsOfType(Type type) { return Find(type, false); }

		static Object[] Find(Type type, bool first)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.Objects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				else foreach (Component c in go._components) if (type.IsInstanceOfType(c)) { found.Add(c); if (first) break; }
				if (first && found.Count > 0) break;
			}
			var arr = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(arr);
			return arr;
		}
	}
}
