using System;
using UnityEngine;

/// <summary>
/// The ride's score card: filled while riding (mostly by ScoreManager), finalized when the song
/// ends either by the built-in rules or by the mode's Lua, then read by the ride summary.
/// </summary>
public static class ScorecardFinal
{
	public struct Jump
	{
		public int pointsScored;
		public int potentialPoints;
		public int landingRing;
		public int[] trickCompletedCounts;
		public float trickScoreMultiplier;
		public int blocksCarried;

		public int points
		{
			get { return pointsScored; }
		}
	}

	public static string username;
	public static string songName;
	public static string artistName;
	public static float songSeconds;

	public static float runningScore;
	public static float finalScore;
	public static int totalTrickPoints;
	public static int greysHit;
	public static int numJumps;
	public static Jump[] jumpsLandedStats;
	public static Jump bestExecutedJump;
	public static float[] recordedSurferJumpHeights;

	public static int mod_RawScore;
	public static string[] mod_BonusLines;
	public static bool scoreFinalizedByLua;
	public static bool finalizedAndNew;

	/// <summary>
	/// Clears the card for a new ride over ringCount rings, starting from startingScore points.
	/// </summary>
	public static void Reset(int ringCount, float startingScore)
	{
		runningScore = startingScore;
		finalScore = 0;
		totalTrickPoints = 0;
		greysHit = 0;
		numJumps = 0;
		jumpsLandedStats = new Jump[0];
		bestExecutedJump = new Jump();
		recordedSurferJumpHeights = new float[ringCount];
		mod_RawScore = 0;
		mod_BonusLines = null;
	}

	/// <summary>
	/// Files a landed (or crashed) jump; the best executed jump is the one that scored most.
	/// </summary>
	public static void AddLandedJump(Jump jump)
	{
		Array.Resize(ref jumpsLandedStats, jumpsLandedStats == null ? 1 : jumpsLandedStats.Length + 1);
		jumpsLandedStats[jumpsLandedStats.Length - 1] = jump;
		totalTrickPoints += jump.pointsScored;
		if (jump.pointsScored > bestExecutedJump.pointsScored || bestExecutedJump.trickCompletedCounts == null)
		{
			bestExecutedJump = jump;
		}
	}

	/// <summary>
	/// Built-in rules: the final score is the points gathered in the ride, times the character's
	/// no-greys multiplier when no grey block was hit.
	/// </summary>
	public static void FinalizeScore()
	{
		mod_RawScore = (int)runningScore;
		mod_BonusLines = null;
		finalScore = runningScore;
		float noGreys = CharacterManager.Instance.noGreysHit_MultiplierToFinalScore;
		if (greysHit == 0 && noGreys != 1f)
		{
			finalScore = runningScore * noGreys;
			mod_BonusLines = new string[] { "No greys hit: x" + noGreys };
		}
		finalizedAndNew = true;
	}

	public static void FinalizeScoreFromMod(int rawScore, string[] bonusLines, int final)
	{
		mod_RawScore = rawScore;
		mod_BonusLines = bonusLines;
		finalScore = final;
		scoreFinalizedByLua = true;
		finalizedAndNew = true;
	}

	/// <summary>
	/// The run's jump heights over the song in 256 slices (the highest in each), scaled so the
	/// highest jump of the run is 255.
	/// </summary>
	public static byte[] BuildRunShape256()
	{
		byte[] shape = new byte[256];
		float[] h = recordedSurferJumpHeights;
		if (h == null || h.Length == 0)
		{
			return shape;
		}
		float top = 0;
		for (int r = 0; r < h.Length; r++)
		{
			top = Mathf.Max(top, h[r]);
		}
		if (top <= 0)
		{
			return shape;
		}
		for (int i = 0; i < 256; i++)
		{
			int start = i * h.Length / 256;
			int end = Math.Max(start + 1, (i + 1) * h.Length / 256);
			float m = 0;
			for (int r = start; r < end; r++)
			{
				m = Mathf.Max(m, h[r]);
			}
			shape[i] = (byte)Mathf.RoundToInt(255f * m / top);
		}
		return shape;
	}
}
