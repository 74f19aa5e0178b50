// Stand-in for UnityEngine.AsyncOperation: done once its work completes; a coroutine can wait on it.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool m_isDone;
		float m_progress;

		public virtual bool isDone
		{
			get { return m_isDone; }
			protected set { m_isDone = value; }
		}

		public virtual float progress
		{
			get { return m_isDone ? 1f : m_progress; }
			protected set { m_progress = value; }
		}

		// the engine side finishing the operation
		public void Complete()
		{
			m_progress = 1f;
			m_isDone = true;
		}
	}
}
