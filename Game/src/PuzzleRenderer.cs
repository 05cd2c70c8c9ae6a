/*
 * Draws the puzzle grid that rides along the highway. One row object is built per puzzle row and
 * placed by its AttachToHighway_ManualUpdate component, and every frame each cell is written as a
 * quad into two sprite caches: one for all cells and one for matched cells. Init must run first;
 * it builds the rows, the column offsets, the size and duration tables and the grid materials. The
 * GameplayStart message then sizes the caches and the per-cell tween state. After that, LateUpdate
 * moves the rows to the current ring offset, picks a colour, UV rectangle and size type for each
 * cell, eases each cell's size when its type changes, and bakes both caches.
 */
using UnityEngine;

public class PuzzleRenderer : MonoBehaviour
{
    public Puzzle puzzle;

    public SpriteCache spriteCache;
    public SpriteCache spriteCacheMatches;

    public GameObject prefabPuzzleRow;
    public float cellWidth;
    public float laneSpacing;
    public float cellHeight;
    public float rowSpacing;
    public float cellWidthMatched;
    public float cellHeightMatched;
    public float ringOffsetFar;
    public float ringOffsetClose;
    public CameraTricky camTricky;
    public Surfer surfer;
    public GameObject gridMatchRenderer;
    public Material gridMaterialWhite;
    public Material gridMaterialBlack;
    public Material gridMatchMaterialWhite;
    public Material gridMatchMaterialBlack;
    public float ringOffsetFirst;
    public GameObject puzzleClone;

    /// <summary>
    /// Local x offset of each puzzle column, centred on the row's origin; the match version sits
    /// slightly higher.
    /// </summary>
    private Vector3[] colOffsets;
    private Vector3[] colOffsetsMatches;
    private Vector3 cellSize;
    private Vector3 cellSizeMatched;
    private Vector3 cellSizeMatchedFull;
    private Vector3 cellSizeColorNotMatched;
    private Transform[] rowTransforms;
    private AttachToHighway_ManualUpdate[] highwayAttaches;
    private bool isElite;
    private bool hasStarted = false;
    private int renderQueueGrid;
    private int renderQueueMatches;
    /// <summary>
    /// Per-cell size tween state, indexed [column,row] like puzzle.cells.
    /// </summary>
    private CellTweener[,] tweens;
    /// <summary>
    /// Half-extent size for each size type, indexed by the sizeType values LateUpdate chooses;
    /// tweenerDurations holds the matching ease time for each entry.
    /// </summary>
    private Vector3[] tweenerSizes;
    private float[] tweenerDurations;

    /// <summary>
    /// Hides Component.transform with a field cached in Init; it stays null until Init runs.
    /// </summary>
    private new Transform transform;

    void OnEnable()
    {
        Messenger.AddListener("GameplayStart", OnGameplayStart); 
        Messenger.AddListener("GameplayEnd", OnGameplayEnd);
        Messenger<bool>.AddListener("UpdateGridColorIsBlack", OnUpdateGridColorIsBlack);
    }
    void OnDisable()
    {
        Messenger.RemoveListener("GameplayStart", OnGameplayStart);
        Messenger.RemoveListener("GameplayEnd", OnGameplayEnd);
        Messenger<bool>.RemoveListener("UpdateGridColorIsBlack", OnUpdateGridColorIsBlack);
    }


    public void Show(bool isVisible)
    {
        // Toggles this grid's renderer, the match overlay and the puzzle clone together, so hiding
        // the grid hides all three.
        renderer.enabled = isVisible;
        // this one is extra, since the views don't have control over this
        gridMatchRenderer.renderer.enabled = isVisible;
        puzzleClone.renderer.enabled = isVisible;
    }

    /// <summary>
    /// Picks the black or white pair of materials. The render queues cached in Init are set again
    /// afterwards so both grid layers keep the order configured on their SetMaterialRenderQueue
    /// components after a swap.
    /// </summary>
    void SetGridMaterial ()
    {
        renderer.material = gridIsBlack ? gridMaterialBlack : gridMaterialWhite;
        gridMatchRenderer.renderer.material = gridIsBlack ? gridMatchMaterialBlack : gridMatchMaterialWhite;

        renderer.material.renderQueue = renderQueueGrid;
        gridMatchRenderer.renderer.material.renderQueue = renderQueueMatches;
    }

