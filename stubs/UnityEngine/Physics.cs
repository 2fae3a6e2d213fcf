// Stand-in for the Unity engine: plain physics (no real physics engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		static int serial;
		internal readonly int id = ++serial;
	}

	public class BoxCollider : Collider { }

	public class SphereCollider : Collider { }

	/// <summary>
	/// Only velocity, gravity and the kinematic flag exist here, unlike Unity's Rigidbody, which
	/// also has mass, drag, angular velocity and forces.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		bool kinematic;

		// A body made kinematic stops, so it starts at rest when it is released again
		public bool isKinematic
		{
			get => kinematic;
			set { kinematic = value; if (value) velocity = Vector3.zero; }
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider == null ? null : collider.transform;
	}

	/// <summary>
	/// Carries only the other object, unlike Unity's Collision, which also gives contacts, relative
	/// velocity and the collider.
	/// </summary>
	public class Collision { public GameObject gameObject; }

	public static class Physics
	{
		struct Shape
		{
			public Collider col;
			public GameObject go;
			public Rigidbody rb;
			public bool sphere, big;
			public Vector3 c, ax, ay, az, h;
			public float r;
			public int next, x0, y0, z0, x1, y1, z1;
		}

		const float Eps = 0.001f, Shrink = 0.0004f, BigHalf = 1.5f, Far = 1e6f;
		static Shape[] s = new Shape[256];
		static int[] mark = new int[256];
		static int n, stamp, builtFrame = -1, builtCount;
		static bool built;
		static int gx0, gy0, gz0, gx1, gy1, gz1;
		static readonly Dictionary<long, List<int>> grid = new Dictionary<long, List<int>>();
		static readonly Stack<List<int>> pool = new Stack<List<int>>();
		static readonly List<int> bigs = new List<int>(), cand = new List<int>();
		static List<Rigidbody> bodies = new List<Rigidbody>();
		static readonly Dictionary<GameObject, int> shapeOf = new Dictionary<GameObject, int>(ReferenceEqualityComparer.Instance);
		static readonly Dictionary<GameObject, Rigidbody> bodyOf = new Dictionary<GameObject, Rigidbody>(ReferenceEqualityComparer.Instance);
		static HashSet<long> contacts = new HashSet<long>(), prevContacts = new HashSet<long>();
		static readonly List<(GameObject, GameObject)> enters = new List<(GameObject, GameObject)>();

		static float C(Vector3 v, int a) => a == 0 ? v.x : a == 1 ? v.y : v.z;
		static Vector3 W(Vector3 v, int a, float f) { if (a == 0) v.x = f; else if (a == 1) v.y = f; else v.z = f; return v; }
		static long Key(int x, int y, int z) => ((long)(x & 0x1FFFFF) << 42) | ((long)(y & 0x1FFFFF) << 21) | (long)(z & 0x1FFFFF);
		static int Lo(float f) => (int)Math.Floor(f + Shrink);
		static int Hi(float lo, float f) => Math.Max(Lo(lo), (int)Math.Floor(f - Shrink));

		static Vector3 Ext(ref Shape e)
		{
			if (e.sphere) return new Vector3(e.r, e.r, e.r);
			return new Vector3(Math.Abs(e.ax.x) * e.h.x + Math.Abs(e.ay.x) * e.h.y + Math.Abs(e.az.x) * e.h.z,
				Math.Abs(e.ax.y) * e.h.x + Math.Abs(e.ay.y) * e.h.y + Math.Abs(e.az.y) * e.h.z,
				Math.Abs(e.ax.z) * e.h.x + Math.Abs(e.ay.z) * e.h.y + Math.Abs(e.az.z) * e.h.z);
		}

		static void Build()
		{
			foreach (var l in grid.Values) { l.Clear(); pool.Push(l); }
			grid.Clear(); bigs.Clear(); shapeOf.Clear(); bodyOf.Clear();
			gx0 = gy0 = gz0 = int.MaxValue; gx1 = gy1 = gz1 = int.MinValue;
			bodies = Host.SceneComponents<Rigidbody>();
			foreach (var b in bodies) bodyOf.TryAdd(b.gameObject, b);
			var cols = Host.SceneComponents<Collider>();
			if (s.Length < cols.Count) { s = new Shape[cols.Count * 2]; mark = new int[s.Length]; }
			n = 0;
			foreach (var c in cols) {
				ref Shape e = ref s[n];
				Transform t = c.transform; Quaternion q = t.rotation; Vector3 sc = t.lossyScale;
				e.col = c; e.go = c.gameObject; e.c = t.position; e.sphere = c is SphereCollider; e.next = -1;
				bodyOf.TryGetValue(e.go, out e.rb);
				e.ax = q * Vector3.right; e.ay = q * Vector3.up; e.az = q * Vector3.forward;
				// Half extents come only from the lossy scale, so every box fills a unit cube in
				// local space and every sphere's radius is half its largest scale, unlike Unity,
				// where BoxCollider has a size and center and SphereCollider has a radius and
				// center.
				e.h = new Vector3(Math.Abs(sc.x) * 0.5f, Math.Abs(sc.y) * 0.5f, Math.Abs(sc.z) * 0.5f);
				e.r = Math.Max(e.h.x, Math.Max(e.h.y, e.h.z));
				if (shapeOf.TryGetValue(e.go, out int first)) { e.next = s[first].next; s[first].next = n; } else shapeOf[e.go] = n;
				Vector3 x = Ext(ref e);
				e.big = x.x > BigHalf || x.y > BigHalf || x.z > BigHalf || !(Math.Abs(e.c.x) + Math.Abs(e.c.y) + Math.Abs(e.c.z) < Far);
				if (e.big) bigs.Add(n);
				else { e.x0 = e.y0 = e.z0 = 0; e.x1 = e.y1 = e.z1 = -1; Register(n); }
				n++;
			}
			built = true; builtFrame = Time.frameCount; builtCount = Host.components.Count;
		}

		// Adds shape i to the cells of its current AABB that it is not yet in.
		static void Register(int i)
		{
			ref Shape e = ref s[i];
			if (e.big) return;
			Vector3 x = Ext(ref e), a = e.c - x, b = e.c + x;
			int x0 = Lo(a.x), y0 = Lo(a.y), z0 = Lo(a.z), x1 = Hi(a.x, b.x), y1 = Hi(a.y, b.y), z1 = Hi(a.z, b.z);
			if (x0 >= e.x0 && x1 <= e.x1 && y0 >= e.y0 && y1 <= e.y1 && z0 >= e.z0 && z1 <= e.z1) return;
			bool had = e.x1 >= e.x0;
			if (had) { x0 = Math.Min(x0, e.x0); y0 = Math.Min(y0, e.y0); z0 = Math.Min(z0, e.z0); x1 = Math.Max(x1, e.x1); y1 = Math.Max(y1, e.y1); z1 = Math.Max(z1, e.z1); }
			for (int cx = x0; cx <= x1; cx++)
				for (int cy = y0; cy <= y1; cy++)
					for (int cz = z0; cz <= z1; cz++) {
						if (had && cx >= e.x0 && cx <= e.x1 && cy >= e.y0 && cy <= e.y1 && cz >= e.z0 && cz <= e.z1) continue;
						long k = Key(cx, cy, cz);
						if (!grid.TryGetValue(k, out var l)) grid[k] = l = pool.Count > 0 ? pool.Pop() : new List<int>();
						l.Add(i);
					}
			e.x0 = x0; e.y0 = y0; e.z0 = z0; e.x1 = x1; e.y1 = y1; e.z1 = z1;
			gx0 = Math.Min(gx0, x0); gy0 = Math.Min(gy0, y0); gz0 = Math.Min(gz0, z0);
			gx1 = Math.Max(gx1, x1); gy1 = Math.Max(gy1, y1); gz1 = Math.Max(gz1, z1);
		}

		static void AddCell(int cx, int cy, int cz)
		{
			if (!grid.TryGetValue(Key(cx, cy, cz), out var l)) return;
			foreach (int j in l) if (mark[j] != stamp) { mark[j] = stamp; cand.Add(j); }
		}

		static void Query(Vector3 p, float r)
		{
			stamp++; cand.Clear(); cand.AddRange(bigs);
			if (!(Math.Abs(p.x) + Math.Abs(p.y) + Math.Abs(p.z) < Far)) return;
			int x0 = Lo(p.x - r), y0 = Lo(p.y - r), z0 = Lo(p.z - r), x1 = Hi(p.x - r, p.x + r), y1 = Hi(p.y - r, p.y + r), z1 = Hi(p.z - r, p.z + r);
			for (int cx = x0; cx <= x1; cx++)
				for (int cy = y0; cy <= y1; cy++)
					for (int cz = z0; cz <= z1; cz++) AddCell(cx, cy, cz);
		}

		// True when a sphere (p, r) goes more than Eps into shape o.
		static bool Overlap(ref Shape o, Vector3 p, float r)
		{
			Vector3 d = p - o.c;
			float rr = (o.sphere ? o.r + r : r) - Eps;
			if (rr <= 0f) return false;
			if (o.sphere) return d.sqrMagnitude < rr * rr;
			float qx = Math.Max(Math.Abs(Vector3.Dot(d, o.ax)) - o.h.x, 0f), qy = Math.Max(Math.Abs(Vector3.Dot(d, o.ay)) - o.h.y, 0f), qz = Math.Max(Math.Abs(Vector3.Dot(d, o.az)) - o.h.z, 0f);
			return qx * qx + qy * qy + qz * qz < rr * rr;
		}

		internal static void Simulate(float dt)
		{
			Build();
			(prevContacts, contacts) = (contacts, prevContacts);
			contacts.Clear(); enters.Clear();
			// The bodies that Build just found: nothing joins or leaves the scene in between
			foreach (var b in bodies) {
				if (b.isKinematic) continue;
				Vector3 v = b.velocity;
				// Gravity is a fixed 9.81 straight down, unlike Unity, where it comes from the
				// settable Physics.gravity.
				if (b.useGravity) v.y -= 9.81f * dt;
				GameObject go = b.gameObject;
				int me = shapeOf.TryGetValue(go, out int f) ? f : -1;
				Vector3 p = me >= 0 ? s[me].c : b.transform.position, start = p;
				float r = me < 0 ? 0f : s[me].sphere ? s[me].r : Math.Min(s[me].h.x, Math.Min(s[me].h.y, s[me].h.z));
				bool moved = false;
				for (int a = 0; a < 3; a++) {
					float dv = C(v, a) * dt;
					if (dv == 0f) continue;
					Vector3 q = W(p, a, C(p, a) + dv);
					Rigidbody other = null; bool blocked = false, hard = false;
					if (me >= 0) {
						Query(q, r);
						foreach (int j in cand) {
							if (ReferenceEquals(s[j].go, go) || !Overlap(ref s[j], q, r) || Overlap(ref s[j], p, r)) continue;
							blocked = true;
							int i1 = s[me].col.id, i2 = s[j].col.id;
							long k = ((long)Math.Min(i1, i2) << 32) | (uint)Math.Max(i1, i2);
							if (contacts.Add(k) && !prevContacts.Contains(k)) enters.Add((go, s[j].go));
							Rigidbody o = s[j].rb;
							if (o != null && !o.isKinematic) other ??= o; else hard = true;
						}
					}
					// A blocked axis either swaps that velocity component with the first
					// non-kinematic body it hit, or drops it to zero when it meets anything static
					// or kinematic, with no mass, bounce, friction or spin, unlike Unity's solver.
					if (!blocked) { p = q; moved = true; }
					else if (!hard) { float t = C(other.velocity, a); other.velocity = W(other.velocity, a, C(v, a)); v = W(v, a, t); }
					else v = W(v, a, 0f);
				}
				b.velocity = v;
				if (moved) {
					b.transform.position = p;
					for (int i = me; i >= 0; i = s[i].next) { s[i].c += p - start; Register(i); }
				}
			}
			// Only OnCollisionEnter is sent, and only for contacts that a moving body makes this
			// step, unlike Unity, which also sends OnCollisionStay and OnCollisionExit.
			foreach (var (a, o) in enters) {
				Host.SendMessage(a, "OnCollisionEnter", new Collision { gameObject = o });
				Host.SendMessage(o, "OnCollisionEnter", new Collision { gameObject = a });
			}
		}

		static bool RayShape(ref Shape e, Vector3 o, Vector3 d, out float t, out Vector3 nrm)
		{
			t = 0f; nrm = Vector3.zero; Vector3 oc = o - e.c;
			if (e.sphere) {
				float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - e.r * e.r;
				if (cc < 0f) return false;
				float disc = b * b - cc;
				if (disc < 0f) return false;
				t = -b - (float)Math.Sqrt(disc);
				if (t < 0f) return false;
				nrm = (o + d * t - e.c).normalized;
				return true;
			}
			float tn = float.NegativeInfinity, tf = float.PositiveInfinity;
			Vector3 n = Vector3.zero;
			for (int a = 0; a < 3; a++) {
				Vector3 ax = a == 0 ? e.ax : a == 1 ? e.ay : e.az;
				float lo = Vector3.Dot(oc, ax), ld = Vector3.Dot(d, ax), h = C(e.h, a);
				if (Math.Abs(ld) < 1e-9f) { if (Math.Abs(lo) > h) return false; continue; }
				float t1 = (-h - lo) / ld, t2 = (h - lo) / ld;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tn) { tn = t1; n = ld > 0f ? -ax : ax; }
				if (t2 < tf) tf = t2;
			}
			if (tn > tf || tf < 0f || tn < 0f) return false;
			t = tn; nrm = n;
			return true;
		}

		static void TryHit(int j, Vector3 o, Vector3 d, ref float best, ref int bj, ref Vector3 bn)
		{
			if (!RayShape(ref s[j], o, d, out float t, out Vector3 nrm)) return;
			if (t > best || (t == best && bj >= 0 && j > bj)) return;
			Collider c = s[j].col;
			if (c == null || !s[j].go.inScene || !s[j].go.activeInHierarchy) return;
			best = t; bj = j; bn = nrm;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = default;
			if (!built || builtFrame != Time.frameCount || builtCount != Host.components.Count) Build();
			Vector3 o = ray.origin, d = ray.direction.normalized;
			if (d.sqrMagnitude == 0f || !(maxDistance >= 0f)) return false;
			float best = maxDistance; int bj = -1; Vector3 bn = Vector3.zero;
			foreach (int j in bigs) TryHit(j, o, d, ref best, ref bj, ref bn);
			if (gx1 >= gx0) {
				// Clip the ray to the grid, then walk its cells in order.
				double t0 = 0, t1 = Math.Min(best, 1e5);
				Span<double> od = stackalloc double[] { o.x, o.y, o.z }, dd = stackalloc double[] { d.x, d.y, d.z }, lo = stackalloc double[] { gx0, gy0, gz0 }, hi = stackalloc double[] { gx1 + 1, gy1 + 1, gz1 + 1 };
				for (int a = 0; a < 3 && t0 <= t1; a++) {
					if (Math.Abs(dd[a]) < 1e-12) { if (od[a] < lo[a] || od[a] > hi[a]) t1 = -1; continue; }
					double ta = (lo[a] - od[a]) / dd[a], tb = (hi[a] - od[a]) / dd[a];
					if (ta > tb) (ta, tb) = (tb, ta);
					t0 = Math.Max(t0, ta); t1 = Math.Min(t1, tb);
				}
				if (t0 <= t1) {
					Span<int> cell = stackalloc int[3], step = stackalloc int[3];
					Span<double> tMax = stackalloc double[3], tDel = stackalloc double[3];
					for (int a = 0; a < 3; a++) {
						cell[a] = (int)Math.Clamp(Math.Floor(od[a] + dd[a] * t0), lo[a], hi[a] - 1);
						step[a] = dd[a] > 0 ? 1 : -1;
						if (Math.Abs(dd[a]) < 1e-12) { tMax[a] = tDel[a] = double.PositiveInfinity; continue; }
						tMax[a] = (cell[a] + (dd[a] > 0 ? 1 : 0) - od[a]) / dd[a];
						tDel[a] = Math.Abs(1 / dd[a]);
					}
					stamp++;
					while (true) {
						cand.Clear();
						AddCell(cell[0], cell[1], cell[2]);
						foreach (int j in cand) TryHit(j, o, d, ref best, ref bj, ref bn);
						int m = tMax[0] < tMax[1] ? (tMax[0] < tMax[2] ? 0 : 2) : (tMax[1] < tMax[2] ? 1 : 2);
						if (tMax[m] > best || tMax[m] > t1) break;
						cell[m] += step[m]; tMax[m] += tDel[m];
						if (cell[m] < lo[m] || cell[m] >= hi[m]) break;
					}
				}
			}
			if (bj < 0) return false;
			hit = new RaycastHit { point = o + d * best, normal = bn, distance = best, collider = s[bj].col };
			return true;
		}
	}
}
