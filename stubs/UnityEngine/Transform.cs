// Stand-in for UnityEngine.Transform: a parent/children tree of local position, rotation and scale, with world
// values through the whole parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		/// <summary>Setting the parent keeps the world position, rotation and scale, as Unity does.</summary>
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (value == m_Parent) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				Scene.ChangeActive(gameObject, () =>
				{
					if (m_Parent != null) m_Parent.m_Children.Remove(this);
					m_Parent = value;
					if (value != null) value.m_Children.Add(this);
				});
				position = pos;
				rotation = rot;
				Vector3 p = m_Parent != null ? m_Parent.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(scale.x / p.x, scale.y / p.y, scale.z / p.z);
			}
		}

		public Vector3 position
		{
			get { return TransformPoint(Vector3.zero); }
			set { m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
			set { m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
			return m_Parent != null ? m_Parent.TransformPoint(local) : local;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(p.x / m_LocalScale.x, p.y / m_LocalScale.y, p.z / m_LocalScale.z);
		}

		/// <summary>Rotates by Euler angles in local space.</summary>
		public void Rotate(Vector3 eulerAngles) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles); }

		/// <summary>A direct child by name, or a path of names below this transform ("a/b").</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.m_Children)
					if (c.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// Enumerates a copy of the child list taken when enumeration starts, so children added or
		/// detached during a foreach do not change which children are visited. Unity's enumerator
		/// instead reads the live child list by index on each step.
		/// </summary>
		public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }
	}
}
