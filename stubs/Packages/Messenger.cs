// Stand-in for the messenger package: named broadcasts with one argument to the listeners added for them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger
{
	static readonly Dictionary<string, Delegate> s_listeners = new Dictionary<string, Delegate>();

	static Messenger() { Host.AddResetHook(s_listeners.Clear); }

	public static void AddListener<T>(string name, Action<T> handler)
	{
		Delegate d;
		s_listeners.TryGetValue(name, out d);
		s_listeners[name] = Delegate.Combine(d, handler);
	}

	public static void Broadcast<T>(string name, T arg)
	{
		Delegate d;
		if (s_listeners.TryGetValue(name, out d))
			((Action<T>)d)(arg);
	}
}
