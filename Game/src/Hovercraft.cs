/*
 * Once gameplay has started, each physics step pushes the body down with a constant force, up in
 * proportion to the current ring's intensity, and back toward local height 1 like a spring. A
 * TrafficCollected or HoverUp message adds hitTraffic_upForce_OneShot on the next step only.
 */
using UnityEngine;

public class Hovercraft : MonoBehaviour {
	
	public float upForce = 0.1f;
	public float intensityUpForceScaler = 10;

	void OnEnable() {
		Messenger<int, int, Vector3>.AddListener("TrafficCollected", OnTrafficCollected);
		Messenger.AddListener("HoverUp", OnHoverUp);
	}

	void OnDisable() {
		Messenger<int, int, Vector3>.RemoveListener("TrafficCollected", OnTrafficCollected);
		Messenger.RemoveListener("HoverUp", OnHoverUp);
	}
	
	void OnTrafficCollected(int i1, int i2, Vector3 v1) {
		OnHoverUp();
	}

	/// <summary>
	/// Set by either message and cleared after the next FixedUpdate, so several messages between
	/// steps apply the boost once.
	/// </summary>
	bool hit = false;
	void OnHoverUp() {
		hit = true;
	}

	public Vector3 hitTraffic_upForce_OneShot;
	
	void FixedUpdate() {
        if (!Game.Instance.gameplayStarted) {
            return;
        }
		//idle downforce
		rigidbody.AddForce(-10 * Vector3.up);

        float intensity = Highway.Instance.rings[SongSync.Playhead.iCurrentRing].intensity;
		
		rigidbody.AddForce(
			(hit == true ? hitTraffic_upForce_OneShot : Vector3.zero) +
			//FLOAT WITH INTENSITY
			intensity * intensityUpForceScaler * Vector3.up +

			//FLOAT WITHIN THE SAME RANGE
			((1 - transform.localPosition.y) * upForce * Vector3.up));
		hit = false;
	}
}
