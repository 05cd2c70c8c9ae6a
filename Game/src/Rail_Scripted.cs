/*
 * Builds a dynamic mesh that follows the track by placing a copy of a cross-section shape at each
 * ring in a window of track nodes, rotated by that ring's rotation. Each ring is colored by one of
 * several color modes. Init stores the rings and calls OnGameplayStart. That runs Build once to
 * allocate the shared arrays, triangles and UVs, then runs Rebuild to write vertex positions and
 * colors into those arrays. Build also starts a coroutine that repeatedly calls Rebuild, copies
 * the arrays into whichever of two meshes is not shown, and then swaps that mesh into the
 * MeshFilter. A static frame counter shared by every instance lets only one instance start such an
 * update per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Rail_Scripted : MonoBehaviour
{

    #region ENUMS

    /// <summary>
    /// Selects how Rebuild positions and colors each ring's vertices; every value has its own case
    /// in Rebuild's switch, and any value other than NONE makes Build allocate a color array.
    /// </summary>
    public enum COLORMODE
    {
        NONE,
        HIGHWAY,
        HIGHWAYSCALED,
        HIGHWAYSCALEDINVERTED,
        AURORA,
        JUMPDISTANCE,
        JUMPTIME,
        JUMPTIMEHIGHWAYMERGED,
        STATIC,
        STATICIGNOREHIGHWAYTILT4,
        GHOSTRIDER,

        HIGHWAYSCALEDREMOVEROLL,
        CANJUMPBINARYNOTELITE,
        VERYBESTJUMPARCS,
        HIGHWAYFLAT,
    };

    /// <summary>
    /// Selects how Build lays out UVs; NONE skips the UV array entirely.
    /// </summary>
    public enum UVMODE
    {
        NONE,
        REPEATEDAROUND,
        WRAPPEDAROUND,
        WAPPEDAROUNDCONTINUOUS,
    };

    #endregion


    #region PUBLIC_MEMBERS

    /// <summary>
    /// Cross-section points, one vertex each per ring, ordered around the shape because Build joins
    /// consecutive points into quads. Start converts them through the transform and then resets it,
    /// so at runtime they are offsets that each ring's rotation turns before adding the ring
    /// position.
    /// </summary>
    public Vector3[] extrusionPoints = {
    new Vector3(-0.5f, 0.5f, 0.0f),
    new Vector3(0.5f, 0.5f, 0.0f),
    new Vector3(0.5f, -0.5f, 0.0f),
    new Vector3(-0.5f, -0.5f, 0.0f)
  };
    /// <summary>
    /// Per-point multiplier applied to the ring color in most colored modes; Init replaces the
    /// array with all ones when it is null or shorter than extrusionPoints.
    /// </summary>
    public float[] extrusionColorScalers = { 1.0f, 1.0f, 1.0f, 1.0f };

    public COLORMODE vertexcolormode = COLORMODE.HIGHWAYSCALED;
    /// <summary>
    /// Read only by STATIC mode, indexed by point; when null, staticModeColor is used for every
    /// vertex.
    /// </summary>
    public Color[] extrusionColors;
    /// <summary>
    /// When its length equals extrusionPoints, Build enables manual normals, which STATIC mode then
    /// rotates per ring.
    /// </summary>
    public Vector3[] extrusionNormals;

    public int[] extrusionFFT10_indices;
    /// <summary>
    /// Color for STATIC mode when extrusionColors is null, and for VERYBESTJUMPARCS rings with a
    /// positive jump height.
    /// </summary>
    public Color staticModeColor = new Color();

    public UVMODE uvmode = UVMODE.REPEATEDAROUND;
    public bool useNormals;
    public bool useTangents;

    /// <summary>
    /// Adds one more quad per ring step joining the last point back to the first, so the default
    /// square gets four sides instead of three.
    /// </summary>
    public bool shouldCloseExtrusionLoop = true;
    public float updateIntervalSeconds = 5.0f;

    /// <summary>
    /// Number of rings in the mesh window; vertex count is extrusionPoints.Length * ringSpan, so 4
    /// points and 500 rings give 2000 vertices.
    /// </summary>
    public int ringSpan = 500;
    /// <summary>
    /// Step through the rings array between consecutive mesh rings; the stretch modes overwrite it
    /// in every Rebuild.
    /// </summary>
    public int ringSpacing = 1;
    /// <summary>
    /// Offset from the playhead's current ring where the window begins; a negative value keeps a
    /// few rings behind the player in view.
    /// </summary>
    public int startRingOffset = -4;
    /// <summary>
    /// Step of Build's triangle loop only; vertices are still written for every ring.
    /// </summary>
    public int ringSkip = 1;

    /// <summary>
    /// Only read by HIGHWAYSCALED and HIGHWAYSCALEDINVERTED; when false, alpha is forced back to 1
    /// after scaling.
    /// </summary>
    public bool extrusionColorScalersScaleAlpha = true;


    /// <summary>
    /// Build keeps this on only when the quality level is above 0 and the whole track fits in 63500
    /// vertices; then the window covers all rings and the coroutine updates once.
    /// </summary>
    [HideInInspector]
    public bool renderFullTrack;
    /// <summary>
    /// Start clears stretchFromStart when both are set, so stretchToFinish takes precedence.
    /// </summary>
    public bool stretchToFinish = false;
    public bool stretchFromStart = false;
    /// <summary>
    /// When set, most modes replace the ring's y with its guardrailHeight.
    /// </summary>
    public bool useGuardrailHeights = false;

    public bool useCollider = false;
    MeshCollider meshCollider;

    #endregion

    #region PRIVATE_MEMBERS

    bool useManualNormals;

    /// <summary>
    /// Track nodes indexed by ring number, handed in through OnHighwayBuilt_LateOne; every color
    /// mode reads them by that index.
    /// </summary>
    TrackServer.Node[] rings;

    /// <summary>
    /// Double buffer: the coroutine writes into the mesh not currently shown, then swaps it in and
    /// flips this flag.
    /// </summary>
    bool useMesh2 = true;
    Mesh mesh1;
    Mesh mesh2;

    /// <summary>
    /// Shared buffers filled by Rebuild and copied into a mesh by AssignToMesh, laid out ring-major
    /// with index ring * pointCount + point.
    /// </summary>
    Vector3[] vertices;
    int[] triangles;
    Color[] colors;
    Vector2[] uvs;
    Vector3[] manualNormals;

    int numQuads;

    /// <summary>
    /// Fixed four slots used only by STATICIGNOREHIGHWAYTILT4, which indexes slots 0 to 3 directly
    /// and so needs exactly four points.
    /// </summary>
    Vector3[] rotatedExtrusionPoints4;
    /// <summary>
    /// Ghost data indexed by ring number, read only in GHOSTRIDER mode.
    /// </summary>
    GhostRecorder.GHOSTNODE[] gNodes;

    Color aqua;
    Color deepBlue;

    bool useJumpMarkers;

    float songDurationSeconds;

    #endregion

    private MeshFilter meshFilter;

    /// <summary>
    /// Static, so it is shared by all instances; it records the frame in which some rail last began
    /// an update.
    /// </summary>
    private static int lastRailUpdateFrame;
    
    private bool hasRecalculatedBounds;

    /// <summary>
    /// Hides the inherited transform property with a field cached in Awake.
    /// </summary>
    new Transform transform;

    void Awake()
    {
        transform = gameObject.transform;

    }

    /// <summary>
    /// Bakes the object's transform into extrusionPoints, then resets local position, scale and
    /// world rotation, so the ring world positions used as vertices are not offset by this object
    /// again.
    /// </summary>
    void Start () {
		useJumpMarkers = CharacterManager .Instance.useJumpMarkers;

        aqua = new Color(0.0f, 0.6196f, 0.745f);
        deepBlue = new Color(0.07f, 0.1176f, 0.71f);

        rotatedExtrusionPoints4 = new Vector3[4];

        for (int i = 0; i < extrusionPoints.Length; i++)
        {
            extrusionPoints[i] = transform.TransformPoint(extrusionPoints[i]);
        }

        transform.localPosition = new Vector3(0, 0, 0);
        transform.rotation = Quaternion.identity;
        transform.localScale = new Vector3(1, 1, 1);
		
		// Both stretch modes cannot apply together; stretchToFinish is kept.
		if( stretchFromStart && stretchToFinish )
			stretchFromStart = false;

        // Also called again in OnGameplayStart, so a league change before gameplay still takes
        // effect.
        RemoveJumpDisplaysIfElite();
    }

    /// <summary>
    /// Entry point from outside; it needs Highway.Instance.rings to be built, because Build and
    /// Rebuild index into those rings.
    /// </summary>
    public void Init()
    {
        // For example, 4 points with a scaler array of length 2 gives a new array [1,1,1,1], and
        // the configured values are dropped.
        if (extrusionColorScalers == null || extrusionColorScalers.Length < extrusionPoints.Length)
        {
            extrusionColorScalers = new float[extrusionPoints.Length];
            for (int i = 0; i < extrusionColorScalers.Length; i++)
            {
                extrusionColorScalers[i] = 1.0f;
            }
        }

        OnHighwayBuilt_LateOne(Highway.Instance.rings);

        OnGameplayStart();
    }

    void OnEnable()
    {
        // Subscribing here and removing in OnDisable keeps exactly one listener while the
        // component is enabled.
        Messenger.AddListener("UpdatedTrackColors", this.OnUpdatedTrackColors);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("UpdatedTrackColors", this.OnUpdatedTrackColors);

        CancelInvoke();
    }

    void OnHighwayBuilt_LateOne(TrackServer.Node[] rings)
    {
        this.rings = rings;
    }

    void RemoveJumpDisplaysIfElite()
    {
        // Any league other than Casual replaces CANJUMPBINARYNOTELITE with HIGHWAYSCALED, so only
        // Casual sees the jump display.
        if (Game.Instance.GetLeague() != Game.Leagues.Casual && vertexcolormode == COLORMODE.CANJUMPBINARYNOTELITE)
        {
            vertexcolormode = COLORMODE.HIGHWAYSCALED;
        }
    }

    void OnGameplayStart()
    {
        RemoveJumpDisplaysIfElite();

        if (vertexcolormode == COLORMODE.GHOSTRIDER)
        {
            gNodes = GhostDisplay.Instance.GetGhostRide();

            // Without a ghost ride, Build is never called, so no mesh and no update coroutine
            // exist for this rail.
            if (gNodes == null)
                return;
        }
        // Build must come first because it allocates the arrays that Rebuild writes into.
        Build();
        Rebuild();
    }

    /// <summary>
    /// Only rewrites the shared arrays; the meshes pick up the new colors when the coroutine next
    /// calls AssignToMesh.
    /// </summary>
    void OnUpdatedTrackColors()
    {
        Rebuild();
    }

    void Build()
    {

        meshFilter = GetComponent<MeshFilter>();
        mesh1 = new Mesh();
        mesh2 = new Mesh();

        // Saved so the windowed span can be restored if the full track is rejected below.
        int originalRingSpan = ringSpan;

        if (QualitySettings.GetQualityLevel() <= 0)
        {
            renderFullTrack = false;
        }

        if (renderFullTrack)
        {
            // For example, 12000 rings at spacing 1 with 4 points give 48000 vertices, which is
            // kept; 20000 rings give 80000, which exceeds the limit and falls back to the original
            // span.
            ringSpan = rings.Length / ringSpacing;
        }

        mesh1.MarkDynamic();
        mesh2.MarkDynamic();

        int totalVerticies = extrusionPoints.Length * ringSpan;

        if (renderFullTrack == false || totalVerticies > 63500)
        {
            renderFullTrack = false;

            ringSpan = originalRingSpan;
            totalVerticies = extrusionPoints.Length * ringSpan;
        }

        // In windowed mode the coroutine loops for as long as it runs; with the full track it
        // performs a single update.
        StartCoroutine(RebuildRegularly(renderFullTrack == false));

        // For example, ringSpan 500 and 4 closed points give 499 * 4 = 1996 quads and 11976
        // triangle indices; an open loop gives 499 * 3.
        numQuads = (ringSpan - 1) * (extrusionPoints.Length - (shouldCloseExtrusionLoop ? 0 : 1));
        int totalTriangles = numQuads * 6;

        vertices = new Vector3[totalVerticies];

        if (vertexcolormode != COLORMODE.NONE)
        {
            colors = new Color[totalVerticies];
            for (int i = 0; i < totalVerticies; i++)
            {
                colors[i] = new Color(1.0f, 0, 1.0f, 1.0f);
            }

        }

        useManualNormals = false;
        // Allocated even without manual normals, because the RecalculateNormals branch below
        // assigns it before recalculating.
        manualNormals = new Vector3[totalVerticies];

        if (extrusionNormals != null && extrusionNormals.Length == extrusionPoints.Length)
        {
            useManualNormals = true;
            manualNormals = new Vector3[totalVerticies];
            for (int i = 0; i < totalVerticies; i++)
            {
                manualNormals[i] = Vector3.zero;
            }
        }


        triangles = new int[totalTriangles];
        int index = 0;

        int pPreN = extrusionPoints.Length;
        int pPreN1 = pPreN - 1;
        // Index of the last point on the next ring, used by the closing quad.
        int pPreN2_1 = pPreN + pPreN - 1;
        int baseIndex;

        // Each ring step emits one quad per extrusion edge, two triangles each, between rings ring
        // and ring+1; vertex index is ring * pPreN + point. With ringSkip above 1 fewer rings
        // are visited than numQuads assumes, so the tail of the triangle array stays zero-filled.
        for (int ring = 0; ring < ringSpan - 1; ring += ringSkip)
        {
            baseIndex = pPreN * (ring);

            for (int i = 0; i < pPreN1; i++)
            {
                // For 4 points at ring 0 and i = 0 this emits (0,4,5) and (0,5,1), the two halves
                // of the quad between points 0 and 1 on rings 0 and 1.
                triangles[index++] = i + baseIndex;
                triangles[index++] = i + baseIndex + pPreN;
                triangles[index++] = i + baseIndex + pPreN + 1;

                triangles[index++] = i + baseIndex;
                triangles[index++] = i + baseIndex + pPreN + 1;
                triangles[index++] = i + baseIndex + 1;
            }

            if (shouldCloseExtrusionLoop)
            {
                // Closing quad between the last and first points: with 4 points at ring 0 it emits
                // (3,7,4) and (3,4,0).
                triangles[index++] = baseIndex + pPreN1;
                triangles[index++] = baseIndex + pPreN2_1;
                triangles[index++] = baseIndex + pPreN;

                triangles[index++] = baseIndex + pPreN1;
                triangles[index++] = baseIndex + pPreN;
                triangles[index++] = baseIndex;
            }
        }

        if (uvmode != UVMODE.NONE)
        {
            uvs = new Vector2[totalVerticies];
            int index2 = 0;

            // V coordinate: it alternates 0 and 1 per ring, or in WAPPEDAROUNDCONTINUOUS climbs by
            // 0.05 per ring and wraps to 0 once it exceeds 1.
            float currentSemicircleSector = 0.0f;
            float coordU = 1.0f;

            for (int ring = 0; ring < ringSpan; ring += 1)
            {
                for (int x = 0; x < extrusionPoints.Length; x += 1)
                {
                    if (uvmode == UVMODE.WRAPPEDAROUND || uvmode == UVMODE.WAPPEDAROUNDCONTINUOUS)
                    {
                        // Spreads U across the loop: 4 points give 0, 1/3, 2/3, 1.
                        coordU = (float)x / (extrusionPoints.Length - 1);
                    }
                    else if (uvmode == UVMODE.REPEATEDAROUND)
                    {
                        // Toggles U per point starting from 1, so 4 points give 0,1,0,1; coordU
                        // carries over between rings, so with an odd point count the pattern
                        // shifts from ring to ring.
                        coordU = coordU < 0.5 ? 1.0f : 0.0f;
                    }

                    uvs[index2] = new Vector2(coordU, currentSemicircleSector);
                    index2++;
                }

                if (uvmode == UVMODE.WAPPEDAROUNDCONTINUOUS)
                {
                    currentSemicircleSector += 0.05f;
                    if (currentSemicircleSector > 1.0f)
                    {
                        currentSemicircleSector = 0.0f;
                    }
                }
                else
                {
                    currentSemicircleSector = currentSemicircleSector < 0.5 ? 1.0f : 0.0f;
                }
            }
        }

        // Both meshes get identical topology and UVs here; afterwards only vertices, colors and
        // normals change.
        mesh1.Clear();
        mesh2.Clear();
        mesh1.vertices = vertices;
        mesh2.vertices = vertices;

        if (vertexcolormode != COLORMODE.NONE)
        {
            mesh1.colors = colors;
            mesh2.colors = colors;
        }

        if (uvmode != UVMODE.NONE)
        {
            mesh1.uv = uvs;
            mesh2.uv = uvs;
        }

        if (useNormals)
        {
            if (useManualNormals)
            {
                mesh1.normals = manualNormals;
                mesh2.normals = manualNormals;
            }
            else
            {
                mesh1.normals = manualNormals;
                mesh2.normals = manualNormals;
                mesh1.RecalculateNormals();
                mesh2.RecalculateNormals();
            }
        }

        mesh1.triangles = triangles;
        mesh2.triangles = triangles;

        // mesh1 is shown first, and useMesh2 starts true, so the first coroutine pass writes into
        // mesh2.
        meshFilter.sharedMesh = mesh1;
    }

    /// <summary>
    /// Waits two frames, runs the first update at once, then waits a random 3 to 6 seconds between
    /// updates so that instances spread out. Each stage (rebuild, assign, bounds, normals, swap) is
    /// separated by a frame to spread the cost.
    /// </summary>
    IEnumerator RebuildRegularly(bool looping)
    {
        bool isFirstUpdate = true;
        
        yield return null;
        yield return null;

        while (looping || isFirstUpdate)
        {
            float nextDelay = isFirstUpdate ? 0f : UnityEngine.Random.Range(3.0f, 6.0f);
            isFirstUpdate = false;

            yield return new WaitForSeconds(nextDelay);
            // If another rail already claimed this frame, it waits three frames and checks again;
            // claiming happens with no yield after the check, so only one instance proceeds per
            // frame.
            while (lastRailUpdateFrame == Time.frameCount)
            {
                yield return null;
                yield return null;
                yield return null;
            }

            lastRailUpdateFrame = Time.frameCount;

            // Picked before Rebuild; this is always the mesh not currently shown, so the displayed
            // mesh is never modified mid-update.
            var mesh = useMesh2 ? mesh2 : mesh1;

            Rebuild();
            yield return null;

            AssignToMesh(mesh);
            yield return null;

            // Vertices move every update, so bounds are refreshed to keep culling in line with the
            // new positions.
            mesh.RecalculateBounds();
            yield return null;

            if (useNormals && !useManualNormals)
            {
                mesh.RecalculateNormals();
            }
            yield return null;

            meshFilter.sharedMesh = mesh;

            useMesh2 = !useMesh2;
        }
    }

    /// <summary>
    /// The three-argument constructor sets alpha to 1; for example, (0.2,0.5,1.0) becomes
    /// (0.8,0.5,0.0).
    /// </summary>
    Color InvertColor(Color orig)
    {
        return new Color(1.0f - orig.r, 1.0f - orig.g, 1.0f - orig.b);
    }

    /// <summary>
    /// The vertex count never changes after Build, so the triangles assigned there stay valid for
    /// the new positions.
    /// </summary>
    void AssignToMesh(Mesh theMesh)
    {
        theMesh.vertices = vertices;

        if (vertexcolormode != COLORMODE.NONE)
        {
            theMesh.colors = colors;
        }

        if (useNormals && useManualNormals)
        {
            theMesh.normals = manualNormals;
        }
    }

    /// <summary>
    /// Picks the ring window from the playhead and stretch settings, then writes pointCount
    /// vertices (and usually colors) per ring in ring-major order, matching the indices Build used.
    /// </summary>
    void Rebuild()
    {
        Color[] colorsByDist = FlightPlanPrescanner.Instance.ringColorsByJumpDistance;
        Color[] colorsByTime = FlightPlanPrescanner.Instance.ringColorsByJumpTime;

        // Time to redraw the "next rings"
        int start = Mathf.Max(0, SongSync.Playhead.iCurrentRing + startRingOffset);

        if (renderFullTrack)
        {
            start = 0;
        }
        else if (stretchToFinish)
        {
            // Spreads the span over the remaining rings: 10000 rings, start 96 and span 500 give
            // spacing 19.
            ringSpacing = (rings.Length - start) / ringSpan;
            if (ringSpacing < 1)
            {
                ringSpacing = 1;
            }

            int tmp = start;
            start = Mathf.Max(0, rings.Length - (ringSpacing * ringSpan));
            // The final start is the old start plus 100, capped at the last ring; with the numbers
            // above that is 196, so end is min(10000, 196 + 9500) = 9696.
            start = Mathf.Min(rings.Length - 1, tmp + 100);
        }
        else if (stretchFromStart)
        {
            // Compresses the rings already passed into the span: start 2000 and span 500 give
            // spacing 4, covering rings 0, 4, ..., 1996.
            ringSpacing = start / ringSpan;
            if (ringSpacing < 1)
            {
                ringSpacing = 1;
            }
            start = 0;
        }

        // Exclusive end; near the track's end fewer than ringSpan rings are written and the
        // cleanup below fills the rest.
        int end = Mathf.Min(rings.Length, start + (ringSpan * ringSpacing));
        end = Mathf.Min(end, rings.Length);

        int vertIndex = 0;
        int ringIndex = 0;

        Vector3 rotatedExtrusionPoint;

        TrackServer.Node currentRing;
        Color currentColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
        Color currentDarkerColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
        Vector3 pos;
        bool invertedColorsModifier = false;

        switch (vertexcolormode)
        {
            case COLORMODE.NONE:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = currentRing.rot * extrusionPoints[i];
                        vertices[vertIndex] = rotatedExtrusionPoint + pos;
                        vertIndex++;
                    }
                }

                break;
            case COLORMODE.HIGHWAY:


                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    currentColor = currentRing.color;

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = currentRing.rot * extrusionPoints[i];
                        vertices[vertIndex] = rotatedExtrusionPoint + pos;
                        colors[vertIndex] = currentColor;
                        vertIndex++;
                    }
                }
                break;
            case COLORMODE.HIGHWAYSCALEDINVERTED:
                invertedColorsModifier = true;
                // Sets the inversion flag, then reuses the HIGHWAYSCALED loop.
                goto case COLORMODE.HIGHWAYSCALED;

            case COLORMODE.HIGHWAYSCALED:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    currentColor = invertedColorsModifier ? InvertColor(currentRing.color) : currentRing.color;

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = currentRing.rot * extrusionPoints[i];
                        vertices[vertIndex] = rotatedExtrusionPoint + pos;
                        // Multiplying a Color by a float scales alpha as well, hence the option
                        // below to restore it.
                        colors[vertIndex] = currentColor * extrusionColorScalers[i];

                        if (!extrusionColorScalersScaleAlpha)
                        {
                            colors[vertIndex].a = 1.0f;
                        }

                        vertIndex++;
                    }
                }
                break;


            // Ignores ring position and rotation and lays the rings on a straight line along z, 3
            // units apart: ring 10 sits at z = 30 with the points unrotated.
            case COLORMODE.HIGHWAYFLAT:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = new Vector3(0, 0, ringIndex * 3.0f);

                    currentColor = invertedColorsModifier ? InvertColor(currentRing.color) : currentRing.color;

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        
                        vertices[vertIndex] = extrusionPoints[i] + pos;
                        colors[vertIndex] = currentColor * extrusionColorScalers[i];

                        vertIndex++;
                    }
                }
                break;

            case COLORMODE.AURORA:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    currentColor = currentRing.color;

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = currentRing.rot * extrusionPoints[i];
                        vertices[vertIndex] = rotatedExtrusionPoint + pos;
                        // Uses intensity squared, so intensity 0.5 gives a quarter of the color,
                        // alpha included.
                        colors[vertIndex] = currentColor * currentRing.intensity * currentRing.intensity * extrusionColorScalers[i];
                        vertIndex++;
                    }
                }
                break;
            case COLORMODE.JUMPDISTANCE:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    // The prescanner's per-ring colors are indexed by the same ring number as
                    // rings.
                    currentColor = colorsByDist[ringIndex];

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = currentRing.rot * extrusionPoints[i];
                        vertices[vertIndex] = rotatedExtrusionPoint + pos;
                        colors[vertIndex] = currentColor;
                        vertIndex++;
                    }
                }
                break;
            case COLORMODE.JUMPTIME:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    currentColor = colorsByTime[ringIndex];

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = currentRing.rot * extrusionPoints[i];
                        vertices[vertIndex] = rotatedExtrusionPoint + pos;
                        colors[vertIndex] = currentColor;
                        vertIndex++;
                    }
                }
                break;
            case COLORMODE.JUMPTIMEHIGHWAYMERGED:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    currentColor = currentRing.color;
                    if (useJumpMarkers)
                    {
                        // With jump markers on, any ring whose jump-time color is not black shows
                        // white instead of the highway color.
                        if (colorsByTime[ringIndex] != Color.black)
                        {
                            currentColor = Color.white;
                        }
                    }

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = currentRing.rot * extrusionPoints[i];
                        vertices[vertIndex] = rotatedExtrusionPoint + pos;
                        colors[vertIndex] = currentColor * extrusionColorScalers[i];
                        vertIndex++;
                    }
                }
                break;
            case COLORMODE.STATIC:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = currentRing.rot * extrusionPoints[i];
                        vertices[vertIndex] = rotatedExtrusionPoint + pos;
                        colors[vertIndex] = extrusionColors == null ? staticModeColor : extrusionColors[i];


                        if (useManualNormals)
                        {
                            // Rotating the normals with the ring keeps them aligned with the
                            // rotated cross-section.
                            manualNormals[vertIndex] = rings[ringIndex].rot * extrusionNormals[i];
                        }
                        vertIndex++;
                    }
                }
                break;
            case COLORMODE.VERYBESTJUMPARCS:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    // Lifts the ring by its jump height, added to the ring's own y; guardrail
                    // heights are not consulted. Rings with no positive height are colored black.
                    float jumpArcHeight = rings[ringIndex].veryBestJumps_JumpHeight;
                    pos.y += jumpArcHeight;

                    currentColor = Color.black;
                    if (jumpArcHeight > 0.0f)
                    {
                        currentColor = staticModeColor;
                    }

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = currentRing.rot * extrusionPoints[i];
                        vertices[vertIndex] = rotatedExtrusionPoint + pos;
                        colors[vertIndex] = currentColor * extrusionColorScalers[i];
                        vertIndex++;
                    }
                }
                break;

            case COLORMODE.STATICIGNOREHIGHWAYTILT4:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    currentColor = currentRing.color;

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoints4[i] = currentRing.rot * extrusionPoints[i];
                        // After the loop, slots 0 and 3 hold the rotated points 0 and 3, while
                        // slots 1 and 2 are copies of them raised straight up by the unrotated y
                        // of points 1 and 2, so those two edges stay vertical whatever the ring's
                        // roll.
                        rotatedExtrusionPoints4[1] = rotatedExtrusionPoints4[0];
                        rotatedExtrusionPoints4[1].y += extrusionPoints[1].y;

                        rotatedExtrusionPoints4[2] = rotatedExtrusionPoints4[3];
                        rotatedExtrusionPoints4[2].y += extrusionPoints[2].y;
                    }


                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        vertices[vertIndex] = rotatedExtrusionPoints4[i] + pos;
                        colors[vertIndex] = currentColor * extrusionColorScalers[i];
                        vertIndex++;
                    }
                }
                break;


            case COLORMODE.GHOSTRIDER:

                Vector3 jumpGhostVertexOffset = new Vector3(0, 0, 0);

                Color ghostHighwayColor;
                Color defaultColor = new Color(0.1f, 0.1f, 0.1f);
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    // Lifts the whole cross-section by the ghost's jump height at this ring.
                    jumpGhostVertexOffset.y = gNodes[ringIndex].jumpHeight;

                    switch (gNodes[ringIndex].trickID)
                    {
                        case 1: // Trick Left
                            ghostHighwayColor = Color.green;
                            break;
                        case 2: // Trick Up
                            ghostHighwayColor = Color.blue;
                            break;
                        case 3: // Trick Right
                            ghostHighwayColor = Color.yellow;
                            break;
                        case 4: // Trick Down
                            ghostHighwayColor = Color.red;
                            break;
                        default: // No Trick or Unlocked Trick
                            ghostHighwayColor = defaultColor;
                            break;
                    }

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = currentRing.rot * extrusionPoints[i];
                        vertices[vertIndex] = rotatedExtrusionPoint + pos + jumpGhostVertexOffset;
                        colors[vertIndex] = ghostHighwayColor;
                        vertIndex++;
                    }
                }
                break;

            case COLORMODE.HIGHWAYSCALEDREMOVEROLL:
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    currentColor = currentRing.color;

                    // Uses rotVector.x as the angle in degrees around world up and drops the rest
                    // of the ring rotation.
                    Quaternion yawOnlyRotation = Quaternion.AngleAxis(currentRing.rotVector.x, Vector3.up);

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        vertices[vertIndex] = yawOnlyRotation * extrusionPoints[i] + pos;
                        colors[vertIndex] = currentColor * extrusionColorScalers[i];
                        vertIndex++;
                    }
                }
                break;

            case COLORMODE.CANJUMPBINARYNOTELITE:
                float widthScale = 1.0f;
                float topRaise = 0.0f;
                for (ringIndex = start; ringIndex < end; ringIndex += ringSpacing)
                {
                    widthScale = 1.0f;
                    topRaise = 0.0f;
                    currentRing = rings[ringIndex];
                    pos = rings[ringIndex].pos;

                    if (useGuardrailHeights)
                    {
                        pos.y = currentRing.guardrailHeight;
                    }

                    // Optimal-jump rings are three times wider, and their first two points are
                    // raised by 25 before rotation, so the top edge visibly bulges.
                    if (rings[ringIndex].isOptimalJump)
                    {
                        widthScale = 3.0f;
                        topRaise = 25.0f;
                    }
                    else
                    {
                        widthScale = 1.0f;
                        topRaise = 0.0f;
                    }

                    // The lower points get a blend from aqua to deepBlue by intensity, halved in
                    // all channels including alpha; intensity 0 gives half of aqua.
                    currentDarkerColor = 0.5f * Color.Lerp(aqua, deepBlue, rings[ringIndex].intensity);
                    currentColor = currentRing.color;

                    for (int i = 0; i < extrusionPoints.Length; i++)
                    {
                        rotatedExtrusionPoint = extrusionPoints[i];
                        rotatedExtrusionPoint.x *= widthScale;

                        if (i < 2)
                        {
                            rotatedExtrusionPoint.y += topRaise;

                            colors[vertIndex] = currentColor * extrusionColorScalers[i];
                        }
                        else
                        {
                            colors[vertIndex] = currentDarkerColor * extrusionColorScalers[i];
                        }

                        
                        rotatedExtrusionPoint = currentRing.rot * rotatedExtrusionPoint;

                        vertices[vertIndex] = rotatedExtrusionPoint + pos;
                        vertIndex++;
                    }
                }
                break;

            default:
                break;
        }

        // Unused tail slots collapse onto the last written vertex, or onto zero if none was
        // written, so their triangles have no area; for example, 300 rings written out of 500
        // leaves 800 vertices collapsed.
        Vector3 cleanupVector3 = Vector3.zero;

        // clean up the rest of the verts if there's mess left over
        if (vertIndex > 0)
        {
            cleanupVector3 = vertices[vertIndex - 1];
        }

        for (; vertIndex < vertices.Length; vertIndex++)
        {
            vertices[vertIndex] = cleanupVector3;
        }

        if (useCollider)
        {
            // The collider is added the first time Rebuild runs with useCollider on; later calls
            // reuse the cached reference.
            if (meshCollider == null)
            {
                meshCollider = gameObject.AddComponent<MeshCollider>();
            }
        }
    }
}