    void OnUpdateGridColorIsBlack (bool isBlack)
    {
        gridIsBlack = isBlack;
        // Before Init only the flag is stored, because the render queues SetGridMaterial needs are
        // not read until then; Init's own SetGridMaterial call then applies it.
        if (hasStarted) SetGridMaterial();
    }


    bool usedInGame = true;
    bool gridIsBlack = true;
    bool hasInited;
    /// <summary>
    /// Replaced in Init by CharacterManager.Instance.puzzleRows; the default only stands until
    /// then.
    /// </summary>
    int numRows = 7;
    public float puzzleBlockHeight = 0.125f;
    public float jumpingExtraRingOffset = 10f;
    public void Init()
    {
        // Guarded so that repeat calls do nothing; rows, tables and materials are built only once
        // per instance.
        if (!hasInited)
        {
            transform = gameObject.transform;
            numRows = CharacterManager.Instance.puzzleRows;
            rowTransforms = new Transform[numRows];
            highwayAttaches = new AttachToHighway_ManualUpdate[numRows];
            for (int i = 0; i < numRows; ++i)
            {
                // Each row prefab is parented under this object and must carry an
                // AttachToHighway_ManualUpdate component, or the ring offset assignment below hits
                // a null entry.
                GameObject go = (GameObject)Instantiate(prefabPuzzleRow, Vector3.zero, Quaternion.identity);
                rowTransforms[i] = go.transform;
                rowTransforms[i].parent = transform;

                Component[] components = go.GetComponents<Component>();
                for (int j = 0; j < components.Length; ++j)
                {
                    if (components[j] is AttachToHighway_ManualUpdate) highwayAttaches[i] = (AttachToHighway_ManualUpdate)components[j];
                }

                // Rows start rowSpacing apart from the close offset; LateUpdate recomputes these
                // offsets every frame.
                highwayAttaches[i].ringOffset = ringOffsetClose + i * rowSpacing;
            }

            Game.Instance.laneSpacing = laneSpacing;
        
            usedInGame = true;
            // Sizes are half extents: a cellWidth of 2 gives an x size of 1.
            cellSize = new Vector3(cellWidth * 1f / 2f, cellHeight * 1f / 2f, 0f);
            cellSizeColorNotMatched = new Vector3(1.2f, 0.425f, 0f);
            cellSizeMatched = new Vector3(cellWidthMatched * 1f / 2f, cellHeightMatched * 1f / 2f, 0f);
            cellSizeMatchedFull = new Vector3(1.75f, 11f/20f, 0f);
            Vector3 cellSizeCoin = new Vector3(2f, 3f/5f, 0f);

            // Index order is the sizeType code: 0 empty, 1 coloured, 2 matched in a partly matched
            // column, 3 matched in a full column, 4 coin.
            tweenerSizes = new Vector3[5]; // reserve
            tweenerSizes[0] = cellSize;
            tweenerSizes[1] = cellSizeColorNotMatched;
            tweenerSizes[2] = cellSizeMatched;
            tweenerSizes[3] = cellSizeMatchedFull;
            tweenerSizes[4] = cellSizeCoin;

            tweenerDurations = new float[tweenerSizes.Length];
            tweenerDurations[0] = 0.2f;
            // A newly coloured cell grows over the same time the puzzle takes for a block to fall.
            tweenerDurations[1] = puzzle.blockFallDuration;
            tweenerDurations[2] = 0.25f;
            tweenerDurations[3] = 0.25f;
            tweenerDurations[4] = 0.25f;


            colOffsets = new Vector3[puzzle.width];
            colOffsetsMatches = new Vector3[puzzle.width];
            // Integer division centres the columns. Width 5 gives startOffset -2 lanes and offsets
            // -2, -1, 0, 1, 2 lanes. Width 4 also starts at -2, but even widths add half a lane,
            // giving -1.5, -0.5, 0.5, 1.5.
            float startOffset = -laneSpacing * (puzzle.width / 2);
            float heightMatches = puzzleBlockHeight + 0.02f; // add a hair for no z-fighting
            bool useHalf = puzzle.width % 2 == 0;
            for (int i = 0; i < puzzle.width; ++i)
            {
                colOffsets[i] = new Vector3((useHalf ? laneSpacing * 0.5f : 0f) + startOffset + laneSpacing * i, puzzleBlockHeight, 0f);
                colOffsetsMatches[i] = new Vector3((useHalf ? laneSpacing * 0.5f : 0f) + startOffset + laneSpacing * i, heightMatches, 0f);
            }

            // Both objects must carry SetMaterialRenderQueue; the queues are cached here so
            // SetGridMaterial can reapply them after each material swap.
            renderQueueGrid = gameObject.GetComponent<SetMaterialRenderQueue>().renderQueue;
            renderQueueMatches = gridMatchRenderer.GetComponent<SetMaterialRenderQueue>().renderQueue;
            SetGridMaterial();

            // From here on, the grid colour message applies materials immediately.
            hasStarted = true;
            hasInited = true;
        }
    }
    bool useAutomaticRingOffset = true;

