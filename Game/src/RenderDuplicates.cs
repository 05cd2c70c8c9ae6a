/*
 * Draws a second copy of every mesh on this object, or on it and its children when recursive is
 * set. Each frame it draws them through Graphics.DrawMesh on duplicatesLayer, using a copied
 * material switched to duplicatesShader. Start runs Init unless manuallyInitialized is set; in
 * that case Init must be called elsewhere before anything is drawn. Init can also switch the
 * originals to overwriteOriginalsShader.
 */
using UnityEngine;

public class RenderDuplicates : MonoBehaviour {
	public Shader duplicatesShader;
	public bool recursive = true;
	public int duplicatesLayer;
	public Shader overwriteOriginalsShader;
	
	public bool manuallyInitialized;
	
	GameObject[] GOs;
	MeshFilter[] meshFilters;
	Material[] mats;
	
	// Use this for initialization
	void Start () {
		if (manuallyInitialized == false) {
			Init();
		}
	}
	
	public void Init() {
		MeshRenderer[] r;
		
		if (!recursive) {
			r = this.gameObject.GetComponents<MeshRenderer>();
		}
		else {
			r = this.gameObject.GetComponentsInChildren<MeshRenderer>();
		}
		
		
		
		GOs = new GameObject[r.Length];
		meshFilters = new MeshFilter[r.Length];
		mats = new Material[r.Length];
		
		for (int i=0;i<r.Length;i++) {
			GOs[i] = r[i].gameObject;
			meshFilters[i] = GOs[i].GetComponent<MeshFilter>();
			mats[i] = new Material(r[i].material);
			mats[i].shader = duplicatesShader;
			
			if (overwriteOriginalsShader != null) {
				r[i].material.shader = overwriteOriginalsShader;
			}
		}	
	}
	
	// Update is called once per frame
	void Update () {
		if (GOs == null) return;
		if (meshFilters == null) return;
		
		for (int i=0;i<GOs.Length;i++) {
			// The full local-to-world matrix is used, so a scaled parent is reflected in the copy.
			Matrix4x4 m = GOs[i].transform.localToWorldMatrix;
			Graphics.DrawMesh(meshFilters[i].mesh, m, mats[i], duplicatesLayer);
		}
	}
}
