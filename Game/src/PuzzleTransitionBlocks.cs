/*
 * Animates blocks flying from a lane into their puzzle cell and hands each one to the puzzle when
 * it arrives. Launch claims the next slot of a fixed ring of 24 Block records, reserves a
 * destination through puzzle.AddPlaceholderBlock and enables the component. Update ages each
 * active block, places it along the highway by easing ring position and strafe from the launch
 * point to the target cell, and draws it with Graphics.DrawMesh. When a block reaches its
 * lifespan, Update calls puzzle.AttemptAddBlock and frees the slot. Mesh, material and the
 * per-type MaterialPropertyBlock array come in through the setters and must be set before the
 * first draw.
 */
using UnityEngine;

public class PuzzleTransitionBlocks : MonoBehaviour
{
    public int renderLayer;
    public float lifespan = 0.15f;
    public Surfer surfer;
    public Puzzle puzzle;

    Mesh mesh;
    Material material;

    struct Block
    {
        public bool isActive;
        public int type;
        public float lifespan;
        public float age;
        public Vector3 startOffset;
        public float startRingOffset;
        public int endPuzzleRow;
        public int endPuzzleCol;
        public float startStrafe;
        public bool isAirborneElite;
    }

    Block[] blocks;
    int maxCount = 24;
    int currentBlock = 0;

    void Start()
    {
        // Starts idle: Launch enables the component and Update disables it again once no block is
        // in flight. Launch must not run before this allocation.
        this.enabled = false;
        blocks = new Block[maxCount];
    }
	
    public void SetMesh(Mesh newMesh)
    {
        mesh = newMesh;
    }
    public void SetMaterial(Material newMaterial)
    {
        material = newMaterial;
    }

    /// <summary>
    /// Shorthand that sends the block to the top row.
    /// </summary>
    public void Launch (int type, int lane, int destinationLane, float ringPosOffset, Vector3 offset, bool isAirborneElite)
    {
        Launch(type, lane, destinationLane, ringPosOffset, offset, isAirborneElite, true);
    }

    /// <summary>
    /// Converts lanes to a starting strafe and a target column; a negative column from the lane
    /// lookup becomes 0.
    /// </summary>
    public void Launch(int type, int lane, int destinationLane, float ringPosOffset, Vector3 offset, bool isAirborneElite, bool addAtTop)
    {
        // since we're using a placeholder block to calculate the position, account for the fact that we're getting a lane and not really a strafe amount
        float strafe = Game.Instance.GetStrafeFromLane(lane);
        int endPuzzleCol = Mathf.Max(0, Game.Instance.GetPuzzleColumnFromLane(destinationLane)); // falling blocks can't be in the center

        Launch(type, strafe, endPuzzleCol, ringPosOffset, offset, isAirborneElite, addAtTop);
    }

    public void Launch (int type, float startStrafe, int destCol, float ringPosOffset, Vector3 offset, bool isAirborneElite, bool addAtTop)
    {
        // Clamps the column into the puzzle: with width 5, a destCol of 7 becomes 4 and -1 becomes
        // 0.
        destCol = Mathf.Min(Puzzle.instance.width-1, Mathf.Max(0, destCol));

        // Cached per launch; Update uses it for the jump-height adjustment.
        isElite = Game.Instance.GetLeague() == Game.Leagues.Elite;
        this.enabled = true;
        blocks[currentBlock].isActive = true;
        blocks[currentBlock].lifespan = lifespan;
        blocks[currentBlock].age = 0;
        blocks[currentBlock].type = type;
        blocks[currentBlock].startOffset = offset;
        blocks[currentBlock].startRingOffset = ringPosOffset; // cache this since it can be called at strange times
        blocks[currentBlock].endPuzzleCol = destCol;
        blocks[currentBlock].startStrafe = startStrafe;
        blocks[currentBlock].isAirborneElite = isAirborneElite;
        // A placeholder is reserved in the column even when the row it returns is replaced by the
        // top row below.
        int addRow = puzzle.AddPlaceholderBlock(destCol);
        
        if (addAtTop || type == 5)
        {
            addRow = puzzle.height - 1;
        }

        blocks[currentBlock].endPuzzleRow = addRow;

        // Slots are reused in a ring, so a 25th launch while all 24 are active overwrites slot 0,
        // and that block is then neither drawn nor added.
        ++currentBlock;
        if (currentBlock >= maxCount)
        {
            currentBlock = 0;
        }
    }

