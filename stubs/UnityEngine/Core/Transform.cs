// Stand-in for UnityEngine.Transform: the hierarchy, local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if ((object)parent == (object)m_parent)
				return;
			Vector3 position = this.position;
			Quaternion rotation = this.rotation;
			Vector3 scale = lossyScale;
			Attach(parent);
			if (worldPositionStays)
			{
				this.position = position;
				this.rotation = rotation;
				Vector3 parentScale = (object)parent == null ? Vector3.one : parent.lossyScale;
				localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
			}
			Engine.Refresh(m_gameObject);
		}

		internal void Attach(Transform parent)
		{
			if ((object)m_parent != null)
				m_parent.children.Remove(this);
			m_parent = parent;
			if ((object)parent != null)
				parent.children.Add(this);
		}

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform child in t.children)
				{
					if (child.m_gameObject.m_name == part && !child.m_gameObject.destroyed)
					{
						next = child;
						break;
					}
				}
				if ((object)next == null)
				{
					// a path missing under a placeholder grows as placeholders
					if (!t.m_gameObject.isPlaceholder)
						return null;
					next = Engine.Placeholder(part).transform;
					next.m_gameObject.placeholderDepth = t.m_gameObject.placeholderDepth;
					next.SetParent(t, false);
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public Vector3 position
		{
			get { return (object)m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// This multiplies the scales axis by axis up the chain and ignores rotation, while
			// Unity derives it from the world matrix, so the two differ when a rotated child sits
			// under a non-uniformly scaled parent.
			get { return (object)m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, position);
			return (object)m_parent == null ? p : m_parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = (object)m_parent == null ? position : m_parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler(eulerAngles);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			Quaternion turn = Quaternion.Euler(xAngle, yAngle, zAngle);
			if (relativeTo == Space.Self)
				localRotation = localRotation * turn;
			else
				rotation = turn * rotation;
		}
	}
}
