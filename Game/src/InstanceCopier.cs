/*
 * On Start, spawns numCopies clones of copyTarget, each placed at a random world position within
 * ±maxOffset per axis around the origin.
 */
using UnityEngine;

public class InstanceCopier : MonoBehaviour {

	public GameObject copyTarget;
	public Vector3 maxOffset;
	public int numCopies = 20;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < numCopies; i++) {
			GameObject newObj = (GameObject)Instantiate(copyTarget);
			Vector3 offset = new Vector3();
			offset.x = maxOffset.x * Random.Range(-1f, 1f);
			offset.y = maxOffset.y * Random.Range(-1f, 1f);
			offset.z = maxOffset.z * Random.Range(-1f, 1f);
			newObj.transform.position = offset;
			
		}
	}
}
