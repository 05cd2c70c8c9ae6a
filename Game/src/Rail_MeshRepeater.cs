/*
 * Deforms a copy of a source mesh along a run of track rings: each source vertex's Z position
 * chooses where it sits between a ring and the next, and its X and Y are rotated into a blend of
 * those two ring frames. Rings arrive with the HighwayBuilt message. GameplayStart triggers Build,
 * which allocates ringSpan copies of the source triangles and UVs once. Rebuild then rewrites only
 * vertex positions and colors around the playhead, every updateIntervalSeconds. Start must run
 * before Build, since Build uses the scale and offset Start captures.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class Rail_MeshRepeater : MonoBehaviour {
	public Mesh mirrorMesh;
	public float updateIntervalSeconds = 5.0f;
	/// <summary>
	/// Number of mesh copies allocated, and also the most rings Rebuild lays down, since its window
	/// is capped at ringSpan steps of ringSpacing.
	/// </summary>
	public int ringSpan = 100;
	public int ringSpacing = 1;		
	public int startRingOffset = -2;
	public bool useGuardrailHeights;
	public bool useNormals;
	
	private TrackServer.Node[] rings;
	
	private Mesh mesh;			
	private Vector3[] vertices;
	private int[] triangles;
	private Color[] colors;
	private Vector2[] uvs;
	
	private float[] mirrorMeshVertLerpWeights;
	private float minZ;
	private float maxZ;
	private Vector3[] mirrorMeshVerts;
	private int verticesPerNode;
	
	private Vector3 vOffset;
	private Vector3 vScale;
	private Transform transform;
	private void Awake () {
		transform = this.gameObject.transform;
	}
	// Use this for initialization
	private void Start () {
		// The transform's local scale and position are kept so Build can bake them into the X and
		// Y of the source vertices. The transform is then reset so vertices, which are written at
		// ring positions, are not moved a second time.
		vScale = transform.localScale;
		vOffset = transform.localPosition;
		
		transform.localPosition = new Vector3( 0f, 0f, 0f );
		transform.rotation = Quaternion.identity;
		transform.localScale = new Vector3(1f, 1f, 1f);
	}
	
	private void OnEnable() {
		Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt", OnHighwayBuilt);
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}
	private void OnDisable() {
		Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt", OnHighwayBuilt);
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		this.CancelInvoke();
	}
	
	private void OnHighwayBuilt(TrackServer.Node[] rings) {
		this.rings = rings;
	}
	
	private void OnGameplayStart() {
		Build();
		this.CancelInvoke();
		// CancelInvoke first so a repeated GameplayStart does not stack a second timer; Build
		// already ran Rebuild once, so the first timed rebuild comes a full interval later.
		InvokeRepeating("TimedUpdate", updateIntervalSeconds, updateIntervalSeconds);
	}
	
	private void TimedUpdate() {
		Rebuild();
	}
	
	private void Build() {
		mesh = new Mesh();
		int n = mirrorMesh.vertexCount * ringSpan;
		int m = mirrorMesh.triangles.Length * ringSpan;
		vertices = new Vector3[ n ];
		colors = new Color[ n ];
		triangles = new int[ m ];
		
		this.GetComponent<MeshFilter>().mesh = mesh;
		
		int i;
		int triangleKnotsPerRing = mirrorMesh.triangles.Length;
		int triKnotsBase;
		int vertsBase;
		verticesPerNode = mirrorMesh.vertexCount;
		
		mirrorMeshVertLerpWeights = new float[verticesPerNode];
		mirrorMesh.RecalculateBounds();
		minZ = mirrorMesh.bounds.min.z;
		maxZ = mirrorMesh.bounds.max.z;
		float totalZ = maxZ - minZ;
		
		mirrorMeshVerts = (Vector3[])mirrorMesh.vertices.Clone();
		for (i=0;i<verticesPerNode;i++) {
			// Normalizes Z to 0..1 across the source mesh bounds: with minZ -1 and maxZ 1, a
			// vertex at z 0 gets 0.5 and is placed halfway between a ring and the next. Z itself
			// is not kept; it only drives this weight.
			mirrorMeshVertLerpWeights[i] = (-minZ + mirrorMeshVerts[i].z) / totalZ;
			
			mirrorMeshVerts[i].x *= vScale.x;
			mirrorMeshVerts[i].y *= vScale.y;
			
			mirrorMeshVerts[i].x += vOffset.x;
			mirrorMeshVerts[i].y += vOffset.y;
		}
		
		
		for (int ring=0;ring<ringSpan;ring++) {
			triKnotsBase = ring * triangleKnotsPerRing;
			vertsBase = ring * verticesPerNode;
			for (i=0;i<triangleKnotsPerRing;i++) {
				// Each copy reuses the source index list shifted by its own vertex block: with 24
				// vertices per copy, copy 2 indexes from 48.
				triangles[triKnotsBase + i] = vertsBase + mirrorMesh.triangles[i];
			}
		}
		
		// uvs
		uvs = new Vector2[ n ];
		for (int ring=0;ring<ringSpan;ring++) {
			vertsBase = ring * verticesPerNode;
			
			for (int v=0;v<verticesPerNode;v++) {
				uvs[vertsBase+v] = mirrorMesh.uv[v];
			}
		}
		
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		
		if (useNormals) {
			mesh.RecalculateNormals();
		}
		
		Rebuild();
	}
	
	private void Rebuild() {
		// The window starts startRingOffset rings from the playhead, clamped at 0. endKnot stops
		// two short of the end because each step also reads rings[i+1].
		int startKnot = Mathf.Max( 0, SongSync.Playhead.iCurrentRing + startRingOffset );
		int endKnot = Mathf.Min( rings.Length, startKnot + ringSpan*ringSpacing );
		endKnot = Mathf.Min( endKnot, rings.Length - 2 );
		
		TrackServer.Node ring;
		TrackServer.Node nextRing;
		
		int vert = 0;
		
		Vector3 ringPos;
		Vector3 nextRingPos;
		Quaternion ringRot;
		Quaternion nextRingRot;
		Quaternion lerpedRingRot;
		Vector3 newVert;
		Vector3 lerpedRingPos;
		Color c = new Color(1f, 1f, 1f);
		
		for (int i=startKnot; i<endKnot; i+=ringSpacing) {
			ring = rings[i];
			nextRing = rings[i+1];
			
			ringPos = rings[i].pos;
			nextRingPos = rings[i+1].pos;
			
			ringRot = ring.rot;
			nextRingRot = nextRing.rot;
			
			if (useGuardrailHeights) {
				ringPos.y = ring.guardrailHeight;
				nextRingPos.y = nextRing.guardrailHeight;
			}
			for (int v=0;v<verticesPerNode;v++) {
				// Position and rotation are both blended by the vertex's Z weight, so each copy
				// bends smoothly from one ring frame into the next.
				lerpedRingPos = Vector3.Lerp( ringPos, nextRingPos, mirrorMeshVertLerpWeights[v] );
				
				lerpedRingRot = Quaternion.Lerp(ringRot, nextRingRot, mirrorMeshVertLerpWeights[v]);
				
				newVert.z = 0f;
				newVert.x = mirrorMeshVerts[v].x;
				newVert.y = mirrorMeshVerts[v].y;
				
				newVert = lerpedRingRot * newVert;
				vertices[vert] = newVert + lerpedRingPos;
				
				colors[vert] = c;
				
				vert++;
			}
		}
		
		// give unused verts same value as the last one
		newVert = vert > 0 ? vertices[vert-1] : rings[rings.Length-1].pos;
		for (;vert<vertices.Length;vert++) {
			vertices[vert] = newVert;
		}
		
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.uv = uvs;
		if (useNormals) {
			mesh.RecalculateNormals();
		}
		mesh.RecalculateBounds();
	}
}
