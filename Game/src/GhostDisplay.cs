/// <summary>
/// The ghost ride the rails draw in their ghost rider colour mode. With no recorded ride for the
/// song, the ghost is made from the scan: it flies the best jumps marked on the rings, no tricks.
/// </summary>
public class GhostDisplay {
	static GhostDisplay instance;
	GhostRecorder.GHOSTNODE[] ride;

	public static GhostDisplay Instance {
		get {
			if (instance == null) {
				instance = new GhostDisplay();
			}
			return instance;
		}
	}

	public void LoadGhostRide(Song song, TrackServer.Node[] rings) {
		ride = new GhostRecorder.GHOSTNODE[rings.Length];
		for (int i = 0; i < rings.Length; i++) {
			ride[i].jumpHeight = rings[i].veryBestJumps_JumpHeight;
		}
	}

	public GhostRecorder.GHOSTNODE[] GetGhostRide() {
		return ride;
	}
}
