// Stand-in for UnityEngine.Coroutine: a running iterator, resumed by the frame loop after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal static List<Coroutine> running = new List<Coroutine>();

		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		readonly string methodName;
		internal bool done;
		int stepFrame;
		object waitFor;
		float resumeTime;
		List<Coroutine> waiters;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			running.Add(c);
			c.Step();
			return c;
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (!ReferenceEquals(c.owner, owner))
					continue;
				if (methodName != null && c.methodName != methodName)
					continue;
				c.Finish();
			}
		}

		internal void Finish()
		{
			Finish(false);
		}

		// a coroutine that runs to its end resumes the ones waiting on it at once
		void Finish(bool ended)
		{
			if (done)
				return;
			done = true;
			running.Remove(this);
			if (waiters == null || !ended)
				return;
			List<Coroutine> list = waiters;
			waiters = null;
			foreach (Coroutine w in list)
			{
				if (!w.done && !w.owner.destroyed && w.owner.m_gameObject.activeInHierarchy)
					w.Step();
			}
		}

		void Step()
		{
			waitFor = null;
			stepFrame = Engine.frame;
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (done)
				return;
			if (!more)
			{
				Finish(true);
				return;
			}
			object current = routine.Current;
			WaitForSeconds seconds = current as WaitForSeconds;
			if (seconds != null)
				resumeTime = Time.time + seconds.seconds;
			IEnumerator nested = current as IEnumerator;
			if (nested != null && !(current is CustomYieldInstruction))
				current = Start(owner, nested, null);
			Coroutine child = current as Coroutine;
			if (child != null && !child.done)
			{
				if (child.waiters == null)
					child.waiters = new List<Coroutine>();
				child.waiters.Add(this);
			}
			waitFor = current;
		}

		bool Ready(bool endOfFrame)
		{
			if (stepFrame >= Engine.frame && !endOfFrame)
				return false;
			if (waitFor is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (waitFor is WaitForSeconds)
				return Time.time >= resumeTime;
			Coroutine child = waitFor as Coroutine;
			if (child != null)
				return child.done;
			CustomYieldInstruction custom = waitFor as CustomYieldInstruction;
			if (custom != null)
				return !custom.keepWaiting;
			AsyncOperation op = waitFor as AsyncOperation;
			if (op != null)
				return op.isDone;
			return true;
		}

		// one pass over the running coroutines: after Update, or at the end of the frame
		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done)
					continue;
				if (c.owner.destroyed || !c.owner.m_gameObject.activeInHierarchy)
				{
					c.Finish();
					continue;
				}
				if (c.Ready(endOfFrame))
					c.Step();
			}
		}
	}
}
