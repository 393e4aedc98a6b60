// Stand-in for the Unity engine (not the real thing): the one 3D ray, against axis-aligned box colliders.
using System;

namespace UnityEngine
{
	public class Collider : Behaviour { }

	// The box is the world bounding box of the transformed local box (center, size).
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);
	}

	public struct RaycastHit
	{
		public Transform transform { get; internal set; }
	}

	public static class Physics
	{
		// The nearest enabled box collider of a live object in front of the ray's origin (a ray
		// starting inside a box does not hit it, as in Unity's 3D queries).
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			Vector3 o = ray.origin, d = ray.direction;
			float best = float.PositiveInfinity;
			foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!c.enabled) continue;
				Matrix4x4 m = c.transform.localToWorldMatrix;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = m.MultiplyPoint3x4(new Vector3(
						c.center.x + ((i & 1) == 0 ? -0.5f : 0.5f) * c.size.x,
						c.center.y + ((i & 2) == 0 ? -0.5f : 0.5f) * c.size.y,
						c.center.z + ((i & 4) == 0 ? -0.5f : 0.5f) * c.size.z));
					min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
					max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
				}
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				if (!Slab(o.x, d.x, min.x, max.x, ref tmin, ref tmax) || !Slab(o.y, d.y, min.y, max.y, ref tmin, ref tmax)
					|| !Slab(o.z, d.z, min.z, max.z, ref tmin, ref tmax)) continue;
				if (tmax < tmin || tmin < 0f || tmin >= best) continue;
				best = tmin;
				hitInfo = new RaycastHit { transform = c.transform };
			}
			return hitInfo.transform != null;
		}

		static bool Slab(float o, float d, float min, float max, ref float tmin, ref float tmax)
		{
			if (Math.Abs(d) < 1e-12f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			if (t1 > t2) { float k = t1; t1 = t2; t2 = k; }
			tmin = Math.Max(tmin, t1);
			tmax = Math.Min(tmax, t2);
			return true;
		}
	}
}
