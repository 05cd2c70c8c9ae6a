using UnityEngine;

/// <summary>
/// Lives in the gameplay scene and adds what the ride broadcasts into ScorecardFinal: points,
/// block collections, jumps with their tricks and landings, and the surfer's height at each ring.
/// </summary>
public class ScoreManager : MonoBehaviour
{
	public Surfer surfer;

	ScorecardFinal.Jump currentJump;

	void Awake()
	{
		Game.Instance.RegisterScoreManager(this);
	}

	void OnDestroy()
	{
		if (Game.Instance.theScoreManager == this)
		{
			Game.Instance.RegisterScoreManager(null);
		}
	}

	void OnEnable()
	{
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		Messenger<float, int>.AddListener("ScoreChanged", OnScoreChanged);
		Messenger<int, bool, double>.AddListener("AddPoints", OnAddPoints);
		Messenger<int, int, Vector3>.AddListener("TrafficCollected", OnTrafficCollected);
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger<float>.AddListener("PlayerJumpedWithMultiplier", OnPlayerJumpedWithMultiplier);
		Messenger<int, int>.AddListener("TrickDone", OnTrickDone);
		Messenger<int, int>.AddListener("PlayerLandedWithPoints", OnPlayerLandedWithPoints);
		Messenger<int, bool>.AddListener("SetScoreFromMod", OnSetScoreFromMod);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger<float, int>.RemoveListener("ScoreChanged", OnScoreChanged);
		Messenger<int, bool, double>.RemoveListener("AddPoints", OnAddPoints);
		Messenger<int, int, Vector3>.RemoveListener("TrafficCollected", OnTrafficCollected);
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger<float>.RemoveListener("PlayerJumpedWithMultiplier", OnPlayerJumpedWithMultiplier);
		Messenger<int, int>.RemoveListener("TrickDone", OnTrickDone);
		Messenger<int, int>.RemoveListener("PlayerLandedWithPoints", OnPlayerLandedWithPoints);
		Messenger<int, bool>.RemoveListener("SetScoreFromMod", OnSetScoreFromMod);
	}

	void OnGameplayStart()
	{
		ScorecardFinal.Reset(Highway.Instance.rings.Length, CharacterManager.Instance.startingscore);
		currentJump = new ScorecardFinal.Jump();
	}

	void OnScoreChanged(float points, int player)
	{
		ScorecardFinal.runningScore += points;
	}

	void OnAddPoints(int points, bool showFlyup, double seconds)
	{
		ScorecardFinal.runningScore += points;
	}

	// A mod's SetGlobalScore sets the player's own score outright; no display here shows the delta.
	void OnSetScoreFromMod(int score, bool showDelta)
	{
		ScorecardFinal.runningScore = score;
	}

	/// <summary>
	/// Type 5 is a grey block; the others are colours. The mode sets the points for each.
	/// </summary>
	void OnTrafficCollected(int type, int lane, Vector3 pos)
	{
		ScorecardFinal.runningScore += (type == 5) ? CharacterManager.Instance.pointspergrey : CharacterManager.Instance.pointspercolor;
	}

	void OnPlayerJumped(float airSeconds)
	{
		ScorecardFinal.numJumps++;
		currentJump = new ScorecardFinal.Jump();
		currentJump.trickCompletedCounts = new int[CharacterManager.Instance.trickPoints.Length];
		currentJump.trickScoreMultiplier = 1f;
		currentJump.blocksCarried = (Puzzle.instance != null) ? Puzzle.instance.numFilledCells : 0;
	}

	void OnPlayerJumpedWithMultiplier(float multiplier)
	{
		currentJump.trickScoreMultiplier = multiplier;
	}

	/// <summary>
	/// Trick ids run from 1; the counts are kept from index 0, in the order of the trick points.
	/// </summary>
	void OnTrickDone(int trickID, int points)
	{
		if (currentJump.trickCompletedCounts != null && trickID >= 1 && trickID <= currentJump.trickCompletedCounts.Length)
		{
			currentJump.trickCompletedCounts[trickID - 1]++;
		}
	}

	void OnPlayerLandedWithPoints(int pointsEarned, int pointsPossibleIfNoCrash)
	{
		currentJump.pointsScored = pointsEarned;
		currentJump.potentialPoints = pointsPossibleIfNoCrash;
		currentJump.landingRing = SongSync.Playhead.iCurrentRing;
		ScorecardFinal.AddLandedJump(currentJump);
		currentJump = new ScorecardFinal.Jump();
	}

	void Update()
	{
		float[] heights = ScorecardFinal.recordedSurferJumpHeights;
		int ring = SongSync.Playhead.iCurrentRing;
		if (heights != null && ring >= 0 && ring < heights.Length)
		{
			heights[ring] = Mathf.Max(heights[ring], surfer.jumpHeight);
		}
	}
}
