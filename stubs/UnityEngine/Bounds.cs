// Stand-in for the game engine's Bounds (UnityEngine API): an axis-aligned box by centre and extents.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 c, e;

		public Bounds(Vector3 center, Vector3 size) { c = center; e = size * 0.5f; }

		public Vector3 center { get { return c; } set { c = value; } }
		public Vector3 extents { get { return e; } set { e = value; } }
		public Vector3 size { get { return e * 2f; } set { e = value * 0.5f; } }
		public Vector3 min { get { return c - e; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return c + e; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 mn, Vector3 mx) { e = (mx - mn) * 0.5f; c = mn + e; }
		public void Encapsulate(Vector3 p) { SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p)); }

		public bool Contains(Vector3 p)
		{
			Vector3 a = min, b = max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}

		public bool Intersects(Bounds o)
		{
			Vector3 a = min, b = max, oa = o.min, ob = o.max;
			return a.x <= ob.x && b.x >= oa.x && a.y <= ob.y && b.y >= oa.y && a.z <= ob.z && b.z >= oa.z;
		}

		// The parameter t where the line o + t*d enters the box (0 when o is inside), or false when it misses.
		internal bool IntersectRay(Vector3 o, Vector3 d, out float t)
		{
			double tmin = 0, tmax = double.MaxValue;
			Vector3 a = min, b = max;
			t = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12) { if (o[i] < a[i] || o[i] > b[i]) return false; continue; }
				double t1 = (a[i] - o[i]) / d[i], t2 = (b[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return false;
			}
			t = (float)tmin;
			return true;
		}

		// The axis-aligned box around this box's corners as placed by m.
		internal Bounds Transformed(Matrix4x4 m)
		{
			Vector3 a = min, b = max;
			Bounds r = new Bounds(m.MultiplyPoint3x4(a), Vector3.zero);
			for (int i = 1; i < 8; i++)
				r.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? b.x : a.x, (i & 2) != 0 ? b.y : a.y, (i & 4) != 0 ? b.z : a.z)));
			return r;
		}

		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", c, e); }
	}
}
