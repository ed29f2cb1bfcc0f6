// Stand-in for Unity's 2D physics (no solver here): colliders answer ray and overlap queries against their bounds; a Rigidbody2D moves by velocity and gravity and stops on top of a solid collider; trigger messages for overlapping bounds. Also a tiny 3D Physics.Raycast over BoxColliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Colliders answer ray and overlap queries by their axis-aligned bounds, so only
	/// CircleCollider2D.OverlapPoint tests a real shape, unlike Unity, which tests every shape as
	/// it is. Simulate moves each body by velocity, gravity and forces, and stops a falling dynamic
	/// body on top of a solid collider. Sideways and upward contacts are never resolved, rotation
	/// never changes, and Unity's OnCollisionStay2D is never sent.
	/// </summary>
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public enum ForceMode2D { Force = 0, Impulse = 1 }
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

	public class PhysicsMaterial2D : Object
	{
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		[NonSerialized] internal bool m_registered;
		internal void Register() { if (!m_registered) { m_registered = true; Physics2D.s_colliders.Add(this); } }
		internal void Unregister() { m_registered = false; Physics2D.s_colliders.Remove(this); }
		internal bool Active => !m_destroyed && m_enabled && m_go != null && m_go.IsLive;
		public Bounds bounds { get { var b = LocalBounds(); return b; } }
		internal abstract Bounds LocalBounds();
		internal Vector3 Center => transform.TransformPoint(offset);
		internal Vector3 AbsScale { get { var s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
		public virtual bool OverlapPoint(Vector2 p) { var b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		/// <summary>
		/// Rotation is ignored here: the bounds are the scaled size around the center, whereas
		/// Unity's bounds of a rotated box enclose the turned shape.
		/// </summary>
		internal override Bounds LocalBounds() { var s = AbsScale; return new Bounds(Center, new Vector3(size.x * s.x, size.y * s.y, 0f)); }
		[Obsolete] public Vector2 center { get { return offset; } set { offset = value; } }
	}
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Bounds LocalBounds() { var s = AbsScale; float r = radius * Math.Max(s.x, s.y); return new Bounds(Center, new Vector3(2 * r, 2 * r, 0f)); }
		public override bool OverlapPoint(Vector2 p) { var s = AbsScale; float r = radius * Math.Max(s.x, s.y); return ((Vector2)Center - p).sqrMagnitude <= r * r; }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public float drag;
		public bool simulated = true;
		public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
		public RigidbodyConstraints2D constraints;
		[NonSerialized] internal Vector2 m_force;
		public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public Vector2 position { get { return transform.position; } set { var p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); } }
		internal void Register() { if (!Physics2D.s_bodies.Contains(this)) Physics2D.s_bodies.Add(this); }
		internal void Unregister() { Physics2D.s_bodies.Remove(this); }
		public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			float m = mass <= 0f ? 1f : mass;
			if (mode == ForceMode2D.Impulse) velocity += force / m; else m_force += force;
		}
	}

	public struct RaycastHit2D
	{
		public Vector2 centroid { get; set; }
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D h) => h.collider != null;
	}

	public class ContactPoint2D { public Vector2 point; public Vector2 normal; public Collider2D collider; public Collider2D otherCollider; }
	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public Vector2 relativeVelocity { get; internal set; }
		/// <summary>
		/// Always empty here, while Unity fills in the contact points.
		/// </summary>
		public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers = true;
		public static bool queriesStartInColliders = true;
		internal static readonly List<Collider2D> s_colliders = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> s_bodies = new List<Rigidbody2D>();
		static readonly HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>();
		static readonly HashSet<(Collider2D, Collider2D)> s_collisions = new HashSet<(Collider2D, Collider2D)>();
		static readonly bool[,] s_ignore = new bool[32, 32];

		internal static bool Overlap2D(Bounds a, Bounds b) => a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
		static bool InMask(Collider2D c, int mask) => ((1 << c.gameObject.layer) & mask) != 0;
		static IEnumerable<Collider2D> Candidates(int mask, float minDepth, float maxDepth)
		{
			foreach (var c in s_colliders.ToArray())
			{
				if (!c.Active || !InMask(c, mask)) continue;
				if (c.isTrigger && !queriesHitTriggers) continue;
				float z = c.transform.position.z; if (z < minDepth || z > maxDepth) continue;
				yield return c;
			}
		}
		static bool RayBox(Vector2 o, Vector2 d, Bounds b, float maxDist, out float t, out Vector2 n)
		{
			float tmin = 0f, tmax = maxDist; n = Vector2.zero; t = 0;
			Vector2 nmin = Vector2.zero;
			for (int i = 0; i < 2; i++)
			{
				float oi = o[i], di = d[i], mn = b.min[i], mx = b.max[i];
				if (Math.Abs(di) < 1e-9f) { if (oi < mn || oi > mx) return false; continue; }
				float t1 = (mn - oi) / di, t2 = (mx - oi) / di; float s = -1f;
				if (t1 > t2) { var x = t1; t1 = t2; t2 = x; s = 1f; }
				if (t1 > tmin) { tmin = t1; nmin = i == 0 ? new Vector2(s, 0) : new Vector2(0, s); }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			t = tmin; n = nmin; return true;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			var all = RaycastAll(origin, direction, distance, layerMask, minDepth, maxDepth);
			return all.Length > 0 ? all[0] : new RaycastHit2D();
		}
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) => RaycastAll(origin, direction, distance, DefaultRaycastLayers);
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			var d = direction.normalized; var l = new List<RaycastHit2D>();
			if (d.sqrMagnitude == 0f) return l.ToArray();
			foreach (var c in Candidates(layerMask, minDepth, maxDepth))
			{
				var b = c.bounds;
				// Circles are hit as their bounding squares here, where Unity hits the circle
				// itself.
				if (!RayBox(origin, d, b, distance, out float t, out Vector2 n)) continue;
				if (t == 0f && !queriesStartInColliders) continue;
				var p = origin + d * t;
				l.Add(new RaycastHit2D { collider = c, point = p, centroid = p, normal = n, distance = t, fraction = float.IsInfinity(distance) ? 0f : t / Math.Max(distance, 1e-9f) });
			}
			return l.OrderBy(h => h.distance).ToArray();
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> Candidates(layerMask, minDepth, maxDepth).Where(c => c.OverlapPoint(point)).ToArray();
		/// <summary>
		/// Distance is measured to each collider's bounds, not to its shape as in Unity.
		/// </summary>
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
			=> Candidates(layerMask, minDepth, maxDepth).Where(c => { var cp = (Vector2)c.bounds.ClosestPoint(new Vector3(point.x, point.y, c.bounds.center.z)); return (cp - point).sqrMagnitude <= radius * radius; }).ToArray();

		internal static void ResetAll() { s_colliders.Clear(); s_bodies.Clear(); s_contacts.Clear(); s_collisions.Clear(); }

		internal static void Simulate(float dt)
		{
			foreach (var rb in s_bodies.ToArray())
			{
				if (rb.m_destroyed || !rb.simulated || rb.m_go == null || !rb.m_go.IsLive || rb.bodyType == RigidbodyType2D.Static) continue;
				if (rb.bodyType == RigidbodyType2D.Dynamic)
				{
					float m = rb.mass <= 0f ? 1f : rb.mass;
					rb.velocity += (gravity * rb.gravityScale + rb.m_force / m) * dt;
					if (rb.drag > 0f) rb.velocity *= 1f / (1f + dt * rb.drag);
				}
				rb.m_force = Vector2.zero;
				if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) rb.velocity = new Vector2(0, rb.velocity.y);
				if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) rb.velocity = new Vector2(rb.velocity.x, 0);
				var tr = rb.transform; var p = tr.position;
				var np = p + (Vector3)(rb.velocity * dt);
				if (rb.bodyType == RigidbodyType2D.Dynamic && rb.velocity.y <= 0f)
				{
					var own = rb.m_go.GetComponentsInChildren<Collider2D>().Where(c => c.Active && !c.isTrigger).ToArray();
					if (own.Length > 0)
					{
						var ob = own[0].bounds; foreach (var c in own) ob.Encapsulate(c.bounds);
						float bottom = ob.min.y, newBottom = bottom + (np.y - p.y);
						float minX = ob.min.x + (np.x - p.x), maxX = ob.max.x + (np.x - p.x);
						Collider2D hit = null; float best = float.NegativeInfinity;
						foreach (var c in s_colliders)
						{
							if (!c.Active || c.isTrigger || own.Contains(c) || c.transform.IsChildOf(tr)) continue;
							if (s_ignore[c.gameObject.layer, rb.gameObject.layer]) continue;
							var b = c.bounds; float top = b.max.y;
							if (b.max.x < minX || b.min.x > maxX) continue;
							if (top <= bottom + 1e-4f && top >= newBottom && top > best) { best = top; hit = c; }
						}
						if (hit != null)
						{
							np.y += best - newBottom;
							var rel = rb.velocity; rb.velocity = new Vector2(rb.velocity.x, 0f);
							var key = (own[0], hit);
							if (!s_collisions.Contains(key))
							{
								s_collisions.Add(key);
								// Enter fires here only when a falling body lands on something,
								// while Unity also reports side and upward hits between colliding
								// bodies.
								Engine.SendMessageTo(rb.m_go, "OnCollisionEnter2D", new Collision2D { collider = hit, otherCollider = own[0], relativeVelocity = rel });
								Engine.SendMessageTo(hit.m_go, "OnCollisionEnter2D", new Collision2D { collider = own[0], otherCollider = hit, relativeVelocity = -rel });
							}
						}
					}
				}
				tr.position = np;
			}
			// end collisions that no longer touch
			foreach (var k in s_collisions.ToArray())
			{
				var (a, b) = k;
				bool touching = a.Active && b.Active && Overlap2D(Expand(a.bounds), b.bounds);
				if (!touching)
				{
					s_collisions.Remove(k);
					if (a.m_go != null && !a.m_go.m_destroyed) Engine.SendMessageTo(a.m_go, "OnCollisionExit2D", new Collision2D { collider = b, otherCollider = a });
					if (b.m_go != null && !b.m_go.m_destroyed) Engine.SendMessageTo(b.m_go, "OnCollisionExit2D", new Collision2D { collider = a, otherCollider = b });
				}
			}
			Triggers();
		}
		static Bounds Expand(Bounds b) { b.Expand(0.01f); return b; }

		static void Triggers()
		{
			// Any overlapping pair that includes a trigger gets messages here, even with no
			// Rigidbody2D on either object, which Unity requires for trigger events.
			var cols = s_colliders.Where(c => c.Active).ToArray();
			var bs = cols.Select(c => c.bounds).ToArray();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Length; i++)
			{
				var a = cols[i]; var ab = bs[i];
				for (int j = i + 1; j < cols.Length; j++)
				{
					var b = cols[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.m_go == b.m_go) continue;
					if (s_ignore[a.gameObject.layer, b.gameObject.layer]) continue;
					if (!Overlap2D(ab, bs[j])) continue;
					var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now.Add(key);
				}
			}
			foreach (var k in now)
			{
				string msg = s_contacts.Contains(k) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
				Send(k.Item1, k.Item2, msg);
			}
			foreach (var k in s_contacts) if (!now.Contains(k)) Send(k.Item1, k.Item2, "OnTriggerExit2D");
			s_contacts.Clear();
			foreach (var k in now) s_contacts.Add(k);
		}
		static void Send(Collider2D a, Collider2D b, string msg)
		{
			if (a.m_go != null && !a.m_go.m_destroyed) Engine.SendMessageTo(a.m_go, msg, b);
			if (b.m_go != null && !b.m_go.m_destroyed) Engine.SendMessageTo(b.m_go, msg, a);
		}
	}

	// 3D: only what src uses (a ray against box colliders).
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public abstract Bounds bounds { get; }
	}
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
		public override Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z))); } }
	}
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int mask)
		{
			foreach (var c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || ((1 << c.gameObject.layer) & mask) == 0) continue;
				// The normal is the reversed ray direction, not the surface normal that Unity
				// gives.
				if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance) yield return new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction };
			}
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var h = Hits(ray, maxDistance, layerMask).OrderBy(x => x.distance).ToArray();
			hitInfo = h.Length > 0 ? h[0] : new RaycastHit();
			return h.Length > 0;
		}
	}
}
