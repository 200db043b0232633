using System;
using System.Collections.Concurrent;
using UnityEngine;

public class DoOnMainThread : MonoBehaviour {
	/// <summary>
	/// Update runs the queued actions in order on the main thread. The loop also runs actions that
	/// are queued while it drains. The queue is safe to fill from other threads.
	/// </summary>
	public static readonly ConcurrentQueue<Action> ExecuteOnMainThread = new ConcurrentQueue<Action>();

	public virtual void Update() {
		// dispatch stuff on main thread
		Action action;
		while (ExecuteOnMainThread.TryDequeue (out action)) {
			action.Invoke ();
		}
	}
}
