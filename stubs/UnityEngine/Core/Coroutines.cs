// Stand-in for the Unity engine: Coroutine, the yield instructions and AsyncOperation (run by UnityEngine.StandIn.Engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	/// <summary>A running coroutine: a stack of nested routines and what its top one waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _method;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _wait;
		internal double _until;
		internal int _frame;
		internal bool _done;
		internal Coroutine _waiter;
		internal Coroutine() { }
	}

	/// <summary>Resumes once this much scaled time has passed (at least one frame).</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Resumes once this much unscaled time has passed.</summary>
	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSecondsRealtime(float time) { seconds = time; }
	}

	/// <summary>Resumes at the end of the frame, after OnGUI and before the pending destroys.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>Resumes after the next fixed step (FixedUpdate and Engine.FixedStep).</summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitUntil : YieldInstruction
	{
		internal readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
	}

	public sealed class WaitWhile : YieldInstruction
	{
		internal readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
	}

	/// <summary>A scene load in progress: progress stops at 0.9 while allowSceneActivation is false.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal string _scene;
		internal SceneManagement.LoadSceneMode _mode;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
