/*
 * Turns this object toward target every frame, taking its up direction from the up transform's
 * rotation when one is set and world up otherwise.
 */
using UnityEngine;

public class LookAt : MonoBehaviour {
	
	public Transform target;
    public Transform up;

	// Update is called once per frame
	void Update () {

		if (up != null)
        {
		  Vector3 transformUp = (up.rotation * Vector3.up);
          transform.LookAt(target.position,transformUp);
        }
		else
		{
          transform.LookAt(target.position, Vector3.up);
		}
	}
}
