// Stand-in for UnityEngine.Events.UnityEvent<T0,T1>: an event with two arguments.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call)
		{
			Remove(call);
		}

		/// <summary>
		/// Unlike Unity, this runs only listeners added in code, never persistent ones set in the
		/// Inspector.
		/// </summary>
		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate d in listeners.ToArray())
				((UnityAction<T0, T1>)d)(arg0, arg1);
		}
	}
}
