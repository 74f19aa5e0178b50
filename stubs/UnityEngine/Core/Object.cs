// Stand-in for UnityEngine.Object: names, cloning, destruction, and the "destroyed equals null" rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal string m_name = string.Empty;
		internal bool destroyed;
		internal bool destroyQueued;

		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null && (object)c.m_gameObject != null)
					return c.m_gameObject.m_name;
				return m_name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && (object)c.m_gameObject != null)
					c.m_gameObject.m_name = value;
				else
					m_name = value;
			}
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			// as Unity: two references compare by identity, destroyed or not; a destroyed one equals null
			if ((object)x != null && (object)y != null)
				return ReferenceEquals(x, y);
			return IsNull(x) && IsNull(y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			Engine.QueueDestroy(obj, t);
		}

		// Unity's older name for Destroy
		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored here, so any object is destroyed at once; Unity refuses
		/// to destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj))
				return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
				return;
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
				go = ((Component)target).m_gameObject;
			if ((object)go == null)
				return;
			if ((object)go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					return go;
				foreach (Component c in go.components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
						return c;
				}
			}
			return null;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component)
				source = ((Component)original).m_gameObject;
			if ((object)source == null)
			{
				// an asset (sprite, material...): a shallow copy
				Object copy = (Object)CopyAsset(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(source, null, map);
			root.name = source.name + "(Clone)";
			List<Component[]> pairs = new List<Component[]>();
			foreach (KeyValuePair<Object, Object> kv in map)
			{
				Component from = kv.Key as Component;
				if (from != null && !(from is Transform))
					pairs.Add(new Component[] { from, (Component)kv.Value });
			}
			foreach (Component[] pair in pairs)
				CopyFields(pair[0], pair[1], map);
			if (place)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			Engine.Register(root);
			Object result;
			map.TryGetValue(original, out result);
			return result;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, true);
			go.m_active = source.m_active;
			go.tag = source.tag;
			go.layer = source.layer;
			go.isPlaceholder = source.isPlaceholder;
			map[source] = go;
			Transform st = source.transform;
			Transform t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if ((object)parent != null)
				t.Attach(parent);
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children)
			{
				if (!child.gameObject.destroyed)
					CloneTree(child.gameObject, t, map);
			}
			return go;
		}

		// Engine stand-in components copy all their state; game scripts copy their serialized fields.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
			Behaviour b = from as Behaviour;
			if (b != null)
				((Behaviour)to).m_enabled = b.m_enabled;
			for (Type type = from.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (!engineType && !Engine.IsSerialized(f)))
						continue;
					f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
				}
			}
		}

		static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
				return value;
			Object uo = value as Object;
			if ((object)uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			// Past this depth the same reference is kept, so the clone shares it with the
			// original, whereas Unity's Instantiate copies plain serialized objects rather than
			// sharing them between copies.
			if (depth > 7)
				return value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			Type type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					list.Add(CloneValue(item, map, depth + 1));
				return list;
			}
			// Dictionaries with a parameterless constructor are copied here, though Unity does not
			// serialize dictionaries and so does not carry their contents over in Instantiate.
			IDictionary dict = value as IDictionary;
			if (dict != null && type.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in dict)
					copy[e.Key] = CloneValue(e.Value, map, depth + 1);
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(type);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!f.IsInitOnly)
						f.SetValue(copy, CloneValue(f.GetValue(value), map, depth + 1));
				}
				return copy;
			}
			return value;
		}

		static object CopyAsset(Object original)
		{
			MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			return clone.Invoke(original, null);
		}
	}
}
