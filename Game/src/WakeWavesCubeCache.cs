/*
 * Builds one mesh that holds up to a fixed number of box-shaped columns and fills it again on each
 * pass. Init must run first: it sizes the vertex, color, uv and triangle arrays for maxCount
 * boxes, at 8 vertices and 36 indices each, and it fixes the uvs and triangles once. Each AddOne
 * call writes the next box's vertices and colors. Bake moves unused slots to the origin, pushes
 * the arrays into the mesh and resets the count, so the next pass starts again at slot zero. Clear
 * empties the mesh but keeps the count.
 */
using UnityEngine;
	
public class WakeWavesCubeCache
{
	bool usingNormals = false;
	int numCubes;
	public Mesh mesh;
	int numVertices;
	Vector3[] vertices;
	int numIndices;
	int[] triangles;
	Vector2[] uvs;
	bool usingColors = true;
	Color[] colors;
	
	// working values...
	Vector3[] cubeVerts;
	int numCubesAdded = 0;
	
	// scaling the front waves...
	float frontScale = 1.0f;
	
    public void SetUsingNormals(bool bON) {
        usingNormals = bON;
    }

	public void Init(int maxCount) {
		numCubes = maxCount;
		
		mesh = new Mesh();
		
		cubeVerts = new Vector3[8];
		// Indices 0–3 are the top face and 4–7 the bottom face. In each face the first two sit at
		// z=1, with x scaled by frontScale, and the last two sit at z=0. AddOne replaces these y
		// values.
		cubeVerts[0] = new Vector3(frontScale * -0.5f, 0.0f, 1.0f);
		cubeVerts[1] = new Vector3(frontScale * 0.5f, 0.0f, 1.0f);
		cubeVerts[2] = new Vector3(-0.5f, 0.0f, 0.0f);
		cubeVerts[3] = new Vector3(0.5f, 0.0f, 0.0f);
		cubeVerts[4] = new Vector3(frontScale * -0.5f, -1.0f, 1.0f);
		cubeVerts[5] = new Vector3(frontScale * 0.5f, -1.0f, 1.0f);
		cubeVerts[6] = new Vector3(-0.5f, -1.0f, 0.0f);
		cubeVerts[7] = new Vector3(0.5f, -1.0f, 0.0f);
		
		numVertices = numCubes * 8;
		vertices = new Vector3[numVertices];
		if( usingColors ) {
			colors = new Color[numVertices];
			for( int i = 0; i < numVertices; ++i ) {
				colors[i] = Color.white;
				vertices[i] = new Vector3(1.0f, 3.4f, 6.8f);
			}
		}
		uvs = new Vector2[numVertices];
		int uvIndex = 0;
		for( int i = 0; i < numCubes; ++i ) {
			uvs[uvIndex] = new Vector2(0.0f, 1.0f);
			++uvIndex;
			uvs[uvIndex] = new Vector2(1.0f, 1.0f);
			++uvIndex;
			uvs[uvIndex] = new Vector2(0.0f, 1.0f);
			++uvIndex;
			uvs[uvIndex] = new Vector2(1.0f, 1.0f);
			++uvIndex;
			
			uvs[uvIndex] = new Vector2(0.0f, 0.0f);
			++uvIndex;
			uvs[uvIndex] = new Vector2(1.0f, 0.0f);
			++uvIndex;
			uvs[uvIndex] = new Vector2(0.0f, 0.0f);
			++uvIndex;
			uvs[uvIndex] = new Vector2(1.0f, 0.0f);
			++uvIndex;
		}
		
		// Six quads of 6 indices give 36 indices per box. For example, box 2 uses vertices 16–23
		// and triangle slots 72–107.
		numIndices = numCubes * 36;
		triangles = new int[numIndices];
		int triIndex, vertIndex;
		for( int i = 0; i < numCubes; ++i ) {
			triIndex = i * 36;
			vertIndex = i * 8;
			
			AddQuadIndices(vertIndex+0, vertIndex+1, vertIndex+2, vertIndex+3, triIndex+0);
			AddQuadIndices(vertIndex+1, vertIndex+0, vertIndex+5, vertIndex+4, triIndex+6);
			
			AddQuadIndices(vertIndex+3, vertIndex+1, vertIndex+7, vertIndex+5, triIndex+12);
			AddQuadIndices(vertIndex+2, vertIndex+3, vertIndex+6, vertIndex+7, triIndex+18);
			
			AddQuadIndices(vertIndex+0, vertIndex+2, vertIndex+4, vertIndex+6, triIndex+24);
			AddQuadIndices(vertIndex+5, vertIndex+4, vertIndex+7, vertIndex+6, triIndex+30);
		}
	}
	
