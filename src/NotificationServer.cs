/*
 * Maps string keys to static callback lists, with one set for parameterless handlers and another
 * for handlers that take an object argument. Handlers are registered or unregistered per key, and
 * notify calls each handler for that key in registration order, while unknown keys are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NotificationServer : MonoBehaviour {
	private static Dictionary<string, List<Action>> notifications = new Dictionary<string, List<Action>>();
	private static Dictionary<string, List<Action<object>>> notificationsWithArgument = new Dictionary<string, List<Action<object>>>();

	public static void register(string key, Action action) {
		if (!notifications.ContainsKey(key)) {
			notifications[key] = new List<Action>();
		}
		// Adding the same delegate twice leaves one entry, so it runs once per notify.
		if (!notifications[key].Contains(action)) {
			notifications[key].Add(action);
		}
	}

	public static void unregister(string key, Action action) {
		if (!notifications.ContainsKey(key)) {
			return;
		}
		if (!notifications[key].Contains(action)) {
			return;
		}
		notifications[key].Remove(action);
	}

	public static void notify(string key) {
		if (!notifications.ContainsKey(key)) {
			return;
		}
		// Count is read on each pass, so a handler added to this key during notification also runs
		// now.
		for (int i = 0; i < notifications[key].Count; i++) {
			notifications[key][i]();
		}
	}

	public static void register(string key, Action<object> action) {
		if (!notificationsWithArgument.ContainsKey(key)) {
			notificationsWithArgument[key] = new List<Action<object>>();
		}
		if (!notificationsWithArgument[key].Contains(action)) {
			notificationsWithArgument[key].Add(action);
		}
	}

	public static void unregister(string key, Action<object> action) {
		if (!notificationsWithArgument.ContainsKey(key)) {
			return;
		}
		if (!notificationsWithArgument[key].Contains(action)) {
			return;
		}
		notificationsWithArgument[key].Remove(action);
	}

	public static void notify(string key, object argument) {
		if (!notificationsWithArgument.ContainsKey(key)) {
			return;
		}
		for (int i = 0; i < notificationsWithArgument[key].Count; i++) {
			notificationsWithArgument[key][i](argument);
		}
	}

    public void doNotify(string key)
    {
        notify(key);
    }

    public void doNotify(string key, string argument)
    {
        // The string travels as object, so only argument-taking handlers fire.
        notify(key, argument);
    }
}
