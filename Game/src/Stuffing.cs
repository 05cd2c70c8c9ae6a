/*
 * Scatters copies of stuffObject over this object's mesh when the scene starts. For each mesh
 * vertex it makes stuffingPerVertex children, each placed at the vertex in local space plus a
 * random offset of up to maxRandomOffset on every axis. For example, a mesh with 500 vertices and
 * stuffingPerVertex 2 yields 1000 children.
 */
using UnityEngine;

public class Stuffing : MonoBehaviour {
	public GameObject stuffObject;
	public float maxRandomOffset;
	public int stuffingPerVertex = 1;
	
	private int stuffingCount = 100;
	
	// Use this for initialization
	void Start () {
		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		Mesh mesh = meshFilter.mesh;
		stuffingCount = mesh.vertexCount;
		for (int i=0; i<mesh.vertexCount; ++i) {
			Vector3 meshVertex = new Vector3(mesh.vertices[i].x, mesh.vertices[i].y, mesh.vertices[i].z);
			for (int j=0; j<stuffingPerVertex; ++j) {
				GameObject stuffInstance = (GameObject)Instantiate(stuffObject);
				// Parenting first makes the local position below relative to this object, which
				// matches the space the mesh vertices are in.
				stuffInstance.transform.parent = transform;
				Vector3 randomOffset = new Vector3(UnityEngine.Random.Range(-maxRandomOffset, maxRandomOffset),
					UnityEngine.Random.Range(-maxRandomOffset, maxRandomOffset),
					UnityEngine.Random.Range(-maxRandomOffset, maxRandomOffset));	
				stuffInstance.transform.localPosition = randomOffset + meshVertex;
			}
		}
	}
}
