using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Message bus keyed by message name. Listeners of a name are called at once, in the order they were
/// added; a broadcast calls the listeners present when it starts, so one may remove itself or others.
/// All variants share one table, so listeners of a name must share one signature.
/// </summary>
public static class Messenger
{
	static readonly Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

	internal static void Add(string name, Delegate handler)
	{
		Delegate current;
		if (listeners.TryGetValue(name, out current) && current.GetType() != handler.GetType())
		{
			Debug.LogError("Messenger: listener for \"" + name + "\" has signature " + handler.GetType() + " but the message has " + current.GetType());
			return;
		}
		listeners[name] = Delegate.Combine(current, handler);
	}

	internal static void Remove(string name, Delegate handler)
	{
		Delegate current;
		if (!listeners.TryGetValue(name, out current) || current.GetType() != handler.GetType())
		{
			return;
		}
		current = Delegate.Remove(current, handler);
		if (current == null)
		{
			listeners.Remove(name);
		}
		else
		{
			listeners[name] = current;
		}
	}

	/// <summary>
	/// The listeners of a message as one delegate, or null when there is none or the signature differs.
	/// </summary>
	internal static D Find<D>(string name, MessengerMode mode) where D : class
	{
		Delegate current;
		if (!listeners.TryGetValue(name, out current))
		{
			if (mode == MessengerMode.REQUIRE_LISTENER)
			{
				Debug.LogWarning("Messenger: broadcast \"" + name + "\" has no listener");
			}
			return null;
		}
		D typed = current as D;
		if (typed == null)
		{
			Debug.LogError("Messenger: broadcast \"" + name + "\" as " + typeof(D) + " but its listeners are " + current.GetType());
		}
		return typed;
	}

	public static void AddListener(string name, Callback handler)
	{
		Add(name, handler);
	}

	public static void RemoveListener(string name, Callback handler)
	{
		Remove(name, handler);
	}

	public static void Broadcast(string name, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
	{
		Callback callback = Find<Callback>(name, mode);
		if (callback != null)
		{
			callback();
		}
	}
}

public static class Messenger<T>
{
	public static void AddListener(string name, Callback<T> handler)
	{
		Messenger.Add(name, handler);
	}

	public static void RemoveListener(string name, Callback<T> handler)
	{
		Messenger.Remove(name, handler);
	}

	public static void Broadcast(string name, T arg1, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
	{
		Callback<T> callback = Messenger.Find<Callback<T>>(name, mode);
		if (callback != null)
		{
			callback(arg1);
		}
	}
}

public static class Messenger<T, U>
{
	public static void AddListener(string name, Callback<T, U> handler)
	{
		Messenger.Add(name, handler);
	}

	public static void RemoveListener(string name, Callback<T, U> handler)
	{
		Messenger.Remove(name, handler);
	}

	public static void Broadcast(string name, T arg1, U arg2, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
	{
		Callback<T, U> callback = Messenger.Find<Callback<T, U>>(name, mode);
		if (callback != null)
		{
			callback(arg1, arg2);
		}
	}
}

public static class Messenger<T, U, V>
{
	public static void AddListener(string name, Callback<T, U, V> handler)
	{
		Messenger.Add(name, handler);
	}

	public static void RemoveListener(string name, Callback<T, U, V> handler)
	{
		Messenger.Remove(name, handler);
	}

	public static void Broadcast(string name, T arg1, U arg2, V arg3, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
	{
		Callback<T, U, V> callback = Messenger.Find<Callback<T, U, V>>(name, mode);
		if (callback != null)
		{
			callback(arg1, arg2, arg3);
		}
	}
}
