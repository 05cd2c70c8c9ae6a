// Stand-in for the game engine's Collider (UnityEngine API): a shape that rays can hit; no physics is simulated.
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public abstract Bounds bounds { get; }

		// Casts in the collider's local space; an affine map keeps the line parameter, so t is the world distance.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Matrix4x4 toWorld = transform.localToWorldMatrix, toLocal = toWorld.inverse;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin), d = toLocal.MultiplyVector(ray.direction);
			if (!LocalHit(o, d, out float t, out Vector3 normal) || t > maxDistance) return false;
			hitInfo.point = ray.GetPoint(t);
			hitInfo.normal = Vector3.Normalize(toLocal.transpose.MultiplyVector(normal));
			hitInfo.distance = t;
			hitInfo.collider = this;
			return true;
		}

		internal abstract bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 normal);
	}

	public sealed class BoxCollider : Collider
	{
		Vector3? c, s;

		// Until set, the box fits the mesh of the object's MeshFilter (a unit cube without one), as when the engine adds it.
		public Vector3 center { get { Fit(); return c.Value; } set { Fit(); c = value; } }
		public Vector3 size { get { Fit(); return s.Value; } set { Fit(); s = value; } }

		void Fit()
		{
			if (c.HasValue) return;
			MeshFilter mf = GetComponent<MeshFilter>();
			Bounds b = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
			c = b.center; s = b.size;
		}

		Bounds Local { get { return new Bounds(center, size); } }
		public override Bounds bounds { get { return Local.Transformed(transform.localToWorldMatrix); } }

		internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			normal = Vector3.zero;
			Bounds b = Local;
			if (!b.IntersectRay(o, d, out t)) return false;
			Vector3 p = o + d * t - b.center, e = b.extents;
			int axis = 0;
			float best = -1f;
			for (int i = 0; i < 3; i++)
			{
				float f = e[i] > 0 ? Mathf.Abs(p[i]) / e[i] : 1f;
				if (f > best) { best = f; axis = i; }
			}
			normal[axis] = p[axis] >= 0 ? 1f : -1f;
			return true;
		}
	}

	public sealed class MeshCollider : Collider
	{
		Mesh mesh;
		bool set;

		// Until set, the mesh of the object's MeshFilter, as when the engine adds the collider.
		public Mesh sharedMesh
		{
			get { if (!set) { MeshFilter mf = GetComponent<MeshFilter>(); mesh = mf != null ? mf.sharedMesh : null; set = true; } return mesh; }
			set { mesh = value; set = true; }
		}

		public override Bounds bounds { get { return sharedMesh != null ? sharedMesh.bounds.Transformed(transform.localToWorldMatrix) : new Bounds(transform.position, Vector3.zero); } }

		// The nearest triangle the line meets at t >= 0 (both faces count).
		internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			t = float.MaxValue; normal = Vector3.zero;
			Mesh m = sharedMesh;
			if (m == null || !m.bounds.IntersectRay(o, d, out float _)) return false;
			Vector3[] v = m.vertices;
			int[] tri = m.triangles;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a, p = Vector3.Cross(d, e2);
				float det = Vector3.Dot(e1, p);
				if (Mathf.Abs(det) < 1e-12f) continue;
				Vector3 s = o - a;
				float u = Vector3.Dot(s, p) / det;
				if (u < 0f || u > 1f) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(d, q) / det, tt = Vector3.Dot(e2, q) / det;
				if (w < 0f || u + w > 1f || tt < 0f || tt >= t) continue;
				t = tt;
				normal = Vector3.Cross(e1, e2);
			}
			return t < float.MaxValue;
		}
	}
}
