/*
 * Each frame, fills the cube cache with maxCount white cubes scaled 3 at random points in a box
 * from -100 to 100 per axis, then bakes it.
 */
using UnityEngine;

public class CubeDancingBorg : MonoBehaviour {

	public CubeCache cubeCache;

	public int maxCount = 10000;
	
	// Use this for initialization
	void Start () {
		// Start runs before the first Update, so the cache is sized before any AddOne call.
		cubeCache.Init(maxCount);
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 position;

		for(int i = 0; i < maxCount; i++)
		{
			position.x = Random.Range(-100.0f, 100.0f);
			position.y = Random.Range(-100.0f, 100.0f);
			position.z = Random.Range(-100.0f, 100.0f);

			cubeCache.AddOne(
				position,
				Quaternion.identity,
				new Vector3(3.0f, 3.0f, 3.0f),
				0.0f,
				Color.white, Color.white);
		}

		cubeCache.Bake();
	}
}
