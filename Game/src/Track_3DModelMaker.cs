/*
 * Turns the highway's ring list into a closed mesh, writes it to an OBJ file, and hides its own
 * GameObject once gameplay starts. Each build method samples Highway.Instance.rings and gives
 * every kept ring a four-vertex cross-section. Its top edge follows the ring's position and
 * rotation, and its bottom edge is flattened to the lowest ring height. Neighbouring
 * cross-sections are stitched into quads, both ends are capped, and the mesh is assigned to this
 * object's MeshFilter before export. BuildModelWithBase also adds per-ring base vertices and two
 * center vertices that triangles fan to.
 */
using UnityEngine;


public class Track_3DModelMaker : MonoBehaviour {
	public Track_3DModelMaker() {}


	/// <summary>
	/// The listener is held only while enabled; deactivating the object in OnGameplayStart also
	/// runs OnDisable, which removes it.
	/// </summary>
	void OnEnable() {
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}

	void OnDisable() {
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}

	void OnGameplayStart() {
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Needs a MeshFilter on this object and at least one kept ring, since with none numIndices
	/// works out to -12 and the triangles allocation fails.
	/// </summary>
	void BuildModelFlat() {
		TrackServer.Node[] Rings = Highway.Instance.rings;
		
		// filter down
		var filteredRings = new System.Collections.Generic.List<TrackServer.Node>();
		for (int i = 0; i < Rings.Length; ++i) {
			// Keeps rings 0, 10, 20 and so on, so 95 rings give 10.
			if ( i%10 == 0 ) filteredRings.Add(Rings[i]);
		}
		Rings = filteredRings.ToArray();
		
		// figure out min/max
		Vector3 bMin = new Vector3(99999, 99999, 99999), bMax = new Vector3(-99999, -99999, -99999);
		for (int i = 0; i < Rings.Length; ++i) {
			bMin.x = Mathf.Min(bMin.x, Rings[i].pos.x);
			bMin.y = Mathf.Min(bMin.y, Rings[i].pos.y);
			bMin.z = Mathf.Min(bMin.z, Rings[i].pos.z);
			bMax.x = Mathf.Max(bMax.x, Rings[i].pos.x);
			bMax.y = Mathf.Max(bMax.y, Rings[i].pos.y);
			bMax.z = Mathf.Max(bMax.z, Rings[i].pos.z);
		}
		
		float minY = bMin.y;
		
		// create mesh
		Mesh newMesh = new Mesh();
		newMesh.Clear();

		
		int stride = 1; // from non-hero track, take every 1 rings
		bool doMethod2 = true;	// method 1 is per-ring, iterate lines. Method 2 is per-strip
		int ringsUsed = 0;	// this is important because if we're striding, the rings don't complete
							// come in sets of 100 rings. Might be 2 or 5 or anything
		if ( doMethod2 ) {
			ringsUsed = Rings.Length / stride;
		}

		
		// Only the first two offsets place vertices. The bottom pair copies those two with y
		// replaced, so the last two entries only make the count four per ring.
		Vector3[] ringOffsets = new Vector3[] {
			new Vector3(-200, 0, 0),
			new Vector3(200, 0, 0),
			new Vector3(200, -1, 0),
			new Vector3(-200, -1, 0)
		};
		
		int numVerticesPerRing = ringOffsets.Length;
		
		int totalNumberOfVertices = numVerticesPerRing * ringsUsed;
		if ( totalNumberOfVertices > 63500) {
			Debug.LogError("Couldn't save track, too many vertices");
		}
		
		bool closeLoop = true;	// finish the strips around, using first ring offsets
		// Four quads join each pair of neighbouring rings, three from the inner loop and one from
		// closeLoop. So 10 rings give 36 quads, 216 indices, and 228 with the caps.
		int numQuads = (ringsUsed-1) * (ringOffsets.Length - (closeLoop ? 0 : 1));
		int numIndices = numQuads * 6;
		Vector3[] vertices = new Vector3[totalNumberOfVertices];

		////// build other bits of geom, then expand numIndices to match so they get included
		numIndices += 12;	// create beginning cap
		int[] triangles = new int[numIndices];
		
		
		// indicesindicesindicesindices
		int sideWidthCount = ringOffsets.Length;
		int ringWidthCount = sideWidthCount-1;
		int sideLoopWidthCount = sideWidthCount + (sideWidthCount-1);	// loop around, which isn't shared corner vertice
		
		int curRiOfs;
		int step = 1; // gap increment
		
		// bookend cap
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		
		triangles[3] = 0;
		triangles[4] = 2;
		triangles[5] = 3;
		
		// end cap
		triangles[6] = totalNumberOfVertices - 3;
		triangles[7] = totalNumberOfVertices - 4;
		triangles[8] = totalNumberOfVertices - 2;
		
		triangles[9] = totalNumberOfVertices - 2;
		triangles[10] = totalNumberOfVertices - 4;
		triangles[11] = totalNumberOfVertices - 1;
		
		int ii = 12;	// triangle index, after end cap

		for (int i = 0; i < ringsUsed-1; i += step) {
			curRiOfs = sideWidthCount*i;

			for (int j = 0; j < ringWidthCount; ++j) {
				// Each quad is two triangles over vertices j and j+1 of this ring and the next;
				// for i=0, j=0 this gives 0,4,5 and 0,5,1.
				triangles[ii++] = j + curRiOfs;
				triangles[ii++] = j + curRiOfs + sideWidthCount;
				triangles[ii++] = j + curRiOfs + sideWidthCount + 1;

				triangles[ii++] = j + curRiOfs;
				triangles[ii++] = j + curRiOfs + sideWidthCount + 1;
				triangles[ii++] = j + curRiOfs + 1;
			}
			
			if ( closeLoop ) {
				// sideLoopWidthCount is 7, so this quad spans vertex 3 back to vertex 0 of both
				// rings, the side the j loop never reaches.
				triangles[ii++] = curRiOfs + ringWidthCount;
				triangles[ii++] = curRiOfs + sideLoopWidthCount;
				triangles[ii++] = curRiOfs + sideWidthCount;
				
				triangles[ii++] = curRiOfs + ringWidthCount;
				triangles[ii++] = curRiOfs + sideWidthCount;
				triangles[ii++] = curRiOfs;
			}
		}
		
		// begin work
		
		Vector3 tmp;

		int riI = 0;
		int riIEnd = Rings.Length;
		
		Vector3 scale = new Vector3(0.0025f, 0.0025f, 0.0025f);
		float yDrop = 2.5f;

		int curInd = 0;

		Vector3 v = Vector3.zero; // edges; newpos
			
		TrackServer.Node rn;

		Color color = new Color(1.0f,0,0, 1);
		Color endColor = new Color(1.0f,0,0, 1);
		Vector3 rpos;
		
		// setup
		for (riI = ~~riI; riI < riIEnd; riI += stride ) {
			rn = Rings[riI];
			rpos = Rings[riI].pos;
			color = rn.color;
			Vector3 comparer = Vector3.zero;
			Vector3 extremes = Vector3.zero;	//x - only used for flat setting
			Vector3 bottomExtremes = Vector3.zero;
			// Cases 0 and 1 are the rotated left and right top corners. Cases 2 and 3 copy right
			// and left with y set to minY, keeping the vertex order the triangle code assumes.
			for ( int j = 0; j < ringOffsets.Length; ++j ) {
				switch (j) {
					case 0:
						tmp = ringOffsets[j];
						tmp = rn.rot * tmp;
						tmp += rpos;
						comparer = tmp;
						v = tmp;
						break;
					case 1:
						extremes = ringOffsets[j];
						extremes = rn.rot * extremes;
						extremes += rpos;
						v = extremes;
						break;
					case 2:
						v = extremes;
						v.y = minY; // flat3
						break;
					case 3:
						v = comparer;
						v.y = minY; // flat3
						break;
				}
				// With minY 100, a bottom vertex ends at y 0.25 - 2.5 = -2.25.
				v.Scale(scale);
				if ( j > 1 ) {
					v.y -= yDrop;
				}

				if ( j == 3 ) {
					bottomExtremes = v;
				}
				// Keeps writes inside the array when the stride visits more rings than ringsUsed
				// counted; stride 3 over 10 rings visits 4 while ringsUsed is 3.
				if ( curInd < vertices.Length) {
					vertices[curInd] = v;
				}
				curInd++;
			}

			bottomExtremes.y += yDrop;
		}
		
		// Vertices are set before triangles because Unity rejects triangle indices beyond the
		// current vertex count.
		newMesh.vertices = vertices;
		newMesh.triangles = triangles;
		newMesh.RecalculateBounds();
		newMesh.RecalculateNormals();

		MeshFilter filter = gameObject.GetComponent<MeshFilter>();
		filter.mesh = newMesh;

		ObjExporter.MeshToFile(filter, "trackModel3D.obj");
	}
	

	/// <summary>
	/// Builds the same strip as BuildModelFlat, but from every 50th ring, with offsets of ±100 and
	/// scale 0.01, and adds a closed underside.
	/// </summary>
	void BuildModelWithBase() {
		TrackServer.Node[] Rings = Highway.Instance.rings;
		
		// filter down
		var filteredRings = new System.Collections.Generic.List<TrackServer.Node>();
		for (int i = 0; i < Rings.Length; ++i) {
			if ( i%50 == 0 ) filteredRings.Add(Rings[i]);
		}
		Rings = filteredRings.ToArray();
		
		// figure out min/max
		Vector3 bMin = new Vector3(99999, 99999, 99999), bMax = new Vector3(-99999, -99999, -99999);
		for (int i = 0; i < Rings.Length; ++i) {
			bMin.x = Mathf.Min(bMin.x, Rings[i].pos.x);
			bMin.y = Mathf.Min(bMin.y, Rings[i].pos.y);
			bMin.z = Mathf.Min(bMin.z, Rings[i].pos.z);
			bMax.x = Mathf.Max(bMax.x, Rings[i].pos.x);
			bMax.y = Mathf.Max(bMax.y, Rings[i].pos.y);
			bMax.z = Mathf.Max(bMax.z, Rings[i].pos.z);
		}
		
		float minY = bMin.y;
		
		// create mesh
		Mesh newMesh = new Mesh();
		newMesh.Clear();

		int stride = 1; // from non-hero track, take every 1 rings
		bool doMethod2 = true;	// method 1 is per-ring, iterate lines. Method 2 is per-strip
		int ringsUsed = 0;	// this is important because if we're striding, the rings don't complete
		// come in sets of 100 rings. Might be 2 or 5 or anything
		if ( doMethod2 ) {
			ringsUsed = Rings.Length / stride;
		}

		
		Vector3[] ringOffsets = new Vector3[] {
			new Vector3(-100, 0, 0),
			new Vector3(100, 0, 0),
			new Vector3(100, -1, 0),
			new Vector3(-100, -1, 0)
		};
		
		int numVerticesPerRing = ringOffsets.Length;
		
		// For R kept rings, strip vertices are 0 to 4R-1, base vertices 4R to 5R-1, baseMidIndex
		// 5R and baseTopIndex 5R+1. R = 10 gives 52 vertices.
		int totalNumberOfVertices = numVerticesPerRing * ringsUsed;
		int totalNumberOfQuadVertices = totalNumberOfVertices;
		
		int numQuadRingsUsed = ringsUsed;
		int doublenumQuadRingsUsed = 2;
		numQuadRingsUsed += doublenumQuadRingsUsed;
		
		totalNumberOfVertices += numQuadRingsUsed;
		
		if ( totalNumberOfVertices > 63500) {
			Debug.LogError("Couldn't save track, too many vertices");
		}
		
		bool closeLoop = true;	// finish the strips around, using first ring offsets
		
		// strip quads indices
		int numQuads = (ringsUsed-1) * (ringOffsets.Length - (closeLoop ? 0 : 1));
		int numIndices = numQuads * 6;
		Vector3[] vertices = new Vector3[totalNumberOfVertices];
		
		////// build other bits of geom, then expand numIndices to match so they get included
		numIndices += 12;	// create beginning cap
		// Covers the two fan loops below, one triangle per ring gap in each.
		numIndices += (ringsUsed-1) * 2 * 3;	// 2 tris per next quad face
		numIndices += 12;	// nextpos/end quad caps back on bottom
		int[] triangles = new int[numIndices];
		
		
		// indicesindicesindicesindices
		int sideWidthCount = ringOffsets.Length;
		int ringWidthCount = sideWidthCount-1;
		int sideLoopWidthCount = sideWidthCount + (sideWidthCount-1);	// loop around, which isn't shared corner vertice
		
		int curRiOfs;
		int step = 1; // gap increment
		
		// bookend cap
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		
		triangles[3] = 0;
		triangles[4] = 2;
		triangles[5] = 3;
		
		// end cap
		triangles[0 + 6] = totalNumberOfVertices - numQuadRingsUsed - 3;
		triangles[1 + 6] = totalNumberOfVertices - numQuadRingsUsed - 4;
		triangles[2 + 6] = totalNumberOfVertices - numQuadRingsUsed - 2;
		
		triangles[3 + 6] = totalNumberOfVertices - numQuadRingsUsed - 2;
		triangles[4 + 6] = totalNumberOfVertices - numQuadRingsUsed - 4;
		triangles[5 + 6] = totalNumberOfVertices - numQuadRingsUsed - 1;
		
		int ii = 12;
		
		for (int i = 0; i < ringsUsed-1; i += step) {
			curRiOfs = sideWidthCount*i;
			for (int j = 0; j < ringWidthCount; ++j) {
				triangles[ii++] = j + curRiOfs;
				triangles[ii++] = j + curRiOfs + sideWidthCount;
				triangles[ii++] = j + curRiOfs + sideWidthCount + 1;
				
				triangles[ii++] = j + curRiOfs;
				triangles[ii++] = j + curRiOfs + sideWidthCount + 1;
				triangles[ii++] = j + curRiOfs + 1;
			}

			if ( closeLoop ) {
				triangles[ii++] = curRiOfs + ringWidthCount;
				triangles[ii++] = curRiOfs + sideLoopWidthCount;
				triangles[ii++] = curRiOfs + sideWidthCount;

				triangles[ii++] = curRiOfs + ringWidthCount;
				triangles[ii++] = curRiOfs + sideWidthCount;
				triangles[ii++] = curRiOfs;
			}
		}
		
		// next quad face
		int baseTopIndex = totalNumberOfVertices - 1;
		int baseMidIndex = totalNumberOfVertices - 2;
		int lastStripVertex = totalNumberOfQuadVertices - 1;
		int curOffset = 0;
		for (int i = 0; i < ringsUsed-1; i += step) {
			curOffset = totalNumberOfQuadVertices + i;
			
			// Fans each pair of neighbouring base vertices to baseTopIndex.
			triangles[ii++] = curOffset + 1;
			triangles[ii++] = curOffset;
			triangles[ii++] = baseTopIndex;
		}
		
		// quad side faces
		for (int i = 0; i < ringsUsed-1; i += step) {
			curRiOfs = sideWidthCount*i;
			
			// Fans vertex 3 of each ring and of the next ring to baseMidIndex.
			triangles[ii++] = curRiOfs + 3;
			triangles[ii++] = curRiOfs + 3 + sideWidthCount;
			triangles[ii++] = baseMidIndex;
		}
		
		// close quad
		triangles[ii++] = totalNumberOfQuadVertices;
		triangles[ii++] = 3;
		triangles[ii++] = baseTopIndex;
		
		triangles[ii++] = baseTopIndex;
		triangles[ii++] = 3;
		triangles[ii++] = baseMidIndex;
		
		triangles[ii++] = baseTopIndex;
		triangles[ii++] = baseMidIndex;
		triangles[ii++] = totalNumberOfQuadVertices + ringsUsed - 1;
		
		triangles[ii++] = totalNumberOfQuadVertices + ringsUsed - 1;
		triangles[ii++] = baseMidIndex;
		triangles[ii++] = lastStripVertex;
		
		// begin work
		
		Vector3 tmp;

		int riI = 0;
		int riIEnd = Rings.Length;
		
		Vector3 scale = new Vector3(0.01f, 0.01f, 0.01f);
		float yDrop = 2.5f;

		int curInd = 0;
		int quadInd = totalNumberOfQuadVertices;
		Vector3 v = Vector3.zero;
		TrackServer.Node rn;

		Color color = new Color(1.0f,0,0, 1);
		Color endColor = new Color(1.0f,0,0, 1);
		Vector3 rpos;
		
		// setup
		for (riI = ~~riI; riI < riIEnd; riI += stride ) {
			rn = Rings[riI];
			rpos = Rings[riI].pos;
			color = rn.color;
			Vector3 comparer = Vector3.zero;
			Vector3 extremes = Vector3.zero;	//x
			Vector3 bottomExtremes = Vector3.zero;
			for ( int j = 0; j < ringOffsets.Length; ++j ) {
				switch (j) {
				case 0:
					tmp = ringOffsets[j];
					tmp = rn.rot * tmp;
					tmp += rpos;
					comparer = tmp;
					v = tmp;
					break;
				case 1:
					extremes = ringOffsets[j];
					extremes = rn.rot * extremes;
					extremes += rpos;
					v = extremes;
					break;
				case 2:
					v = extremes;
					v.y = minY; // flat3
					break;
				case 3:
					v = comparer;
					v.y = minY; // flat3
					break;
				}
				v.Scale(scale);
				if ( j > 1 ) {
					v.y -= yDrop;
				}

				if ( j == 3 ) {
					bottomExtremes = v;
				}
				if ( curInd < vertices.Length) {
					vertices[curInd] = v;
				}
				curInd++;
			}

			bottomExtremes.y += yDrop;
			// Adding yDrop back puts every base vertex at minY * 0.01: with minY 100, vertex 3
			// sits at -1.5 and its base vertex at 1.0.
			vertices[quadInd++] = bottomExtremes;
		}
		
		// vertices[2] is the first ring's bottom right and lastStripVertex the last ring's bottom
		// left, both at the dropped height. So baseMid sits halfway between them at that height,
		// and baseTop, yDrop above, is level with the base vertices.
		Vector3 midL = vertices[2];
		Vector3 endR = vertices[lastStripVertex];
		
		Vector3 newMidPoint = midL + 0.5f * (endR - midL);

		vertices[baseMidIndex] = newMidPoint;
		Vector3 offset = newMidPoint + new Vector3(0,1*yDrop, 0);
		vertices[baseTopIndex] = offset;
		
		newMesh.vertices = vertices;
		newMesh.triangles = triangles;
		newMesh.RecalculateBounds();
		newMesh.RecalculateNormals();

		MeshFilter filter = gameObject.GetComponent<MeshFilter>();
		filter.mesh = newMesh;

		ObjExporter.MeshToFile(filter, "trackModel3D.obj");
	}
}
