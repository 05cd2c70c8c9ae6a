/*
 * Shows a wide flat marker at the surfer's predicted landing point while airborne. It is hidden by
 * zero scale at start and on either kind of landing, and on PlayerJumped it is moved to the
 * landing ring's track position and stretched to 4000 by 0.1 by 4000.
 */
using UnityEngine;

public class JumpCloud : MonoBehaviour {
	public Surfer surfer;

	// Use this for initialization
	void Start () {
		transform.localScale = new Vector3(0, 0, 0);
	}

	// Listeners are added in OnEnable and removed in OnDisable.
	void OnEnable () {
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger.AddListener("PlayerLanded", OnPlayerLanded);
		Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
	}

	void OnDisable () {
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger.RemoveListener("PlayerLanded", OnPlayerLanded);
		Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
	
	}

	void OnPlayerJumped(float airSeconds) {
		int landingRing = surfer.GetLandingRing();

		print ("landingRing: " + landingRing);
		print ("currentRing: " + SongSync.Playhead.iCurrentRing);

        SongSync.HighwayPosition worldHead = new SongSync.HighwayPosition();
        // The landing ring becomes a highway position so GetInterpolatedNode can return the track
        // position at that ring.
        worldHead.Init( landingRing );

        TrackServer.Node interNode = Highway.Instance.GetInterpolatedNode( worldHead);
		transform.position = interNode.pos;
		transform.localScale = new Vector3(4000, 0.1f, 4000);

	}
	void OnPlayerLanded() {
		transform.localScale = new Vector3(0, 0, 0);
	}

	void OnPlayerCrashLanded() {
		transform.localScale = new Vector3(0, 0, 0);
	}
}
