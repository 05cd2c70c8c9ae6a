/*
 * Turns a track's rings into an ordered array of Block values for the traffic the player meets.
 * Build makes one block per ring with hasBlock, gives it a random lane, ranks blocks by strength
 * to pick a color tier, turns some to type 5, then may rework lanes with MakeTrafficEasier2 and
 * split chain spans into one block per ring. The other static helpers filter, thin, insert, split
 * or double block arrays in the same form. Build and both lane-easing methods reseed the global
 * UnityEngine.Random, so the same input gives the same layout, and any other code drawing from it
 * is affected.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TrafficGenerator {
	/// <summary>
	/// A value type: code that edits a block copies it out, changes the copy and writes it back; a
	/// change made only to the copy is lost.
	/// </summary>
	public struct Block {
		public int impactNode;
		public int chainStart;
		public int chainEnd;
		public int iType;
		public int iLane;
		public float strafe;	// default 0
		public float fStrength;	// default 0,  0=weakest,  1=strongest
		/// <summary>
		/// Position in generation order, so a list sorted by strength can be put back in ring
		/// order.
		/// </summary>
		public int origOrder;
		public bool bMainHit;
		public SpecialBlockType special;
	}

	/// <summary>
	/// Scans forward from startIndex and returns the ring before the first one later than secs;
	/// returns 0 if no ring is later. With seconds 0,1,2,3 and secs 1.5 the first later ring is 2,
	/// so the result is 1.
	/// </summary>
	static int GetRingIndexFromSeconds(TrackServer.Node[] rings, float secs, int startIndex) {
		for(int j = startIndex; j < rings.Length; j++) {
			if(rings[j].seconds > secs) {
				return Mathf.Max(0, j -1);
			}
		}
		return 0;
	}

    /// <summary>
    /// Random.Range with ints excludes the maximum, so the tricky result runs from 0 to
    /// colorCount-1. Build calls this only outside the Elite branch, where tricky is false, so
    /// there it always returns 3.
    /// </summary>
    public static int GetRandomNonStoneColor(bool bTricky) {
        if (bTricky) {
            if (CharacterManager.Instance.colorCount < 2) {
                return 6;
            }
            return Random.Range(0, CharacterManager.Instance.colorCount);
        }
        return 3;    // clamp color if easyOrCasual
    }

	public static Block[] Build(TrackServer.Node[] rings) {

		bool easyOrCasual = Game.Instance.mode == Game.Modes.EasyArcade || Game.Instance.mode == Game.Modes.Visualizer;
		bool playerActingTrafficAvoidsRails = Game.Instance.playerCount > 1;
		bool allowRailedBlocksToGrey = CharacterManager.Instance.allowRailedBlocksToGrey;
		bool clampAtHighBrightness = false;
        bool tricky = Game.Instance.GetLeague() == Game.Leagues.Elite ? true : false;
		bool isPuzzleMode = (Game.Instance.mode == Game.Modes.Puzzle) ? true : false;
		
		// Seeding with the ring count makes lanes, Elite type-8 picks and random greying repeat
		// for tracks of the same length.
		Random.seed = rings.Length;

		List<Block> traffic = new List<Block>();

		// One block variable is reused, so fields this loop never sets (iType, bMainHit, special)
		// keep the defaults of new Block(); each Add stores a copy.
		Block block;
		block = new Block();
		int block_count = 0;
		for(int i = 0; i < rings.Length; i++) {
			if(rings[i].hasBlock) {
				block.chainEnd = rings[i].trafficChainEnd;
				block.chainStart = rings[i].trafficChainStart;
				block.fStrength = rings[i].trafficStrength;
				
				// Gives -1, 0 or 1, since the integer maximum is exclusive.
				block.iLane = Random.Range(-1, 2);
				block.strafe = Game.Instance.GetStrafeFromLane(block.iLane);
				block.impactNode = i;
				block.origOrder = block_count++;
				traffic.Add(block);

			}
		}

		int traffic_count = traffic.Count;
		// Ascending strength, so the weakest blocks get the lowest tiers; origOrder later undoes
		// this order.
		traffic.Sort(delegate(Block p1, Block p2) { return p1.fStrength.CompareTo(p2.fStrength); });
		
		// TRAFFIC IS SORTED BY STRENGTH (0 to 1)
		// PROGRESSION SHOULD BE:
		// GREEN, 30%
		// YELLOW, 25%
		// MAGENTA, 20%
		// BLUE, 15%
		// RED, 10%
		
		// Arrangement of Colors in patterns
		int[] progression = new int[5];
		// Cumulative, truncated thresholds. With 7 blocks they are 2, 3, 4, 5, 5; with 200 they
		// are 60, 110, 150, 180, 200.
		progression[0] = (int)(0.30f * traffic_count);
		progression[1] = progression[0] + (int)(0.25f * traffic_count);
		progression[2] = progression[1] + (int)(0.2f * traffic_count);
		progression[3] = progression[2] + (int)(0.15f * traffic_count);
		progression[4] = progression[3] + (int)(0.1f * traffic_count);
		
		// Clamped to Count-1 so the index below stays in range even when greyPercent is 1. With
		// 200 blocks and greyPercent 0.25 the target is 50.
		float greyTarget = Mathf.Min(traffic.Count-1, CharacterManager.Instance.greyPercent * traffic_count);
		// A strict less-than test never greys the brightest block, so a full grey setting forces
		// every block through instead.
		if(CharacterManager.Instance.greyPercent == 1) clampAtHighBrightness = true;
        //	set this to (0 to traffic_count) in order to convert some colored blocks into gray blocks
		Debug.Log("greyTarget:" + greyTarget);
			
		// The guard covers an empty list, where greyTarget would be -1. Blocks strictly weaker
		// than this strength go grey, so ties with the threshold block stay colored.
		float greyBrightness = traffic_count > 0 ? traffic[(int)greyTarget].fStrength : 0f;
	
		int progression_index = 0;
		for(int i = 0; i < traffic_count; i++) {
			block = traffic[i];
			// The tier rises by at most one per block. With 7 blocks the tiers come out
			// 0,0,1,2,3,4,4: a zero-width tier still gets one block, and blocks past the last
			// threshold stay at 4.
			if(i >= progression[progression_index]) {
				progression_index = Mathf.Min(4, progression_index + 1);
			}
			block.iType = progression_index;

            // Elite merges tier 1 into tier 0, then each tier-0 block has a 5% chance of type 8;
            // these draws shift the random sequence used after them.
            if (Game.Instance.GetLeague() == Game.Leagues.Elite) {
                if (block.iType == 1) {
                    block.iType = 0;
                }
                if (block.iType == 0 && Random.Range(0f, 1f) < 0.05f) {
                    block.iType = 8;
                }
            }
            else if (easyOrCasual) {
				block.iType = GetRandomNonStoneColor(tricky);
			}
			// Needed because block is a copy of the list entry.
			traffic[i] = block;
		}

		// unsort
		traffic.Sort(delegate(Block p1, Block p2) { return p1.origOrder.CompareTo(p2.origOrder); });
		// OK, TRAFFIC IS BACK TO ORIG SORT ORDER
		
		Block[] final_traffic = traffic.ToArray();
		
		// set all the "dark" traffic to STONE
		bool mathRandomPattern = CharacterManager.Instance.greyRandomDistribution;
		for(int i = 0; i < final_traffic.Length; i++) {
			bool setBlocksToGrey = false;
			// Either each block is greyed independently with probability greyPercent, or by the
			// strength threshold found above.
			if(mathRandomPattern) {
				if(Random.Range(0f, 1f) < CharacterManager.Instance.greyPercent)
					setBlocksToGrey = true;
			}
			else {
				if(final_traffic[i].fStrength < greyBrightness || clampAtHighBrightness)
					setBlocksToGrey = true;
			}
			if(setBlocksToGrey) {
				// A block spanning more than one ring is greyed only when allowRailedBlocksToGrey
				// is set.
				if(allowRailedBlocksToGrey || final_traffic[i].chainEnd - final_traffic[i].chainStart <= 0)
					final_traffic[i].iType = 5;
			}
		}

		// rail traffic avoids casual league default rail
		if(CharacterManager.Instance.forceEasyTraffic || Game.Instance.GetLeague() == Game.Leagues.Casual) {
			// Reseeds the generator and changes lanes in place.
			final_traffic = MakeTrafficEasier2(final_traffic, rings);
		}

		// split each chainspan into caterpillar blocks
		if(CharacterManager.Instance.caterpillars) {
			// The list is reused as the output buffer. Each block becomes chainEnd-chainStart+1
			// one-ring copies, and one with chainEnd below chainStart yields none; bMainHit is not
			// set here.
			traffic.Clear();
			for(int i = 0; i < final_traffic.Length; i++) {
				block = final_traffic[i];
				int curImpact = block.chainStart;
				int lastRing = block.chainEnd;
				for(int r = curImpact; r <= lastRing; r++) {
					block.chainStart = r;
					block.chainEnd = r;
					block.impactNode = r;
					traffic.Add(block);
				}
			}
			final_traffic = traffic.ToArray();
		}

		return final_traffic;
	}

    /// <summary>
    /// Keeps the strongest fraction of blocks, in their incoming order. With 10 blocks and 0.5,
    /// five are removed and five kept. The caller's list is sorted in place and its origOrder
    /// values overwritten before the trimmed copy is taken.
    /// </summary>
    static List<Block> ThinAntiTrafficList(List<Block> antiTrafficList, float percentageOfSpikesToUse) {
		// Original sort order used to restorr original list sequence
		// The sort order above is by strenth which we now use to eliminate spikes
		for(int i = 0; i < antiTrafficList.Count; i++) {
			Block block = antiTrafficList[i];
			block.origOrder = i;
			antiTrafficList[i] = block;
		}
		// Trim the list to percentage in the args
        antiTrafficList.Sort(delegate(Block p1, Block p2) { return p1.fStrength.CompareTo(p2.fStrength); });
		int countToRemove = (int)(antiTrafficList.Count * (1-percentageOfSpikesToUse));
		int countToUse = antiTrafficList.Count - countToRemove;
		antiTrafficList = antiTrafficList.GetRange(countToRemove, countToUse);
		// Restore original sort order
        antiTrafficList.Sort(delegate(Block p1, Block p2) { return p1.origOrder.CompareTo(p2.origOrder); });
        return antiTrafficList;
}

	/// <summary>
	/// Each kept block gets a random lane and type 5, and goes in at j-1, where j is the first
	/// index from 1 up whose impactNode is later. With impacts 10,20,30 a spike at 25 is inserted
	/// at index 1, giving 10,25,20,30. A spike with no later entry, or a list of fewer than two
	/// entries, is left out.
	/// </summary>
	static List<Block> InsertAntiTrafficAsSpikes(List<Block> trafficList, List<Block> antiTrafficList, float percentageOfSpikesToUse) {
		// First remove a number of these blocks based on percentage to use (and do not use original frequency distribution)
		List<Block> thinnedAntiTraffic = ThinAntiTrafficList(antiTrafficList, percentageOfSpikesToUse);
		// Okay, we will run through thinnedAntiTraffic and insert (by impact node) where necc, into the original list, trafficList
        Block block = new Block();
		for(int i = 0; i < thinnedAntiTraffic.Count; i++) {
			block = thinnedAntiTraffic[i];
			block.iLane = Random.Range(-1, 2);
			block.iType = 5;
			for(int j=1; j<trafficList.Count; j++) {
				if(trafficList[j].impactNode > block.impactNode) {
					trafficList.Insert(j-1, block);
					break;
				}
			}
		}
		return trafficList;
	}

	// We need to remove traffic for pre-jump highways, because the Player will not hit it,
	// but the TF will still generate it because it is a normal Highway
	// Note: Unsure if hasBlock is set for Jump highways though
	static bool IsInPreJumpArea(int ring, FlightPlanPrescanner.JUMPNODE[] bestJumps, TrackServer.Node[] rings) {
		float preJumpDuration, ringDuration;
		for(int i=0; i<bestJumps.Length; i++) {
			if(ring < bestJumps[i].highwayRing) {
				preJumpDuration = Mathf.Min(10f, bestJumps[i].airDuration);
				ringDuration = rings[bestJumps[i].highwayRing].seconds - rings[ring].seconds;
				if(ringDuration <= preJumpDuration) {
					return true;
				}
				return false;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Keeps the order of the blocks that pass.
	/// </summary>
	static Block[] RemovePreJumpBlocks(FlightPlanPrescanner.JUMPNODE[] bestJumps, Block[] normalTraffic, TrackServer.Node[] rings) {
	    List<Block> newOut = new List<Block>();
		for(int i=0; i<normalTraffic.Length; i++) {
			if(!IsInPreJumpArea(normalTraffic[i].impactNode, bestJumps, rings)) {
				newOut.Add(normalTraffic[i]);
			}
		}
		return newOut.ToArray();
	}
	
	static Block[] AddRandomNormalizedStrafes(Block[] normalTraffic) {
		for(int i = 0; i < normalTraffic.Length; i++) {
			// Float Range includes both ends, so strafe falls in -1 to 1 and replaces the
			// lane-based strafe; the array is changed in place.
			normalTraffic[i].strafe = Random.Range(-1f, 1f);
		}	
		return normalTraffic;
	}

	static Block[] RemoveWeakBlocks(Block[] normalTraffic) {
	    List<Block> newOut = new List<Block>();
		int chainSpan = 0;
		for(int i = 0; i < normalTraffic.Length; i++) {
			chainSpan = normalTraffic[i].chainEnd - normalTraffic[i].chainStart;
			// Drops only type-5 blocks whose chain span is 4 or less: span 3 is dropped, span 5
			// kept.
			if(chainSpan > 4 || normalTraffic[i].iType != 5) {
				newOut.Add(normalTraffic[i]);
			}
		}
		return newOut.ToArray();
	}

	static Block[] TurnChainspansToCaterpillars(Block[] normalTraffic) {
	    List<Block> newOut = new List<Block>();
		Block block;
		int origImpact;
		for(int i = 0; i < normalTraffic.Length; i++) {
			origImpact = normalTraffic[i].impactNode;
			for(int j=normalTraffic[i].chainStart; j <= normalTraffic[i].chainEnd; j++) {
				block = normalTraffic[i];
				block.chainStart = j;
				block.chainEnd = j;
				block.impactNode = j;
				// Marks the copy on the block's original impact ring, so one hit per chain can be
				// told apart.
				block.bMainHit = (j == origImpact) ? true : false;
				newOut.Add(block);
			}
		}
		return newOut.ToArray();
	}
	
	static Block[] DoubleTrafficForTwoLaneSets(Block[] normalTraffic) {
		Block[] twoSetTraffic = new Block[normalTraffic.Length * 2];
		int index;
		for(int i = 0; i < normalTraffic.Length; i++) {
            index = i * 2;
            twoSetTraffic[index] = normalTraffic[i];
            twoSetTraffic[index+1] = normalTraffic[i];
			twoSetTraffic[index].iLane = normalTraffic[i].iLane + 8;
			// Lane -1 gives copies at 7 and -7, lane 1 gives 9 and -9.
			twoSetTraffic[index + 1].iLane = -twoSetTraffic[index].iLane;
		}
		return twoSetTraffic;
	}

	// tired of collectors missing blocks, time to make it easier as...
	// a) Collector rule: for any block of same color always have angle between this one and previous one
	// b) For any two neighbouring blocks of same color make sure angle is bigger then 45

    static Block[] MakeTrafficEasier2(Block[] traffic, TrackServer.Node[] rings) {
        Random.seed = traffic.Length;
        float timeDist1 = 0.125f;
        float timeDist2 = 0.125f;
        // Stops two short of the end, so arrays of fewer than three blocks are returned unchanged.
        for (int i = 0; i < traffic.Length - 2; i++) {
            float t1 = rings[traffic[i].impactNode].seconds;
            // Looks at up to ten following blocks within 0.125s of block i. The first one past
            // that window gets one new lane draw if it shares block i's lane, which can land on
            // the same lane again.
            for (int j = i + 1; j < Mathf.Min(i + 11, traffic.Length); j++) {
                float t2 = rings[traffic[j].impactNode].seconds;
                if (t2 > t1 + timeDist1) {
                    if (traffic[j].iLane == traffic[i].iLane) {
                        traffic[j].iLane = Random.Range(-1, 2);
                    }
                    break;
                }
                if (traffic[i].iType == traffic[j].iType) {
                    if (traffic[i].iType == 6) {
                        // Inside the window the gap is at most 0.125, so the gap test fails only
                        // at exactly that value and the lane is nearly always copied.
                        if ((t2 - t1 < timeDist2) || Mathf.Abs(traffic[i].iLane - traffic[j].iLane) > 1) {
                            traffic[j].iLane = traffic[i].iLane;
                        }
                    }
                    else {
                        if ((t2 - t1 < timeDist2) || Mathf.Abs(traffic[i].iLane - traffic[j].iLane) < 2) {
                            traffic[j].iLane = traffic[i].iLane;
                        }
                    }
                }
                else if (traffic[i].iType == 6)
                {
                    // Block i's lane is one wall. If it is the center, the other wall is the lane
                    // of the last type-6 block after j anywhere in the array (or -1 if none);
                    // otherwise it is the center. Block j is redrawn until it avoids both.
                    int westWall = traffic[i].iLane;
                    int eastWall;
                    if (westWall == 0)
                    {
                        eastWall = -1;
                        for (int k = j + 1; k < traffic.Length; k++)
                        {
                            if (traffic[k].iType == 6)
                            {
                                eastWall = traffic[k].iLane;
                            }
                        }
                    }
                    else
                    {
                        eastWall = 0;
                    }
                    while (traffic[j].iLane == westWall || traffic[j].iLane == eastWall)
                    {
                        traffic[j].iLane = Random.Range(-1, 2);
                    }
                }
                else {
                    while (traffic[j].iLane == traffic[i].iLane) {
                        traffic[j].iLane = Random.Range(-1, 2);
                    }
                }
            }
        }

        return traffic;
	}
	
	static Block[] MakeTrafficEasier(Block[] traffic, TrackServer.Node[] rings, Song theSong) {
		// Seeded from the song's duration, truncated to whole units.
		Random.seed = (int)Music.Instance.GetDuration(theSong);
		float t1, t2;
		int westWall, eastWall;
		float timeDist = 0.15f;
        bool blocksMustJumpLane = true;
		if(blocksMustJumpLane) {
			// First pass compares neighbours only: two type-6 blocks more than 0.15s apart are
			// made to use different lanes.
			for(int i = 0; i < traffic.Length-2; i++) {
		    	t1 = rings[traffic[i].impactNode].seconds;
                int j = i + 1;
                if (j < rings.Length)
                {
                    t2 = rings[traffic[j].impactNode].seconds;
                    if (t2 > t1 + timeDist)
                    {			    // if the duration between blocks is far away, don't regard them as sequential
                        if (traffic[i].iType == traffic[j].iType && traffic[i].iType == 6)
                        {
                            while (traffic[j].iLane == traffic[i].iLane)
                            {
                                traffic[j].iLane = Random.Range(-1, 2);
                            }
                        }
                    }
			    }
            }
		}
		for(int i = 0; i < traffic.Length-2; i++) {
			t1 = rings[traffic[i].impactNode].seconds;
			for(int j = i+1; j < traffic.Length; j++) {
		    	t2 = rings[traffic[j].impactNode].seconds;
                if (t2 > t1 + timeDist) {			    // if the duration between blocks is far away, don't regard them as sequential
                    break;
                }
                else {
                    // t1 moves to each block in turn, so a run stays open while every gap to the
                    // previous block is within 0.15s, however long the run gets.
                    t1 = t2;
                }
				if(traffic[i].iType == traffic[j].iType) {

                    if (traffic[i].iType == 6) {
                        traffic[j].iLane = traffic[i].iLane;
                    }
                    else {
                        // Blocks of the same non-6 type copy block i's lane only when it is not
                        // the center.
                        if (traffic[i].iLane != 0) {
                            traffic[j].iLane = traffic[i].iLane;
                        }
                    }
                }
                else if (traffic[i].iType == 6) {
                    westWall = traffic[i].iLane;
                    if (westWall == 0) {	// stone lane is center, so find any other matches...
                        eastWall = -1;
                        for (int k = j + 1; k < traffic.Length; k++) {
                            if (traffic[k].iType == 6) {
                                eastWall = traffic[k].iLane;
                            }
                        }
                    }
                    else {
                        eastWall = 0;
                    }
                    while (traffic[j].iLane == westWall || traffic[j].iLane == eastWall) {
                        traffic[j].iLane = Random.Range(-1, 2);
                    }
                }
                else {
                    // Copying the lane first forces at least one draw, so block j always ends up
                    // on a different lane from block i.
                    traffic[j].iLane = traffic[i].iLane;
                    while (traffic[j].iLane == traffic[i].iLane) {
                        traffic[j].iLane = Random.Range(-1, 2);
                    }
                }
            }
        }

        return traffic;
	}

    /// <summary>
    /// Stored in Block.special; Build never sets it, so its blocks keep None.
    /// </summary>
    public enum SpecialBlockType : int {
        None = 0,
        MultiplierBuff = 1,
        GridFiller = 2
    }
}
