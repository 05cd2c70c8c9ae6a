/*
 * While enabled, copies a reference mesh onto this object's MeshFilter on each GameplayStart
 * message. It takes referenceSpriteCache's mesh when that is set and otherwise the shared mesh of
 * referenceMeshFilter.
 */
using UnityEngine;

public class MeshClone : MonoBehaviour {

	public MeshFilter referenceMeshFilter;
	public SpriteCache referenceSpriteCache;
	public bool copyMaterial = false;
	public bool forceRenderBefore = false;
	
	private MeshFilter myMeshFilter;

	
	// Use this for initialization
	void Start () 
	{
		
		
	}
	
	void OnEnable()
	{
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}
	
	void OnGameplayStart()
	{
		InitMesh();		
	}

	void InitMesh()
	{
		myMeshFilter = gameObject.GetComponent<MeshFilter>();
		
		if (referenceSpriteCache != null) 
			myMeshFilter.mesh = referenceSpriteCache.mesh;
		else
			myMeshFilter.mesh = referenceMeshFilter.sharedMesh;
			
		if (copyMaterial) {
			// referenceMeshFilter must be set whenever copyMaterial is on, even when the mesh came
			// from the sprite cache. A render queue one lower makes this object render before the
			// reference.
			renderer.material = referenceMeshFilter.renderer.material;
		    
			if (forceRenderBefore)
				renderer.material.renderQueue = referenceMeshFilter.renderer.material.renderQueue - 1;
			else
				renderer.material.renderQueue = referenceMeshFilter.renderer.material.renderQueue;
			
		}
	}
		
}
