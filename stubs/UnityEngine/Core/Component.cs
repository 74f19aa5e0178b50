// Stand-in for UnityEngine.Component: a part of a GameObject, with the GameObject's lookups.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool awoken;
		internal bool enableCalled;
		internal bool started;
		internal bool filled;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}
	}
}
