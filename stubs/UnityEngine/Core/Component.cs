// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke, messages).
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _go;
		// Life cycle bookkeeping: Awake sent, Start sent, OnEnable sent (and no OnDisable since).
		internal bool _awoken, _started, _on;

		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go.transform; } }
		internal override string GetName() { return _go != null ? _go.name : base.GetName(); }
		internal override void SetName(string value) { if (_go != null) _go.name = value; else base.SetName(value); }
		public string tag { get { return _go.tag; } set { _go.tag = value; } }
		public bool CompareTag(string tag) { return _go.tag == tag; }
		internal virtual bool IsEnabled { get { return true; } }

		public Component GetComponent(Type type) { return _go.GetComponent(type); }
		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return _go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _go.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		/// <summary>Changing it sends OnEnable/OnDisable when the object is active; coroutines go on (as Unity).</summary>
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; Engine.Refresh(this); }
		}
		public bool isActiveAndEnabled { get { return _enabled && _go != null && _go.activeInHierarchy; } }
		internal override bool IsEnabled { get { return _enabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine's first step at once; fails (null) on an inactive object, as Unity.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			if (!Engine.CanStart(this)) return null;
			Engine.Call(this, methodName, value, out object routine);
			if (routine is IEnumerator e) return Engine.StartCoroutine(this, e, methodName);
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c._routine == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c._method == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		// Invoke calls a method by name after a delay in scaled time (it goes on while the object is inactive).
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
