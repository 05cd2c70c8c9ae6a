/*
 * Copies sourceGo's MeshFilter mesh onto this object's MeshFilter every 0.86 seconds. The polling
 * coroutine starts only when both filters exist and never exits by itself.
 */
using UnityEngine;
using System.Collections;

public class MeshReferencer : MonoBehaviour {

	public GameObject sourceGo;

	private MeshFilter sourceMeshfilter;
	private MeshFilter myMeshFilter;

	// Use this for initialization
	void Start () 
	{
		myMeshFilter = gameObject.GetComponent<MeshFilter>();
		sourceMeshfilter = sourceGo.GetComponent<MeshFilter>();
		
		if ((myMeshFilter != null) && (sourceMeshfilter != null))
		{
			StartCoroutine(ContinuallyGetSourceMesh());
		}
	}
	
	IEnumerator ContinuallyGetSourceMesh()
	{
		while(true)
		{
			myMeshFilter.mesh = sourceMeshfilter.mesh;
			yield return new WaitForSeconds(0.86f);
		}
	}
}
