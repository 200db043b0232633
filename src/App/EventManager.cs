using System;
using System.Collections.Generic;
using UnityEngine;

namespace App {
	/// <summary>
	/// Named events for the scene it sits in. The listeners live on this scene's instance, so they end
	/// with the scene and a reload registers them again; an event nobody listens to does nothing.
	/// </summary>
	public class EventManager : MonoBehaviour {
		private static EventManager instance;

		private Dictionary<string, Action> events = new Dictionary<string, Action>();

		void Awake() {
			instance = this;
		}

		public static void StartListening(string eventName, Action listener) {
			Action listeners;
			instance.events.TryGetValue(eventName, out listeners);
			instance.events[eventName] = listeners + listener;
		}

		public static void TriggerEvent(string eventName) {
			Action listeners;
			if (instance != null && instance.events.TryGetValue(eventName, out listeners)) {
				listeners();
			}
		}
	}
}
