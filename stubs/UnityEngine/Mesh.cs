// Stand-in for the game engine's Mesh (UnityEngine API): vertex and triangle data with computed bounds and normals.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		Vector4[] tans = new Vector4[0];
		int[] tris = new int[0];
		internal Component owner;

		public Bounds bounds { get; set; }
		public int vertexCount { get { return verts.Length; } }

		// The engine hands out copies of the arrays, so callers edit a copy and assign it back.
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = Copy(value); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = Copy(value); } }
		public Vector4[] tangents { get { return (Vector4[])tans.Clone(); } set { tans = Copy(value); } }
		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set
			{
				foreach (int i in value ?? new int[0])
					if (i < 0 || i >= verts.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
				tris = Copy(value);
				RecalculateBounds();
			}
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		/// <summary>
		/// This takes no keepVertexLayout argument, unlike Unity's Clear(bool keepVertexLayout =
		/// true).
		/// </summary>
		public void Clear()
		{
			verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0]; tans = new Vector4[0]; tris = new int[0];
			bounds = new Bounds();
		}

		/// <summary>
		/// This is empty here, and in Unity it only hints that the mesh buffers will change often,
		/// so the mesh data is the same either way.
		/// </summary>
		public void MarkDynamic() { }

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			Vector3 mn = verts[0], mx = verts[0];
			foreach (Vector3 v in verts) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
			Bounds b = new Bounds();
			b.SetMinMax(mn, mx);
			bounds = b;
		}

		// Area-weighted face normals summed at each vertex.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 f = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]);
				n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = Vector3.Normalize(n[i]);
			norms = n;
		}

		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.owner = null;
			return m;
		}
	}
}
