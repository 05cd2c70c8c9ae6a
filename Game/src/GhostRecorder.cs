/// <summary>
/// The ride of a ghost player, one node a ring.
/// </summary>
public class GhostRecorder {
	/// <summary>
	/// jumpHeight is above the ring's track height; trickID is the trick done there (1 left, 2 up,
	/// 3 right, 4 down, 0 none).
	/// </summary>
	public struct GHOSTNODE {
		public float jumpHeight;
		public int trickID;
	}
}
