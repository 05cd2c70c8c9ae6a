/*
 * Builds one mesh out of many quads. Init sizes fixed vertex, UV, color and index arrays for a
 * maximum sprite count, each AddOne writes one quad's corners into the next slot, and Bake copies
 * the arrays into the mesh. The first AddOne after a Bake clears the mesh and starts again from
 * slot zero, so a frame is drawn by calling AddOne for every sprite and then Bake once. The arrays
 * are reused across bakes and keep the size set by Init.
 */
using UnityEngine;

// this is based on MeshLib.GenerateQuadMesh() but modified to be rotatable and support textures
// also, includes batching, so you can add tons of quads and then just call Bake() once to create a single mesh with lotsa quads
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SpriteCache : MonoBehaviour
{
	public bool usingColors = true;
	public bool usingNormals = false;
	public bool usingTextureAtlas = false;
	
	private int numSprites;
	private bool bAddingSprites;
	
	public Mesh mesh;
	int numVertices;
	Vector3[] vertices;
	int numIndices;
	int[] triangles;
	Vector2[] uvs;
	Color[] colors;
	
	Vector3[] quadVerts;
	
	int numSpritesAdded;
	
	bool bInitialized = false;
	
	Vector2[] atlasTLs;
	Vector2[] atlasBRs;
	public enum TextureQuadrants { TL, TR, BL, BR };
	
	/// <summary>
	/// Must run before any AddOne; calling it again replaces the mesh and all arrays.
	/// </summary>
	public void Init (int maxCount)
	{
		atlasTLs = new Vector2[4];
		atlasBRs = new Vector2[4];
		// Each quadrant entry holds the top-left and bottom-right UV of one quarter of the
		// texture, with v = 1 at the top.
		atlasTLs[(int)TextureQuadrants.TL] = new Vector2(0, 1.0f);
		atlasBRs[(int)TextureQuadrants.TL] = new Vector2(0.5f, 0.5f);
		atlasTLs[(int)TextureQuadrants.TR] = new Vector2(0.5f, 1.0f);
		atlasBRs[(int)TextureQuadrants.TR] = new Vector2(1.0f, 0.5f);
		atlasTLs[(int)TextureQuadrants.BL] = new Vector2(0, 0.5f);
		atlasBRs[(int)TextureQuadrants.BL] = new Vector2(0.5f, 0);
		atlasTLs[(int)TextureQuadrants.BR] = new Vector2(0.5f, 0.5f);
		atlasBRs[(int)TextureQuadrants.BR] = new Vector2(1f, 0);
		numSprites = maxCount;
		mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;
		quadVerts = new Vector3[4];
		// Corners span -1 to 1, so scale acts as a half-size: scale (2, 1, 1) gives a quad 4 wide
		// and 2 tall. The order is top-left, top-right, bottom-left, bottom-right.
		quadVerts[0] = new Vector3(-1f,  1f, 0);
		quadVerts[1] = new Vector3( 1f, 1f, 0);
		quadVerts[2] = new Vector3(-1f, -1f, 0);
		quadVerts[3] = new Vector3( 1f,  -1f, 0);
		numVertices = numSprites*4;
		if ( usingColors ) {
			colors = new Color[numVertices];
			for (int i=0; i<numVertices; ++i) {
				colors[i] = Color.white;
			}
		}
		vertices = new Vector3[numVertices];
		uvs = new Vector2[numVertices];
		int uvCount = 0;
		// Default UVs map the whole texture onto every quad and stay in place unless
		// usingTextureAtlas overwrites them in AddOne.
		for (int i=0; i<numSprites; ++i) {
			uvs[uvCount++] = new Vector2(0f,1f);
			uvs[uvCount++] = new Vector2(1f,1f);
			uvs[uvCount++] = new Vector2(0f,0f);
			uvs[uvCount++] = new Vector2(1f,0f);
		}
		numIndices = numSprites*6;
		triangles = new int[numIndices];
		for (int i=0; i<numSprites; ++i) {
			// Each quad gets two triangles, using corners (0,1,2) and (2,1,3); sprite 2, for
			// example, uses vertices 8 to 11 and indices 12 to 17.
			triangles[i*6]   = i*4;
			triangles[i*6+1] = i*4+1;
			triangles[i*6+2] = i*4+2;
			triangles[i*6+3] = i*4+2;
			triangles[i*6+4] = i*4+1;
			triangles[i*6+5] = i*4+3;			
		}
		bInitialized = true;
	}
		
	public void AddOne(Vector3 pos, Quaternion rot, Vector3 scale, Color color)
	{
		AddOne(pos, rot, scale, color, Vector2.zero, Vector2.zero);
	}
	
	public void AddOne(Vector3 pos, Quaternion rot, Vector3 scale, Vector2 uvTopLeft, Vector2 uvBottomRight)
	{
		AddOne(pos, rot, scale, Color.white, uvTopLeft, uvBottomRight);
	}
	
	public void AddOne(Vector3 pos, Quaternion rot, Vector3 scale)
	{
		AddOne(pos, rot, scale, Color.white, Vector2.zero, Vector2.zero);
	}
	
	public void AddOne(Vector3 pos, Quaternion rot, Vector3 scale, Color color, TextureQuadrants quadrant)
	{
		AddOne(pos, rot, scale, color, atlasTLs[(int)quadrant], atlasBRs[(int)quadrant]);
	}
	
	public void AddOne(Vector3 pos, Quaternion rot, Vector3 scale, Color color, Vector2 uvTopLeft, Vector2 uvBottomRight)
	{
		if ( !bAddingSprites ) {
			mesh.Clear();
			numSpritesAdded = 0;
			bAddingSprites = true;
			if ( !bInitialized ) {
				Debug.LogError("SpriteCache: Must call Init() before use!");
				return;
			}
		}
		// Sprites beyond the count given to Init are dropped without notice.
		if ( numSpritesAdded < numSprites ) {
			for (int i=0; i<4; ++i) {
				Vector3 quadVert = quadVerts[i];
				quadVert.Scale(scale);
				// Each corner is scaled, then rotated, then offset by pos, all in the mesh's local
				// space.
				vertices[numSpritesAdded*4+i] = pos + rot * quadVert;
			}
			if ( usingColors ) {
				for (int i=0; i<4; ++i) {
					colors[numSpritesAdded*4+i] = color;
				}
			}
			// Atlas UVs apply only when usingTextureAtlas is set; otherwise the uv arguments are
			// ignored.
			if ( usingTextureAtlas ) {
				int baseIndex = numSpritesAdded*4;
				uvs[baseIndex] = new Vector2(uvTopLeft.x, uvTopLeft.y);
				uvs[baseIndex+1] = new Vector2(uvBottomRight.x,uvTopLeft.y);
				uvs[baseIndex+2] = new Vector2(uvTopLeft.x, uvBottomRight.y);
				uvs[baseIndex+3] = new Vector2(uvBottomRight.x, uvBottomRight.y);
			}
			numSpritesAdded ++;
		}
	}
	
	/// <summary>
	/// Empties the mesh but keeps the batch state, so a batch in progress can still be baked.
	/// </summary>
	public void Clear()
	{
		mesh.Clear();
	}
	
	public void Bake()
	{
		if ( bAddingSprites ) {
			while ( numSpritesAdded < numSprites ) {
				// add dummy verts (0,0,0) if we didnt fill out the whole mesh
				// the alternative is to re-create the mesh to a good size, but we dont want to make new meshes every frame
				for (int i=0; i<4; ++i) {
					vertices[numSpritesAdded*4+i] = Vector3.zero;
				}	
				numSpritesAdded ++;
			}
			
			// Vertices are assigned before triangles so every index is in range when the mesh
			// checks them, since the mesh was cleared at the start of the batch.
			mesh.vertices = vertices;
			mesh.uv = uvs;
			if ( usingColors ) {
				mesh.colors = colors;
			}
			mesh.triangles = triangles;
			if ( usingNormals ) {
				mesh.RecalculateNormals();
			}
			// Further Bake calls do nothing until another AddOne starts a new batch.
			bAddingSprites = false;		
		}
	}

}
