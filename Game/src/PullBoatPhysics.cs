/*
 * Makes this object follow a water transform in LateUpdate once gameplay has started. When the
 * water's pitch is at or above the last pitch, the pitch climbs toward it by at most rotFallSpeed
 * times deltaTime and stays within maxBoatAngleDelta of it; otherwise it takes the water's pitch
 * at once.
 */
using UnityEngine;

public class PullBoatPhysics : MonoBehaviour {
	public float fallAcceleration = -0.98f;
	public float maxJumpHeight = 1.5f;
	
	public Transform onWaterTransform;
	
	public float rotFallSpeed = 2.0f;
	public float maxBoatAngleDelta = 30.0f;
	
	Quaternion prevWorldRot;
	Vector3 prevWorldPos;
	float vel = 0;
	
	void LateUpdate() {
		if (!Game.Instance.gameplayStarted) {
			return;
		}
		Vector3 prevRotEuler = this.prevWorldRot.eulerAngles;
		Vector3 onWaterRotEuler = onWaterTransform.rotation.eulerAngles;
		
		// Maps angles over 180 to negatives, e.g. 350 becomes -10, so the comparisons work across
		// zero.
		if (onWaterRotEuler.x > 180.0f) {
			onWaterRotEuler.x -= 360.0f;
		}
		if (prevRotEuler.x > 180.0f) {
			prevRotEuler.x -= 360.0f;
		}
		
		Vector3 finalRotEuler = onWaterRotEuler;
		if (finalRotEuler.x >= prevRotEuler.x) {
			finalRotEuler.x = prevRotEuler.x + Time.deltaTime * rotFallSpeed;
			if (finalRotEuler.x > onWaterRotEuler.x) {
				finalRotEuler.x = onWaterRotEuler.x;
			}
			if (finalRotEuler.x < onWaterRotEuler.x - maxBoatAngleDelta) {
				finalRotEuler.x = onWaterRotEuler.x - maxBoatAngleDelta;
			}
		}
		transform.rotation = Quaternion.Euler(finalRotEuler);

		float prevY = this.prevWorldPos.y;
		Vector3 onWaterPos = onWaterTransform.position;
		float waterY = onWaterPos.y;
		// vel becomes negative through fallAcceleration, so adding it moves the boat
		// downward.
		float desiredY = prevY + vel * Time.deltaTime;
		float finalY = desiredY;
		
		// Reaching the water snaps to it and zeroes vel; e.g. prevY 2, vel -3, dt 0.5 gives 0.5,
		// below water at 1, so Y becomes 1.
		if (desiredY < waterY) {
			finalY = waterY;
			vel = 0;
		} else {
			finalY = Mathf.Min(waterY + maxJumpHeight, desiredY);
		}
		onWaterPos.y = finalY;
		transform.position = onWaterPos;

		prevWorldRot = transform.rotation;
		prevWorldPos = transform.position;
	}
	
	void FixedUpdate() {
		vel += fallAcceleration;
	}
}
