// Stand-in for UnityEngine.Events.UnityEvent: an event without arguments.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			Remove(call);
		}

		/// <summary>
		/// Unlike Unity, this runs only listeners added in code, never persistent ones set in the
		/// Inspector.
		/// </summary>
		public void Invoke()
		{
			foreach (Delegate d in listeners.ToArray())
				((UnityAction)d)();
		}
	}
}