	/// <summary>
	/// Splits the quad into triangles (0,1,2) and (1,3,2), which share the edge 1–2. The argument
	/// order sets the winding, and so which side faces out.
	/// </summary>
	void AddQuadIndices(int index0, int index1, int index2, int index3, int offset) {
		triangles[offset+0] = index0;
		triangles[offset+1] = index1;
		triangles[offset+2] = index2;
		
		triangles[offset+3] = index1;
		triangles[offset+4] = index3;
		triangles[offset+5] = index2;
	}
	
	public void AddOne(Vector3 pos, Quaternion rot, Vector3 scale, float topHeight, Color topColor, Color bottomColor) {
		AddOne(pos, rot, scale, topHeight, topColor, bottomColor, -0.1f);
	}

	/// <summary>
	/// Writes the box into slot numCubesAdded. Calls made after numCubes boxes are silently ignored
	/// until Bake resets the count.
	/// </summary>
	public void AddOne(Vector3 pos, Quaternion rot, Vector3 scale, float topHeight, Color topColor, Color bottomColor, float bottomHeightOffset) {
		if( numCubesAdded < numCubes ) {
			Vector3 vTemp;
			for( int i = 0; i < 8; ++i ) {
				vTemp = cubeVerts[i];
				vTemp.Scale(scale);
				// The top four vertices take topHeight outright instead of their scaled y. The
				// bottom four sit at y=0 only when the offset is exactly 0. Otherwise they sit at
				// topHeight plus the offset: for example, 1.5 with the default -0.1 gives 1.4, a
				// thin slab.
				if( i < 4 ) {
					vTemp.y = topHeight;
				} else {
					if(bottomHeightOffset == 0f){
						vTemp.y = 0f;
					}else{
						vTemp.y = topHeight + bottomHeightOffset;
					}
				}
				// The scale is applied first, then the rotation, then the translation.
				vertices[numCubesAdded * 8 + i] = pos + rot*vTemp;
			}
			if( usingColors ) {
				for( int i = 0; i < 4; ++i ) {
					colors[numCubesAdded * 8 + i] = topColor;
				}
				for( int i = 4; i < 8; ++i ) {
					colors[numCubesAdded * 8 + i] = bottomColor;
				}
			}
			++numCubesAdded;
		}
	}

	public void Clear() {
		mesh.Clear();
	}
	
	public void Bake() {
		mesh.Clear();
		
		// Every unused slot collapses to the origin, which gives zero-area triangles. Their colors
		// keep the values from earlier passes.
		while( numCubesAdded < numCubes ) {
			for( int i = 0; i < 8; ++i ) {
				vertices[numCubesAdded * 8 + i] = new Vector3(0.0f, 0.0f, 0.0f);
			}
			++numCubesAdded;
		}
		
		mesh.vertices = vertices;
		mesh.uv = uvs;
		if( usingColors ) {
			mesh.colors = colors;
		}
		mesh.triangles = triangles;
		
		if( usingNormals ) {
			mesh.RecalculateNormals();
		}
		
		// reset the count for the next pass...
		numCubesAdded = 0;
	}
	
}
