/*
 * Copies a camera's rotation; when inverted, negates the x and y Euler angles and adds 180 to z.
 */
using UnityEngine;

public class UniskyCamera : MonoBehaviour {

	public bool isInverted = false;

	public void CopyTransform(Transform camT) {
		Vector3 rot = camT.rotation.eulerAngles;

		if( isInverted ) {
			rot.x = -rot.x;
			rot.y = -rot.y;
			rot.z = 180 + rot.z;
			
			transform.rotation = Quaternion.Euler(rot);
		}
		else {
			transform.rotation = camT.rotation;
		}
	}
}
