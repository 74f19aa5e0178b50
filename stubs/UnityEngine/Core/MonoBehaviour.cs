// Stand-in for UnityEngine.MonoBehaviour: coroutines and Invoke, run by the engine's frame loop.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutine.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			System.Reflection.MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Coroutine.Start(this, Engine.Call(this, m, null) as IEnumerator, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutine.Stop(this, methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.Finish();
		}

		public void StopAllCoroutines()
		{
			Coroutine.Stop(this, null);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time);
		}
	}
}
