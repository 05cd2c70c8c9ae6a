/*
 * Turns this object in LateUpdate, after other updates have moved things that frame, toward the
 * main camera or toward a fixed point.
 */
using UnityEngine;

public class LookAtPos : MonoBehaviour {
	public Vector3 target;
    public bool lookAtCamera = false;
    void LateUpdate() {
        if (lookAtCamera) {
            transform.LookAt(Camera.main.transform);
        }
        else {
            transform.LookAt(target, Vector3.up);
        }
    }
}
