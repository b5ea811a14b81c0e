// Stand-in for iTween: tweens run as a component on the tweened object, move their value each frame and call their callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutQuad, easeInOutQuad, easeInSine, easeOutSine, easeOutExpo, easeInOutCirc, linear }

	enum Kind { Move, Shake, Rotate, Value, Color }

	static readonly List<iTween> _all = new List<iTween>();

	Kind _kind;
	bool _reverse, _started, _done;
	Hashtable _args;
	string _name;
	float _time, _delay, _elapsed;
	EaseType _ease;
	Vector3 _v0, _v1;
	object _from, _to;
	Component[] _targets;
	Color[] _c0, _c1;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable();
		// An odd trailing argument is dropped silently here, whereas iTween logs an error and
		// returns null for an odd count.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Color); }
	public static void ColorTo(GameObject target, Color color, float time) { Launch(target, Hash("color", color, "time", time), Kind.Color); }
	public static void ColorFrom(GameObject target, Color color, float time) { Launch(target, Hash("color", color, "time", time), Kind.Color, true); }

	/// <summary>Places the object at a fraction of a smooth (Catmull-Rom) path through the points.</summary>
	public static void PutOnPath(GameObject target, Transform[] path, float percent)
	{
		var p = Array.ConvertAll(path, t => t.position);
		int n = p.Length, sections = n - 1;
		if (n == 1) { target.transform.position = p[0]; return; }
		percent = Mathf.Clamp01(percent);
		int i = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
		float u = percent * sections - i;
		Vector3 a = i > 0 ? p[i - 1] : 2f * p[0] - p[1], b = p[i], c = p[i + 1], d = i + 2 < n ? p[i + 2] : 2f * p[n - 1] - p[n - 2];
		target.transform.position = 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
	}

	public static void Stop() { foreach (iTween t in Live()) t.Kill(); }
	public static void Stop(GameObject target) { foreach (iTween t in target.GetComponents<iTween>()) t.Kill(); }
	public static void StopByName(string name) { foreach (iTween t in Live()) if (t._name == name) t.Kill(); }
	public static void StopByName(GameObject target, string name) { foreach (iTween t in target.GetComponents<iTween>()) if (t._name == name) t.Kill(); }
	public static void Pause() { foreach (iTween t in Live()) t.enabled = false; }
	public static void Resume() { foreach (iTween t in Live()) t.enabled = true; }

	static iTween[] Live()
	{
		_all.RemoveAll(t => t == null || t._done);
		return _all.ToArray();
	}

	static void Launch(GameObject target, Hashtable args, Kind kind, bool reverse = false)
	{
		iTween t = target.AddComponent<iTween>();
		t._kind = kind;
		t._reverse = reverse;
		t._args = args;
		t._name = args["name"] as string;
		// Only time, delay, easetype and name are read at launch. Keys that iTween also honours,
		// such as speed or looptype, are never read here, so every tween runs once over its time.
		t._time = args.Contains("time") ? F(args["time"]) : 1f;
		t._delay = args.Contains("delay") ? F(args["delay"]) : 0f;
		t._ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		_all.Add(t);
	}

	void Kill()
	{
		_done = true;
		Destroy(this);
	}

	void Update()
	{
		if (_done) return;
		float dt = Time.deltaTime;
		if (_delay > 0f) { _delay -= dt; if (_delay > 0f) return; dt = -_delay; }
		if (!_started) Begin();
		_elapsed += dt;
		float p = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
		object value = Apply(p);
		Send("onupdate", value ?? _args["onupdateparams"]);
		if (p < 1f) return;
		_done = true;
		Send("oncomplete", _args["oncompleteparams"]);
		Destroy(this);
	}

	// Captures the start values when the delay is over; a running tween of the same kind on the object gives way.
	void Begin()
	{
		_started = true;
		if (_kind != Kind.Value)
			foreach (iTween t in GetComponents<iTween>())
				if (t != this && t._started && !t._done && t._kind == _kind) t.Kill();
		Transform tr = transform;
		switch (_kind)
		{
			// The target is always taken as a world position here; an islocal argument, which
			// iTween accepts for MoveTo, is ignored.
			case Kind.Move: _v0 = tr.position; _v1 = (Vector3)_args["position"]; break;
			case Kind.Rotate: _v0 = tr.eulerAngles; _v1 = (Vector3)_args["rotation"]; break;
			case Kind.Shake:
				_v0 = tr.position;
				_v1 = _args.Contains("amount") ? (Vector3)_args["amount"] : new Vector3(F(_args["x"]), F(_args["y"]), F(_args["z"]));
				break;
			case Kind.Value: _from = Num(_args["from"]); _to = Num(_args["to"]); break;
			case Kind.Color:
				// Color and fade tweens always gather targets from every child, so an
				// includechildren argument set to false has no effect here, unlike in iTween.
				var list = new List<Component>(GetComponentsInChildren<Graphic>());
				list.AddRange(GetComponentsInChildren<Renderer>());
				_targets = list.ToArray();
				_c0 = new Color[_targets.Length];
				_c1 = new Color[_targets.Length];
				Color given = _args["color"] is Color c ? c : default(Color);
				for (int i = 0; i < _targets.Length; i++)
				{
					Color cur = GetColor(_targets[i]);
					_c0[i] = _reverse ? given : cur;
					_c1[i] = _reverse ? cur : given;
					if (_args.Contains("alpha")) { _c1[i] = cur; _c1[i].a = F(_args["alpha"]); }
				}
				break;
		}
	}

	// Sets the tweened state for progress p; returns the value a ValueTo reports.
	object Apply(float p)
	{
		float e = Ease(_ease, p);
		Transform tr = transform;
		switch (_kind)
		{
			case Kind.Move: tr.position = _v0 + (_v1 - _v0) * e; break;
			case Kind.Rotate: tr.eulerAngles = new Vector3(Angle(_v0.x, _v1.x, e), Angle(_v0.y, _v1.y, e), Angle(_v0.z, _v1.z, e)); break;
			case Kind.Shake:
				float k = 1f - p;
				tr.position = p >= 1f ? _v0 : _v0 + new Vector3(_v1.x * Rand() * k, _v1.y * Rand() * k, _v1.z * Rand() * k);
				break;
			case Kind.Value:
				if (_from is Color ca) return ca + ((Color)_to - ca) * e;
				if (_from is Vector3 va) return va + ((Vector3)_to - va) * e;
				if (_from is Vector2 vb) return vb + ((Vector2)_to - vb) * e;
				float fa = (float)_from;
				return fa + ((float)_to - fa) * e;
			case Kind.Color:
				for (int i = 0; i < _targets.Length; i++)
					if (_targets[i] != null) SetColor(_targets[i], _c0[i] + (_c1[i] - _c0[i]) * e);
				break;
		}
		return null;
	}

	void Send(string key, object param)
	{
		string method = _args[key] as string;
		GameObject target = _args[key + "target"] as GameObject;
		if (target == null) target = gameObject;
		if (method != null && target != null) target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType type, float p)
	{
		switch (type)
		{
			case EaseType.easeOutQuad: return p * (2f - p);
			case EaseType.easeInOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
			case EaseType.easeInSine: return 1f - Mathf.Cos(p * Mathf.PI / 2f);
			case EaseType.easeOutSine: return Mathf.Sin(p * Mathf.PI / 2f);
			case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * p);
			case EaseType.easeInOutCirc:
				return p < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * p * p)) / 2f : (1f + Mathf.Sqrt(1f - (2f - 2f * p) * (2f - 2f * p))) / 2f;
			default: return p;
		}
	}

	// Along the shorter way round.
	static float Angle(float from, float to, float e) { return from + (((to - from) % 360f + 540f) % 360f - 180f) * e; }
	static float Rand() { return UnityEngine.Random.Range(-1f, 1f); }
	static float F(object o) { return o == null ? 0f : Convert.ToSingle(o); }
	static object Num(object o) { return o is int || o is double ? Convert.ToSingle(o) : o; }
	static Color GetColor(Component c) { return c is Graphic g ? g.color : ((Renderer)c).material.color; }

	static void SetColor(Component c, Color color)
	{
		if (c is Graphic g) g.color = color;
		else ((Renderer)c).material.color = color;
	}
}
