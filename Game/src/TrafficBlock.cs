using UnityEngine;


public class TrafficBlock : MonoBehaviour {
	public int trafficID;
	public float impactRing;
	public int type;
	public int lane;

	/// <summary>
	/// Lateral offset, changed while driving.
	/// </summary>
	public float strafe; //float x, z (updated while driving)

	// temporaries
	public int chainPost;		// traffic chain post block, from client
	public int chainPre;		// traffic chain next block, from client

	/// <summary>
	/// Flags are set during collision checks, so reset them when the block is reused.
	/// </summary>
	public bool bCollisionTested;
	public bool bDoneCollisionTesting;
	public bool bVisible;

	public float ringPos;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
