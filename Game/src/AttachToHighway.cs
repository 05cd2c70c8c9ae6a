using UnityEngine;

/// <summary>
/// Places its object on the track every frame at the song's playhead plus ringOffset rings, turned
/// like the track, then lets the IAttachToHighwayPostUpdater components on it and its children
/// adjust. With smoothTilting the pitch follows the track at smoothTiltSpeed per second, but stays
/// within smoothTilt_MaxOffset degrees of it.
/// </summary>
public class AttachToHighway : MonoBehaviour {
	public float ringOffset;
	public bool smoothTilting;
	public float smoothTiltSpeed = 10f;
	public float smoothTilt_MaxOffset = 20f;

	[HideInInspector] public SongSync.HighwayPosition playhead = new SongSync.HighwayPosition();
	/// <summary>Offset from the track point in the track's own axes (x to the side).</summary>
	[HideInInspector] public Vector3 positionOffset;
	/// <summary>The rotation given this frame as Euler angles: x yaw, y pitch, z roll.</summary>
	[HideInInspector] public Vector3 rotVector;
	float tilt;

	protected virtual void Update() {
		Follow(true);
	}

	/// <summary>
	/// Does nothing until the track is built.
	/// </summary>
	protected void Follow(bool rotate) {
		TrackServer.Node[] rings = Highway.Instance.rings;
		if (rings == null || rings.Length == 0) {
			return;
		}
		playhead.Init(SongSync.Playhead.ringPos + ringOffset);
		TrackServer.Node node = Highway.Instance.GetInterpolatedNode(playhead);
		rotVector = Vector3.Lerp(node.rotVector, rings[playhead.iNextRing].rotVector, playhead.fRingLerp);
		if (smoothTilting) {
			float maxOffset = Mathf.Abs(smoothTilt_MaxOffset);
			tilt += (rotVector.y - tilt) * Mathf.Clamp01(smoothTiltSpeed * Time.deltaTime);
			tilt = Mathf.Clamp(tilt, rotVector.y - maxOffset, rotVector.y + maxOffset);
			rotVector.y = tilt;
		}
		Quaternion rot = Quaternion.Euler(rotVector.y, rotVector.x, rotVector.z);
		transform.position = node.pos + rot * positionOffset;
		if (rotate) {
			transform.rotation = rot;
		}
		foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>()) {
			IAttachToHighwayPostUpdater u = b as IAttachToHighwayPostUpdater;
			if (u != null && b.enabled) {
				u.Update_PostAttachToHighway(this);
			}
		}
	}
}
