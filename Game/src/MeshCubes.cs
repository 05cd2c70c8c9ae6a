/*
 * Builds one cube per vertex of sourceMesh in the attached CubeCache, each at that vertex's
 * position with no rotation and scaled by cubeScale. It then draws the combined mesh every frame
 * at this object's transform on layer 14.
 */
using UnityEngine;

[RequireComponent(typeof(CubeCache))]
public class MeshCubes : MonoBehaviour {

	// Use this for initialization
	
	public Mesh sourceMesh;
	public Material material;
	public Vector3 cubeScale;
	
	private Mesh mesh;
	private CubeCache cubeCache;
	
	void Start () 
	{
		cubeCache = gameObject.GetComponent<CubeCache>();
		
		BuildCubesOnMesh();
	}
	
	void BuildCubesOnMesh()
	{
		Vector3[] verts = sourceMesh.vertices;
		cubeCache.Init(verts.Length);
		
		for(int i=0; i<verts.Length; i++)
		{
			cubeCache.AddOne(new Vector3(verts[i].x, verts[i].y, verts[i].z), Quaternion.identity, cubeScale, 0f, Color.black, Color.white);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		Graphics.DrawMesh(cubeCache.GetMesh(), transform.position, transform.rotation, material, 14); 
	}
}
