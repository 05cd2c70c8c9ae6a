/*
 * Holds a width-by-height grid of coloured blocks, row 0 at the bottom, placed in the top row and
 * settling one row every blockFallDuration seconds. Callers reserve a row with AddPlaceholderBlock
 * and then place the block with AttemptAddBlock, which also handles a full column.
 * MarkMatchedCells flood-fills same-colour groups and flags those of at least minMatchSize; a
 * collection run scores and empties flagged cells when the match timer expires off a jump, on some
 * landings, or on overflow. Player, traffic and multiplier events arrive through Messenger
 * listeners registered in Init, and the grid-based trick multiplier is broadcast back.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Puzzle : MonoBehaviour
{
    /// <summary>
    /// Defaults only; Init replaces width and height with the CharacterManager column and row
    /// counts before the grid is allocated.
    /// </summary>
    public int width = 3;
    public int height = 7;

    public int minMatchSizeTricky = 1;
    public int minMatchSizePuzzle = 3;

    public Flyups flyups;

    //changed this to increase potential combo factor
    public float matchDurationTrickyMode = 1.0f;
    public float matchDurationCasual = 1.0f;
    public float matchDurationPuzzleMode = 0.75f;
    public float blockFallDuration = 0.3f;
    
    //added this so match collecting doesn't start while we are still moving the blocks up to avoid overflows
    public float matchCollectionDelayOnLanding = 0.5f;    

    /// <summary>
    /// One grid slot. colorID is -1 when empty; isTouched marks the group being flood-filled;
    /// isMatched, matchSize and colsTouched describe the group the cell was last matched into;
    /// isAirborneElite triples the cell's colour weight in puzzle scoring.
    /// </summary>
    public struct Cell
    {
        public int colorID;
        public bool isTouched;
        public bool isMatched;
        public bool[] colsTouched;
        public int matchSize;
        public bool isAirborneElite;
    }
    /// <summary>
    /// Indexed [column, row]; row 0 is the bottom and row height-1 is where new blocks appear.
    /// </summary>
    public Cell[,] cells;

    /// <summary>
    /// Seconds since the last grid change or reset; Update starts a collection when it exceeds
    /// CharacterManager.matchCollectionTime.
    /// </summary>
    public float matchTimer;

    /// <summary>
    /// Per column, whether every row is part of a match; refreshed as a side effect of
    /// GetTrickMultiplier in its non-casual branch.
    /// </summary>
    [HideInInspector]
    public bool[] isColFullWithMatches;
    /// <summary>
    /// Per column, blocks reserved by AddPlaceholderBlock and not yet placed; AddBlock consumes one
    /// per placement.
    /// </summary>
    private int[] incomingCounts;
    private float blockFallTimer;
    private bool isJumping;
    private bool isPuzzle;
    private int bestScoreMultiplierCollected = 1;

    private int _numMatchedCells;
    private int _numFilledCells;
    private bool isElite;
    private float storedMultiplier;
    private KeyCode keyCode_X;
    /// <summary>
    /// Realtime at which each column took its last free row; set to -1 when a colour 5 block
    /// arrives, so the full-column grace check then passes.
    /// </summary>
    private float[] colFullTimes;
    /// <summary>
    /// Realtime of the latest landing after at least 1.5 s in the air; first-attempt overflow
    /// handling waits landing_CollectionGraceTime after it.
    /// </summary>
    private float landingTime;

    private PuzzleRenderer puzzleRenderer;
    private PuzzleTransitionBlocks puzzleTransitionBlocks;

    /// <summary>
    /// Guards Init so the grid, arrays and listeners are set up once; Update and GetTrickMultiplier
    /// return early until it is true.
    /// </summary>
    private bool hasInited = false;
    private bool isOnRail;
    private int blocksInARow;
    /// <summary>
    /// Prevents overlapping collection runs; a call made while a run is in progress returns without
    /// collecting.
    /// </summary>
    private bool collectorCoroutineRunning;
    private bool eliteOnlyClearsOnJump;

    /// <summary>
    /// Points at the most recently enabled Puzzle and is set to null when that one is disabled.
    /// </summary>
    public static Puzzle instance = null;

    void Awake()
    {
        Messenger.AddListener("GameplayModeSet", OnGameplayModeSet);
    }

    void OnGameplayModeSet()
    {
        CheckGameplayMode();
    }

    /// <summary>
    /// Sets isPuzzle from the game mode and isElite only for the Elite league; the Casual and Pro
    /// branches change nothing further.
    /// </summary>
    void CheckGameplayMode()
    {
    
        isPuzzle = Game.Instance.mode == Game.Modes.Puzzle;       

        isElite = false;

        if (Game.Instance.GetLeague() == Game.Leagues.Casual)
        {
        }
        else if (Game.Instance.GetLeague() == Game.Leagues.Pro)
        {
        }
        else if (Game.Instance.GetLeague() == Game.Leagues.Elite)
        {
            isElite = true;
        }

    }

    /// <summary>
    /// Sizes the grid from CharacterManager, sets Game's lane count to the column count, and gives
    /// every cell its own colsTouched array so per-cell copies never alias. Calls after the first
    /// do nothing.
    /// </summary>
    public void Init()
    {
        if (!hasInited)
        {
            height = CharacterManager.Instance.puzzleRows;
            width = CharacterManager.Instance.puzzleCols;
            Game.Instance.laneCount = width;
            isColFullWithMatches = new bool[width];
            keyCode_X = Game.Instance.GetXkeycode();
            CheckGameplayMode();

            cells = new Cell[width, height];
            // ClearAllCells writes only colorID, so it can run before the colsTouched arrays
            // exist.
            ClearAllCells();
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    cells[x, y].colsTouched = new bool[width];
                }
            }

            incomingCounts = new int[width];
            colFullTimes = new float[width];
            landingTime = 0.0f;

            Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
            Messenger<int, float>.AddListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
            Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
            Messenger.AddListener("PlayerFailedToJump", OnPlayerFailedToJump);

            Messenger<int, int, Vector3>.AddListener("TrafficCollected", OnTrafficCollected);
            Messenger<float>.AddListener("ScoreMultiplierAttained", OnScoreMultiplierAttained);
            Messenger.AddListener("ClearScoreMultiplier", OnClearScoreMultiplier);
            Messenger<int>.AddListener("BlocksInARowUpdate", OnBlocksInARowUpdate);

            hasInited = true;

            puzzleRenderer = gameObject.GetComponent<PuzzleRenderer>();
            puzzleRenderer.Init();

            puzzleTransitionBlocks = gameObject.GetComponent<PuzzleTransitionBlocks>();
        }
    }

    public void SetIsOnRail(bool isOn)
    {
        isOnRail = isOn;
    }

    public void LaunchTransitionBlock(int type, float startStrafe, int destCol, bool addAtTop)
    {
        // Looked up here as well, since this can be called before Init has run.
        if (puzzleTransitionBlocks == null)
        {
            puzzleTransitionBlocks = gameObject.GetComponent<PuzzleTransitionBlocks>();
        }
        puzzleTransitionBlocks.Launch(type, startStrafe, destCol, 0.0f, Vector3.zero, false, addAtTop);
    }

    public void SetTrackOffset(float offset)
    {
        if (puzzleRenderer == null)
        {
            puzzleRenderer = gameObject.GetComponent<PuzzleRenderer>();
        }
        puzzleRenderer.SetRingOffset(offset);
    }

    public int GetNumMatchedCells()
    {
        return _numMatchedCells;
    }

    /// <summary>
    /// With the grid off or in the Casual league the bonus is 0.1 per block in a row, capped at 9;
    /// otherwise it is matched cells over twice the row count plus 0.25 per column matched top to
    /// bottom. One is added and the result is raised to minimumMultiplier. Example: 25 blocks in a
    /// row gives 2.5 + 1 = 3.5; with 7 rows, 14 matched cells and one fully matched column gives 1
    /// + 0.25 + 1 = 2.25.
    /// </summary>
    public float GetTrickMultiplier()
    {
        if (!hasInited)
            return 1.0f;

        float multiplier = 0;

        if (!CharacterManager.Instance.usePuzzleGrid || Game.Instance.GetLeague() == Game.Leagues.Casual)
        {
            multiplier = blocksInARow * 0.1f;
            multiplier = Mathf.Min(9f, multiplier);
        }
        else
        {
            multiplier = _numMatchedCells / (height * 2.0f);
            for (int i = 0; i < width; i++)
            {
                isColFullWithMatches[i] = (GetColMatchesCount(i) >= height);
                if (isColFullWithMatches[i])
                {
                    multiplier += 0.25f;
                }
            }
        }

        // Adding 1 makes an empty streak or grid yield 1 before the minimum is applied.
        multiplier += 1.0f;
        multiplier = Mathf.Max(CharacterManager.Instance.minimumMultiplier, multiplier);
        return multiplier;
    }

    void OnEnable()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
        Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
        Messenger<int, float>.RemoveListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
        Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
        Messenger.RemoveListener("PlayerFailedToJump", OnPlayerFailedToJump);
        Messenger.RemoveListener("GameplayModeSet", OnGameplayModeSet);

        //messages for broadcasting score for puzzle grid percent-match

        Messenger<int, int, Vector3>.RemoveListener("TrafficCollected", OnTrafficCollected);
        Messenger<float>.RemoveListener("ScoreMultiplierAttained", OnScoreMultiplierAttained);
        Messenger.RemoveListener("ClearScoreMultiplier", OnClearScoreMultiplier);
        Messenger<int>.RemoveListener("BlocksInARowUpdate", OnBlocksInARowUpdate);
    }

    /// <summary>
    /// Stores the streak and rebroadcasts the multiplier, which in the casual branch is computed
    /// directly from it.
    /// </summary>
    void OnBlocksInARowUpdate(int count)
    {
        blocksInARow = count;
        Messenger<float>.Broadcast("TrickMultiplierChanged", GetTrickMultiplier(), MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnScoreMultiplierAttained(float multiplier)
    {
        bestScoreMultiplierCollected = (int)multiplier;
    }

    void OnClearScoreMultiplier()
    {
        bestScoreMultiplierCollected = 1;
    }

    void OnTrafficCollected(int type, int lane, Vector3 pos)
    {
        ResetMatchTimer();
    }

    public int numFilledCells
    {
        get { return _numFilledCells; }
    }

    /// <summary>
    /// Scratch array reused by MarkColsTouchedForEachTouchedCell; allocated on first use.
    /// </summary>
    bool[] colsTouched;

    void Update()
    {
        if (!hasInited)
            return;

        //disable match timer while were on a rail
        if (!isOnRail)
        {
            matchTimer += Time.deltaTime;
        }
        
        blockFallTimer += Time.deltaTime;

        // The timer is reset even when no collection starts, so a jump or the elite setting
        // postpones the next attempt by a full period.
        if (matchTimer > CharacterManager.Instance.matchCollectionTime)
        {
            matchTimer = 0;
            if (!isJumping)
            {
                if (!isElite || !eliteOnlyClearsOnJump)
                {
                    StartCoroutine(CollectAllMatchesAfterFirstNotifyingLua(1f));
                }
            }
        }

        // Gravity step: every blockFallDuration each block with an empty cell below drops one row.
        if (blockFallTimer > blockFallDuration)
        {
            blockFallTimer = 0.0f;
            LowerAllBlocksByOne();
        }
    }

    /// <summary>
    /// Fraction of the collection period elapsed, e.g. 0.5 s of a 2 s period gives 0.25.
    /// </summary>
    public float GetMatchTimerPercent()
    {
        return matchTimer / CharacterManager.Instance.matchCollectionTime;
    }

    //these functions were making stone blocks invulnerable so taking them out so user can clear stone down low if infill occurs
    void ClearBottomedStones()
    {
        // Empties colour 5 cells in the bottom row; LowerAllBlocksByOne runs this before each
        // lowering step.
        for (int x = 0; x < width; x++)
        {
            if (cells[x, 0].colorID == 5)
            {
                cells[x, 0].colorID = -1;
            }
        }
    }

    /// <summary>
    /// Same as above for colour 8 cells in the bottom row.
    /// </summary>
    void ClearBottomedWhites()
    {
        for (int x = 0; x < width; x++)
        {
            if (cells[x, 0].colorID == 8)
            {
                cells[x, 0].colorID = -1;
            }
        }
    }

    /// <summary>
    /// Scans rows bottom-up, so a column with a gap shifts down by one row as a whole, and each
    /// block moves at most one row per call.
    /// </summary>
    void LowerAllBlocksByOne()
    {
        int numLowered = 0;
        ClearBottomedStones();
        ClearBottomedWhites();
        for (int y = 0; y < height - 1; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (cells[x, y].colorID < 0)
                {
                    //move all blocks down by 1 row
                    if (cells[x, y + 1].colorID >= 0)
                    {
                        // Cell is a struct, so the assignment copies the colsTouched reference;
                        // handing the old array to the upper cell keeps every cell owning a
                        // distinct array.
                        bool[] ownCols = cells[x, y].colsTouched;
                        cells[x, y] = cells[x, y + 1];
                        cells[x, y + 1].colsTouched = ownCols;
                        cells[x, y + 1].colorID = -1;
                        numLowered++;
                    }
                }
                else if (cells[x, y + 1].colorID == 5)
                //if the cell above is a stone, combine with that stone instead of lowering.
                {
                    // A filled cell under a colour 5 cell: unless colour 5 stays in the grid, the
                    // two merge, the lower cell becoming empty under deletesingle or colour 5
                    // otherwise, and the upper cell is emptied.
                    if (CharacterManager.Instance.greyBlockMode != CharacterManager.GREYBLOCKMODE.stayingrid)
                    {
                        if (CharacterManager.Instance.greyBlockMode == CharacterManager.GREYBLOCKMODE.deletesingle)
                        {
                            cells[x, y].colorID = -1;
                        }
                        else
                        {
                            cells[x, y].colorID = 5;
                        }
                        cells[x, y].isAirborneElite = false;
                        cells[x, y + 1].colorID = -1;
                        MarkMatchedCells();
                    }
                }
            }
        }
        // Matches are re-marked and the match timer restarted only if something moved, so timed
        // collection waits for the grid to settle.
        if (numLowered > 0)
        {
            MarkMatchedCells();
            ResetMatchTimer();
        }
    }

    public void ResetMatchTimer()
    {
        matchTimer = 0.0f;
    }

    public void ResetBlockFallTimer()
    {
        blockFallTimer = 0.0f;
    }


    /// <summary>
    /// Both overloads start a collection run with multiplier 1.
    /// </summary>
    void CollectAllMatches()
    {
        StartCoroutine(CollectAllMatchesAfterFirstNotifyingLua(1f));
    }


    void CollectAllMatches(float f)
    {
        StartCoroutine(CollectAllMatchesAfterFirstNotifyingLua(1f));
    }

    /// <summary>
    /// Marks matches, broadcasts PuzzleCollectingMatches whether or not any exist, then scores and
    /// empties them. With justLanded false there is no yield, so Unity runs the whole body inside
    /// StartCoroutine and the grid has already changed when that call returns; with justLanded true
    /// it waits one frame first.
    /// </summary>
    public IEnumerator CollectAllMatchesAfterFirstNotifyingLua(float multiplier, bool justLanded = false)
    {
        if (!collectorCoroutineRunning)
        {
            collectorCoroutineRunning = true;
            if (justLanded)
            {
                yield return null;
            }
            int numMatches = MarkMatchedCells();
            Messenger.Broadcast("PuzzleCollectingMatches");
            if (numMatches > 0)
            {
                CollectAllMatches(multiplier, -1);
            }
            collectorCoroutineRunning = false;
        }
    }

    /// <summary>
    /// Scores and empties matched cells for the whole grid (matchCol -1) or one column and returns
    /// the matched count. Each cell adds matchSize times a weight: 2 outside puzzle mode, or
    /// colorID+1, tripled for airborne elite, in puzzle mode, so a group adds its size squared
    /// times the weight. Example: three colour 2 cells give 3 × 3 × 3 = 27, times 3 is 81, then
    /// times scoreMultiplier and matchCollectionPointsMultiplier. A multiplier of 0, as passed on
    /// landing, clears without points.
    /// </summary>
    int CollectAllMatches(float scoreMultiplier, int matchCol)
    {

        float addPoints = 0;
        //	Puzzle Match Points
        int numMatchedCells = MarkMatchedCells();

        //only count matched cells for selected column if specified
        if (matchCol >= 0)
        {
            // Only this column's matched cells count; group members in other columns stay in place
            // and are re-evaluated by the final MarkMatchedCells.
            numMatchedCells = 0;
            for (int y = 0; y < height; y++)
            {
                if (cells[matchCol, y].isMatched) numMatchedCells++;
            }
        }

        float color_weight = 2.0f;

        if (numMatchedCells > 0)
        {
            for (int y = 0; y < height; y++)
            {
                if (matchCol >= 0)  //only collect points for one specific column
                {
                    int x = matchCol;
                    if (cells[x, y].isMatched)
                    {
                        if (isPuzzle)
                        {
                            color_weight = ((cells[x, y].isAirborneElite) ? 3f : 1f) * (cells[x, y].colorID+1);
                        }
                        addPoints += cells[x, y].matchSize * color_weight;
                    }
                }
                else  //collect all of the points for each col at a specific y
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (cells[x, y].isMatched)
                        {
                            if (isPuzzle)
                            {
                                color_weight = ((cells[x, y].isAirborneElite) ? 3f : 1f) * (cells[x, y].colorID+1);
                            }
                            addPoints += cells[x, y].matchSize * color_weight;
                        }
                    }
                }
            }
        }

        addPoints *= 3f; //was 10f, but has been changed to 3f during beta
        addPoints *= scoreMultiplier;

        addPoints *= CharacterManager.Instance.matchCollectionPointsMultiplier;

        // The whole score rides on the first flyup launched; the rest show only their block with
        // zero points.
        bool pointsShown = false;

        if (numMatchedCells > 0)
        {
            for (int y = 0; y < height; y++)
            {
                if (matchCol >= 0)  //only collect points for one specific column
                {
                    int x = matchCol;
                    if (cells[x, y].isMatched)
                    {
                        flyups.Launch(y, x, cells[x, y].colorID, (pointsShown) ? 0f : addPoints, 1);
                        pointsShown = true;
                        cells[x, y].colorID = -1;
                    }
                }
                else //collect all of the points for each col at a specific y
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (cells[x, y].isMatched)
                        {
                            flyups.Launch(y, x, cells[x, y].colorID, (pointsShown) ? 0f : addPoints, 1);
                            pointsShown = true;
                            cells[x, y].colorID = -1;
                        }
                    }
                }
            }
        }

        if (numMatchedCells > 0)
        {
            // Reports the cleared share of the grid, e.g. 6 cells of a 3 by 7 grid gives about
            // 0.29.
            Messenger<float>.Broadcast("PuzzleMatchesCollected", ((float)numMatchedCells) / (width * height));
        }

        // Re-marks so flags and counts reflect the remaining blocks, then resets the collected
        // score multiplier to 1 through the message OnClearScoreMultiplier listens to.
        MarkMatchedCells();
        Messenger.Broadcast("ClearScoreMultiplier");

        return numMatchedCells;
    }

    /// <summary>
    /// Offset grows 0.3 per row, e.g. row 4 gives 1.2.
    /// </summary>
    public float GetRowRingOffset(int row)
    {
        return row * 0.3f;
    }

    void OnPlayerFailedToJump()
    {
    }

    /// <summary>
    /// Sets isJumping, which stops Update from starting timed collections in the air, and
    /// broadcasts a matched count of zero.
    /// </summary>
    void OnPlayerJumped(float airSeconds)
    {

        float multiplier = Game.Instance.GetScoreMultiplierFromAirTime(airSeconds);
        int numMatchedCells = 0;

        isJumping = true;
        Messenger<int>.Broadcast("Jumped_NumMatchedCells", numMatchedCells);
    }

    /// <summary>
    /// Ends the jump and restarts the match timer. Airtime of 1.5 s or more starts the landing
    /// grace used by overflow; airtime under 2 s, or clearGridOnLanding, triggers a collection one
    /// frame later with multiplier 0.
    /// </summary>
    void OnPlayerLandedFromDistance(int ringDistance, float airSeconds)
    {
        isJumping = false;
        float multiplier = Game.Instance.GetScoreMultiplierFromAirTime(airSeconds);
        storedMultiplier = 0.0f;

        ResetMatchTimer();
        if (airSeconds >= 1.5f)
        {
            landingTime = Time.realtimeSinceStartup;
        }

        if (CharacterManager.Instance.clearGridOnLanding || airSeconds < 2.0f)
        {
            StartCoroutine(CollectAllMatchesAfterFirstNotifyingLua(0f, true));
        }
    }

    /// <summary>
    /// A crash landing empties the whole grid and reports it as an overfill.
    /// </summary>
    void OnPlayerCrashLanded()
    {
        isJumping = false;
        ClearAllCells();
        Messenger.Broadcast("PuzzleOverfill");
    }

    /// <summary>
    /// Free rows after counting filled cells and reserved arrivals, e.g. 7 rows, 3 filled and 2
    /// incoming gives 2; it goes negative when more are reserved than fit.
    /// </summary>
    public int GetOpenRowCount(int col)
    {
        return height - GetColCount(col) - incomingCounts[col];
    }

    /// <summary>
    /// Reserves a slot and returns the row it would take if blocks stacked from the bottom, capped
    /// at the top row; e.g. 3 filled and 1 incoming returns row 4 and raises incoming to 2.
    /// </summary>
    public int AddPlaceholderBlock(int col)
    {
        int rowLanded = Mathf.Min(height - 1, GetColCount(col) + incomingCounts[col]);
        incomingCounts[col]++;
        return rowLanded;
    }

    bool AreAnyMatchedCellsInColumn(int col)
    {
        for (int y = 0; y < height; y++)
        {
            if (cells[col, y].isMatched)
                return true;
        }
        return false;
    }

    //eliteness!
    public void AttemptAddBlock(int colorID, int col, bool isAirborneElite)
    {
        // Always a first attempt, so an overflow may collect matches and retry internally.
        AddBlock(colorID, col, false, false, isAirborneElite);
    }

    /// <summary>
    /// Places a block in column col. bForceAddAtTop is set to true on entry, so colours other than
    /// 5 go into the top row and fall from there. Colour 5 is handled first; otherwise the case
    /// depends on the column's top filled height: room left, exactly one row left, or full, which
    /// is the overflow path. isRetry marks the recursive attempt after overflow handling.
    /// </summary>
    void AddBlock(int colorID, int col, bool isRetry, bool bForceAddAtTop, bool isAirborneElite)
    {
        bForceAddAtTop = true;
        ResetMatchTimer();
        ResetBlockFallTimer();
        // Consumes the reservation made by AddPlaceholderBlock; clamped so a placement without one
        // leaves the count at zero.
        incomingCounts[col]--;
        if (incomingCounts[col] < 0)
        {
            incomingCounts[col] = 0;
        }
        // GetColHeight counts up to the topmost filled cell, so gaps below it count as used; it
        // equals height exactly when the top row is occupied.
        int oldColCount = GetColHeight(col);

        //lower all blocks by one row to make room for new one
        if (oldColCount == height)
        {
            // Lowering can free the top row if the column has a gap, so the height is measured
            // again.
            LowerAllBlocksByOne();
            oldColCount = GetColHeight(col);
        }

        //Added stone handling because we need it before hard mode
        if (colorID == 5 && CharacterManager.Instance.greyBlockMode != CharacterManager.GREYBLOCKMODE.stayingrid)
        {
            // Colour 5 under deleteall empties the grid; otherwise it removes a block in the top
            // row or, if that row is empty, takes the slot itself.
            if (CharacterManager.Instance.greyBlockMode == CharacterManager.GREYBLOCKMODE.deleteall)
            {
                ClearAllCells();
            }
            else
            {
                if (cells[col, height - 1].colorID >= 0)
                {
                    int stone_init_row_index = height - 1;

                    if (stone_init_row_index >= (height - 1))
                        stone_init_row_index = height - 1;

                    if (stone_init_row_index < 0)
                        stone_init_row_index = 0;

                    cells[col, stone_init_row_index].colorID = -1;
                }
                else
                {
                    cells[col, height - 1].colorID = 5;
                }
            } //not delete all
            colFullTimes[col] = -1;
        }
        else if (oldColCount < height - 1)
        {
            if (bForceAddAtTop)
            {
                cells[col, height - 1].colorID = colorID;
                cells[col, height - 1].isAirborneElite = isAirborneElite;
            }
            else
            {
                cells[col, oldColCount].colorID = colorID;
                cells[col, oldColCount].isAirborneElite = isAirborneElite;
            }
            
        } else if (oldColCount == height - 1)
        {   //getting more: last block        
            // Timestamp checked against fullGrid_CollectionGraceTime when this column later
            // overflows.
            colFullTimes[col] = Time.realtimeSinceStartup;
            cells[col, oldColCount].colorID = colorID;
            cells[col, oldColCount].isAirborneElite = isAirborneElite;

            if (!AreAnyMatchedCellsInColumn(col))
            {
            }
        }
        else
        {   //overflow!

            // Overflow with the elite clear-on-jump setting: this column's bottom block is
            // dropped, everything lowers one row, and the new block takes the top row.
            if (isElite && eliteOnlyClearsOnJump)
            {
                cells[col, 0].colorID = -1;
                LowerAllBlocksByOne();
                cells[col, height - 1].colorID = colorID;
                cells[col, height - 1].isAirborneElite = isAirborneElite;
            }
            else
            {
                // First overflow attempt: collect matches, lower, and call again with isRetry
                // true, whose overflow path forces a clear if the column is still full.
                if (!isRetry)
                {
                    if (isElite)
                    {
                        CollectAllMatches();
                        LowerAllBlocksByOne();
                        AddBlock(colorID, col, true, true, isAirborneElite);
                    }
                    else
                    {
                        //This logic...
                        //  If player lands with gaps in column
                        //  Landing blocks added
                        //  Add blocks overflows before landing cells are collected
                        //      (puzzle controller delays use of landing blocks till they're all cleared)
                        //Delay overfill clear and put this block back in queue
                        //after delay, there should be room for block and some matches
                        if ((Time.realtimeSinceStartup - landingTime) >= CharacterManager.Instance.landing_CollectionGraceTime)
                        {

                            //tutorial flavor full col grace
                            if ((Time.realtimeSinceStartup - colFullTimes[col]) >= CharacterManager.Instance.fullGrid_CollectionGraceTime)
                            {
                                // Non-elite players reach this only after both grace periods have
                                // passed since landing and since the column filled.
                                if (CharacterManager.Instance.onOverflow_CollectOnlyOneColumn)
                                {
                                    CollectAllMatches(1.0f, col);
                                }
                                else
                                {
                                    CollectAllMatches();
                                }
                                LowerAllBlocksByOne();
                                AddBlock(colorID, col, true, true, isAirborneElite);
                            }
                        }
                    }
                    // Returns on every first-attempt overflow; if a grace period was still
                    // running, no block was placed for this call.
                    return;
                }
                else
                {
                    //overflow!
                    Messenger.Broadcast("PuzzleOverfill");

                    // Second overflow in one placement: report the overfill, collect, and if the
                    // column is still full wipe it with DoOverfillClear so the next call has room
                    // and the recursion ends.
                    if (CharacterManager.Instance.onOverflow_CollectOnlyOneColumn)
                    {
                        CollectAllMatches(1.0f, col);
                    }
                    else
                    {
                        CollectAllMatches();
                    }
                    

                    oldColCount = GetColCount(col);
                    if (oldColCount == height)
                    {
                        DoOverfillClear(col);
                    }

                    AddBlock(colorID, col, true, true, isAirborneElite);
                }
            }
        }
        // Re-marks matches after each placement path that reaches the end.
        MarkMatchedCells();
    }

    /// <summary>
    /// Matched cells in one column, used for the full-column test in GetTrickMultiplier.
    /// </summary>
    int GetColMatchesCount(int col)
    {
        int i = 0;
        for (int y = 0; y < height; y++)
        {
            if (cells[col, y].isMatched)
            {
                i++;
            }
        }
        return i;
    }

    /// <summary>
    /// Counts filled cells regardless of gaps, unlike GetColHeight; blocks in rows 0 and 3 give 2
    /// here and 4 there.
    /// </summary>
    int GetColCount(int col)
    {
        int i = 0;
        for (int y = 0; y < height; y++)
        {
            if (cells[col, y].colorID >= 0)
            {
                i++;
            }
        }
        return i;
    }

    /// <summary>
    /// Returns one past the topmost filled row, or 0 for an empty column.
    /// </summary>
    int GetColHeight(int col)
    {
        int i = height;
        for (int y = height - 1; y >= 0; y--)
        {
            if (cells[col, y].colorID < 0)
            {
                i--;
            }
            else
            {
                break;
            }
        }
        return i;
    }

    /// <summary>
    /// Records which columns the currently touched group spans and copies that into each touched
    /// cell's own array; a group across columns 1 and 2 of three gives every member false, true,
    /// true.
    /// </summary>
    public void MarkColsTouchedForEachTouchedCell()
    {
        if (colsTouched == null)
        {
            colsTouched = new bool[width];
        }
        for (int x = 0; x < width; x++)
        {
            colsTouched[x] = false;
        }
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (cells[x, y].isTouched)
                {
                    colsTouched[x] = true;
                }
            }
        }
        //copy it back to each touched cell
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (cells[x, y].isTouched)
                {
                    for (int x2 = 0; x2 < width; x2++)
                    {
                        cells[x, y].colsTouched[x2] = colsTouched[x2];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stamps the group size on each member; collection multiplies each cell's weight by it.
    /// </summary>
    public void MarkMatchSizeForEachTouchedCell(int matchSize)
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (cells[x, y].isTouched)
                {
                    cells[x, y].matchSize = matchSize;
                }
            }
        }
    }

    /// <summary>
    /// Recomputes every match flag from scratch: each filled, unmatched cell seeds a flood fill,
    /// and a group of at least CharacterManager.minMatchSize is flagged matched. Returns the
    /// matched count, updates the filled count, and broadcasts the new trick multiplier on every
    /// call.
    /// </summary>
    public int MarkMatchedCells()
    {
        ClearMatchedMarkers();
        _numMatchedCells = 0;
        _numFilledCells = 0;
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Colour 8 cells neither seed a group nor count as filled.
                if (cells[x, y].colorID >= 0 && cells[x, y].colorID != 8)
                {
                    _numFilledCells++;
                    ClearTouchedMarkers();
                    if (!cells[x, y].isMatched)
                    {	//ignore already-checked-matches
                        // Colour 5 cells start a group only when colorCount is above 4; other
                        // colours never absorb them, because the fill needs equal colours.
                        if (CharacterManager.Instance.colorCount > 4 || cells[x, y].colorID != 5)	//don't matchup grey blocks for levels > 4, as they get deleted on landings & are too overpowered in matching
                        {
                            TouchMatchingNeighbors(x, y);
                            int numTouched = CountTouchedMarkers();
                            // With minMatchSize 3, a two-cell group has its touch marks cleared
                            // and stays unmatched; a four-cell group adds 4 to the count and each
                            // member gets matchSize 4.
                            if (numTouched >= CharacterManager.Instance.minMatchSize)
                            {
                                _numMatchedCells += numTouched;
                                MarkColsTouchedForEachTouchedCell();
                                MarkMatchSizeForEachTouchedCell(numTouched);
                                ConvertTouchedMarkersToMatchedMarkers();
                            }
                            else
                            {
                                ClearTouchedMarkers();
                            }
                        } //color count > 4 || cell not gray
                    } //not matched
                }
            }
        }
        Messenger<float>.Broadcast("TrickMultiplierChanged", GetTrickMultiplier(), MessengerMode.DONT_REQUIRE_LISTENER);
        return _numMatchedCells;
    }

    /// <summary>
    /// Recursive depth-first fill over the four orthogonal neighbours with the same colorID;
    /// isTouched stops revisits, and recursion depth can reach the group's size.
    /// </summary>
    void TouchMatchingNeighbors(int x, int y)
    {
        cells[x, y].isTouched = true;
        int xNext = 0;
        int yNext = 0;
        for (int i = 0; i < 4; i++)
        {
            switch (i)
            {
                case 0:
                    xNext = x - 1;
                    yNext = y;
                    break;
                case 1:
                    xNext = x + 1;
                    yNext = y;
                    break;
                case 2:
                    xNext = x;
                    yNext = y - 1;
                    break;
                case 3:
                    xNext = x;
                    yNext = y + 1;
                    break;
            }
            if (xNext >= 0 && yNext >= 0 && xNext < width && yNext < height)
            {
                if (cells[xNext, yNext].colorID == cells[x, y].colorID && !cells[xNext, yNext].isTouched)
                {
                    TouchMatchingNeighbors(xNext, yNext);
                }
            }
        }
    }

    /// <summary>
    /// Also resets matchSize and colsTouched, so each marking pass starts with no match data.
    /// </summary>
    void ClearMatchedMarkers()
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                cells[x, y].isMatched = false;
                cells[x, y].matchSize = 0;
                for (int x2 = 0; x2 < width; x2++)
                {
                    cells[x, y].colsTouched[x2] = false;
                }
            }
        }
    }

    void ClearTouchedMarkers()
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                cells[x, y].isTouched = false;
            }
        }
    }

    int CountTouchedMarkers()
    {
        int i = 0;
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (cells[x, y].isTouched)
                {
                    i++;
                }
            }
        }
        return i;
    }

    void ConvertTouchedMarkersToMatchedMarkers()
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (cells[x, y].isTouched)
                {
                    cells[x, y].isTouched = false;
                    cells[x, y].isMatched = true;
                }
            }
        }
    }

    /// <summary>
    /// With more than one player and five lanes, only the group holding col is wiped: columns 0 and
    /// 1, column 2, or columns 3 and 4; otherwise the whole grid is emptied.
    /// </summary>
    void DoOverfillClear(int col)
    {
        if (Game.Instance.playerCount > 1 && Game.Instance.laneCount == 5)
        {
            switch (col)
            {
                case 0:
                case 1:
                    ClearCol(0);
                    ClearCol(1);
                    break;
                case 2:
                    ClearCol(2);
                    break;
                case 3:
                case 4:
                    ClearCol(3);
                    ClearCol(4);
                    break;
            }
        }
        else
        {
            ClearAllCells();
        }
    }

    void ClearCol(int col)
    {
        int x = col;
        for (int y = 0; y < height; y++)
        {
            cells[x, y].colorID = -1;
        }
    }

    /// <summary>
    /// Empties colours only; match flags stay until the next MarkMatchedCells.
    /// </summary>
    void ClearAllCells()
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                cells[x, y].colorID = -1;
            }
        }
    }
}
