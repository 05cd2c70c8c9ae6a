// Stand-in for the ObjExporter script: writes a MeshFilter's mesh to a Wavefront .obj file, x mirrored into OBJ's right-handed space.
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class ObjExporter
{
	public static void MeshToFile(MeshFilter mf, string filename)
	{
		Mesh m = mf.sharedMesh;
		Vector3[] verts = m.vertices, norms = m.normals;
		Vector2[] uvs = m.uv;
		int[] tris = m.triangles;
		bool hasN = norms.Length == verts.Length && verts.Length > 0, hasT = uvs.Length == verts.Length && verts.Length > 0;
		StringBuilder sb = new StringBuilder();
		sb.Append("g ").Append(mf.gameObject.name).Append('\n');
		foreach (Vector3 v in verts)
			sb.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n", -v.x, v.y, v.z));
		if (hasN)
			foreach (Vector3 n in norms)
				sb.Append(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}\n", -n.x, n.y, n.z));
		if (hasT)
			foreach (Vector2 t in uvs)
				sb.Append(string.Format(CultureInfo.InvariantCulture, "vt {0} {1}\n", t.x, t.y));
		string fmt = hasT && hasN ? "{0}/{0}/{0}" : hasN ? "{0}//{0}" : hasT ? "{0}/{0}" : "{0}";
		for (int i = 0; i + 2 < tris.Length; i += 3)
			sb.Append("f ").Append(string.Format(fmt, tris[i] + 1)).Append(' ').Append(string.Format(fmt, tris[i + 2] + 1)).Append(' ').Append(string.Format(fmt, tris[i + 1] + 1)).Append('\n');
		File.WriteAllText(filename, sb.ToString());
	}
}
