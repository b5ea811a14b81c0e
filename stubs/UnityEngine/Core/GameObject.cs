// Stand-in for the Unity engine: GameObject (components, active state, tags, layers, Find, messages).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _active = true, _asset, _keep;
		internal Scene _scene;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			_name = name;
			_asset = Engine.BuildingAsset;
			_scene = SceneManager.GetActiveScene();
			Attach(new Transform());
			Engine.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)_components[0]; } }
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Scene scene { get { return transform.root.gameObject._scene; } }
		public bool CompareTag(string t) { return tag == t; }

		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t._parent) if (!t.gameObject._active) return false;
				return !_asset && !_destroyed;
			}
		}
		/// <summary>Sends OnEnable/OnDisable (and a first Awake) to the components whose activity changes; an object turned inactive loses its coroutines.</summary>
		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			Engine.RefreshTree(this);
		}

		internal void Attach(Component c) { c._go = this; _components.Add(c); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>Adds the required components first; Awake and OnEnable run at once when the object is active.</summary>
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.BecomeRect();
				return transform;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.Track(c);
			Engine.Refresh(c);
			return c;
		}

		public Component GetComponent(Type type) { foreach (Component c in _components) if (type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() { foreach (Component c in _components) if (c is T t) return t; return default; }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in _components) if (c is T t) l.Add(t); return l.ToArray(); }

		// Depth first from this object; inactive objects are skipped unless asked for.
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = Collect<T>(includeInactive, true);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Collect<T>(includeInactive, false); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t._parent)
				if (t.gameObject.activeInHierarchy) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default;
		}

		T[] Collect<T>(bool includeInactive, bool first)
		{
			var found = new List<T>();
			void Walk(GameObject go)
			{
				if (!includeInactive && !go.activeInHierarchy) return;
				foreach (Component c in go._components) if (c is T t) { found.Add(t); if (first) return; }
				foreach (Transform child in go.transform._children) { if (first && found.Count > 0) return; Walk(child.gameObject); }
			}
			Walk(this);
			return found.ToArray();
		}

		/// <summary>Calls the method on every MonoBehaviour of this active object, with the value when it takes one parameter.</summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			if (activeInHierarchy)
				foreach (Component c in _components.ToArray())
					if (c is MonoBehaviour && !c._destroyed && Engine.Call(c, methodName, value, out _)) found = true;
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// The options argument is ignored here: no error is logged when nothing receives the
		/// message, whereas Unity reports a missing receiver under RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (MonoBehaviour m in GetComponentsInChildren<MonoBehaviour>()) Engine.Call(m, methodName, value, out _);
		}

		// Find: the first active live object with that name (a path "a/b" looks b up under an object named a).
		public static GameObject Find(string name)
		{
			// A leading slash is dropped here, so "/a" matches any active object named a, while
			// Unity limits such a path to root objects.
			string[] parts = name.Split(new[] { '/' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			foreach (GameObject go in Engine.Objects())
			{
				if (go._name != parts[0] || !go.activeInHierarchy) continue;
				if (parts.Length == 1) return go;
				Transform t = go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { GameObject[] all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var found = new List<GameObject>();
			foreach (GameObject go in Engine.Objects()) if (go.tag == tag && go.activeInHierarchy) found.Add(go);
			return found.ToArray();
		}
	}
}
