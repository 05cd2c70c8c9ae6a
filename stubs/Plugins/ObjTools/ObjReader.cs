// Stand-in for the ObjReader plug-in: a component that reads Wavefront .obj text into a Mesh (vertices, uv, normals, triangles), x mirrored into the engine's left-handed space.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ObjReader : MonoBehaviour
{
	public static ObjReader instance;

	public Mesh ConvertString(string objText, string meshName)
	{
		List<Vector3> v = new List<Vector3>(), vn = new List<Vector3>();
		List<Vector2> vt = new List<Vector2>();
		List<Vector3> outV = new List<Vector3>(), outN = new List<Vector3>();
		List<Vector2> outT = new List<Vector2>();
		List<int> tris = new List<int>();
		Dictionary<string, int> seen = new Dictionary<string, int>();
		foreach (string raw in objText.Split('\n'))
		{
			string[] p = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0)
				continue;
			if (p[0] == "v")
				v.Add(new Vector3(-F(p[1]), F(p[2]), F(p[3])));
			else if (p[0] == "vn")
				vn.Add(new Vector3(-F(p[1]), F(p[2]), F(p[3])));
			else if (p[0] == "vt")
				vt.Add(new Vector2(F(p[1]), F(p[2])));
			else if (p[0] == "f")
			{
				int[] face = new int[p.Length - 1];
				for (int i = 1; i < p.Length; i++)
				{
					string[] ix = p[i].Split('/');
					int a = Index(ix[0], v.Count);
					int b = ix.Length > 1 && ix[1].Length > 0 ? Index(ix[1], vt.Count) : -1;
					int c = ix.Length > 2 && ix[2].Length > 0 ? Index(ix[2], vn.Count) : -1;
					string key = a + "/" + b + "/" + c;
					int k;
					if (!seen.TryGetValue(key, out k))
					{
						k = outV.Count;
						seen[key] = k;
						outV.Add(v[a]);
						outT.Add(b >= 0 ? vt[b] : Vector2.zero);
						outN.Add(c >= 0 ? vn[c] : Vector3.zero);
					}
					face[i - 1] = k;
				}
				// Fan triangles, wound the other way round because x is mirrored.
				for (int i = 1; i + 1 < face.Length; i++)
				{
					tris.Add(face[0]);
					tris.Add(face[i + 1]);
					tris.Add(face[i]);
				}
			}
		}
		Mesh mesh = new Mesh();
		mesh.name = meshName;
		mesh.vertices = outV.ToArray();
		if (vt.Count > 0)
			mesh.uv = outT.ToArray();
		mesh.triangles = tris.ToArray();
		if (vn.Count > 0)
			mesh.normals = outN.ToArray();
		else
			mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// OBJ indices count from 1; negative ones count back from the last element read so far.
	static int Index(string s, int count)
	{
		int i = int.Parse(s, CultureInfo.InvariantCulture);
		return i < 0 ? count + i : i - 1;
	}
}
