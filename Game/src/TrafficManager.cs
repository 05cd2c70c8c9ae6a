/*
 * Feeds a fixed pool of on-screen blocks from the whole song's traffic list, places each block on
 * the highway every frame, tests it once against the player as it passes, and draws it.
 * OnTrafficBuilt first reshapes the incoming list (lane smoothing, air-block flattening, clearing
 * or trailing around optimal jumps), then fills activeTraffic through Respawn and builds the
 * colour property blocks that are indexed by block type. Update does work only after a
 * GameplayStart with traffic enabled and until GameplayEnd, and it reads activeTraffic and
 * materialProperties, so TrafficBuilt must arrive before it runs. Results leave through Messenger
 * broadcasts, flyups, transitionBlocks or powerups, and a collected slot, or one nine rings behind
 * the player, is refilled with the next block in list order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TrafficManager : MonoBehaviour
{
	public Surfer player;
	public Mesh mesh;
	public Material material;
	public Mesh meshSpike;
	public Material materialSpike;
	public PuzzleTransitionBlocks transitionBlocks;
	/// <summary>
	/// Size of the activeTraffic pool, so at most this many blocks are placed, tested and drawn at
	/// once; caterpillars mode raises it to at least 350.
	/// </summary>
	public int numBlocks = 30;
	public Thruster thruster;
	public Material thrusterMaterial;
	public Vector3 thrusterOffset;
	public float heightOffset;
	public Rail_WavingWater railWaterSurface;
	public int renderLayer;
	public int renderLayerClose;
	public RailJump railJump;
	public bool useLanePositions = true;
	public float validCollisionOffsetPuzzle = 0.55f; // in lanes
	public float validCollisionOffsetMonoColor = 0.55f; // in lanes
	public float validCollisionOffsetMonoGrey = 0.1f; // in lanes
	public float ringDistForCloseRenderLayer = 11f; // (in rings)
	public Vector3 colorBlockScale;
	public float airRoadDelayForFirstImpact = 0.5f; //how long in seconds after a jump starts and before the first collision should happen
	public Mesh casualSpikeMesh;
	public Material casualSpikeMaterial;
	public Flyups flyups;
	public Puzzle puzzle;

	[HideInInspector]
	public ActiveBlock[] activeTraffic;
	/// <summary>
	/// Whole-song block list as received, or as rebuilt by OnTrafficBuilt when blocks are removed
	/// or trail blocks are spliced in.
	/// </summary>
	TrafficGenerator.Block[] allTraffic;
	private SongSync.HighwayPosition mPlayHead;
	/// <summary>
	/// Index of the next allTraffic entry to hand out; it is also stored as each slot's trafficID,
	/// which OnHideBlocks matches against.
	/// </summary>
	int nextTrafficID;

	[HideInInspector]
	public MaterialPropertyBlock[] materialProperties;
	int emissionID;
	bool bTricky;
	/// <summary>
	/// Ring range recorded by TurnGreysToColors; greys that respawn inside it become type 6.
	/// </summary>
	int noGreyZoneStart = 0;
	int noGreyZoneEnd = 0;
	float trafficCompression = 0f; // 0 for uncompressed blocks in world space, 1 for blocks locked at the playhead

	[HideInInspector]
	public bool ignoreCollisions = false;

    private bool shouldUpdate = true;

    private bool usePuzzle = true;

    bool isCasual;

    [HideInInspector]
    public bool hideBlocks = false;

    void Awake()
    {
        // Keeps Update idle until OnGameplayStart turns it on, since the pool and property blocks
        // do not exist before TrafficBuilt.
        shouldUpdate = false;
    }

    void OnEnable()
    {
        // Each listener added here is removed in OnDisable, so a disabled manager receives none of
        // these messages.
        Messenger.AddListener("GameplayStart", OnGameplayStart);
        Messenger.AddListener("GameplayEnd", OnGameplayEnd);

        Messenger<TrafficGenerator.SpecialBlockType>.AddListener("LaunchPowerup", OnLaunchPowerup);
        Messenger<TrafficGenerator.Block[]>.AddListener("TrafficBuilt", OnTrafficBuilt);
        Messenger<Shader>.AddListener("UpdateTrafficShader", OnUpdateTrafficShader);

        Messenger<int[]>.AddListener("HideBlocks",OnHideBlocks);
    }

	void Start()
	{
		
	}

    /// <summary>
    /// Removes the listeners that OnEnable adds.
    /// </summary>
    void OnDisable()
    {
        Messenger.RemoveListener("GameplayStart", OnGameplayStart);
        Messenger.RemoveListener("GameplayEnd", OnGameplayEnd);

        Messenger<TrafficGenerator.SpecialBlockType>.RemoveListener("LaunchPowerup", OnLaunchPowerup);
        Messenger<TrafficGenerator.Block[]>.RemoveListener("TrafficBuilt", OnTrafficBuilt);
        Messenger<Shader>.RemoveListener("UpdateTrafficShader", OnUpdateTrafficShader);
        Messenger<int[]>.RemoveListener("HideBlocks", OnHideBlocks);
    }

    void OnUpdateTrafficShader(Shader shader)
    {
        material.shader = shader;
    }

    void OnGameplayStart()
    {
        // hideBlocks only stops drawing; collision testing is stopped separately through
        // ignoreCollisions, which the visualizer also sets.
        if(!CharacterManager.Instance.useTraffic)
        {
            hideBlocks = true;
        }

        if(!CharacterManager.Instance.useTraffic || Game.Instance.mode == Game.Modes.Visualizer)
        {
            ignoreCollisions = true;
        } 
		
		// Read once per start; Update uses it to pull every block toward the playhead.
		trafficCompression = CharacterManager.Instance.trafficCompression;

        // One playhead object is reused for every block in Update as a scratch position for
        // highway interpolation.
        mPlayHead = new SongSync.HighwayPosition();

        // Tricky and Visualizer use tricky rules (grey type 5 blocks drawn as spikes, separate
        // hit widths). Elite turns this off except in Visualizer.
        bTricky =(Game.Instance.mode==Game.Modes.Tricky)||(Game.Instance.mode==Game.Modes.Visualizer);

        if (Game.Instance.GetLeague() == Game.Leagues.Elite && Game.Instance.mode != Game.Modes.Visualizer)
        {
            bTricky = false;
        }

        isCasual = (Game.Instance.GetLeague() == Game.Leagues.Casual);

        usePuzzle = CharacterManager.Instance.usePuzzleGrid;
        // Without traffic Update stays off for the whole run, so no blocks are placed, tested or
        // drawn.
        if (CharacterManager.Instance.useTraffic)
        {
            shouldUpdate = true;
        }
        else
        {
            shouldUpdate = false;
        }
    }

    void OnGameplayEnd()
    {
        shouldUpdate = false;
    }

	public ActiveBlock[] GetActiveTraffic()
	{
		return activeTraffic;
	}

    /// <summary>
    /// Only slots now in the pool are affected; an ID whose block has not spawned yet or has
    /// already been replaced is matched by nothing.
    /// </summary>
    public void OnHideBlocks(int[] trafficIDsToHide)
    {
        for (int i = 0; i < trafficIDsToHide.Length; i++)
        {
            int idToHide = trafficIDsToHide[i];
            
            // Hits to main song have top level song sync traffic ID.  Use that to mark these blocks invisible.
            for (int j = 0; j < activeTraffic.Length; j++)
            {
                if (activeTraffic[j].trafficID == idToHide)
                {
                    activeTraffic[j].bVisible = false;
                }
            }
        }
    }


	//now everything is set up, so we can now start drawing and checking things
	void OnTrafficBuilt(TrafficGenerator.Block[] blocks)
	{
		// Pool is made larger before the tables are built further down, so the new size takes
		// effect in this call.
		if (CharacterManager.Instance.caterpillars)
		{
			numBlocks = Mathf.Max(numBlocks, 350);
		}

		TrackServer.Node[] rings = Highway.Instance.rings;
		allTraffic = blocks;

		int lastBlockType = 0;
		float previousRingForBlockAdjustment = 0;
		float previousLaneForAdjustment = 0;
		
		// lastBlockType ends up as the type of the final block, which later becomes the type of
		// every trail block.
		for (int i=0; i<allTraffic.Length; i++)
		{
			lastBlockType = allTraffic[i].iType;

            if (CharacterManager.Instance.blocksInLanes)
            {
                //we leave the lane generation up to the puzzle pattern
            }
            else
            {
                // Random strafe in [-3, 3], clamped so it moves from the previous block by at most
                // ten times the seconds between their rings. Example: previous strafe 0, rings 0.1
                // s apart, roll 2.5, so the limit is 1 and strafe becomes 1.
                float laneValueForBlock = 3 * UnityEngine.Random.Range(-1f, 1f);
                float currRingForBlockAdjustment = rings[allTraffic[i].impactNode].seconds;
                float timeBetweenRings = currRingForBlockAdjustment - previousRingForBlockAdjustment;
                float blockAdjustment = timeBetweenRings * 10;
                if (Mathf.Abs(laneValueForBlock - previousLaneForAdjustment) > blockAdjustment)
                {
                    if (laneValueForBlock > previousLaneForAdjustment)
                    {
                        laneValueForBlock = previousLaneForAdjustment + blockAdjustment;
                    }
                    else
                    {
                        laneValueForBlock = previousLaneForAdjustment - blockAdjustment;
                    }
                }
                allTraffic[i].strafe = laneValueForBlock;
                previousRingForBlockAdjustment = currRingForBlockAdjustment;
                previousLaneForAdjustment = laneValueForBlock;
            }

            // On rings where a jump height is set, the block becomes a single-ring chain centred
            // at strafe 0, overriding any lane chosen above.
            if(CharacterManager.Instance.useAirBlocks &&
               rings[allTraffic[i].impactNode].veryBestJumps_JumpHeight > 0)
            {
                allTraffic[i].chainEnd = allTraffic[i].impactNode;
                allTraffic[i].chainStart = allTraffic[i].impactNode;
                allTraffic[i].strafe = 0;
            }
		}

        // For each optimal-jump ring, removes blocks whose impactNode lies from
        // removeBlocksNearOptimalJumps rings before it up to 15 rings past the ring where the jump
        // ends; the scan treats the list as ordered by impactNode.
        if(CharacterManager.Instance.removeBlocksNearOptimalJumps > 0)
        {
            List<TrafficGenerator.Block> blockList = new List<TrafficGenerator.Block>(allTraffic);
            for(int i=0; i<rings.Length; ++i)
            {
                if(rings[i].isOptimalJump)
                {
                    int zoneStart = i - CharacterManager.Instance.removeBlocksNearOptimalJumps;
                    int ringForEndOfJump = Highway.Instance.GetRingFromElapsedTime(rings[i].seconds + rings[i].jumpSeconds);
                    // Clamped to the last ring so a jump near the song end does not reach past the
                    // highway.
                    int zoneEnd = Mathf.Min(rings.Length - 1, ringForEndOfJump + 15);
                    int firstIndexToRemove = -1;
                    int lastIndexToRemove = -1;
                    for(int j=0; j<blockList.Count; ++j)
                    {
                        if(firstIndexToRemove < 0)
                        {
                            if(blockList[j].impactNode >= zoneStart)
                            {
                                firstIndexToRemove = j;
                            }
                        }
                        if(lastIndexToRemove < 0)
                        {
                            if(blockList[j].impactNode >= zoneEnd)
                            {
                                lastIndexToRemove = j;
                                break;
                            }
                        }
                    }
                    // No block reaches zoneEnd, so the removal runs to the end of the list.
                    if(lastIndexToRemove < 0) lastIndexToRemove = blockList.Count;
                    if(firstIndexToRemove >= 0) blockList.RemoveRange(firstIndexToRemove, lastIndexToRemove - firstIndexToRemove);
                }
            }
            allTraffic = blockList.ToArray();
        }

        // For each optimal-jump ring i, replaces nearby blocks with a trail that sweeps across
        // lanes up to the jump, then blends the following 100 rings back toward the centre.
        if(CharacterManager.Instance.useBlockTrailToOptimalJumps)
        {
            List<TrafficGenerator.Block> blockList = new List<TrafficGenerator.Block>(allTraffic);
            int preceedingJumpBlocks = 40;
            int followingJumpBlocks = 5;
            for(int i=0; i<rings.Length; ++i)
            {
                if(rings[i].isOptimalJump)
                {
                    // Trail covers rings from 40 before the jump up to, but not including, 5 after
                    // it, clamped to the highway.
                    int trailStart = Mathf.Max(0, i - preceedingJumpBlocks);
                    int trailEnd = Mathf.Min(rings.Length - 1, i + followingJumpBlocks);

                    List<TrafficGenerator.Block> trailBlocks = new List<TrafficGenerator.Block>();
                    int countForLane = 0;
                    for(int j=trailStart; j<trailEnd; ++j)
                    {
                        if(j % 3 == 0)
                        {
                            TrafficGenerator.Block trailBlock;
                            trailBlock = new TrafficGenerator.Block();
                            trailBlock.impactNode = j;
                            trailBlock.chainEnd = j;
                            trailBlock.chainStart = j;
                            trailBlock.iType = lastBlockType;
                            trailBlock.iLane = UnityEngine.Random.Range(-1, 2);
                            // countForLane counts every ring from trailStart, not only the ones
                            // that get a block, so strafe climbs by 1.2 per trail block. Example:
                            // i = 100, trailStart 60: ring 60 gives -8, ring 63 gives -6.8, ring
                            // 102 gives 8.8, which is clamped to 8.5.
                            trailBlock.strafe = -8f + (countForLane * 0.4f);
                            if(trailBlock.strafe > 8.5)
                            {
                                trailBlock.strafe = 8.5f;
                            }
                            trailBlocks.Add(trailBlock);
                        }
                        countForLane += 1;
                    }

                    // Splices the trail in at the first block past trailStart, replacing that
                    // block and the ones after it up to trailEnd + 2.
                    for(int j=0; j<blockList.Count; ++j)
                    {
                        if(blockList[j].impactNode > trailStart)
                        {
                            int k = j;
                            while(k < blockList.Count && blockList[k].impactNode <= trailEnd + 2)
                            {
                                ++k;
                            }
                            blockList.RemoveRange(j, k - j);
                            blockList.InsertRange(j, trailBlocks);
                            break;
                        }
                    }


                    // Blocks after the jump ring, up to 100 rings on, get strafe falling linearly
                    // from 8 to 0; trail blocks already placed after ring i are overwritten as
                    // well.
                    int trailBlendLength = 100;
                    int blendTrailEnd = i + trailBlendLength;
                    for(int j=0; j<blockList.Count; ++j)
                    {
                        if(blockList[j].impactNode > blendTrailEnd)
                        {
                            break;
                        }
                        if(blockList[j].impactNode > i)
                        {
                            if(blockList[j].impactNode <= blendTrailEnd)
                            {
                                TrafficGenerator.Block b = blockList[j];
                                float distanceScale = 8.0f / trailBlendLength;
                                // Example: a block 50 rings after the jump gets 8 - 50 * 0.08 = 4;
                                // one 3 rings after gets 7.76.
                                b.strafe = 8 - ((blockList[j].impactNode - i) * distanceScale);

                                blockList[j] = b;
                            }
                        }
                    }
                }
            }
            allTraffic = blockList.ToArray();
        }

		//and build the tables:
		activeTraffic = new ActiveBlock[numBlocks];
		nextTrafficID = 0;
		for(int i=0; i<numBlocks; i++)
		{
			Respawn(i);
		}

		//We want to make 9 materials from a single base material, by changing the emmission color
		//We can do this more efficiently by using MaterialPropertyBlocks instead of creating a shit ton of unique materials
		materialProperties = new MaterialPropertyBlock[9];
		emissionID = Shader.PropertyToID("_Color");
		// Slots 0..5 are the block colours, taken from the elite palette in the Elite league and
		// from the normal palette otherwise.
		for (int i = 0; i < 6; i++)
		{
			materialProperties[i] = new MaterialPropertyBlock();
			if (Game.Instance.GetLeague() == Game.Leagues.Elite)
			{
				materialProperties[i].AddColor(emissionID, GlobalColors.GetEliteColorFromID(i));
			}
			else
			{
				materialProperties[i].AddColor(emissionID, GlobalColors.GetBlockColorFromColorID(i));
			}
		}

		// Slots 6 and 7 are filled each frame in Update with the current highway colours; slot 8
		// always takes elite colour 8.
		materialProperties[6] = new MaterialPropertyBlock();
		materialProperties[7] = new MaterialPropertyBlock();
        materialProperties[8] = new MaterialPropertyBlock();
        materialProperties[8].AddColor(emissionID, GlobalColors.GetEliteColorFromID(8));

		// transitionBlocks share the same mesh, material and property array, so launched blocks
		// keep the colours of the blocks they came from.
		if (transitionBlocks != null)
		{
			transitionBlocks.SetMesh(mesh);
			transitionBlocks.SetMaterial(material);
			transitionBlocks.SetMaterialPropertyBlockArray(materialProperties);
		}
	}

	//turn any greys to a random non-stone color
	public void TurnGreysToColors(int ringStart, int ringEnd)
	{
		// Recording the range makes greys that respawn later inside it become type 6 in Respawn,
		// while the loop below converts greys already in the pool.
		noGreyZoneStart = ringStart;
		noGreyZoneEnd = ringEnd;

		for (int i=0; i<activeTraffic.Length; i++)
		{
			if (activeTraffic[i].impactRing >= ringStart && activeTraffic[i].impactRing <= ringEnd && activeTraffic[i].type == 5)
			{
				activeTraffic[i].type = TrafficGenerator.GetRandomNonStoneColor(bTricky);
			}
		}
	}

	void Respawn(int blockID)
	{
		// Copies the next allTraffic entry into the slot and clears its test flags, so Update will
		// test it again when it reaches the player.
		if (nextTrafficID < allTraffic.Length)
		{
			TrafficGenerator.Block b = allTraffic[nextTrafficID];
			activeTraffic[blockID].bCollisionTested = false;
			activeTraffic[blockID].bDoneCollisionTesting = false;
			activeTraffic[blockID].bVisible = true;
			activeTraffic[blockID].trafficID = nextTrafficID;
            activeTraffic[blockID].impactRing = b.impactNode;

            activeTraffic[blockID].strength = b.fStrength;
            activeTraffic[blockID].strafe = b.strafe;
            activeTraffic[blockID].lane = b.iLane;
            activeTraffic[blockID].lane = b.iLane;
			activeTraffic[blockID].type = b.iType;
            activeTraffic[blockID].special = b.special;
            
            if(b.bMainHit)
            {
                activeTraffic[blockID].bMainHit = true;
            }
            else
            {
                activeTraffic[blockID].bMainHit = false;
            }

			//turn grays into something else
			if (activeTraffic[blockID].type == 5 && activeTraffic[blockID].impactRing >= noGreyZoneStart && activeTraffic[blockID].impactRing <= noGreyZoneEnd)
			{
				activeTraffic[blockID].type = 6; //random mono color
			}

			nextTrafficID++;
		}
		else
		{
			// List exhausted: the slot stays hidden and counts as tested, so Update neither tests
			// nor draws it.
			activeTraffic[blockID].bVisible = false;
			activeTraffic[blockID].bCollisionTested = true;
		}
	}

	public int CountActiveCars(int lane)
	{
		int res = 0;
		// Counts every pool slot with that lane, whether visible or exhausted.
		for (int i=0; i<numBlocks; i++)
		{
			if (activeTraffic[i].lane == lane)
				res++;
		}

		return res;
	}

	public int GetNextCarType(int lane)
	{
		BlockData bd = GetNextCar(lane);
		if(bd == null)
		{
			return -1;
		}
		return bd.activeBlock.type;
	}

	/// <summary>
	/// Returns the pool slot in this lane with the smallest ringPos at or ahead of the playhead, or
	/// null when there is none; GetNextCarType turns that null into -1.
	/// </summary>
	public BlockData GetNextCar(int lane)
	{
		BlockData res = null;
		int nextCarID = -1;
		float closestCarDist = 9999;
		float dist;
        float ringPos = SongSync.Playhead.ringPos;
		for (int i=0; i<numBlocks; i++)
		{
			if (activeTraffic[i].lane == lane && activeTraffic[i].ringPos >= ringPos)
			{
				dist = activeTraffic[i].ringPos - ringPos;
				if (dist < closestCarDist)
				{
					closestCarDist = dist;
					nextCarID = i;
				}
			}
		}

		if (nextCarID >= 0)
		{
			res = new BlockData();
			// ActiveBlock is a struct, so the result holds a copy that later pool updates do not
			// change.
			res.activeBlock = activeTraffic[nextCarID];
		}

		return res;
	}

	public TrafficGenerator.Block[] GetAllTraffic()
	{
		return allTraffic;
	}

	public class BlockData
	{
		public ActiveBlock activeBlock;
	}

	/// <summary>
	/// Per-slot runtime state; pos, rot and ringPos are rewritten every frame in Update, while the
	/// rest is set by Respawn.
	/// </summary>
	public struct ActiveBlock
	{
		public int trafficID;
        public float impactRing;
		public int type;
		public int lane; //use to determine which player this block is relevant to
		public float strafe;
        public int chainPost;
        public int chainPre;
        public bool bCollisionTested;
        public bool bDoneCollisionTesting;
        public bool bVisible;
        /// <summary>
        /// Compressed ring position from the last Update, which is what collision timing,
        /// GetNextCar and the render-layer choice compare with the playhead.
        /// </summary>
        public float ringPos;      
        public Vector3 pos;
        public bool bMainHit;
        public float strength; // 0.0 for weak, 1.0 for strong
        public TrafficGenerator.SpecialBlockType special;
        public Quaternion rot;
	}

    /// <summary>
    /// For GridFiller, launches mono-colour blocks from the player's lane into each puzzle column.
    /// Example: 5 open rows gives 2 blocks, 1 gives 1, 0 gives none.
    /// </summary>
    private void OnLaunchPowerup(TrafficGenerator.SpecialBlockType type)
    {
        bool useExpansionForce = false;
        int blockType = 6;//6 is mono color;
        int lane = Game.Instance.GetLaneFromStrafe(player.strafe);
        Vector3 faceDirection = new Vector3(player.strafe, 0, 0);

        switch(type)
        {
            case TrafficGenerator.SpecialBlockType.GridFiller:
            {
                for(int i=0; i<puzzle.width; ++i)
                {
                    int blocksInColumn = puzzle.GetOpenRowCount(i);
                    if(blocksInColumn > 0)
                    {
                        blocksInColumn = Mathf.Max(1, blocksInColumn/2);
                    }

                    for(int j=0; j<blocksInColumn; ++j)
                    {
                        bool isGlowing = false;
                        transitionBlocks.Launch(blockType, lane, Game.Instance.GetLaneFromPuzzleColumn(i), 0, faceDirection, useExpansionForce, isGlowing);
                    }
                }
                break;
            }
        }
    }

    private void Update()
    {
        if(!shouldUpdate)
        {
            return;
        }

		Highway hwy = Highway.Instance;

		//we need one specific shader/material for highway color because we need its z value to always stay bottom-most so that it doesn't trample other things
		materialProperties[6].Clear();
		// Refreshed every frame so slots 6 and 7 follow the current highway colour and its
		// inverse.
		materialProperties[6].AddColor(emissionID, GlobalColors.HighwayColor);
        materialProperties[7].Clear();
        materialProperties[7].AddColor(emissionID, GlobalColors.HighwayColorInverse);

		float playerPos = SongSync.Playhead.ringPos;

		TrackServer.Node originNode;
		bool localCollision;
		Vector3 strafe;

		bool didCollect = false;
		float trafficCompressionAmount;
		float farDist;
		int renderLayerToUse;

        bool useAutomaticTrafficCollision = CharacterManager.Instance.useAutomaticTrafficCollision;
		// Blocks closer than 50 rings ride the waving water; farther ones follow the road height.
		farDist = playerPos + 50; // Damn magic numbers
        bool useAirBlocks = CharacterManager.Instance.useAirBlocks;
        bool deleteGreyMode = (CharacterManager.Instance.greyBlockMode == CharacterManager.GREYBLOCKMODE.deleteall);

        for (int i=0; i<numBlocks; i++)
        {
            // Only decides whether the block is drawn this frame; collision testing below ignores
            // it.
            localCollision = activeTraffic[i].bVisible && !hideBlocks;

            didCollect = false;

            float rp = activeTraffic[i].impactRing;
            float rpcompressed = rp;
            trafficCompressionAmount = trafficCompression;
            // Moves the block toward the playhead by the compression fraction. Example:
            // compression 0.5, impact ring 120, player at 100 gives 110; 0 keeps 120, 1 puts it on
            // the player.
            rpcompressed = rp - trafficCompressionAmount * (rp - playerPos);
            mPlayHead.InitUnsafe(rpcompressed);

            originNode = Highway.Instance.GetInterpolatedNode(mPlayHead);
            strafe = new Vector3(activeTraffic[i].strafe, 0, 0);
			Vector3 rotatedStrafe = originNode.rot * strafe;
			// Strafe is rotated by the ring's orientation so sideways offsets follow the highway's
			// turns.
			activeTraffic[i].pos = originNode.pos + rotatedStrafe;

            if (rpcompressed < farDist)
            { 
                float waterHeight = hwy.GetWavingWaterHeight(mPlayHead.ringPos, 0);
                float roadHeight = originNode.pos.y;
                // Road height below the water lowers the block by up to 0.85, and the next line
                // adds a sine that repeats every 35 rings. Example: at compressed ring 8.75 the
                // sine is 1, adding -0.25 + 0.2 = -0.05.
                float traffic_sea_tunnel_offset = Mathf.Max(-0.85f, Mathf.Min(0, roadHeight - waterHeight));
				
				//wavey and twisty around in the float channel: 
				traffic_sea_tunnel_offset += -0.25f + 0.2f*Mathf.Sin(2f * Mathf.PI * ((rpcompressed % 35f) / 35f));
				
                activeTraffic[i].pos.y = heightOffset + waterHeight + traffic_sea_tunnel_offset;
            }
            else
            {
                activeTraffic[i].pos.y = originNode.pos.y + heightOffset;
            }

            float currJumpHeight = 0;
            if(useAirBlocks)
            {
                // On rings with a jump height, the block is lifted to one unit below the
                // interpolated jump height, and never lowered.
                float startRingJumpHeight = Highway.Instance.rings[mPlayHead.iCurrentRing].veryBestJumps_JumpHeight;
                float endRingJumpHeight = Highway.Instance.rings[mPlayHead.iNextRing].veryBestJumps_JumpHeight;
                if(startRingJumpHeight > 0 || endRingJumpHeight > 0)
                {
                    currJumpHeight = Mathf.Lerp(startRingJumpHeight, endRingJumpHeight, mPlayHead.fRingLerp);
                    
                    float mininumRollerHeight = Mathf.Max(0, currJumpHeight - 1); // A little height over the height of the jump 
                    activeTraffic[i].pos.y += mininumRollerHeight;
                }
            }

            activeTraffic[i].ringPos = mPlayHead.ringPos;

            // Each block is tested once; the flag stays set until Respawn refills the slot.
            if (!activeTraffic[i].bCollisionTested)
            {
				float validCollisionOffset;
				if (bTricky)
				{
					// In tricky rules, coloured types (above 5) and greys get separate hit widths;
					// otherwise one puzzle width applies to all.
					validCollisionOffset = (activeTraffic[i].type > 5) ? validCollisionOffsetMonoColor : validCollisionOffsetMonoGrey;
				}
				else
				{
					validCollisionOffset = validCollisionOffsetPuzzle;
				}

                // The test fires on the first frame the block's compressed position reaches or
                // passes the player.
                if (activeTraffic[i].ringPos <= playerPos)
                {
                    if (!ignoreCollisions)
                    {
                        Messenger<int, float, Vector3>.Broadcast("TrafficCollisionTested", activeTraffic[i].type, activeTraffic[i].strafe, activeTraffic[i].pos);
                    }

                    activeTraffic[i].bCollisionTested = true;

                    // A jumping player is tested only when air blocks are on and this ring has a
                    // jump height; otherwise the block is passed without a hit or a miss.
                    if (!player.isJumping || (useAirBlocks && currJumpHeight > 0))
                    {
                        if(!ignoreCollisions)
                        {
                            bool missed = true;
                            
                            // Hit when the block's strafe is within the offset of the player's
                            // strafe, edges included. Example: offset 0.55, player at 1.0: a block
                            // at 1.5 hits, one at 1.6 misses.
                            if(strafe.x <= player.strafe+validCollisionOffset && strafe.x >= player.strafe-validCollisionOffset)
                            {
                                missed = false;
                            }

                            if(!missed && useAirBlocks)
                            {
                                if(currJumpHeight > 0 || player.isJumping)
                                {
                                    // With air blocks, a strafe hit still misses if the player's
                                    // jump height is more than 3 away from the ring's jump height.
                                    float rollerJumpHeightDist = Mathf.Abs(player.jumpHeight - currJumpHeight);
                                    float mininumRollerJumpHeightDist = 3f;
                                
                                    if(rollerJumpHeightDist > mininumRollerJumpHeightDist)
                                    {
                                        missed = true;
                                    }
                                }
                            }

                            // When automatic collision is off, nothing is broadcast here and the
                            // block stays until it falls nine rings behind.
                            if(useAutomaticTrafficCollision)
                            {
                                if(missed)
                                {
                                    Messenger<int,int,Vector3>.Broadcast("TrafficMissed", activeTraffic[i].type, activeTraffic[i].lane, activeTraffic[i].pos, MessengerMode.DONT_REQUIRE_LISTENER);
                                }
                                else
                                {
                                    Messenger<int, int, Vector3>.Broadcast("TrafficCollected", activeTraffic[i].type, activeTraffic[i].lane, activeTraffic[i].pos);

                                    
                                    // Mono mode has been ported to the old school get it flying consistently method.
                                    if (!usePuzzle || isCasual)
                                    {
                                        // Without the puzzle, or in the Casual league, coloured
                                        // blocks fly up from their position and greys are counted
                                        // only through the broadcast.
                                        if (activeTraffic[i].type != 5)
										{
											flyups.LaunchAtWorldPos(activeTraffic[i].pos, activeTraffic[i].type, 0, flyups.holdStillTime);
                                        }
                                    }
                                    else
                                    {
                                        if (activeTraffic[i].special != TrafficGenerator.SpecialBlockType.None)
                                        {
                                            if(SpecialPurpose.instance.isScooping)
                                            {
                                                SpecialPurpose.instance.SetScoopOccupant(activeTraffic[i].special);
                                            }
                                            else
                                            {
                                                SpecialPurpose.LaunchPowerup(activeTraffic[i].special);
                                            }
                                        }
                                        else
                                        {
                                            // Puzzle mode sends the block into the grid, shifted
                                            // by the current push direction from its own lane.
                                            transitionBlocks.Launch(activeTraffic[i].type, activeTraffic[i].lane, activeTraffic[i].lane + SpecialPurpose.instance.GetPushDirection(), 0, strafe, false);

                                            if (activeTraffic[i].type == 5)
                                            {
                                                ScorecardFinal.greysHit += 1;
                                            }
                                        }
                                    }
                                    didCollect = true;
                                    localCollision = false;
                                }
                            }

                            if(didCollect)
                            {
                                // A collected slot is refilled at once, so the next block in the
                                // list takes its place this frame.
                                Respawn(i);
                            }
                        } // !ignore collisions
                    }
                }
            }

			activeTraffic[i].rot = originNode.rot;

			// Blocks left nine rings behind the player are recycled and not drawn this frame.
			if (mPlayHead.ringPos < playerPos - 9)
			{
				Respawn(i);
				localCollision = false;
			}

			
			if (localCollision)
            {
                // Blocks within ringDistForCloseRenderLayer rings of the player go on the close
                // layer.
                renderLayerToUse = (activeTraffic[i].ringPos <= playerPos + ringDistForCloseRenderLayer) ? renderLayerClose : renderLayer;

				if (bTricky)
				{
					if (activeTraffic[i].type != 5)
					{
                        Graphics.DrawMesh(mesh, Matrix4x4.TRS(activeTraffic[i].pos, originNode.rot, colorBlockScale), material, renderLayerToUse, null, 0, materialProperties[activeTraffic[i].type]);

                        // DRAW BLOCKS AROUND THE MAIN BLOCK
                        if(activeTraffic[i].special == TrafficGenerator.SpecialBlockType.GridFiller)
                        {
                            // GridFiller blocks get five extra copies with fresh random rotations
                            // each frame, drawn on top of the main block.
                            for(int j=0; j<5; ++j)
                            {
                                Quaternion rotOff = Quaternion.AngleAxis(UnityEngine.Random.Range(0f,360f),Vector3.up) * Quaternion.AngleAxis(UnityEngine.Random.Range(0f,360f), Vector3.right) * Quaternion.AngleAxis(UnityEngine.Random.Range(0f,360f), Vector3.forward);
                                Graphics.DrawMesh(mesh, Matrix4x4.TRS(activeTraffic[i].pos, originNode.rot * rotOff, colorBlockScale), material, renderLayerToUse, null, 0, materialProperties[activeTraffic[i].type]);
                            }
                        }
					}
					else
					{
                        // Tricky greys are drawn as spikes: the casual spike unrotated in
                        // delete-all grey mode, otherwise the normal spike turned with the
                        // highway.
                        if(deleteGreyMode)
                        {
                            Graphics.DrawMesh(casualSpikeMesh, activeTraffic[i].pos,Quaternion.identity, casualSpikeMaterial, renderLayerToUse);
                        }
                        else
                        {
						    Graphics.DrawMesh(meshSpike, activeTraffic[i].pos, activeTraffic[i].rot, materialSpike, renderLayerToUse);
                        }
					}
				}
				else
				{
                    // Outside tricky rules every type, greys included, is drawn as a coloured
                    // block.
                    Graphics.DrawMesh(mesh, Matrix4x4.TRS(activeTraffic[i].pos, originNode.rot, colorBlockScale), material, renderLayerToUse, null, 0, materialProperties[activeTraffic[i].type]);
				}
            }
        }
    }
}
