// Stand-in for Unity's physics as the game uses it: box colliders, rigidbodies, raycasts with layer masks,
// and trigger messages between overlapping boxes where one side has a rigidbody that detects collisions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		/// <summary>The box in its own space, before the transform: centre and size.</summary>
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }

		internal bool Live { get { return !m_Destroyed && m_Enabled && gameObject.activeInHierarchy; } }

		/// <summary>The world axis-aligned box around the collider.</summary>
		public Bounds bounds
		{
			// The box is worked out from the transform even when the collider is disabled or its
			// object is inactive; Unity returns an empty box in those cases.
			get
			{
				Vector3 c = LocalCenter, e = LocalSize * 0.5f;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		/// <summary>The rigidbody this collider moves with: on its own object or an ancestor.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		/// <summary>Casts the ray against this collider only (its oriented box); a ray starting inside does not hit.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 size = LocalSize;
			if (!Live || size.x <= 0 || size.y <= 0 || size.z <= 0) return false;
			Vector3 o = transform.InverseTransformPoint(ray.origin) - LocalCenter;
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - LocalCenter - o;
			float tMin = 0f, tMax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float half = size[i] * 0.5f;
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < -half || o[i] > half) return false;
					continue;
				}
				float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			if (tMin <= 0f) return false;
			Vector3 point = transform.TransformPoint(o + d * tMin + LocalCenter);
			float distance = Vector3.Distance(ray.origin, point);
			if (distance > maxDistance) return false;
			hitInfo.point = point;
			hitInfo.distance = distance;
			hitInfo.collider = this;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		internal override Vector3 LocalCenter { get { return m_Center; } }
		internal override Vector3 LocalSize { get { return m_Size; } }
	}

	/// <summary>
	/// This rigidbody has only detectCollisions, so nothing in this stub moves a body; in Unity a
	/// non-kinematic rigidbody falls under gravity and takes forces.
	/// </summary>
	public class Rigidbody : Component
	{
		[SerializeField] bool m_DetectCollisions = true;
		public bool detectCollisions { get { return m_DetectCollisions; } set { m_DetectCollisions = value; } }
	}

	public static class Physics
	{
		internal static readonly HashSet<KeyValuePair<Collider, Collider>> s_Touching = new HashSet<KeyValuePair<Collider, Collider>>();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(new Ray(origin, direction), distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		/// <summary>Every hit of the ray on colliders in the layer mask, nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in Scene.FindActive(typeof(Collider)))
			{
				Collider c = (Collider)o;
				RaycastHit hit;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, distance)) hits.Add(hit);
			}
			// Hits are sorted by distance here, unlike Unity, whose RaycastAll leaves the order of
			// its results undefined.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		static bool Moving(Collider c)
		{
			Rigidbody r = c.attachedRigidbody;
			return r != null && r.detectCollisions;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			for (int i = 0; i < 3; i++)
				if (a.size[i] <= 0 || b.size[i] <= 0 || a.min[i] >= b.max[i] || b.min[i] >= a.max[i]) return false;
			return true;
		}

		/// <summary>One physics step: OnTriggerEnter/OnTriggerExit to both objects of each pair that began or stopped overlapping.</summary>
		internal static void Simulate()
		{
			// Every overlapping pair gets trigger messages, because this stub has no isTrigger
			// flag; in Unity a pair where neither collider is a trigger collides physically and
			// gets OnCollision messages instead.
			List<Collider> all = new List<Collider>();
			foreach (Object o in Scene.FindActive(typeof(Collider)))
				if (((Collider)o).enabled) all.Add((Collider)o);
			List<Bounds> boxes = all.ConvertAll(c => c.bounds);
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
			{
				if (!Moving(all[i])) continue;
				for (int j = 0; j < all.Count; j++)
				{
					if (i == j || (Moving(all[j]) && j < i) || all[i].attachedRigidbody == all[j].attachedRigidbody) continue;
					if (Overlap(boxes[i], boxes[j])) now.Add(Pair(all[i], all[j]));
				}
			}
			List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
			foreach (KeyValuePair<Collider, Collider> p in now)
				if (!s_Touching.Contains(p)) entered.Add(p);
			List<KeyValuePair<Collider, Collider>> exited = new List<KeyValuePair<Collider, Collider>>();
			foreach (KeyValuePair<Collider, Collider> p in s_Touching)
				if (!now.Contains(p)) exited.Add(p);
			s_Touching.Clear();
			s_Touching.UnionWith(now);
			foreach (KeyValuePair<Collider, Collider> p in exited)
			{
				// A pair that ended because a side was destroyed, disabled or lost its rigidbody sends nothing, as in Unity.
				if (!p.Key.Live || !p.Value.Live || (!Moving(p.Key) && !Moving(p.Value))) continue;
				Send(p, "OnTriggerExit");
			}
			foreach (KeyValuePair<Collider, Collider> p in entered) Send(p, "OnTriggerEnter");
		}

		static KeyValuePair<Collider, Collider> Pair(Collider a, Collider b)
		{
			return a.GetHashCode() <= b.GetHashCode() ? new KeyValuePair<Collider, Collider>(a, b) : new KeyValuePair<Collider, Collider>(b, a);
		}

		static void Send(KeyValuePair<Collider, Collider> p, string message)
		{
			Deliver(p.Key, p.Value, message);
			Deliver(p.Value, p.Key, message);
		}

		static void Deliver(Collider self, Collider other, string message)
		{
			if (!self.Live || !other.Live) return;
			foreach (Component c in new List<Component>(self.gameObject.m_Components))
				if (c is MonoBehaviour && Scene.IsLive((MonoBehaviour)c))
					Messages.Invoke((MonoBehaviour)c, message, other, true);
		}
	}
}
