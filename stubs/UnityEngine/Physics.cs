// Stand-in for Unity's physics queries (UnityEngine): Raycast, SphereCast, BoxCast(All), OverlapSphere and
// OverlapBox answered against the world boxes of enabled BoxColliders, filtered by layer masks.
// LayerMask.GetMask reads a layer table that the host sets (LayerMask.SetLayerName).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Scene queries go through Colliders, which yields only enabled BoxColliders on active objects
	/// whose layer bit is in the mask. Each query then tests the box's world bounds; unlike Unity,
	/// no other collider shape is ever hit.
	/// </summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		/// <summary>
		/// These bounds ignore the transform's rotation, so rays and overlaps meet an axis-aligned
		/// box, unlike Unity, which tests a rotated box in its own orientation.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		static string[] Names = new string[32];
		static LayerMask() { SetLayerName(0, "Default"); SetLayerName(1, "TransparentFX"); SetLayerName(2, "Ignore Raycast"); SetLayerName(4, "Water"); SetLayerName(5, "UI"); }
		public static void SetLayerName(int layer, string name) { Names[layer] = name; }
		public static int NameToLayer(string name) { return Array.IndexOf(Names, name); }
		public static int GetMask(params string[] names)
		{
			int mask = 0;
			foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public static class Physics
	{

		static IEnumerable<Collider> Colliders(int mask)
		{
			foreach (GameObject go in Engine.SceneObjects.ToArray())
				if (!go.m_Destroyed && go.activeInHierarchy && (mask & (1 << go.layer)) != 0)
					foreach (Collider c in go.m_Components.OfType<Collider>())
						if (c.enabled && c is BoxCollider) yield return c;
		}

		// Ray against a box (slab method); a ray that starts inside the box does not hit it, as in Unity.
		static bool RayBox(Vector3 o, Vector3 d, Bounds b, float max, out float dist, out Vector3 normal)
		{
			dist = 0; normal = Vector3.zero;
			if (b.Contains(o)) return false;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float lo = b.min[i], hi = b.max[i];
				if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo || o[i] > hi) return false; continue; }
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				Vector3 n = Vector3.zero; n[i] = t1 < t2 ? -1 : 1;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; normal = n; }
				tmax = Math.Min(tmax, t2);
			}
			if (tmin > tmax || tmin < 0 || tmin > max) return false;
			dist = tmin;
			return true;
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 grow, float maxDistance, int mask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return hits;
			foreach (Collider c in Colliders(mask))
			{
				Bounds b = c.bounds;
				b.extents += grow;
				float dist; Vector3 n;
				if (RayBox(origin, d, b, maxDistance, out dist, out n))
					hits.Add(new RaycastHit { collider = c, distance = dist, normal = n, point = origin + d * dist - Vector3.Scale(n, grow) });
			}
			return hits.OrderBy(h => h.distance).ToList();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = Cast(origin, direction, Vector3.zero, maxDistance, layerMask);
			hit = hits.FirstOrDefault();
			return hits.Count > 0;
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			// The sphere is swept as a cube of half-size radius, so hits near box edges and
			// corners come sooner than Unity's sphere would give.
			List<RaycastHit> hits = Cast(origin, direction, Vector3.one * radius, maxDistance, layerMask);
			hit = hits.FirstOrDefault();
			return hits.Count > 0;
		}

		/// <summary>
		/// The orientation is ignored here, unlike Unity, which rotates the swept box.
		/// </summary>
		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hit, Quaternion orientation, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = Cast(center, direction, Abs(halfExtents), maxDistance, layerMask);
			hit = hits.FirstOrDefault();
			return hits.Count > 0;
		}

		/// <summary>
		/// Hits come sorted by distance, unlike Unity, which gives them in no set order;
		/// orientation is ignored as in BoxCast.
		/// </summary>
		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
		{
			return Cast(center, direction, Abs(halfExtents), maxDistance, layerMask).ToArray();
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).Where(c =>
			{
				Bounds b = c.bounds;
				Vector3 p = Vector3.Max(b.min, Vector3.Min(b.max, position));
				return Vector3.Distance(p, position) <= radius;
			}).ToArray();
		}

		/// <summary>
		/// The orientation is ignored here, unlike Unity, which rotates the query box.
		/// </summary>
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
		{
			Bounds q = new Bounds(center, Abs(halfExtents) * 2);
			return Colliders(layerMask).Where(c =>
			{
				Bounds b = c.bounds;
				return b.min.x <= q.max.x && b.max.x >= q.min.x && b.min.y <= q.max.y && b.max.y >= q.min.y && b.min.z <= q.max.z && b.max.z >= q.min.z;
			}).ToArray();
		}
	}
}
