// Stand-in for the Unity engine: UnityEvent and UnityAction (UnityEngine.Events).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Listeners exist only at run time here; unlike Unity, no persistent editor-set listeners are
	/// kept or called by Invoke.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Listeners added at run time; they are not copied by Instantiate, as in Unity.</summary>
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> _calls;
		List<UnityAction> calls { get { return _calls ?? (_calls = new List<UnityAction>()); } }

		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0>
	{
		[NonSerialized] List<UnityAction<T0>> _calls;
		List<UnityAction<T0>> calls { get { return _calls ?? (_calls = new List<UnityAction<T0>>()); } }

		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
	}
}
