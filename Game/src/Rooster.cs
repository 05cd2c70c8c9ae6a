using UnityEngine;

/// <summary>
/// The water spray thrown up behind the vehicle: sits on the track ringPositionOffset rings from
/// the playhead and strafe units to the side, turned like the track, at its own size times the
/// size scaler (0 hides it).
/// </summary>
public class Rooster : MonoBehaviour {
	public float ringPositionOffset;
	[HideInInspector] public float strafe;
	float sizeScaler = 1f;
	Vector3 baseScale;
	SongSync.HighwayPosition position = new SongSync.HighwayPosition();

	void Awake() {
		baseScale = transform.localScale;
	}

	public void SetSizeScaler(float scaler) {
		sizeScaler = scaler;
	}

	void LateUpdate() {
		transform.localScale = baseScale * sizeScaler;
		TrackServer.Node[] rings = Highway.Instance.rings;
		if (rings == null || rings.Length == 0) {
			return;
		}
		position.Init(SongSync.Playhead.ringPos + ringPositionOffset);
		TrackServer.Node node = Highway.Instance.GetInterpolatedNode(position);
		transform.position = node.pos + node.rot * new Vector3(strafe, 0f, 0f);
		transform.rotation = node.rot;
	}
}