    bool gameplayStarted = false;

    void OnGameplayStart()
    {
        // Only the first GameplayStart does anything, because GameplayEnd does not reset the flag.
        // Init must already have run, since LateUpdate starts using rows and column offsets as
        // soon as this flag is set.
        if (gameplayStarted == false)
        {
            gameplayStarted = true;

            isElite = Game.Instance.GetLeague() == Game.Leagues.Elite;

            this.enabled = true;
            if (usedInGame)
            {
                // Each cache is sized for one quad per cell, width times height.
                spriteCache.Init(puzzle.width * puzzle.height); // this bakes the mesh
                spriteCacheMatches.Init(puzzle.width * puzzle.height); // this bakes the mesh
            }

            // Every cell starts with both types at 0, the empty size, so a cell's first colour
            // tweens up from cellSize.
            tweens = new CellTweener[puzzle.width, puzzle.height];
            for (int i = 0; i < puzzle.width; ++i)
            {
                for (int j = 0; j < puzzle.height; ++j)
                {
                    tweens[i,j].fromType = 0;
                    tweens[i,j].toType = 0;
                }
            }
        }
    }

    void OnGameplayEnd()
    { 
    }

    public Transform GetRowTransform(int row)
    {
        return rowTransforms[row];
    }


    Vector3 TweenCellSize(Vector3 startSize, Vector3 destSize, float age)
    {
        return Ease.easeOutExpo_v3(startSize, destSize, age);
    }

    /// <summary>
    /// Fixes the ring offset at the given value and turns off the camera-driven offset for the rest
    /// of this instance's life, since nothing here turns it back on.
    /// </summary>
    public void SetRingOffset(float offset)
    {
        ringOffset = offset;
        useAutomaticRingOffset = false;
    }

    float ringOffset;

    struct CellTweener
    {
        public int fromType;
        public int toType;
        public float tweenAge;
        public float tweenDuration;
    }


