using UnityEngine;

/// <summary>
/// The song's playhead on the highway: Music calls Update with the play time every frame, and the
/// playhead follows Highway.Instance.rings by each ring's seconds.
/// </summary>
public static class SongSync {

	/// <summary>
	/// A place on the track as a fractional ring index, split into the ring at or before it, the
	/// next ring and the fraction between them.
	/// </summary>
	public class HighwayPosition {
		public float ringPos;
		public int iCurrentRing;
		public int iNextRing;
		public float fRingLerp;
		public float songPos;

		public void Init(int ring) {
			Init((float)ring);
		}

		/// <summary>
		/// Clamps to the track, so both ring indices are valid; at the last ring both are the last.
		/// </summary>
		public void Init(float pos) {
			int last = Highway.Instance.rings.Length - 1;
			InitUnsafe(Mathf.Clamp(pos, 0f, last));
			iNextRing = Mathf.Min(iNextRing, last);
		}

		public void InitUnsafe(float pos) {
			ringPos = pos;
			iCurrentRing = (int)Mathf.Floor(pos);
			iNextRing = iCurrentRing + 1;
			fRingLerp = pos - iCurrentRing;
		}
	}

	public static readonly HighwayPosition Playhead = new HighwayPosition();

	/// <summary>
	/// Moves the playhead to the song time: the last ring not later than it, plus the share of the
	/// time to the next ring.
	/// </summary>
	public static void Update(float songSeconds) {
		TrackServer.Node[] rings = Highway.Instance.rings;
		int i = Highway.Instance.GetRingFromElapsedTime(songSeconds);
		float lerp = 0f;
		if (i + 1 < rings.Length && rings[i + 1].seconds > rings[i].seconds) {
			lerp = Mathf.Clamp01((songSeconds - rings[i].seconds) / (rings[i + 1].seconds - rings[i].seconds));
		}
		Playhead.Init(i + lerp);
		Playhead.songPos = songSeconds;
	}

	public static void Reset() {
		Playhead.InitUnsafe(0f);
		Playhead.songPos = 0f;
	}
}
