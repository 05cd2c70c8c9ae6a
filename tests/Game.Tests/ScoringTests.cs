/*
 * Drives ScoreManager and ScorecardFinal through messenger broadcasts. StartRide resets the
 * engine, sets CharacterManager's score settings, gives the highway 300 default nodes, adds a
 * ScoreManager and broadcasts GameplayStart. Each test then broadcasts ride events and calls
 * EndRide to disable and unregister the manager. Only after that does it finalize, reading the
 * results from ScorecardFinal's static fields.
 */
using System;
using UnityEngine;
using Xunit;

public class ScoringTests
{
	static ScoreManager StartRide(float noGreysMultiplier)
	{
		Fresh.Reset();
		Fresh.Paths(null, Fresh.Folder("scoring"));
		CharacterManager.Instance.startingscore = 100f;
		CharacterManager.Instance.pointspercolor = 10f;
		CharacterManager.Instance.pointspergrey = -50f;
		CharacterManager.Instance.noGreysHit_MultiplierToFinalScore = noGreysMultiplier;
		Highway.Instance.rings = new TrackServer.Node[300];
		ScoreManager manager = new GameObject("ScoreManager").AddComponent<ScoreManager>();
		Messenger.Broadcast("GameplayStart");
		return manager;
	}

	static void EndRide(ScoreManager manager)
	{
		manager.enabled = false;
		Game.Instance.RegisterScoreManager(null);
	}

	[Fact]
	public void FinalizeScoreAddsWhatTheRideBroadcast()
	{
		ScoreManager manager = StartRide(1.25f);
		Assert.Same(manager, Game.Instance.theScoreManager);
		Messenger<int, int, Vector3>.Broadcast("TrafficCollected", 2, 0, Vector3.zero);
		Messenger<float, int>.Broadcast("ScoreChanged", 400f, 1);
		Messenger<float>.Broadcast("PlayerJumped", 2f);
		Messenger<float>.Broadcast("PlayerJumpedWithMultiplier", 1.5f);
		Messenger<int, bool, double>.Broadcast("AddPoints", 50, false, 0.2);
		Messenger<int, int>.Broadcast("TrickDone", 2, 1000);
		Messenger<int, int>.Broadcast("TrickDone", 2, 1000);
		// InitUnsafe sets the playhead straight to ring 120, with no clamping against ring times,
		// which are all zero here; the first landing records that ring.
		SongSync.Playhead.InitUnsafe(120f);
		// The best jump is this 3000-point landing, carrying the two TrickDone counts and the 1.5
		// multiplier broadcast before it. The later landing's 800 are only potential points and
		// add nothing to totalTrickPoints.
		Messenger<int, int>.Broadcast("PlayerLandedWithPoints", 3000, 3000);
		Messenger<float, int>.Broadcast("ScoreChanged", 3000f, 1);
		Messenger<float>.Broadcast("PlayerJumped", 1f);
		SongSync.Playhead.InitUnsafe(200f);
		Messenger<int, int>.Broadcast("PlayerLandedWithPoints", 0, 800);
		EndRide(manager);

		ScorecardFinal.FinalizeScore();

		Assert.Equal(3560, ScorecardFinal.mod_RawScore);
		// With no grey hit, the raw 3560 is multiplied by the 1.25 no-greys multiplier.
		Assert.Equal(3560f * 1.25f, ScorecardFinal.finalScore);
		Assert.Single(ScorecardFinal.mod_BonusLines);
		Assert.True(ScorecardFinal.finalizedAndNew);
		Assert.Equal(2, ScorecardFinal.numJumps);
		Assert.Equal(3000, ScorecardFinal.totalTrickPoints);
		Assert.Equal(2, ScorecardFinal.jumpsLandedStats.Length);
		Assert.Equal(120, ScorecardFinal.jumpsLandedStats[0].landingRing);
		Assert.Equal(800, ScorecardFinal.jumpsLandedStats[1].potentialPoints);
		Assert.Equal(3000, ScorecardFinal.bestExecutedJump.points);
		Assert.Equal(2, ScorecardFinal.bestExecutedJump.trickCompletedCounts[1]);
		Assert.Equal(1.5f, ScorecardFinal.bestExecutedJump.trickScoreMultiplier);
	}

	[Fact]
	public void AGreyHitCostsPointsAndTheNoGreysBonus()
	{
		ScoreManager manager = StartRide(1.25f);
		Messenger<float, int>.Broadcast("ScoreChanged", 1000f, 1);
		Messenger<int, int, Vector3>.Broadcast("TrafficCollected", 5, 1, Vector3.zero);
		ScorecardFinal.greysHit += 1;
		EndRide(manager);

		ScorecardFinal.FinalizeScore();

		// Because a grey was hit, the 1.25 multiplier is not applied, so the score stays
		// unmultiplied and no bonus line is made.
		Assert.Equal(1050f, ScorecardFinal.finalScore);
		Assert.Null(ScorecardFinal.mod_BonusLines);
	}

	[Fact]
	public void AModsFinalScoringReplacesTheBuiltInOne()
	{
		ScoreManager manager = StartRide(1f);
		Messenger<float, int>.Broadcast("ScoreChanged", 1000f, 1);
		EndRide(manager);
		// Cleared first so the assertion below shows that FinalizeScoreFromMod set it.
		ScorecardFinal.scoreFinalizedByLua = false;

		ScorecardFinal.FinalizeScoreFromMod(1100, new string[] { "Style: +400" }, 1500);

		Assert.True(ScorecardFinal.scoreFinalizedByLua);
		Assert.True(ScorecardFinal.finalizedAndNew);
		Assert.Equal(1100, ScorecardFinal.mod_RawScore);
		// The mod's final score is taken as given and not derived from the raw 1100.
		Assert.Equal(1500f, ScorecardFinal.finalScore);
		Assert.Equal("Style: +400", ScorecardFinal.mod_BonusLines[0]);
	}
}
