using System;
using System.Collections.Generic;
using UnityEngine;

public class DoOnMainThread : MonoBehaviour {
	/// <summary>
	/// Update runs the queued actions in order on the main thread. The loop also runs actions that
	/// are queued while it drains.
	/// </summary>
	public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

	public virtual void Update() {
		// dispatch stuff on main thread
		while (ExecuteOnMainThread.Count > 0) {
			ExecuteOnMainThread.Dequeue().Invoke ();
		}
	}
}
