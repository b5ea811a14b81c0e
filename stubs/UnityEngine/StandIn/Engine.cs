// Stand-in for the Unity engine: the stand-in's own driver (not Unity API): the world, the frame loop, the life cycle,
// coroutines, Invoke, destroys, scene loads and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// Drives the game's scripts the way Unity would. One frame (RunFrames) is, in order:
	/// scene loads asked for since the last frame -> Start for new behaviours -> FixedUpdate -> FixedStep event ->
	/// resumed WaitForFixedUpdate coroutines (this fixed phase is skipped while Time.timeScale is 0, as Unity runs no
	/// fixed steps then) -> Start again for behaviours made meanwhile -> Update -> coroutines -> Invokes -> LateUpdate
	/// -> OnGUI -> WaitForEndOfFrame coroutines -> pending Destroys -> FrameEnd event -> input edges cleared.
	/// Scene loads (SceneManager.LoadScene, LoadSceneAsync, Application.LoadLevel) are all carried out at the start of
	/// the next frame: every root object not kept by DontDestroyOnLoad is destroyed (OnDisable, OnDestroy), the scene
	/// becomes the active one, its registered setup runs (through Setup) and sceneLoaded is raised. An async load whose
	/// allowSceneActivation is false waits with progress 0.9 (and holds back the loads after it).
	/// Messages (Awake, Update, ...) are found by reflection, any visibility, inherited too; an exception thrown by the
	/// game's code is printed and kept in Exceptions and the frame goes on, as in Unity.
	/// </summary>
	public static class Engine
	{
		/// <summary>Raised once per fixed step, after the FixedUpdate calls (physics hooks here).</summary>
		public static event Action FixedStep;
		/// <summary>Raised at the very end of each frame.</summary>
		public static event Action FrameEnd;
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; set; }
		/// <summary>When true, Debug.Log and friends and the exception reports print nothing.</summary>
		public static bool Quiet { get; set; }
		/// <summary>The exceptions that the game's code threw since the last Reset.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<Component> _comps = new List<Component>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<Invocation> _invokes = new List<Invocation>();
		static readonly List<(Object obj, double time)> _doomed = new List<(Object, double)>();
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static List<Component> _deferred;
		static int _deferDepth, _assetDepth, _fixed;
		static bool _inEnd;

		sealed class Invocation { public MonoBehaviour target; public string name; public double time; public float rate; public bool dead; }
		enum Phase { Normal, Fixed, End }

		// ---- driving ----

		/// <summary>Destroys every object (DontDestroyOnLoad ones too, without messages), clears the registered scenes and
		/// prefabs, coroutines, Invokes, sceneLoaded handlers, resets Time, input, the animator set-up, the active scene and QuitRequested.</summary>
		public static void Reset()
		{
			foreach (GameObject go in _objects) { go._destroyed = true; foreach (Component c in go._components) c._destroyed = true; }
			foreach (Component c in _comps) c._destroyed = true;
			_objects.Clear(); _comps.Clear(); _coroutines.Clear(); _invokes.Clear(); _doomed.Clear(); _scenes.Clear();
			_deferred = null; _deferDepth = _assetDepth = _fixed = 0; _inEnd = false;
			Resources.Reset(); SceneManager.Reset(); Time.Reset(); InputState.Reset(); Random.ResetSeed();
			AnimatorStates.Behaviours.Clear(); AnimatorStates.Clips.Clear(); AnimatorStates.Events.Clear(); AnimatorStates.DefaultLength = 1f;
			QuitRequested = false;
			Exceptions.Clear();
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

		/// <summary>Runs frames until the condition holds (checked before each frame); false if it still fails after maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
			return condition();
		}

		/// <summary>Code that creates the objects of a scene; it runs (through Setup) each time that scene loads.</summary>
		public static void RegisterScene(string sceneName, Action setup) { _scenes[sceneName] = setup; }

		/// <summary>Resources.Load(resourcePath) returns the prefab; it becomes an asset (not live, never updated, not found).</summary>
		public static void RegisterPrefab(string resourcePath, GameObject prefab) { MakeAsset(prefab); Resources._registered[resourcePath] = prefab; }

		/// <summary>Builds an asset: objects created inside are never live and their components get no messages (for prefabs).</summary>
		public static GameObject Asset(Func<GameObject> build)
		{
			_assetDepth++;
			try { GameObject go = build(); MakeAsset(go); return go; }
			finally { _assetDepth--; }
		}

		/// <summary>Runs code that creates objects as a scene would: Awake and OnEnable are held back until it returns, so each
		/// Awake can find the other objects; then they run in creation order.</summary>
		public static void Setup(Action build)
		{
			if (_deferDepth++ == 0) _deferred = new List<Component>();
			try { build(); }
			finally
			{
				if (--_deferDepth == 0)
				{
					List<Component> list = _deferred;
					_deferred = null;
					foreach (Component c in list) Refresh(c);
				}
			}
		}

		static void Frame()
		{
			Time.Advance();
			LoadPending();
			StartPass();
			if (Time.timeScale > 0f)
			{
				Pass("FixedUpdate");
				FixedStep?.Invoke();
				_fixed++;
				Resume(Phase.Fixed);
				StartPass();
			}
			Pass("Update");
			Resume(Phase.Normal);
			RunInvokes();
			Pass("LateUpdate");
			Pass("OnGUI");
			_inEnd = true;
			Resume(Phase.End);
			_inEnd = false;
			DestroyPending();
			FrameEnd?.Invoke();
			InputState.EndFrame();
			_objects.RemoveAll(go => go._destroyed || go._asset);
			_comps.RemoveAll(c => c._destroyed || c._go._asset);
			_coroutines.RemoveAll(c => c._done);
			_invokes.RemoveAll(v => v.dead);
		}

		// ---- world and life cycle ----

		internal static bool BuildingAsset { get { return _assetDepth > 0; } }
		internal static void Register(GameObject go) { if (!go._asset) _objects.Add(go); }
		internal static IEnumerable<GameObject> Objects()
		{
			for (int i = 0; i < _objects.Count; i++) if (!_objects[i]._destroyed && !_objects[i]._asset) yield return _objects[i];
		}
		internal static void Track(Component c)
		{
			if (c is Transform || c._go._asset) return;
			_comps.Add(c);
			_deferred?.Add(c);
		}

		static void MakeAsset(GameObject go)
		{
			go._asset = true;
			foreach (Component c in go._components) { c._on = false; if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true); }
			foreach (Transform t in go.transform._children) MakeAsset(t.gameObject);
		}

		/// <summary>Brings a component's messages in line with its object's activity and its enabled flag: a first Awake, then OnEnable or OnDisable.</summary>
		internal static void Refresh(Component c)
		{
			if (c is Transform || c._destroyed || c._dying || c._go == null || c._go._asset || (_deferDepth > 0 && !c._awoken)) return;
			bool active = c._go.activeInHierarchy;
			if (active && !c._awoken)
			{
				c._awoken = true;
				Message(c, "Awake");
				if (c._destroyed || c._dying) return;
				active = c._go.activeInHierarchy;
			}
			bool on = active && c.IsEnabled;
			if (on && !c._on) { c._on = true; Message(c, "OnEnable"); }
			else if (!on && c._on) { c._on = false; Message(c, "OnDisable"); }
			if (!active && c._awoken && c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go._components.ToArray()) Refresh(c);
			foreach (Transform t in go.transform._children.ToArray()) RefreshTree(t.gameObject);
		}

		static void StartPass()
		{
			for (int i = 0; i < _comps.Count; i++)
			{
				Component c = _comps[i];
				if (!c._on || c._started || c._destroyed || Doomed(c)) continue;
				c._started = true;
				if (Message(c, "Start") is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e, null);
			}
		}

		static void Pass(string message)
		{
			int n = _comps.Count;
			for (int i = 0; i < n; i++)
			{
				Component c = _comps[i];
				if (c._on && c._started && !c._destroyed) Message(c, message);
			}
		}

		internal static void Broadcast(string message)
		{
			foreach (Component c in _comps.ToArray()) if (c is MonoBehaviour && c._awoken && !c._destroyed) Message(c, message);
		}

		// ---- messages by reflection ----

		sealed class Msg { public MethodInfo method; public bool arg; }
		static readonly Dictionary<(Type, string), Msg> _msgs = new Dictionary<(Type, string), Msg>();

		static Msg Find(Type type, string name)
		{
			if (_msgs.TryGetValue((type, name), out Msg msg)) return msg;
			for (Type t = type; t != null && msg == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.ContainsGenericParameters) continue;
					int n = m.GetParameters().Length;
					if (n <= 1 && (msg == null || n == 0)) msg = new Msg { method = m, arg = n == 1 };
				}
			return _msgs[(type, name)] = msg;
		}

		static object Invoke(Msg msg, object target, object arg)
		{
			try { return msg.method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, msg.arg ? new[] { arg } : null, null); }
			catch (Exception e) { Fail(e); return null; }
		}

		// A life-cycle message: only a method without parameters.
		static object Message(Component c, string name)
		{
			Msg msg = Find(c.GetType(), name);
			return msg == null || msg.arg ? null : Invoke(msg, c, null);
		}

		/// <summary>Calls the method of that name (0 or 1 parameter); false when there is none.</summary>
		internal static bool Call(Object target, string name, object arg, out object result)
		{
			Msg msg = Find(target.GetType(), name);
			result = msg != null ? Invoke(msg, target, arg) : null;
			return msg != null;
		}

		static void Fail(Exception e)
		{
			Exceptions.Add(e);
			Print("Exception: ", e);
		}

		internal static void Print(string prefix, object message) { if (!Quiet) Console.WriteLine(prefix + (message ?? "Null")); }

		// ---- coroutines ----

		internal static bool CanStart(MonoBehaviour mb)
		{
			if (mb._go != null && !mb._destroyed && mb._go.activeInHierarchy) return true;
			Print("Error: ", "Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
			return false;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
		{
			if (routine == null || !CanStart(mb)) return null;
			var c = new Coroutine { _owner = mb, _routine = routine, _method = method };
			c._stack.Push(routine);
			_coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> which)
		{
			for (int i = 0; i < _coroutines.Count; i++)
			{
				Coroutine c = _coroutines[i];
				if (c._owner == (object)mb && !c._done && which(c)) Finish(c, false);
			}
		}

		// Runs the coroutine until its top routine yields something to wait for.
		static void Step(Coroutine c)
		{
			while (!c._done)
			{
				if (c._stack.Count == 0) { Finish(c, true); return; }
				IEnumerator top = c._stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Fail(e); Finish(c, false); return; }
				if (c._done) return;
				if (!more) { c._stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) c._stack.Push(nested);
				else if (Wait(c, y)) return;
			}
		}

		// Records what the coroutine waits for; false when it may go on at once.
		static bool Wait(Coroutine c, object y)
		{
			c._wait = y;
			c._frame = Time._frame + 1;
			switch (y)
			{
				case WaitForSeconds w: c._until = Time._time + w.seconds; break;
				case WaitForSecondsRealtime r: c._until = Time._unscaled + r.seconds; break;
				case WaitForEndOfFrame _: c._frame = _inEnd ? Time._frame + 1 : Time._frame; break;
				case WaitForFixedUpdate _: c._frame = _fixed + 1; break;
				case Coroutine k: if (k._done) return false; k._waiter = c; break;
				case WaitUntil u: return !u.predicate();
				case WaitWhile w: return w.predicate();
			}
			return true;
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object w = c._wait;
			if (phase == Phase.End) return w is WaitForEndOfFrame && Time._frame >= c._frame;
			if (phase == Phase.Fixed) return w is WaitForFixedUpdate && _fixed >= c._frame;
			switch (w)
			{
				case WaitForEndOfFrame _: case WaitForFixedUpdate _: return false;
				case WaitForSeconds _: return Time._frame >= c._frame && Time._time + 1e-6 >= c._until;
				case WaitForSecondsRealtime _: return Time._frame >= c._frame && Time._unscaled + 1e-6 >= c._until;
				case Coroutine k: return k._done;
				case AsyncOperation a: return a.isDone;
				case WaitUntil u: return u.predicate();
				case WaitWhile ww: return !ww.predicate();
				default: return Time._frame >= c._frame;
			}
		}

		static void Resume(Phase phase)
		{
			for (int i = 0; i < _coroutines.Count; i++)
			{
				Coroutine c = _coroutines[i];
				if (c._done) continue;
				bool ready;
				try { ready = Ready(c, phase); }
				catch (Exception e) { Fail(e); Finish(c, false); continue; }
				if (ready) Step(c);
			}
		}

		// A coroutine that ends by itself resumes at once the one that yielded it.
		static void Finish(Coroutine c, bool natural)
		{
			c._done = true;
			c._stack.Clear();
			Coroutine w = c._waiter;
			if (natural && w != null && !w._done && w._wait == c) Step(w);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour mb, string name, float delay, float rate)
		{
			_invokes.Add(new Invocation { target = mb, name = name, time = Time._time + delay, rate = rate });
		}
		internal static void CancelInvokes(MonoBehaviour mb, string name)
		{
			foreach (Invocation v in _invokes) if (v.target == (object)mb && (name == null || v.name == name)) v.dead = true;
		}
		internal static bool IsInvoking(MonoBehaviour mb, string name)
		{
			return _invokes.Exists(v => !v.dead && v.target == (object)mb && v.name == name);
		}

		static void RunInvokes()
		{
			for (int i = 0; i < _invokes.Count; i++)
			{
				Invocation v = _invokes[i];
				if (v.dead) continue;
				if (v.target._destroyed) { v.dead = true; continue; }
				if (Time._time + 1e-6 < v.time) continue;
				if (v.rate > 0f) v.time += v.rate; else v.dead = true;
				Call(v.target, v.name, null, out _);
			}
		}

		// ---- Destroy ----

		internal static void DestroyLater(Object obj, float delay) { _doomed.Add((obj, Time._time + delay)); }

		// As in Unity, a behaviour destroyed before its first frame (e.g. in its Awake) gets no Start.
		static bool Doomed(Component c)
		{
			foreach ((Object obj, double time) in _doomed)
				if ((obj == c || obj == c.gameObject) && time <= Time._time + 1e-6) return true;
			return false;
		}

		static void DestroyPending()
		{
			for (int i = 0; i < _doomed.Count;)
			{
				(Object obj, double time) = _doomed[i];
				if (obj._destroyed) _doomed.RemoveAt(i);
				else if (Time._time + 1e-6 >= time) { _doomed.RemoveAt(i); DestroyNow(obj); }
				else i++;
			}
		}

		/// <summary>OnDisable (when enabled), then OnDestroy (when awoken), for the object and all its children; then they are gone.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed || obj._dying) return;
			if (obj is Transform) { Print("Error: ", "Destroying the transform component is not permitted."); return; }
			var comps = new List<Component>();
			var objects = new List<GameObject>();
			void Collect(GameObject g)
			{
				objects.Add(g);
				foreach (Component c in g._components) if (!c._dying) comps.Add(c);
				foreach (Transform t in g.transform._children) Collect(t.gameObject);
			}
			if (obj is GameObject go) Collect(go);
			else if (obj is Component one) comps.Add(one);
			else { obj._destroyed = true; return; }
			foreach (GameObject g in objects) g._dying = true;
			foreach (Component c in comps) c._dying = true;
			foreach (Component c in comps) if (c._on) { c._on = false; Message(c, "OnDisable"); }
			foreach (Component c in comps) if (c._awoken) Message(c, "OnDestroy");
			foreach (Component c in comps)
			{
				c._destroyed = true;
				if (c is MonoBehaviour mb) { StopCoroutines(mb, _ => true); CancelInvokes(mb, null); }
			}
			foreach (GameObject g in objects) g._destroyed = true;
			if (obj is GameObject root)
			{
				root.transform._parent?._children.Remove(root.transform);
				root.transform._parent = null;
			}
			else ((Component)obj)._go._components.Remove((Component)obj);
		}

		// ---- scenes ----

		static void LoadPending()
		{
			List<AsyncOperation> pending = SceneManager._pending;
			while (pending.Count > 0)
			{
				AsyncOperation op = pending[0];
				if (!op.allowSceneActivation) { op.progress = 0.9f; return; }
				pending.RemoveAt(0);
				Load(op._scene, op._mode);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (GameObject go in _objects.ToArray())
					if (!go._destroyed && !go._asset && go.transform._parent == null && !go._keep) DestroyNow(go);
			Scene scene = SceneManager.Named(name);
			SceneManager._active = scene;
			if (_scenes.TryGetValue(name, out Action setup)) Setup(setup);
			try { SceneManager.RaiseLoaded(scene, mode); }
			catch (Exception e) { Fail(e); }
		}

		// ---- Instantiate ----

		static readonly object Keep = new object();

		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?._go;
			if (src == null)
			{
				var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, null, map);
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
				if (kv.Key is Component c) CopyFields(c, kv.Value, map);
			root.name = src.name + "(Clone)";
			Transform rt = root.transform, st = src.transform;
			if (parent != null) rt.SetParent(parent, false);
			if (placed) { rt.position = position; rt.rotation = rotation; }
			else if (parent == null) { rt.position = st.position; rt.rotation = st.rotation; }
			RefreshTree(root);
			return (Object)map[original];
		}

		// New objects and components (not woken yet) mirroring the original hierarchy.
		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer };
			g._active = s._active;
			if (s.transform is RectTransform) g.transform.BecomeRect();
			Transform t = g.transform, st = s.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[s] = g;
			map[st] = t;
			if (parent != null) { t._parent = parent; parent._children.Add(t); }
			foreach (Component c in s._components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
				g.Attach(n);
				Track(n);
				map[c] = n;
			}
			foreach (Transform child in st._children) CloneTree(child.gameObject, t, map);
			return g;
		}

		static bool EngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		// Copies the fields (public and private) that Unity would serialize, remapping references into the copy.
		// [NonSerialized] and readonly fields, delegates and other .NET objects keep the new instance's own value.
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); !EngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					object v = CopyValue(f.GetValue(src), map);
					if (v != Keep) f.SetValue(dst, v);
				}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Delegate) return Keep;
			if (map.TryGetValue(v, out object done)) return done;
			if (v is Array a && a.Rank == 1)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(Element(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object x in (IList)v) n.Add(Element(x, map));
				return n;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
			{
				object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				CopyFields(v, n, map);
				return n;
			}
			return Keep;
		}

		static object Element(object x, Dictionary<object, object> map) { object r = CopyValue(x, map); return r == Keep ? x : r; }
	}
}
