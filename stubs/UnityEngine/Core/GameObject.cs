// Stand-in for UnityEngine.GameObject: active state, tag, layer, components, Find, placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal bool m_active = true;
		internal bool isPlaceholder;
		internal bool isAsset;
		internal bool keepOnLoad;
		internal bool registered;
		internal int placeholderDepth;
		internal List<Component> components = new List<Component>();
		Transform m_transform;
		string m_tag = "Untagged";
		int m_layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
			Engine.Register(this);
		}

		internal GameObject(string name, bool unregistered)
		{
			m_name = name;
			m_transform = new Transform();
			Attach(m_transform);
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			components.Add(c);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public string tag
		{
			get { return m_tag; }
			// Any tag is accepted here, where Unity throws when the tag is not defined in its tag
			// list.
			set { m_tag = value; }
		}

		public int layer
		{
			get { return m_layer; }
			// Any number is accepted here, where Unity allows only layers 0 to 31 and logs an
			// error for others.
			set { m_layer = value; }
		}

		public bool activeSelf
		{
			get { return m_active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!m_active || isAsset)
					return false;
				Transform parent = m_transform.m_parent;
				return (object)parent == null || parent.m_gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_active == value)
				return;
			m_active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent: cannot add " + componentType.Name + " to " + m_name);
				return null;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return PlaceholderComponent(type);
		}

		// a placeholder stands for content not written: it holds whatever component is asked of it
		Component PlaceholderComponent(Type type)
		{
			if (!isPlaceholder || destroyed || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
				return null;
			return AddComponent(type);
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			if (found.Length > 0)
				return found[0];
			return (T)(object)PlaceholderComponent(typeof(T));
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(m_transform, typeof(T), includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, Type type, bool includeInactive, List<T> found)
		{
			GameObject go = t.m_gameObject;
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
				return;
			foreach (Component c in go.components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
					found.Add((T)(object)c);
			}
			foreach (Transform child in t.children)
				Collect(child, type, includeInactive, found);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null);
		}

		public void SendMessage(string methodName, object value)
		{
			if (!Receive(methodName, value))
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Calls the method on each component that declares it; false when none does.
		internal bool Receive(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (c.destroyed || c is Transform)
					continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName, value != null ? 1 : -1);
				if (m == null)
					continue;
				received = true;
				Engine.Call(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			return received;
		}

		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Engine.LiveObjects())
				{
					if (go.m_name == name && go.activeInHierarchy)
						return go;
				}
				return null;
			}
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in Engine.LiveObjects())
			{
				if ((object)go.m_transform.m_parent != null || go.m_name != first || !go.activeInHierarchy)
					continue;
				Transform t = slash < 0 ? go.m_transform : go.m_transform.Find(path.Substring(slash + 1));
				if ((object)t != null && t.m_gameObject.activeInHierarchy)
					return t.m_gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.m_tag == tag && go.activeInHierarchy)
					return go;
			}
			return null;
		}
	}
}
