// Part of the Unity engine stand-in: rays, box colliders and Physics.Raycast against the active ones.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public class Collider : Component
	{
		public bool enabled = true;

		/// <summary>Distance along the (unit) world ray to where it enters the collider, or -1 when it does not.</summary>
		internal virtual float Intersect(Vector3 origin, Vector3 direction) => -1f;
	}

	/// <summary>A box of size around center, in the object's local space (scaled, turned and moved by its transform).</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override float Intersect(Vector3 origin, Vector3 direction)
		{
			// The transform is affine, so the ray's parameter is the same in local and world space.
			Vector3 o = transform.InverseTransformPoint(origin);
			Vector3 d = transform.InverseTransformPoint(origin + direction) - o;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			if (!Slab(o.x, d.x, center.x, size.x, ref tMin, ref tMax)) return -1f;
			if (!Slab(o.y, d.y, center.y, size.y, ref tMin, ref tMax)) return -1f;
			if (!Slab(o.z, d.z, center.z, size.z, ref tMin, ref tMax)) return -1f;
			// As in the engine, a ray that starts inside the box does not hit it.
			return tMin >= 0f ? tMin : -1f;
		}

		static bool Slab(float o, float d, float c, float s, ref float tMin, ref float tMax)
		{
			float lo = c - Math.Abs(s) / 2f, hi = c + Math.Abs(s) / 2f;
			if (Math.Abs(d) < 1e-12f) return o >= lo && o <= hi;
			float t1 = (lo - o) / d, t2 = (hi - o) / d;
			if (t1 > t2) (t1, t2) = (t2, t1);
			tMin = Math.Max(tMin, t1);
			tMax = Math.Min(tMax, t2);
			return tMin <= tMax;
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) =>
			Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

		/// <summary>The nearest box collider on an active object that the ray enters within maxDistance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			hitInfo = default(RaycastHit);
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return false;
			float best = float.PositiveInfinity;
			foreach (GameObject go in World.ActiveObjects())
			{
				foreach (Collider c in go.GetComponents<Collider>())
				{
					if (!c.enabled) continue;
					float t = c.Intersect(origin, dir);
					if (t < 0f || t > maxDistance || t >= best) continue;
					best = t;
					hitInfo = new RaycastHit { point = origin + dir * t, distance = t, collider = c };
				}
			}
			return hitInfo.collider != null;
		}
	}
}
