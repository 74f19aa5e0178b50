using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorneRel.Utilities.Mono
{
	/// <summary>
	/// The framework's hook into the engine's loop: callbacks repeated on real time, and the app
	/// losing or regaining focus.
	/// </summary>
	public class MonoUtility : MonoBehaviour
	{
		public event Action<bool> OnApplicationFocusEvent;

		private List<RepeatedCallback> callbacks = new List<RepeatedCallback>();

		private class RepeatedCallback
		{
			public Action Callback;
			public float Interval;
			public float NextTime;
		}

		public void RegisterForRepeatedCallback(Action callback, float intervalSeconds)
		{
			RepeatedCallback repeated = new RepeatedCallback();
			repeated.Callback = callback;
			repeated.Interval = intervalSeconds;
			repeated.NextTime = Time.realtimeSinceStartup + intervalSeconds;
			callbacks.Add(repeated);
		}

		public void UnregisterCallback(Action callback)
		{
			callbacks.RemoveAll(repeated => repeated.Callback == callback);
		}

		void Update()
		{
			float now = Time.realtimeSinceStartup;
			// A copy, so that a callback may register or unregister.
			foreach (RepeatedCallback repeated in callbacks.ToArray())
			{
				if (now >= repeated.NextTime)
				{
					repeated.NextTime = now + repeated.Interval;
					repeated.Callback();
				}
			}
		}

		void OnApplicationFocus(bool hasFocus)
		{
			if (OnApplicationFocusEvent != null)
			{
				OnApplicationFocusEvent(hasFocus);
			}
		}
	}
}
