/*
 * Makes a mesh of randomly joined vertices and moves every vertex to a new random point inside a
 * 10-unit cube every few seconds. Build creates the mesh once, with magenta colors, random indices
 * and zero UVs, and calls Rebuild. A coroutine then calls Rebuild again after each random 3 to 6
 * second delay.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class TestDynamicMesh : MonoBehaviour
{
	public bool useNormals = false;
	public bool useCollider = false;
	
	private int numVerts = 5000;
	private int numTriangles = 7000;
	MeshCollider meshCollider;
	
	Mesh mesh;
	Vector3[] vertices;
	int[] triangles;
	Color[] colors;
	Vector2[] uvs;
	int numQuads = 0;

	MeshFilter meshFilter; //required later
	static int lastRailUpdateFrame = 0;
	
	/// <summary>
	/// This field hides the inherited transform and is filled in Awake so that Start can use it.
	/// </summary>
	Transform transform;
	
	void Awake() {
		transform = gameObject.transform;
	}
	
	void Start()
	{
		Time.timeScale = 1;
		transform.rotation = Quaternion.identity;
		transform.localScale = new Vector3(1, 1, 1);
		Build();
	}
	
	void Build()
	{
		meshFilter = GetComponent<MeshFilter>();
		mesh = new Mesh();
		meshFilter.sharedMesh = mesh;

		mesh.MarkDynamic();
		// The coroutine starts before the arrays exist, which works because it yields one frame
		// before its first Rebuild.
		StartCoroutine(RebuildRegularly());

		vertices = new Vector3[numVerts];
		
		//set colors in advance
		colors = new Color[numVerts];
		for (int a = 0; a < numVerts; a++)
		{
			colors[a] = new Color(1, 0, 1, 1);
		}
		
		int numTrianglePoints = numTriangles * 3;
		triangles = new int[numTrianglePoints];
		for(int a = 0; a < numTrianglePoints; a++)
		{
			// Any index from 0 to numVerts-1 is valid, so triangles join arbitrary vertices.
			triangles[a] = Random.Range(0, numVerts); //turn off to see verts
		}
		
		uvs = new Vector2[numVerts];
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.colors = colors;
		
		mesh.triangles = triangles; //turn off to see verts
		mesh.uv = uvs;
		
		if (useNormals) { mesh.RecalculateNormals(); }
		
		Rebuild();
	}

	IEnumerator RebuildRegularly()
	{
		yield return null;

		while(true)
		{
			float nextDelay = Random.Range(3.0f, 6.0f);
			yield return new WaitForSeconds(nextDelay); //prefer to run mesh rebuilds after initial rail generation
			// The static frame marker is shared by all instances, so an instance waits while
			// another has already rebuilt on this frame.
			while(lastRailUpdateFrame == Time.frameCount)
			{
				yield return null;
				yield return null;
				yield return null;
			}
			lastRailUpdateFrame = Time.frameCount;
			Rebuild();
		}
	}
	
	void Rebuild()
	{
		for (int v = 0; v < numVerts; v++)
		{
			float boxX = Random.Range(-5.0f, 5.0f);
			float boxY = Random.Range(-5.0f, 5.0f);
			float boxZ = Random.Range(-5.0f, 5.0f);
			
			vertices[v] = new Vector3(
				boxX,
				boxY,
				boxZ
			);
		}
		
		mesh.vertices = vertices;
		mesh.colors = colors;
		
		//for better lighting
		if (useNormals) { mesh.RecalculateNormals(); }
		
		// The null check adds the collider only on the first rebuild.
		if (useCollider && meshCollider == null) { meshCollider = gameObject.AddComponent<MeshCollider>(); }
		
		// Infinite bounds stop the mesh from being culled wherever its vertices land.
		mesh.bounds = new Bounds(
			Vector3.zero,
			new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity)
		);
	}
}
