// Stand-in for UnityEngine.Component: a part of a GameObject, with the GameObject's lookups.
using System;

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

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_gameObject.GetComponent(type);
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			m_gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			m_gameObject.SendMessage(methodName, value);
		}
	}
}
