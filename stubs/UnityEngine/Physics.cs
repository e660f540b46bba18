// Stand-in for the Unity engine (UnityEngine): 3D physics as src/ uses it. Colliders are an axis-aligned core box
// rounded by a radius (box: the world box of the rotated box; sphere: a point; capsule: its segment), queries and
// contacts use those shapes; Rigidbodies integrate and stop against solid colliders; Simulate sends the messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public struct LayerMask
	{
		// Unity's built-in layers, then the project's user layers (from 8) in the order GameManager asks for them.
		static readonly string[] names = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Collision", "Tile_Collision", "GridCollision", "Tile_GridCollision", "Enemies", "Enemies_Nokill", "StaticEnemy", "Player",
			"CrossableCols", "GeyserCast", "Laser", "AimingAssist", "PlayerZone", "Targetable", "Collectable", "Splashers",
			"LEVEL_ART", "Mucus"
		};

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(names, layerName);
		}
	}

	public struct Ray
	{
		Vector3 m_Origin, m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
	}

	public class Collision
	{
		internal Collider other;
		public Collider collider { get { return other; } }
		// The other collider's Rigidbody object when it has one, else the collider's own object (as Unity).
		public GameObject gameObject { get { Rigidbody rb = other.attachedRigidbody; return rb ? rb.gameObject : other.gameObject; } }
	}

	// A world shape: the points within r of the box [lo, hi].
	internal struct Shape
	{
		public Vector3 lo, hi;
		public float r;
		public Bounds Bounds { get { Vector3 e = new Vector3(r, r, r); return new Bounds((lo + hi) * 0.5f, hi - lo + e * 2f); } }
	}

	public class Collider : Component
	{
		[SerializeField] bool enabledFlag = true;
		public bool isTrigger;

		internal Collider() { Physics.colliders.Add(this); }

		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }

		// Unity: an empty box at the origin when the collider is disabled or its object inactive.
		public Bounds bounds { get { return Physics.Live(this) ? WorldShape().Bounds : new Bounds(Vector3.zero, Vector3.zero); } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					foreach (Component c in t.gameObject.components) if (c is Rigidbody rb && rb) return rb;
				return null;
			}
		}

		internal virtual Shape WorldShape() { Vector3 p = transform.position; return new Shape { lo = p, hi = p }; }

		internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }
		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
		internal static Vector3 Axis(int i) { return i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward; }
		internal static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero, m_Size = Vector3.one;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Shape WorldShape()
		{
			Transform t = transform;
			Vector3 c = m_Center.x == 0f && m_Center.y == 0f && m_Center.z == 0f ? t.position : t.TransformPoint(m_Center), s = t.lossyScale;
			Quaternion q = t.rotation;
			float ex = Math.Abs(s.x * m_Size.x * 0.5f), ey = Math.Abs(s.y * m_Size.y * 0.5f), ez = Math.Abs(s.z * m_Size.z * 0.5f);
			Vector3 e;
			if (q.x == 0f && q.y == 0f && q.z == 0f) e = new Vector3(ex, ey, ez);
			else e = Abs(q * new Vector3(ex, 0f, 0f)) + Abs(q * new Vector3(0f, ey, 0f)) + Abs(q * new Vector3(0f, 0f, ez));
			return new Shape { lo = new Vector3(c.x - e.x, c.y - e.y, c.z - e.z), hi = new Vector3(c.x + e.x, c.y + e.y, c.z + e.z) };
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override Shape WorldShape()
		{
			Vector3 c = transform.TransformPoint(m_Center), s = transform.lossyScale;
			return new Shape { lo = c, hi = c, r = Math.Abs(m_Radius) * MaxAbs(s.x, MaxAbs(s.y, s.z)) };
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f, m_Height = 2f;
		[SerializeField] int m_Direction = 1;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }

		internal override Shape WorldShape()
		{
			Vector3 c = transform.TransformPoint(m_Center), s = transform.lossyScale;
			int d = Mathf.Clamp(m_Direction, 0, 2);
			float r = Math.Abs(m_Radius) * (d == 0 ? MaxAbs(s.y, s.z) : d == 1 ? MaxAbs(s.x, s.z) : MaxAbs(s.x, s.y));
			float half = Math.Max(Math.Abs(m_Height * Get(s, d)) * 0.5f, r);
			Vector3 seg = Abs(transform.rotation * Axis(d)) * (half - r);
			return new Shape { lo = c - seg, hi = c + seg, r = r };
		}
	}

	public class Rigidbody : Component
	{
		[NonSerialized] Vector3 m_Velocity;
		[NonSerialized] internal Vector3 accel, deltaV;
		[NonSerialized] internal bool sleeping;
		public float mass = 1f, drag;
		public bool useGravity = true;
		[SerializeField] bool m_IsKinematic;
		public RigidbodyConstraints constraints;

		internal Rigidbody() { Physics.bodies.Add(this); }

		// Kept as set; the stand-in does not rotate bodies.
		[NonSerialized] public Vector3 angularVelocity;

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; if (value != Vector3.zero) sleeping = false; }
		}
		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { if (m_IsKinematic && !value) sleeping = false; m_IsKinematic = value; }
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic) return;
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: accel += force / m; break;
				case ForceMode.Acceleration: accel += force; break;
				case ForceMode.Impulse: deltaV += force / m; break;
				case ForceMode.VelocityChange: deltaV += force; break;
			}
			sleeping = false;
		}

		// PhysX's putToSleep: the body stops (velocity and pending forces cleared) until woken.
		public void Sleep() { sleeping = true; m_Velocity = Vector3.zero; accel = deltaV = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor, connectedAnchor;
		/// <summary>
		/// SpringPull uses connectedAnchor exactly as set, whatever autoConfigureConnectedAnchor
		/// says. Unity, when that flag is true, works out the connected anchor to match anchor.
		/// Contacts never consults joints, so bodies joined with enableCollision false still
		/// collide here. In Unity they do not.
		/// </summary>
		public bool autoConfigureConnectedAnchor = true, enableCollision, enablePreprocessing = true;
		/// <summary>
		/// Nothing in this file breaks a joint, however strong the pull. Unity breaks a joint and
		/// removes it once the force on it exceeds breakForce.
		/// </summary>
		public float breakForce = float.PositiveInfinity;
	}

	// Pulls its Rigidbody toward the connected anchor when their distance leaves [minDistance, maxDistance].
	public class SpringJoint : Joint
	{
		public float spring = 10f, damper = 0.2f, minDistance, maxDistance;

		internal SpringJoint() { Physics.joints.Add(this); }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
		const float Skin = 0.01f, Eps = 1e-4f;

		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		internal static readonly List<SpringJoint> joints = new List<SpringJoint>();
		static readonly HashSet<long> ignored = new HashSet<long>();
		static readonly bool[,] ignoredLayers = new bool[32, 32];
		static Dictionary<long, Pair> contacts = new Dictionary<long, Pair>();

		class Pair { public Collider a, b; public bool trigger; }

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		// ---- queries ----

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, 0f, maxDistance, layerMask, out RaycastHit hit, null);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, 0f, maxDistance, layerMask, out hitInfo, null);
		}
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, out RaycastHit hit, null);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo, null);
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> all = new List<RaycastHit>();
			Cast(origin, direction, 0f, maxDistance, layerMask, out RaycastHit hit, all);
			return all.ToArray();
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			return Cast(start, end - start, 0f, (end - start).magnitude, layerMask, out RaycastHit hit, null);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Cast(start, end - start, 0f, (end - start).magnitude, layerMask, out hitInfo, null);
		}
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, radius, maxDistance, layerMask, out hitInfo, null);
		}
		// As Unity: colliders the sphere overlaps at the start are included with distance 0, point zero, normal -direction.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> all = new List<RaycastHit>();
			Cast(origin, direction, radius, maxDistance, layerMask, out RaycastHit hit, all);
			return all.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider c = colliders[i];
				if (!InMask(c, layerMask) || !Live(c)) continue;
				Shape s = c.WorldShape();
				if ((position - Clamp(position, s.lo, s.hi)).magnitude <= radius + s.r) found.Add(c);
			}
			return found.ToArray();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (!collider1 || !collider2) { Debug.LogError("Ignore collision failed. Both colliders need to be activated when calling this IgnoreCollision"); return; }
			if (ignore) ignored.Add(Key(collider1, collider2)); else ignored.Remove(Key(collider1, collider2));
		}

		/// <summary>The project's layer collision matrix: layers set apart here never meet.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore;
		}

		static bool Ignored(Collider a, Collider b)
		{
			return ignored.Contains(Key(a, b)) || ignoredLayers[a.gameObject.layer, b.gameObject.layer];
		}

		// ---- the engine's side ----

		internal static bool Live(Collider c)
		{
			if (!c || !c.enabled) return false;
			GameObject go = c.gameObject;
			return go && go.activeInHierarchy && !go.IsAsset;
		}
		static bool Live(Rigidbody rb) { return rb && rb.gameObject && rb.gameObject.activeInHierarchy && !rb.gameObject.IsAsset; }
		static bool InMask(Collider c, int mask) { return c && c.gameObject && (mask & (1 << c.gameObject.layer)) != 0; }

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}

		internal static void Reset()
		{
			ForgetDestroyed();
			ignored.Clear();
			contacts.Clear();
		}

		static void ForgetDestroyed()
		{
			colliders.RemoveAll(c => c.destroyed);
			bodies.RemoveAll(b => b.destroyed);
			joints.RemoveAll(j => j.destroyed);
		}

		internal static void Simulate(float dt)
		{
			ForgetDestroyed();

			List<Collider> live = colliders.Where(Live).ToList();
			Dictionary<Collider, Shape> shapes = new Dictionary<Collider, Shape>();
			Dictionary<Collider, Rigidbody> owners = new Dictionary<Collider, Rigidbody>();
			foreach (Collider c in live) { shapes[c] = c.WorldShape(); owners[c] = c.attachedRigidbody; }

			foreach (Rigidbody rb in bodies.ToList())
			{
				if (!Live(rb)) continue;
				if (rb.isKinematic) { rb.accel = rb.deltaV = Vector3.zero; continue; }
				if (rb.sleeping) continue;
				Integrate(rb, dt, live, shapes, owners);
			}
			Contacts(live, shapes, owners);
		}

		static void Integrate(Rigidbody rb, float dt, List<Collider> live, Dictionary<Collider, Shape> shapes, Dictionary<Collider, Rigidbody> owners)
		{
			Vector3 v = rb.velocity + rb.accel * dt + rb.deltaV;
			rb.accel = rb.deltaV = Vector3.zero;
			foreach (SpringJoint j in joints)
				if (j && j.gameObject == rb.gameObject) v += SpringPull(j, rb) * dt;
			if (rb.useGravity) v += gravity * dt;
			if (rb.drag > 0f) v *= Math.Max(0f, 1f - rb.drag * dt);
			RigidbodyConstraints k = rb.constraints;
			if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;

			List<Collider> own = live.Where(c => owners[c] == rb).ToList();
			List<Collider> solidOwn = own.Where(c => !c.isTrigger).ToList();
			Vector3 move = v * dt, done = Vector3.zero;
			if (solidOwn.Count > 0 && move != Vector3.zero)
			{
				// The box swept by the body this step, to skip far colliders.
				Vector3 lo = shapes[solidOwn[0]].Bounds.min, hi = shapes[solidOwn[0]].Bounds.max;
				foreach (Collider c in solidOwn) { Bounds cb = shapes[c].Bounds; lo = Min3(lo, cb.min); hi = Max3(hi, cb.max); }
				Bounds reach = new Bounds();
				reach.SetMinMax(Min3(lo, lo + move), Max3(hi, hi + move));
				List<Collider> others = live.Where(c => !c.isTrigger && owners[c] != rb && Near(shapes[c].Bounds, reach)).ToList();
				for (int axis = 0; axis < 3; axis++)
				{
					float want = Collider.Get(move, axis), allowed = want;
					if (want == 0f) continue;
					foreach (Collider c in solidOwn)
					{
						Bounds a = shapes[c].Bounds; a.center += done;
						foreach (Collider o in others)
						{
							if (Ignored(c, o)) continue;
							Bounds b = shapes[o].Bounds;
							if (!OverlapOthers(a, b, axis)) continue;
							if (want > 0f) { float gap = Collider.Get(b.min, axis) - Collider.Get(a.max, axis); if (gap >= -Eps) allowed = Math.Min(allowed, Math.Max(0f, gap)); }
							else { float gap = Collider.Get(b.max, axis) - Collider.Get(a.min, axis); if (gap <= Eps) allowed = Math.Max(allowed, Math.Min(0f, gap)); }
						}
					}
					if (Math.Abs(allowed) < Math.Abs(want)) { if (axis == 0) v.x = 0f; else if (axis == 1) v.y = 0f; else v.z = 0f; }
					done += Collider.Axis(axis) * allowed;
				}
			}
			else done = move;

			rb.velocity = v;
			if (done.x != 0f || done.y != 0f || done.z != 0f)
			{
				rb.transform.position += done;
				foreach (Collider c in own) { Shape s = shapes[c]; s.lo += done; s.hi += done; shapes[c] = s; }
			}
		}

		static Vector3 SpringPull(SpringJoint j, Rigidbody rb)
		{
			Vector3 from = j.transform.TransformPoint(j.anchor);
			Rigidbody other = j.connectedBody;
			Vector3 to = other ? other.transform.TransformPoint(j.connectedAnchor) : j.connectedAnchor;
			Vector3 delta = to - from;
			float dist = delta.magnitude;
			if (dist < 1e-6f) return Vector3.zero;
			Vector3 dir = delta / dist;
			float excess = dist > j.maxDistance ? dist - j.maxDistance : dist < j.minDistance ? dist - j.minDistance : 0f;
			if (excess == 0f) return Vector3.zero;
			Vector3 rel = rb.velocity - (other ? other.velocity : Vector3.zero);
			float along = rel.x * dir.x + rel.y * dir.y + rel.z * dir.z;
			float m = rb.mass > 0f ? rb.mass : 1f;
			return dir * ((j.spring * excess - j.damper * along) / m);
		}

		static bool Near(Bounds a, Bounds b)
		{
			Vector3 alo = a.min, ahi = a.max, blo = b.min, bhi = b.max;
			return alo.x <= bhi.x + Eps && blo.x <= ahi.x + Eps && alo.y <= bhi.y + Eps && blo.y <= ahi.y + Eps && alo.z <= bhi.z + Eps && blo.z <= ahi.z + Eps;
		}
		// Strict overlap on the two axes other than `axis` (touching faces do not block sliding).
		static bool OverlapOthers(Bounds a, Bounds b, int axis)
		{
			for (int i = 0; i < 3; i++)
			{
				if (i == axis) continue;
				if (!(Collider.Get(a.min, i) < Collider.Get(b.max, i) - Eps && Collider.Get(b.min, i) < Collider.Get(a.max, i) - Eps)) return false;
			}
			return true;
		}

		// Signed separation of two shapes: negative when they overlap.
		static float Separation(Shape a, Shape b)
		{
			float gx = Math.Max(b.lo.x - a.hi.x, a.lo.x - b.hi.x), gy = Math.Max(b.lo.y - a.hi.y, a.lo.y - b.hi.y), gz = Math.Max(b.lo.z - a.hi.z, a.lo.z - b.hi.z);
			float core;
			if (gx < 0f && gy < 0f && gz < 0f) core = Math.Max(gx, Math.Max(gy, gz));
			else { gx = Math.Max(gx, 0f); gy = Math.Max(gy, 0f); gz = Math.Max(gz, 0f); core = (float)Math.Sqrt(gx * gx + gy * gy + gz * gz); }
			return core - a.r - b.r;
		}

		static void Contacts(List<Collider> live, Dictionary<Collider, Shape> shapes, Dictionary<Collider, Rigidbody> owners)
		{
			Dictionary<long, Pair> now = new Dictionary<long, Pair>();
			foreach (Collider a in live)
			{
				Rigidbody ra = owners[a];
				if (!ra) continue;
				foreach (Collider b in live)
				{
					if (ReferenceEquals(a, b)) continue;
					Rigidbody rb = owners[b];
					if (rb && (ReferenceEquals(ra, rb) || a.GetInstanceID() > b.GetInstanceID())) continue;
					long key = Key(a, b);
					if (Ignored(a, b)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && ra.isKinematic && (!rb || rb.isKinematic)) continue;
					float sep = Separation(shapes[a], shapes[b]);
					if (trigger ? sep >= 0f : sep > Skin) continue;
					now[key] = new Pair { a = a, b = b, trigger = trigger };
				}
			}

			Dictionary<long, Pair> before = contacts;
			contacts = now;
			foreach (KeyValuePair<long, Pair> e in now)
			{
				Pair p = e.Value;
				bool stay = before.TryGetValue(e.Key, out Pair old) && old.trigger == p.trigger;
				if (stay && Asleep(p.a) && Asleep(p.b)) continue;
				if (!p.trigger) WakeByContact(p.a, p.b);
				Notify(p, p.trigger ? (stay ? "OnTriggerStay" : "OnTriggerEnter") : (stay ? "OnCollisionStay" : "OnCollisionEnter"));
			}
			foreach (KeyValuePair<long, Pair> e in before)
			{
				Pair p = e.Value;
				if (now.TryGetValue(e.Key, out Pair cur) && cur.trigger == p.trigger) continue;
				if (!Live(p.a) || !Live(p.b))
				{
					// A body resting on a collider that went away wakes up (PhysX does so when a touching actor is removed).
					foreach (Collider c in new[] { p.a, p.b }) { Rigidbody r = Live(c) ? c.attachedRigidbody : null; if (r && r.sleeping) r.sleeping = false; }
					// Unity sends no Exit when a collider is disabled, deactivated or destroyed inside another (documented
					// for OnTriggerExit): the pair is just dropped. src/ copes itself (PlayerController: "!currentGeyser.enabled").
					continue;
				}
				Notify(p, p.trigger ? "OnTriggerExit" : "OnCollisionExit");
			}
		}

		static bool Asleep(Collider c) { Rigidbody r = c.attachedRigidbody; return !r || (!r.isKinematic && r.sleeping); }

		static void WakeByContact(Collider a, Collider b)
		{
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			if (ra && rb && ra.sleeping != rb.sleeping)
			{
				Rigidbody awake = ra.sleeping ? rb : ra, asleep = ra.sleeping ? ra : rb;
				if (!awake.isKinematic && !asleep.isKinematic) asleep.sleeping = false;
			}
		}

		static void Notify(Pair p, string message)
		{
			Send(p.a, message, p.trigger ? (object)p.b : new Collision { other = p.b });
			Send(p.b, message, p.trigger ? (object)p.a : new Collision { other = p.a });
		}

		// A physics message goes to every MonoBehaviour (enabled or not) of the collider's object and of its Rigidbody's.
		static void Send(Collider self, string message, object arg)
		{
			if (!self || !self.gameObject) return;
			Rigidbody rb = self.attachedRigidbody;
			SendTo(self.gameObject, message, arg);
			if (rb && rb.gameObject != self.gameObject) SendTo(rb.gameObject, message, arg);
		}
		static void SendTo(GameObject go, string message, object arg)
		{
			if (!go || !go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
				if (mb && mb.gameObject && mb.gameObject.activeInHierarchy) Engine.Send(mb, message, arg, true);
		}

		// ---- casts ----

		static Vector3 Clamp(Vector3 p, Vector3 lo, Vector3 hi)
		{
			return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
		}
		static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		static Vector3 Min3(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		static Vector3 Max3(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }

		// A ray (radius 0) or swept sphere against every live collider in the mask; the nearest hit, or all of them.
		static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo, List<RaycastHit> all)
		{
			hitInfo = new RaycastHit();
			float len = direction.magnitude;
			if (len < 1e-9f || maxDistance < 0f || float.IsNaN(maxDistance)) return false;
			Vector3 d = direction / len;
			bool found = false;
			float best = float.PositiveInfinity;
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider c = colliders[i];
				if (!InMask(c, layerMask) || !Live(c)) continue;
				Shape s = c.WorldShape();
				if (!CastShape(origin, d, radius, maxDistance, s, out float t, out Vector3 normal, out bool startOverlap))
				{
					if (startOverlap && all != null && radius > 0f) all.Add(new RaycastHit { point = Vector3.zero, normal = -d, distance = 0f, collider = c });
					continue;
				}
				Vector3 p = origin + d * t;
				RaycastHit hit = new RaycastHit { distance = t, normal = normal, point = Clamp(p, s.lo, s.hi) + normal * s.r, collider = c };
				if (all != null) all.Add(hit);
				if (t < best) { best = t; hitInfo = hit; found = true; }
			}
			if (all != null) all.Sort((x, y) => x.distance.CompareTo(y.distance));
			return found;
		}

		// Travel t of a sphere of radius rad from o along unit d until it touches shape s (core box rounded by s.r).
		static bool CastShape(Vector3 o, Vector3 d, float rad, float maxDistance, Shape s, out float t, out Vector3 normal, out bool startOverlap)
		{
			t = 0f; normal = -d; startOverlap = false;
			float R = s.r + rad;
			if (!QuickSlab(o, d, s, R, maxDistance)) return false;
			Vector3 q = Clamp(o, s.lo, s.hi), off = o - q;
			float dist = off.magnitude;
			if (R <= 0f)
			{
				if (dist <= 0f) { startOverlap = true; return false; }
				if (!Slab(o, d, s.lo, s.hi, out float tn, out float tf, out int axis) || tn > maxDistance) return false;
				t = Math.Max(tn, 0f);
				normal = Collider.Axis(axis) * (Collider.Get(d, axis) > 0f ? -1f : 1f);
				return true;
			}
			if (dist < R - Eps) { startOverlap = true; return false; }
			if (dist <= R + 1e-6f)
			{
				// Touching at the start: a hit at 0 when moving into the shape, nothing when moving along or away.
				if (dist <= 0f || Dot(d, off) >= 0f) return false;
				normal = off / dist;
				return true;
			}
			float best = float.PositiveInfinity;
			// The rounded box is the union of the core grown by R along each axis and the 12 edges as capsules.
			for (int k = 0; k < 3; k++)
			{
				Vector3 g = Collider.Axis(k) * R;
				if (Slab(o, d, s.lo - g, s.hi + g, out float tn, out float tf, out int ax)) best = Math.Min(best, Math.Max(tn, 0f));
			}
			for (int k = 0; k < 3; k++)
			{
				int i = (k + 1) % 3, j = (k + 2) % 3;
				float[] xi = Collider.Get(s.lo, i) == Collider.Get(s.hi, i) ? new[] { Collider.Get(s.lo, i) } : new[] { Collider.Get(s.lo, i), Collider.Get(s.hi, i) };
				float[] xj = Collider.Get(s.lo, j) == Collider.Get(s.hi, j) ? new[] { Collider.Get(s.lo, j) } : new[] { Collider.Get(s.lo, j), Collider.Get(s.hi, j) };
				foreach (float vi in xi)
					foreach (float vj in xj)
					{
						Vector3 A = Point(k, Collider.Get(s.lo, k), i, vi, j, vj), B = Point(k, Collider.Get(s.hi, k), i, vi, j, vj);
						float tc = RayCapsule(o, d, A, B, R);
						if (tc >= 0f) best = Math.Min(best, tc);
					}
			}
			if (best > maxDistance) return false;
			t = best;
			Vector3 p = o + d * t, diff = p - Clamp(p, s.lo, s.hi);
			float m = diff.magnitude;
			normal = m > 1e-6f ? diff / m : -d;
			return true;
		}

		static Vector3 Point(int k, float vk, int i, float vi, int j, float vj)
		{
			float[] c = new float[3];
			c[k] = vk; c[i] = vi; c[j] = vj;
			return new Vector3(c[0], c[1], c[2]);
		}

		// Early out: does the ray come within reach of the shape's box grown by R (origin inside counts)?
		static bool QuickSlab(Vector3 o, Vector3 d, Shape s, float R, float maxDistance)
		{
			Vector3 g = new Vector3(R, R, R);
			return Slab(o, d, s.lo - g, s.hi + g, out float tn, out float tf, out int axis) && tn <= maxDistance;
		}

		// Slab test of a ray against a box: entry/exit distances and the axis of entry.
		static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float tNear, out float tFar, out int axis)
		{
			tNear = float.NegativeInfinity; tFar = float.PositiveInfinity; axis = 0;
			for (int k = 0; k < 3; k++)
			{
				float ok = Collider.Get(o, k), dk = Collider.Get(d, k), l = Collider.Get(lo, k), h = Collider.Get(hi, k);
				if (Math.Abs(dk) < 1e-12f) { if (ok < l || ok > h) return false; continue; }
				float t1 = (l - ok) / dk, t2 = (h - ok) / dk;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tNear) { tNear = t1; axis = k; }
				if (t2 < tFar) tFar = t2;
			}
			return tNear <= tFar && tFar >= 0f;
		}

		// Entry distance of a ray into the capsule A-B of radius r, or -1.
		static float RayCapsule(Vector3 o, Vector3 d, Vector3 A, Vector3 B, float r)
		{
			float best = RaySphere(o, d, A, r);
			Vector3 ba = B - A;
			float L = ba.magnitude;
			if (L < 1e-9f) return best;
			float tb = RaySphere(o, d, B, r);
			if (tb >= 0f && (best < 0f || tb < best)) best = tb;
			Vector3 u = ba / L, oa = o - A;
			Vector3 dp = d - u * Dot(d, u), op = oa - u * Dot(oa, u);
			float a = Dot(dp, dp);
			if (a < 1e-12f) return best;
			float b = Dot(op, dp), c = Dot(op, op) - r * r, h = b * b - a * c;
			if (h < 0f) return best;
			float t = (-b - (float)Math.Sqrt(h)) / a;
			if (t < 0f) { if (c > 0f) return best; t = 0f; }
			float y = Dot(oa + d * t, u);
			if (y >= 0f && y <= L && (best < 0f || t < best)) best = t;
			return best;
		}

		static float RaySphere(Vector3 o, Vector3 d, Vector3 center, float r)
		{
			Vector3 oc = o - center;
			float b = Dot(oc, d), c = Dot(oc, oc) - r * r;
			if (c > 0f && b > 0f) return -1f;
			float h = b * b - c;
			if (h < 0f) return -1f;
			return Math.Max(-b - (float)Math.Sqrt(h), 0f);
		}
	}
}