    bool isElite;
	
    void Update()
    {
        int numActive = 0;
        SongSync.HighwayPosition playhead = SongSync.Playhead;
        float playheadPos = playhead.ringPos;

        SongSync.HighwayPosition reusablePosition = new SongSync.HighwayPosition();

        for (int i = 0; i < maxCount; ++i)
        {
            if (blocks[i].isActive)
            {
                blocks[i].age += Time.deltaTime;
                if (blocks[i].age >= blocks[i].lifespan)
                {
                    // The block is handed to the puzzle on the frame its age reaches the lifespan,
                    // with no final draw at the end position.
                    puzzle.AttemptAddBlock(blocks[i].type, blocks[i].endPuzzleCol, blocks[i].isAirborneElite);
                    blocks[i].isActive = false;
                }
                else
                {
                    ++numActive;
                    
                    float percent = blocks[i].age / blocks[i].lifespan;
                    float startRingPos = 0f;
                    float destRingPos = puzzle.GetRowRingOffset(blocks[i].endPuzzleRow);
                    // Ring position is eased from the current playhead to the target row's offset
                    // ahead of it, so the block stays relative to the moving playhead rather than
                    // to where it was launched.
                    float curRingPos = playheadPos + Ease.easeOutExpo(startRingPos, destRingPos, percent);
                    float startStrafe = blocks[i].startStrafe;
                    float destStrafe = Game.Instance.GetStrafeFromPuzzleColumn(blocks[i].endPuzzleCol);
                    float curStrafe = Ease.easeOutExpo(startStrafe, destStrafe, percent);
                    Vector3 laneOffsetCur = new Vector3(curStrafe, 0f, 0f);


                    reusablePosition.Init(curRingPos);
                    TrackServer.Node node = Highway.Instance.GetInterpolatedNode(reusablePosition);
                    // The lateral offset is rotated into the highway node's frame before being
                    // added to the node position.
                    laneOffsetCur = node.rot * laneOffsetCur;


                    Vector3 renderPos = node.pos + laneOffsetCur;

                    if (surfer.isJumping && isElite)
                    {
                        // don't test to see if !IsNullPos(node.pos), since we start of thinking we are jumping but then don't actually make it
                        float curOld = surfer.GetJumpHeight((int)(curRingPos - 0f));
                        float curNext = surfer.GetJumpHeight((int)(curRingPos + 1f));

                        // Heights are sampled at the whole ring positions on either side and
                        // blended linearly: at 12.25, with heights 2 and 6, the block sits at 3.
                        // If either sample is at or below the threshold, the highway height is
                        // kept.
                        if (curOld > -9999911f && curNext > -9999911f)
                        {
                            // update our transform1 to add our dynamic jump height
                            renderPos.y = curOld + (curRingPos - Mathf.Floor(curRingPos)) * (curNext - curOld);
                        }
                    }
                    // The property block is picked by block type, so the array must have an entry
                    // for every type launched.
                    Graphics.DrawMesh(mesh, renderPos, node.rot, material, renderLayer, null, 0, materialProperties[blocks[i].type]);
                }
            }
        }
        // Disabling stops Update until the next Launch.
        if (numActive < 1)
        {
            this.enabled = false;
        }
    }

    MaterialPropertyBlock[] materialProperties;
    public void SetMaterialPropertyBlockArray(MaterialPropertyBlock[] propArray)
    {
        materialProperties = propArray;
    }
}
