// Stand-in for the Unity engine (not the real thing): 2D physics (bodies, axis-aligned colliders, queries, contacts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum CapsuleDirection2D { Vertical, Horizontal }

	public class Rigidbody2D : Component
	{
		public float gravityScale = 1f;
		public bool isKinematic;
		public bool simulated = true;
		[NonSerialized] Vector2 m_Velocity;
		[NonSerialized] internal float m_ForceX, m_ForceY;
		// How long the body has been at rest; past Physics2D.TimeToSleep it sleeps and gets no Stay messages.
		[NonSerialized] internal float m_RestTime;

		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; if (value != Vector2.zero) m_RestTime = 0f; } }
		internal bool IsSleeping { get { return m_RestTime >= Physics2D.TimeToSleep; } }

		// Force mode: the forces added until the next physics step change the velocity then by
		// force / mass * dt (the mass is 1). Kinematic bodies ignore them.
		public void AddForce(Vector2 force) { m_ForceX += force.x; m_ForceY += force.y; m_RestTime = 0f; }
	}

	// Colliders are axis-aligned: the box is the world bounding box of the transformed local box
	// (position, rotation, lossyScale, offset), the circle's radius is scaled by the larger scale.
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		public Bounds bounds
		{
			get
			{
				Physics2D.Shape s = GetShape();
				return new Bounds(new Vector3(s.X, s.Y, s.Z), new Vector3(2f * s.HX, 2f * s.HY, 0f));
			}
		}

		public bool IsTouchingLayers(int layerMask) { return Physics2D.IsTouching(this, layerMask); }

		internal virtual Physics2D.Shape GetShape() { return Physics2D.Shape.Box(transform, offset.x, offset.y, 0f, 0f); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
		internal override Physics2D.Shape GetShape() { return Physics2D.Shape.Box(transform, offset.x, offset.y, size.x, size.y); }
	}

	public class CapsuleCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(0.5f, 1f);
		public CapsuleDirection2D direction = CapsuleDirection2D.Vertical;
		// Treated as the box of its size.
		internal override Physics2D.Shape GetShape() { return Physics2D.Shape.Box(transform, offset.x, offset.y, size.x, size.y); }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Physics2D.Shape GetShape() { return Physics2D.Shape.Circle(transform, offset.x, offset.y, radius); }
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		// Points away from the other collider, toward the one that receives the message.
		public Vector2 normal { get; internal set; }
	}

	// Handed to the receiving side: collider, gameObject, rigidbody and transform are the other side's.
	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Rigidbody2D rigidbody { get; internal set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }
		public float fraction { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		const float Gravity = -9.81f;
		// Colliders this close count as touching (contacts, IsTouchingLayers), as Unity's contact offset.
		const float ContactOffset = 0.01f;
		// Queries and triggers count shapes that just touch.
		const float TouchSkin = 1e-5f;
		const float Eps = 1e-4f;

		static readonly uint[] s_Ignore = new uint[32];
		static List<PairInfo> s_Pairs = new List<PairInfo>();

		// ---- Shapes ----

		internal struct Shape
		{
			public bool IsCircle;
			public float X, Y, HX, HY, R, Z;

			public float MinX { get { return X - HX; } }
			public float MaxX { get { return X + HX; } }
			public float MinY { get { return Y - HY; } }
			public float MaxY { get { return Y + HY; } }

			internal static Shape Box(Transform t, float ox, float oy, float sx, float sy)
			{
				Matrix4x4 m = t.localToWorldMatrix;
				float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
				for (int i = 0; i < 4; i++)
				{
					Vector3 p = m.MultiplyPoint3x4(new Vector3(ox + ((i & 1) == 0 ? -0.5f : 0.5f) * sx, oy + ((i & 2) == 0 ? -0.5f : 0.5f) * sy, 0f));
					minX = Math.Min(minX, p.x); maxX = Math.Max(maxX, p.x);
					minY = Math.Min(minY, p.y); maxY = Math.Max(maxY, p.y);
				}
				return new Shape { X = (minX + maxX) * 0.5f, Y = (minY + maxY) * 0.5f, HX = (maxX - minX) * 0.5f, HY = (maxY - minY) * 0.5f, Z = t.position.z };
			}

			internal static Shape Circle(Transform t, float ox, float oy, float radius)
			{
				Vector3 c = t.localToWorldMatrix.MultiplyPoint3x4(new Vector3(ox, oy, 0f));
				Vector3 s = t.lossyScale;
				float r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
				return new Shape { IsCircle = true, X = c.x, Y = c.y, HX = r, HY = r, R = r, Z = t.position.z };
			}

			internal Shape Moved(float dx, float dy) { Shape s = this; s.X += dx; s.Y += dy; return s; }
		}

		// Penetration depth of a into b (negative: their gap), with the normal pointing from b toward a
		// (the way a leaves b) and a contact point.
		static float Contact(in Shape a, in Shape b, out float nx, out float ny, out float px, out float py)
		{
			if (a.IsCircle && b.IsCircle)
			{
				float dx = a.X - b.X, dy = a.Y - b.Y, d = MathF.Sqrt(dx * dx + dy * dy);
				if (d > 1e-9f) { nx = dx / d; ny = dy / d; } else { nx = 0f; ny = 1f; }
				px = b.X + nx * b.R; py = b.Y + ny * b.R;
				return a.R + b.R - d;
			}
			if (a.IsCircle) return CircleBox(a, b, out nx, out ny, out px, out py);
			if (b.IsCircle)
			{
				float depth = CircleBox(b, a, out nx, out ny, out px, out py);
				nx = -nx; ny = -ny;
				return depth;
			}
			float ox = a.HX + b.HX - Math.Abs(a.X - b.X), oy = a.HY + b.HY - Math.Abs(a.Y - b.Y);
			px = (Math.Max(a.MinX, b.MinX) + Math.Min(a.MaxX, b.MaxX)) * 0.5f;
			py = (Math.Max(a.MinY, b.MinY) + Math.Min(a.MaxY, b.MaxY)) * 0.5f;
			if (ox < oy) { nx = a.X >= b.X ? 1f : -1f; ny = 0f; }
			else { nx = 0f; ny = a.Y >= b.Y ? 1f : -1f; }
			if (ox < 0f && oy < 0f) return -MathF.Sqrt(ox * ox + oy * oy);
			return Math.Min(ox, oy);
		}

		// Overlapping or within skin of each other; two boxes must also overlap along one axis (a
		// contact on a face, not at a corner, so a flush tile beside the one stood on is no wall).
		static bool Touching(in Shape a, in Shape b, float skin, out float nx, out float ny, out float px, out float py)
		{
			if (Contact(a, b, out nx, out ny, out px, out py) <= -skin) return false;
			if (a.IsCircle || b.IsCircle) return true;
			return Math.Max(a.HX + b.HX - Math.Abs(a.X - b.X), a.HY + b.HY - Math.Abs(a.Y - b.Y)) > Eps;
		}

		// Circle c against box b; the normal points from the box toward the circle.
		static float CircleBox(in Shape c, in Shape b, out float nx, out float ny, out float px, out float py)
		{
			float qx = Math.Clamp(c.X, b.MinX, b.MaxX), qy = Math.Clamp(c.Y, b.MinY, b.MaxY);
			float dx = c.X - qx, dy = c.Y - qy, d = MathF.Sqrt(dx * dx + dy * dy);
			if (d > 1e-9f)
			{
				nx = dx / d; ny = dy / d; px = qx; py = qy;
				return c.R - d;
			}
			// The centre is inside the box: out through the nearest face.
			float left = c.X - b.MinX, right = b.MaxX - c.X, down = c.Y - b.MinY, up = b.MaxY - c.Y;
			float m = Math.Min(Math.Min(left, right), Math.Min(down, up));
			px = c.X; py = c.Y; nx = 0f; ny = 0f;
			if (m == up) { ny = 1f; py = b.MaxY; }
			else if (m == down) { ny = -1f; py = b.MinY; }
			else if (m == right) { nx = 1f; px = b.MaxX; }
			else { nx = -1f; px = b.MinX; }
			return m + c.R;
		}

		// Ray from (ox, oy) along the unit direction (dx, dy). A ray starting inside hits at 0.
		static bool RayShape(in Shape s, float ox, float oy, float dx, float dy, out float t, out float nx, out float ny)
		{
			t = 0f; nx = -dx; ny = -dy;
			if (s.IsCircle)
			{
				float mx = ox - s.X, my = oy - s.Y;
				float c = mx * mx + my * my - s.R * s.R;
				if (c <= 0f) return true;
				float b = mx * dx + my * dy;
				if (b > 0f) return false;
				float disc = b * b - c;
				if (disc < 0f) return false;
				t = -b - MathF.Sqrt(disc);
				float hx = ox + dx * t - s.X, hy = oy + dy * t - s.Y, l = MathF.Sqrt(hx * hx + hy * hy);
				if (l > 1e-9f) { nx = hx / l; ny = hy / l; }
				return true;
			}
			if (ox >= s.MinX && ox <= s.MaxX && oy >= s.MinY && oy <= s.MaxY) return true;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			if (!Slab(ox, dx, s.MinX, s.MaxX, 0, ref tmin, ref tmax, ref axis)) return false;
			if (!Slab(oy, dy, s.MinY, s.MaxY, 1, ref tmin, ref tmax, ref axis)) return false;
			if (tmax < tmin || tmax < 0f || axis < 0) return false;
			t = tmin;
			if (axis == 0) { nx = dx > 0f ? -1f : 1f; ny = 0f; }
			else { nx = 0f; ny = dy > 0f ? -1f : 1f; }
			return true;
		}

		static bool Slab(float o, float d, float min, float max, int a, ref float tmin, ref float tmax, ref int axis)
		{
			if (Math.Abs(d) < 1e-12f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			if (t1 > t2) { float k = t1; t1 = t2; t2 = k; }
			if (t1 > tmin) { tmin = t1; axis = a; }
			if (t2 < tmax) tmax = t2;
			return true;
		}

		// ---- Layers and the colliders taking part ----

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			uint b1 = 1u << (layer1 & 31), b2 = 1u << (layer2 & 31);
			if (ignore) { s_Ignore[layer1 & 31] |= b2; s_Ignore[layer2 & 31] |= b1; }
			else { s_Ignore[layer1 & 31] &= ~b2; s_Ignore[layer2 & 31] &= ~b1; }
		}

		static bool Ignored(int l1, int l2) { return (s_Ignore[l1 & 31] & (1u << (l2 & 31))) != 0; }

		static bool InMask(int layer, int mask) { return (mask & (1 << (layer & 31))) != 0; }

		sealed class Entry
		{
			public Collider2D C;
			public Rigidbody2D Body;
			public int Layer;
			public bool Trigger;
			public Shape S;
		}

		// Enabled colliders of live objects; those of a body that is not simulated take no part.
		static List<Entry> Gather()
		{
			var list = new List<Entry>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.enabled) continue;
				Rigidbody2D body = c.attachedRigidbody;
				if (!ReferenceEquals(body, null) && !body.simulated) continue;
				list.Add(new Entry { C = c, Body = body, Layer = c.gameObject.layer, Trigger = c.isTrigger, S = c.GetShape() });
			}
			return list;
		}

		static bool SameBody(Entry a, Entry b) { return !ReferenceEquals(a.Body, null) && ReferenceEquals(a.Body, b.Body); }

		// ---- Queries (triggers included, as Unity's default) ----

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			var q = new Shape { IsCircle = true, X = point.x, Y = point.y, HX = radius, HY = radius, R = radius };
			return Overlap(q, layerMask, float.NegativeInfinity, float.PositiveInfinity).FirstOrDefault();
		}

		// The angle is ignored (axis-aligned); only colliders whose z lies in [minDepth, maxDepth] count.
		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask, float minDepth, float maxDepth)
		{
			var q = new Shape { X = point.x, Y = point.y, HX = Math.Abs(size.x) * 0.5f, HY = Math.Abs(size.y) * 0.5f };
			return Overlap(q, layerMask, minDepth, maxDepth).FirstOrDefault();
		}

		// The capsule is treated as the box of its size.
		public static Collider2D[] OverlapCapsuleAll(Vector2 point, Vector2 size, CapsuleDirection2D direction, float angle, int layerMask)
		{
			var q = new Shape { X = point.x, Y = point.y, HX = Math.Abs(size.x) * 0.5f, HY = Math.Abs(size.y) * 0.5f };
			return Overlap(q, layerMask, float.NegativeInfinity, float.PositiveInfinity).ToArray();
		}

		static List<Collider2D> Overlap(Shape q, int mask, float minDepth, float maxDepth)
		{
			var found = new List<Collider2D>();
			foreach (Entry e in Gather())
			{
				if (!InMask(e.Layer, mask) || e.S.Z < minDepth || e.S.Z > maxDepth) continue;
				if (Touching(e.S, q, TouchSkin, out _, out _, out _, out _)) found.Add(e.C);
			}
			return found;
		}

		// A negative distance casts the other way (the game checks for ground with up and -1.5).
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			float dx = direction.x, dy = direction.y;
			if (distance < 0f) { dx = -dx; dy = -dy; distance = -distance; }
			float l = MathF.Sqrt(dx * dx + dy * dy);
			if (l < 1e-12f) return default(RaycastHit2D);
			return Cast(origin.x, origin.y, dx / l, dy / l, distance, layerMask).FirstOrDefault();
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
		{
			return LinecastAll(start, end, layerMask).FirstOrDefault();
		}

		// All hits along the segment, nearest first; fraction = distance / length.
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = -1)
		{
			float dx = end.x - start.x, dy = end.y - start.y, l = MathF.Sqrt(dx * dx + dy * dy);
			if (l < 1e-12f) { dx = 1f; dy = 0f; l = 0f; }
			else { dx /= l; dy /= l; }
			return Cast(start.x, start.y, dx, dy, l, layerMask);
		}

		static RaycastHit2D[] Cast(float ox, float oy, float dx, float dy, float maxDistance, int mask)
		{
			var hits = new List<RaycastHit2D>();
			foreach (Entry e in Gather())
			{
				if (!InMask(e.Layer, mask)) continue;
				if (!RayShape(e.S, ox, oy, dx, dy, out float t, out float nx, out float ny) || t > maxDistance) continue;
				hits.Add(new RaycastHit2D
				{
					collider = e.C,
					point = new Vector2(ox + dx * t, oy + dy * t),
					normal = new Vector2(nx, ny),
					distance = t,
					fraction = maxDistance > 0f && !float.IsInfinity(maxDistance) ? t / maxDistance : 0f,
				});
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// Touching (within the contact offset) an enabled collider of those layers, other than its own
		// body's; one of the two must have a body, and the layer collision matrix is honoured.
		internal static bool IsTouching(Collider2D c, int mask)
		{
			if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) return false;
			List<Entry> all = Gather();
			Entry self = all.FirstOrDefault(e => ReferenceEquals(e.C, c));
			if (self == null) return false;
			foreach (Entry o in all)
			{
				if (ReferenceEquals(o, self) || SameBody(self, o) || !InMask(o.Layer, mask) || Ignored(self.Layer, o.Layer)) continue;
				if (ReferenceEquals(self.Body, null) && ReferenceEquals(o.Body, null)) continue;
				if (Touching(self.S, o.S, ContactOffset, out _, out _, out _, out _)) return true;
			}
			return false;
		}

		// ---- The step ----

		// A pair is its two colliders (either order) and its kind; the contact goes along.
		readonly struct PairInfo : IEquatable<PairInfo>
		{
			public readonly Collider2D A, B;
			public readonly bool Trigger;
			public readonly float NX, NY, PX, PY;
			public PairInfo(Collider2D a, Collider2D b, bool trigger, float nx, float ny, float px, float py)
			{ A = a; B = b; Trigger = trigger; NX = nx; NY = ny; PX = px; PY = py; }
			public bool Equals(PairInfo o)
			{
				return Trigger == o.Trigger && ((ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B)) || (ReferenceEquals(A, o.B) && ReferenceEquals(B, o.A)));
			}
			public override bool Equals(object o) { return o is PairInfo p && Equals(p); }
			public override int GetHashCode() { return (RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B)) * 2 + (Trigger ? 1 : 0); }
		}

		// Once a frame (one fixed step): integrate bodies, push moving bodies out of solids, then send
		// the trigger and collision messages. A time scale of 0 stops the physics, as in Unity.
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime * Time.timeScale;
			if (dt <= 0f) return;

			Rigidbody2D[] bodies = Object.FindObjectsOfType<Rigidbody2D>();
			var starts = new Vector3[bodies.Length];
			// The rest times before the step: the step's own moves do not wake a body.
			var rests = new float[bodies.Length];
			for (int i = 0; i < bodies.Length; i++)
			{
				Rigidbody2D b = bodies[i];
				starts[i] = b.transform.position;
				rests[i] = b.m_RestTime;
				float fx = b.m_ForceX, fy = b.m_ForceY;
				b.m_ForceX = b.m_ForceY = 0f;
				if (!b.simulated || b.isKinematic) continue;
				Vector2 v = b.velocity;
				v = new Vector2(v.x + fx * dt, v.y + (Gravity * b.gravityScale + fy) * dt);
				b.velocity = v;
				Vector3 p = starts[i];
				b.transform.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
			}

			List<Entry> all = Gather();
			for (int i = 0; i < bodies.Length; i++)
			{
				Rigidbody2D b = bodies[i];
				if (b == null || !b.simulated || b.isKinematic) continue;
				Resolve(b, starts[i], all);
			}
			for (int i = 0; i < bodies.Length; i++)
			{
				Rigidbody2D b = bodies[i];
				if (b == null) continue;
				bool still = b.velocity.sqrMagnitude < 1e-4f && (b.transform.position - starts[i]).sqrMagnitude < 1e-6f;
				b.m_RestTime = still ? rests[i] + dt : 0f;
			}

			SendMessages(FindPairs(all));
		}

		// Moves the body out of the solids it entered: first the x move against the solids it was
		// clear of in x, then the y move likewise (so seams in the ground do not stop it), then any
		// overlap left (circles, or shapes already inside each other) along the shortest way out.
		// The velocity along a push that points against it is dropped.
		static void Resolve(Rigidbody2D body, Vector3 start, List<Entry> all)
		{
			var own = new List<Entry>();
			var others = new List<Entry>();
			foreach (Entry e in all)
				if (ReferenceEquals(e.Body, body)) { if (!e.Trigger) own.Add(e); }
			if (own.Count == 0) return;
			foreach (Entry o in all)
				if (!o.Trigger && !ReferenceEquals(o.Body, body)) others.Add(o);

			Vector3 target = body.transform.position;
			float mx = target.x - start.x, my = target.y - start.y;
			float tx = 0f, ty = 0f;
			Shape[] bases = own.Select(e => e.S).ToArray();

			// x move, at the starting height.
			for (int k = 0; k < own.Count; k++)
			{
				foreach (Entry o in others)
				{
					if (Ignored(own[k].Layer, o.Layer) || o.S.IsCircle || bases[k].IsCircle) continue;
					Shape a = bases[k].Moved(tx, -my);
					float ox = a.HX + o.S.HX - Math.Abs(a.X - o.S.X), oy = a.HY + o.S.HY - Math.Abs(a.Y - o.S.Y);
					if (ox <= Eps || oy <= Eps) continue;
					float priorX = bases[k].X - mx;
					if (a.HX + o.S.HX - Math.Abs(priorX - o.S.X) > Eps) continue;
					float push = priorX < o.S.X ? o.S.MinX - a.MaxX : o.S.MaxX - a.MinX;
					tx += push;
					Vector2 v = body.velocity;
					if (v.x * push < 0f) body.velocity = new Vector2(0f, v.y);
				}
			}
			// y move.
			for (int k = 0; k < own.Count; k++)
			{
				foreach (Entry o in others)
				{
					if (Ignored(own[k].Layer, o.Layer) || o.S.IsCircle || bases[k].IsCircle) continue;
					Shape a = bases[k].Moved(tx, ty);
					float ox = a.HX + o.S.HX - Math.Abs(a.X - o.S.X), oy = a.HY + o.S.HY - Math.Abs(a.Y - o.S.Y);
					if (ox <= Eps || oy <= Eps) continue;
					float priorY = bases[k].Y - my;
					if (a.HY + o.S.HY - Math.Abs(priorY - o.S.Y) > Eps) continue;
					float push = priorY < o.S.Y ? o.S.MinY - a.MaxY : o.S.MaxY - a.MinY;
					ty += push;
					Vector2 v = body.velocity;
					if (v.y * push < 0f) body.velocity = new Vector2(v.x, 0f);
				}
			}
			// What is left.
			for (int pass = 0; pass < 4; pass++)
			{
				bool moved = false;
				for (int k = 0; k < own.Count; k++)
				{
					foreach (Entry o in others)
					{
						if (Ignored(own[k].Layer, o.Layer)) continue;
						float depth = Contact(bases[k].Moved(tx, ty), o.S, out float nx, out float ny, out _, out _);
						if (depth <= Eps) continue;
						tx += nx * depth; ty += ny * depth;
						Vector2 v = body.velocity;
						float vn = v.x * nx + v.y * ny;
						if (vn < 0f) body.velocity = new Vector2(v.x - nx * vn, v.y - ny * vn);
						moved = true;
					}
				}
				if (!moved) break;
			}

			if (tx == 0f && ty == 0f) return;
			for (int k = 0; k < own.Count; k++) own[k].S = bases[k].Moved(tx, ty);
			foreach (Entry e in all)
				if (ReferenceEquals(e.Body, body) && e.Trigger) e.S = e.S.Moved(tx, ty);
			body.transform.position = new Vector3(target.x + tx, target.y + ty, target.z);
		}

		// Overlapping (solids: touching within the contact offset) pairs where one side has a body,
		// not of the same body, their layers not ignored.
		static List<PairInfo> FindPairs(List<Entry> all)
		{
			var pairs = new List<PairInfo>();
			for (int i = 0; i < all.Count; i++)
			{
				Entry a = all[i];
				for (int j = i + 1; j < all.Count; j++)
				{
					Entry b = all[j];
					if (ReferenceEquals(a.Body, null) && ReferenceEquals(b.Body, null)) continue;
					if (SameBody(a, b) || Ignored(a.Layer, b.Layer)) continue;
					bool trigger = a.Trigger || b.Trigger;
					if (Touching(a.S, b.S, trigger ? TouchSkin : ContactOffset, out float nx, out float ny, out float px, out float py))
						pairs.Add(new PairInfo(a.C, b.C, trigger, nx, ny, px, py));
				}
			}
			return pairs;
		}

		static bool Alive(Collider2D c) { return c != null && c.gameObject.activeInHierarchy; }

		internal const float TimeToSleep = 0.5f;
		static bool Sleeping(Collider2D c)
		{
			Rigidbody2D body = c != null ? c.attachedRigidbody : null;
			return body == null || body.IsSleeping;
		}

		// Exit for the pairs of the last step that are gone, then Enter or Stay for the current ones.
		static void SendMessages(List<PairInfo> current)
		{
			var now = new HashSet<PairInfo>(current);
			var before = new HashSet<PairInfo>(s_Pairs);
			List<PairInfo> previous = s_Pairs;
			s_Pairs = current;
			foreach (PairInfo p in previous)
				if (!now.Contains(p)) Send(p, p.Trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", false);
			foreach (PairInfo p in current)
			{
				bool stay = before.Contains(p);
				if (stay && Sleeping(p.A) && Sleeping(p.B)) continue;
				if (p.Trigger) Send(p, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D", true);
				else Send(p, stay ? "OnCollisionStay2D" : "OnCollisionEnter2D", true);
			}
		}

		static void Send(PairInfo p, string method, bool withContact)
		{
			if (p.Trigger)
			{
				if (Alive(p.A) && !ReferenceEquals(p.B, null)) Messages.Send(p.A.gameObject, method, p.B);
				if (Alive(p.B) && !ReferenceEquals(p.A, null)) Messages.Send(p.B.gameObject, method, p.A);
				return;
			}
			if (Alive(p.A)) Messages.Send(p.A.gameObject, method, MakeCollision(p.B, p, 1f, withContact));
			if (Alive(p.B)) Messages.Send(p.B.gameObject, method, MakeCollision(p.A, p, -1f, withContact));
		}

		static Collision2D MakeCollision(Collider2D other, PairInfo p, float sign, bool withContact)
		{
			var contacts = withContact
				? new[] { new ContactPoint2D { point = new Vector2(p.PX, p.PY), normal = new Vector2(p.NX * sign, p.NY * sign) } }
				: new ContactPoint2D[0];
			return new Collision2D { collider = other, rigidbody = other != null ? other.attachedRigidbody : null, contacts = contacts };
		}

		internal static void Reset()
		{
			s_Pairs = new List<PairInfo>();
			Array.Clear(s_Ignore, 0, s_Ignore.Length);
		}
	}
}