    /// <summary>
    /// Runs after Update so rows and cells are placed from this frame's camera and jump state.
    /// </summary>
    void LateUpdate()
    {
        if (usedInGame && gameplayStarted)
        {
            bool isElite = Game.Instance.GetLeague() == Game.Leagues.Elite;
            float bias = camTricky.biasSmooth;
            if (useAutomaticRingOffset)
            {
                // Blends between the far and close offsets by the camera bias: far 20, close 10
                // and bias 0.5 give 15.
                ringOffset = ringOffsetFar + bias * (ringOffsetClose - ringOffsetFar);

                if (camTricky.GetIsFirstPerson())
                {
                    ringOffset = ringOffsetFirst;
                }

                if (surfer.isJumping && isElite)
                {
                    // Jump height is scaled over 0 to 50 and clamped; a height of 25 adds half of
                    // jumpingExtraRingOffset, which is 5 with the default of 10.
                    float jumpHeightPercent = Mathf.Clamp01(surfer.jumpHeight / 50f);
                    ringOffset += jumpingExtraRingOffset * jumpHeightPercent;
                }
            }

            // Rows are stepped rowSpacing apart and updated by hand here so their positions are
            // current before the cell loop reads rowTransforms.
            for (int i = 0; i < highwayAttaches.Length; ++i)
            {
                highwayAttaches[i].ringOffset = ringOffset + i * rowSpacing;
                highwayAttaches[i].Update_Manual();
            }

            Quaternion rotationx90 = Quaternion.AngleAxis(90f, Vector3.right);

            float colMatchPercent = puzzle.GetMatchTimerPercent();
            // Matched cells shrink with the match timer but never below 15 percent of their size.
            colMatchPercent = Mathf.Max(0.15f, colMatchPercent);
            Vector3 cellSizeMatchedPercent = cellSizeMatched * colMatchPercent;
            Vector3 cellSizeMatchedFullPercent = cellSizeMatchedFull * colMatchPercent;
            bool isCenter = false;
            int numRects = 0;
            Color useColor = Color.white;
            Vector2 uvMin = Vector2.zero;
            Vector2 uvMax = Vector2.zero;
            int sizeType = 0;
            bool isMatched = false;
            Quaternion totalRotation = Quaternion.identity;
            Vector3 setSizeVector = Vector3.zero;
            for (int i = 0; i < puzzle.width; ++i)
            {
                isCenter = puzzle.width == 5 && i == 2;
                for (int j = 0; j < puzzle.height; ++j)
                {

                    isMatched = false;
                    // Rows are indexed by puzzle row j, so puzzle.height must not exceed the
                    // number of rows built in Init.
                    Vector3 offset = rowTransforms[j].rotation * colOffsets[i];
                    Vector3 offsetMatch = rowTransforms[j].rotation * colOffsetsMatches[i];

                    // does puzzle cell have a regular color?
                    if (puzzle.cells[i,j].colorID < 0)
                    {
                        isMatched = false;
                        if (!isCenter)
                        {
                            useColor = Color.white;

                            sizeType = 0;
                            uvMin = new Vector2(0f, 1f);
                            uvMax = new Vector2(0.5f, 0.5f);
                        }
                    }
                    else
                    {
                        // The league is read every frame here, so the colour set follows a league
                        // change without a new GameplayStart.
                        if (isElite)
                        {
                            useColor = GlobalColors.GetEliteColorFromID(puzzle.cells[i,j].colorID);
                        }
                        else
                        {
                            useColor = GlobalColors.GetBlockColorFromColorID(puzzle.cells[i,j].colorID);
                        }

                        // is matched?
                        if (puzzle.cells[i,j].isMatched)
                        {
                            isMatched = true;
                            // is col a match?
                            if (puzzle.isColFullWithMatches[i])
                            {
                                sizeType = 3; // match full size
                                uvMin = new Vector2(0.5f, 0.5f);
                                uvMax = new Vector2(1f, 0f);
                            }
                            else
                            {
                                sizeType = 2; // match smallisih
                                uvMin = new Vector2(0.5f, 1f);
                                uvMax = new Vector2(1f, 0.5f);
                            }
                        }
                        else
                        {
                            sizeType = 1; // color not matched
                            uvMin = new Vector2(0.5f, 1f);
                            uvMax = new Vector2(1f, 0.5f);
                        }

                    }

                    totalRotation = rowTransforms[j].rotation * rotationx90;
                    // Matched cells are drawn twice: once as an overlay quad here, sized by the
                    // match timer, and once as the regular quad below.
                    if (isMatched)
                    {
                        // Size types 2 and below take the small matched size; only type 3 takes
                        // the full-column size.
                        spriteCacheMatches.AddOne(rowTransforms[j].position + offsetMatch, totalRotation, sizeType <= 2 ? cellSizeMatchedPercent : cellSizeMatchedFullPercent);
                        ++numRects;
                    }


                    // CellTweener is a struct, so this is a copy; changes reach the array only
                    // through the write-back after AddOne.
                    CellTweener ct = tweens[i,j];
                    // A change of type restarts the ease from the previous target. For example, a
                    // cell going from empty (0) to coloured (1) eases from cellSize to the
                    // coloured size over blockFallDuration.
                    if (ct.toType != sizeType)
                    {
                        ct.fromType = ct.toType;
                        ct.toType = sizeType;
                        ct.tweenAge = 0f;
                    }
                    ct.tweenAge += Time.deltaTime;
                    // The duration used is that of the target type; once the age passes it, the
                    // size snaps to the target.
                    if (ct.tweenAge < tweenerDurations[ct.toType])
                    {
                        setSizeVector = TweenCellSize(tweenerSizes[ct.fromType], tweenerSizes[ct.toType], ct.tweenAge / tweenerDurations[ct.toType]);
                    }
                    else
                    {
                        setSizeVector = tweenerSizes[ct.toType];
                    }
                    spriteCache.AddOne(rowTransforms[j].position + offset, totalRotation, setSizeVector, useColor, uvMin, uvMax);
                    tweens[i,j] = ct;
                }
            }
            if (numRects > 0)
            {
                spriteCacheMatches.Bake();
            }
            else
            {
                spriteCacheMatches.Clear();
            }
            spriteCache.Bake();
        }
    }
}
