using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The puzzle grid's rules in a ride from the start ("wakeboard grid", Pro: 3 columns of 7 rows, clusters of 3
// match), on a quiet song that brings no traffic; blocks come in as a hit sends them (the flying block to a lane).
[Collection("Engine")]
public class PuzzleTests
{
	Player.Runner r;
	int overfills;
	readonly List<float> shares = new List<float>();
	string atCollection;
	float multiplierAtCollection;

	static Puzzle P { get { return Puzzle.instance; } }

	void Ride()
	{
		Fresh.Reset();
		string saves = Fresh.Folder("puzzle");
		Directory.CreateDirectory(Path.Combine(saves, "Music"));
		File.WriteAllBytes(Path.Combine(saves, "Music", "hum.wav"), Fresh.Wav(40, 8000, i => 3000 * Math.Sin(2 * Math.PI * 220 * i / 8000)));
		r = Fresh.Start(null, saves, "", 30);
		Fresh.ToRide(r, "hum.wav");
		Assert.True(Game.Instance.gameplayStarted && Highway.Instance.rings.All(n => !n.hasBlock));
		Messenger.AddListener("PuzzleOverfill", () => overfills++);
		Messenger<float>.AddListener("PuzzleMatchesCollected", shares.Add);
		Messenger.AddListener("PuzzleCollectingMatches", () => { atCollection = Grid(); multiplierAtCollection = P.GetTrickMultiplier(); });
	}

	// Blocks of these colours hit in the lane of that column, as TrafficManager sends them; run until they have landed.
	void Drop(int col, params int[] colours)
	{
		int lane = Game.Instance.GetLaneFromPuzzleColumn(col);
		foreach (int c in colours) P.GetComponent<PuzzleTransitionBlocks>().Launch(c, lane, lane, 0, Vector3.zero, false);
		Fresh.Run(r, 10);
	}

	// Runs until the grid's next collection (1.5 s after it settled).
	void Collect()
	{
		atCollection = null;
		Fresh.Run(r, 400, () => atCollection != null);
	}

	// Each column bottom up (colour, * when matched, . when empty), columns split by |.
	static string Grid()
	{
		return string.Join("|", Enumerable.Range(0, P.width).Select(x => string.Join(" ", Enumerable.Range(0, P.height)
			.Select(y => P.cells[x, y].colorID < 0 ? "." : P.cells[x, y].colorID + (P.cells[x, y].isMatched ? "*" : ""))).TrimEnd(' ', '.')));
	}

	[Fact]
	public void ClustersOfThreeMatchScoreAndRaiseTheTrickMultiplier()
	{
		Ride();
		float score = ScorecardFinal.runningScore;
		Drop(0, 0, 1);
		Drop(1, 0);
		Collect();
		Assert.Equal("0 1|0|", atCollection);
		Assert.Equal(1f, multiplierAtCollection);
		Drop(2, 0);
		Collect();
		Assert.Equal("0* 1|0*|0*", atCollection);
		Assert.Equal(1f + 3f / 14f, multiplierAtCollection, 4);
		Fresh.Run(r, 100);
		Assert.Equal("1||", Grid());
		Assert.Equal(new[] { 3f / 21f }, shares);
		Assert.Equal(3 * 3 * 2 * 3, ScorecardFinal.runningScore - score);
		Assert.Equal(1f, P.GetTrickMultiplier());
		// A column of one colour: 7 matched and the full column's bonus; a block more overflows it and collects it.
		Drop(2, 2, 2, 2, 2, 2, 2, 2);
		Assert.Equal("1||2* 2* 2* 2* 2* 2* 2*", Grid());
		Assert.Equal(1f + 7f / 14f + 0.25f, P.GetTrickMultiplier(), 4);
		Drop(2, 3);
		Fresh.Run(r, 150);
		Assert.Equal("1||3", Grid());
		Assert.Equal(new[] { 3f / 21f, 7f / 21f }, shares);
		Assert.Equal(54 + 7 * 7 * 2 * 3, ScorecardFinal.runningScore - score);
		Assert.Equal(0, overfills);
		// An L of three across two columns: its cells know both columns, the block under it none.
		Drop(0, 4);
		Drop(1, 4, 4);
		Fresh.Run(r, 100);
		Assert.Equal("1 4*|4* 4*|3", Grid());
		Assert.Equal(new[] { true, true, false }, P.cells[0, 1].colsTouched);
		Assert.Equal(new[] { false, false, false }, P.cells[0, 0].colsTouched);
		Collect();
		Assert.Equal(new[] { 3f / 21f, 7f / 21f, 3f / 21f }, shares);
		Assert.Null(Engine.Log.FirstOrDefault(l => l.StartsWith("Exception:")));
	}

	[Fact]
	public void GreyStonesFollowTheGreyBlockModeAndAFullColumnWithoutMatchesOverflows()
	{
		Ride();
		var cm = CharacterManager.Instance;
		Assert.Equal(CharacterManager.GREYBLOCKMODE.deletesingle, cm.greyBlockMode);
		// stayingrid: a stone rests on the blocks (and matches nothing); one reaching the bottom row is taken away.
		cm.greyBlockMode = CharacterManager.GREYBLOCKMODE.stayingrid;
		Drop(0, 1, 2, 5);
		Drop(1, 5);
		Fresh.Run(r, 150);
		Assert.Equal("1 2 5||", Grid());
		// deletesingle: the stone takes the block under it with it; one reaching a full column's top deletes that block.
		cm.greyBlockMode = CharacterManager.GREYBLOCKMODE.deletesingle;
		Fresh.Run(r, 20);
		Assert.Equal("1||", Grid());
		Drop(1, 3, 4, 3, 4, 3, 4, 3);
		Drop(1, 5);
		Assert.Equal("1|3 4 3 4 3 4|", Grid());
		// deletecolumn: the stone eats its way down the column.
		cm.greyBlockMode = CharacterManager.GREYBLOCKMODE.deletecolumn;
		Drop(2, 0, 1, 2);
		Drop(2, 5);
		Fresh.Run(r, 200);
		Assert.Equal("1|3 4 3 4 3 4|", Grid());
		// deleteall: a stone clears the grid.
		cm.greyBlockMode = CharacterManager.GREYBLOCKMODE.deleteall;
		Drop(0, 5);
		Assert.Equal("||", Grid());
		Assert.Equal(0, overfills);
		// A full column without matches: a block more clears the whole grid and goes in on top.
		Drop(0, 2);
		Drop(1, 3, 4, 3, 4, 3, 4, 3);
		Drop(1, 4);
		Assert.Equal(1, overfills);
		Assert.Equal("|. . . . . . 4|", Grid());
		Assert.Empty(shares);
		Assert.Null(Engine.Log.FirstOrDefault(l => l.StartsWith("Exception:")));
	}
}
