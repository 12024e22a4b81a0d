/*
 * Keeps a process-wide table of named values and, when CanCallItems is set, raises a notification
 * on each write. The global Callback is told of every changed name, and the handlers registered
 * for that name through SetCallback run after it. Reads return null, 0 or false for names never
 * set.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Collections.Generic;

public static class Current
{
	public static bool CanCallItems;

	public static NamedCallback Callback;

	private static ListDictionary listValues = new ListDictionary();
	private static Dictionary<string, NamedCallback> listCallbacks = new Dictionary<string, NamedCallback>();

	/// <summary>
	/// With was true, a name counts once it is registered, even after removing handlers has left
	/// its delegate null; with false, a live delegate is required.
	/// </summary>
	public static bool HasCallback(string name, bool was)
	{
		return listCallbacks.ContainsKey(name) && (was || listCallbacks[name] != null);
	}

	public static void ClearValues()
	{
		listValues.Clear();
	}

	public static void RemCallback(string name, NamedCallback callback)
	{
		if(HasCallback(name, false))
		{
			listCallbacks[name] = (NamedCallback)Delegate.Remove(listCallbacks[name], callback);
		}
	}

	public static void SetCallback(string name, NamedCallback callback)
	{
		if(HasCallback(name, false))
		{
			listCallbacks[name] = (NamedCallback)Delegate.Combine(listCallbacks[name], callback);
		}
		else
		{
			listCallbacks[name] = callback;
		}
	}

	/// <summary>
	/// Holds prev at true only while the nested write and its handlers run, so a handler can test
	/// GetBoolean(prev) to learn that the change came through prev.
	/// </summary>
	public static void SetValue(string prev, string name, object data)
	{
		listValues[prev] = true;
		Current.SetValue(name, data);
		listValues[prev] = false;
	}

	public static void SetValue(string name, object data)
	{
		if(!Common.IsEmpty(name))
		{
			listValues[name] = data;
			if(CanCallItems)
			{
				Common.Callback(Callback, name);
				if(HasCallback(name, false))
				{
					listCallbacks[name](name);
				}
			}
		}
	}

	public static object GetValue(string name)
	{
		return listValues[name];
	}

	public static string GetString(string name)
	{
		return (string)GetValue(name);
	}

	public static int GetInt32(string name)
	{
		object value = GetValue(name);
		// A missing name gives 0; a stored value of another type throws InvalidCastException.
		return (value == null) ? 0 : (int)value;
	}

	public static bool GetBoolean(string name)
	{
		object value = GetValue(name);
		return (value == null) ? false : (bool)value;
	}
}
