// Stand-in for UnityEngine.Events.UnityEventBase: a list of listeners called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public abstract class UnityEventBase
	{
		internal List<Delegate> listeners = new List<Delegate>();

		internal void Add(Delegate call)
		{
			if (call != null)
				listeners.Add(call);
		}

		internal void Remove(Delegate call)
		{
			listeners.RemoveAll(delegate(Delegate d) { return d.Equals(call); });
		}
	}
}
