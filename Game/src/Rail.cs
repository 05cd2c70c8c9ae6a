/*
 * Extrudes a cross-section polygon along a moving window of track rings to build one tube or
 * ribbon mesh, colored by a selectable mode. Start bakes the cross-section into world space and
 * resets this object's transform, and the HighwayBuilt_LateOne message supplies the ring array. On
 * GameplayStart, Build allocates fixed-size vertex, color and UV buffers and a triangle list that
 * Rebuild leaves untouched. Rebuild then rewrites positions and colors for the rings around the
 * playhead, on a timer and whenever track colors change, and does nothing until Build has run.
 * Rebuild reads the ring array, so the rings must arrive before GameplayStart.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Rail : MonoBehaviour {

	/// <summary>
	/// Selects how Build fills UVs; NONE skips both allocating and uploading them.
	/// </summary>
	public enum UVMODE {
		NONE = 0,
		REPEATEDAROUND = 1,
		WRAPPEDAROUND = 2,
		WAPPEDAROUNDCONTINUOUS = 3
	}

	/// <summary>
	/// Selects how Rebuild places and colors each ring's vertices; every value except NONE makes
	/// Build allocate a color buffer.
	/// </summary>
	public enum COLORMODE {
		NONE = 0,
		HIGHWAY = 1,
		HIGHWAYSCALED = 2,
		AURORA = 3,
		JUMPDISTANCE = 4,
		JUMPTIME = 5,
		JUMPTIMEHIGHWAYMERGED = 6,
		STATIC = 7,
		STATICIGNOREHIGHWAYTILT4 = 8,
		GHOSTRIDER = 9,
		HIGHWAYSCALEDREMOVEROLL = 10,
		CANJUMPBINARYNOTELITE = 11,
		VERYBESTJUMPARCS = 12,
		HIGHWAY_STRAIGHT = 13,
		HIGHWAYSCALED_STRAIGHT = 14
	}

	public COLORMODE vertexcolormode;
	/// <summary>
	/// Fixed color used by STATIC, by CANJUMPBINARYNOTELITE, and by VERYBESTJUMPARCS on rings that
	/// have a jump.
	/// </summary>
	public Color staticModeColor;
	/// <summary>
	/// Cross-section polygon, one vertex per point per ring row. Start converts these points in
	/// place from local to world space, so after Start they are no longer local. Point order sets
	/// the winding of the side quads, and the last point joins back to the first when
	/// shouldCloseExtrusionLoop is set.
	/// </summary>
	public Vector3[] extrusionPoints = new Vector3[] {
		new Vector3(-0.5f, 0.5f, 0f),
		new Vector3(0.5f, 0.5f, 0f),
		new Vector3(0.5f, -0.5f, 0f),
		new Vector3(-0.5f, -0.5f, 0f)
		};

	/// <summary>
	/// Per-point color multipliers, read in step with extrusionPoints by the scaled color modes, so
	/// they need at least as many entries as there are points.
	/// </summary>
	public float[] extrusionColorScalers = new float[] { 1f, 1f, 1f, 1f };
	public bool shouldCloseExtrusionLoop = true;
	public bool useNormals = false;
	public bool useTangents = false;
	public UVMODE uvmode = UVMODE.NONE;
	/// <summary>
	/// stretchToFinish spreads the ringSpan samples from the playhead window to the last ring of
	/// the track, and stretchFromStart spreads them from ring 0 up to the window; Start clears
	/// stretchFromStart when both are set.
	/// </summary>
	public bool stretchToFinish = false;
	public bool stretchFromStart = false;
    /// <summary>
    /// When set, every mode except VERYBESTJUMPARCS and GHOSTRIDER replaces each ring's y with its
    /// guardrail height.
    /// </summary>
    public bool useGuardrailHeights = false;
    public float updateIntervalSeconds = 5f;
	/// <summary>
	/// ringSpan is the number of ring rows in the mesh, so the vertex count is
	/// extrusionPoints.Length times ringSpan (4 × 1000 = 4000 by default). ringSpacing is the
	/// stride between sampled rings, and startRingOffset places the first row relative to the
	/// playhead's current ring, two rings behind it by default.
	/// </summary>
	public int ringSpan = 1000;
	public int ringSpacing = 1;
	public int startRingOffset = -2;
    /// <summary>
    /// Build clears this before testing it, so the rail works on the playhead window and is
    /// refreshed by the repeating Rebuild.
    /// </summary>
    private bool renderFullTrack = true;
	
	private TrackServer.Node[] rings;
	private Mesh mesh;
	private Vector3[] vertices;
	private int[] triangles;
	private Color[] colors;
	private Vector2[] uvs;
	private int numQuads;
	/// <summary>
	/// Scratch buffer of exactly four points for STATICIGNOREHIGHWAYTILT4, so that mode needs
	/// exactly four extrusion points.
	/// </summary>
	private Vector3[] rotatedExtrusionPoints4;
	private GhostRecorder.GHOSTNODE[] gNodes;
	private Color aqua;
	private Color deepBlue;
    private bool useJumpMarkers;

	private Transform transform;
    /// <summary>
    /// Set by Build; Rebuild returns early until then, because the mesh and its buffers do not
    /// exist yet.
    /// </summary>
    private bool hasBuilt = false;
	
	void Awake() {
		this.transform = this.gameObject.transform;
	}
	public Mesh GetMesh() {
		return this.mesh;
	}
	void Start() {
        useJumpMarkers = CharacterManager.Instance.useJumpMarkers;
        aqua = new Color(0f, 0.6196f, 0.745f);
        deepBlue = new Color(0.07f, 0.1176f, 0.71f);
		rotatedExtrusionPoints4 = new Vector3[4];
		// HIGHWAYSCALED reads one scaler per extrusion point. On a length mismatch the rail falls
		// back to NONE, which also means Build allocates no color buffer for it.
		if(this.vertexcolormode == COLORMODE.HIGHWAYSCALED && this.extrusionColorScalers.Length != this.extrusionPoints.Length) {
			this.vertexcolormode = COLORMODE.NONE;
			Debug.LogError("Rail DOH: wrong number extrusionColors defined");
		}
		// Bakes this object's position, rotation and scale into the cross-section, then resets the
		// transform so the world-space vertices computed in Rebuild are not transformed a second
		// time.
		for(int i = 0; i < this.extrusionPoints.Length; ++i) {
			this.extrusionPoints[i] = this.transform.TransformPoint(this.extrusionPoints[i]);
		}
		this.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.transform.rotation = Quaternion.identity;
		this.transform.localScale = new Vector3(1f, 1f, 1f);
		// Both stretch modes cannot apply at once, and stretchToFinish is the one kept.
		if(this.stretchFromStart && this.stretchToFinish) {
			this.stretchFromStart = false;
		}
	}

	void OnEnable(){
		// Listeners are added and removed in pairs so a disabled rail receives no rebuild
		// requests; OnDisable also cancels the repeating Rebuild scheduled by Build.
		Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
		Messenger.AddListener("GameplayStart", OnGameplayStart);
        Messenger.AddListener("UpdatedTrackColors", OnUpdatedTrackColors);
    }

	void OnDisable(){
		Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
        Messenger.RemoveListener("UpdatedTrackColors", OnUpdatedTrackColors);
        CancelInvoke();
	}

	void OnHighwayBuilt_LateOne(TrackServer.Node[] rings){
        this.rings = rings;
	}

    void OnUpdatedTrackColors()
    {
        // Rebuild rewrites colors together with positions, and before Build has run it returns at
        // once.
        Rebuild();
    }

	void OnGameplayStart(){
        // GHOSTRIDER needs a recorded ghost ride. Without one the rail never builds, hasBuilt
        // stays false, and later color updates are ignored.
        if(this.vertexcolormode == COLORMODE.GHOSTRIDER) {
			this.gNodes = GhostDisplay.Instance.GetGhostRide();
        	if(this.gNodes == null) {
				return;
			}
		}
		this.Build();
		this.Rebuild();
	}
	
	/// <summary>
	/// Allocates every buffer once at full window size and writes the triangle topology; later
	/// Rebuild calls only overwrite vertex positions, colors and UVs in place.
	/// </summary>
	private void Build() {
        hasBuilt = true;
        int originalRingSpan = ringSpan;
        renderFullTrack = false;
        if (renderFullTrack)
        {
            ringSpan = rings.Length / ringSpacing;
        }
        
		this.mesh = new Mesh();
		//calc the number of verts
		int numVertex = this.extrusionPoints.Length * this.ringSpan;
        // Because renderFullTrack is cleared just above, this branch always runs. ringSpan is
        // restored, the vertex count stays extrusionPoints.Length × ringSpan, and any earlier
        // schedule is cancelled before Rebuild is repeated every updateIntervalSeconds. The 63500
        // test would keep a whole-track mesh from exceeding that many vertices.
        if(!renderFullTrack || numVertex > 63500)
        {
            renderFullTrack = false;
            ringSpan = originalRingSpan;
            numVertex = this.extrusionPoints.Length * this.ringSpan;
            CancelInvoke();
            InvokeRepeating("Rebuild", updateIntervalSeconds, updateIntervalSeconds);

        }
		// Quads per ring segment equal the point count with a closed loop and one fewer without.
		// For example, 4 points and ringSpan 1000 give 999 × 4 = 3996 quads and 23976 triangle
		// indices.
		this.numQuads = ( this.ringSpan - 1)*(this.extrusionPoints.Length - (this.shouldCloseExtrusionLoop ? 0 : 1));
		int numTris = this.numQuads*6;
		this.vertices = new Vector3[numVertex];
		
		// Hot pink marks any vertex whose color is never written. Colors exist only for modes
		// other than NONE, and every coloring branch in Rebuild relies on that.
		if(this.vertexcolormode != COLORMODE.NONE) {
			this.colors = new Color[numVertex];
			//init to hot pink
			for(int i = 0; i < numVertex; ++i){
				this.colors[i] = new Color(1f, 0f, 1f, 1f);
			}
		}
		this.triangles = new int[numTris];
		
		//create a quad for each extrusion point
		this.GetComponent<MeshFilter>().mesh = this.mesh;
		int triIndex = 0;
		int quadsInARing = this.extrusionPoints.Length;
		const int ONE = 1;
		int extrusionMinusOne =  this.extrusionPoints.Length-ONE;
		int extrusionMinusOnePlusTwo = this.extrusionPoints.Length + this.extrusionPoints.Length-ONE;
		int sineStartIndex;
		// Vertex k of ring row j sits at index j × pointCount + k. For 4 points and row 0, point 0
		// gives triangles (0,4,5) and (0,5,1), joining it to point 1 on the same ring and to both
		// points on the next ring.
		for(int j = 0;j < this.ringSpan-ONE;++j) {
			sineStartIndex = quadsInARing * j;
			for(int i = 0;i < extrusionMinusOne;++i) {
				this.triangles[triIndex++] = i + sineStartIndex;
				this.triangles[triIndex++] = i + sineStartIndex + quadsInARing;
				this.triangles[triIndex++] = i + sineStartIndex + quadsInARing + 1;
				this.triangles[triIndex++] = i + sineStartIndex;
				this.triangles[triIndex++] = i + sineStartIndex + quadsInARing + 1;
				this.triangles[triIndex++] = i + sineStartIndex + 1;
			}
			//close the loop
			if(this.shouldCloseExtrusionLoop) {
				this.triangles[triIndex++] = sineStartIndex + extrusionMinusOne;
				this.triangles[triIndex++] = sineStartIndex + extrusionMinusOnePlusTwo;
				this.triangles[triIndex++] = sineStartIndex + quadsInARing;

				this.triangles[triIndex++] = sineStartIndex + extrusionMinusOne;
				this.triangles[triIndex++] = sineStartIndex + quadsInARing;
				this.triangles[triIndex++] = sineStartIndex;
			}
		}
		
		//calculate uv's
		if(this.uvmode != 0){
		this.uvs = new Vector2[numVertex];
		int uvIndex = 0;
		float myV = 0f;
		float myU = 1f;
		for(int i = 0;i < this.ringSpan;++i) {
			//X = extrusionPoint, Y = ring dimension
			for(int j = 0;j < this.extrusionPoints.Length;++j) {
				if(this.uvmode == UVMODE.WRAPPEDAROUND || this.uvmode == UVMODE.WAPPEDAROUNDCONTINUOUS) { myU = ((float)j / (extrusionPoints.Length - 1)); }
				else if(this.uvmode == UVMODE.REPEATEDAROUND) { myU = myU < 0.5f ? (float)1 : (float)0; }
				this.uvs[uvIndex] = new Vector2(myU, myV);
				uvIndex++;
			} 
			// Continuous mode advances v by 0.05 per ring and wraps to 0 once it passes 1, about
			// every twenty rings; the other modes alternate v between 0 and 1 per ring, starting
			// at 0.
			if(this.uvmode == UVMODE.WAPPEDAROUNDCONTINUOUS) { 
				myV += 0.05f; 
				if(myV > 1) {
					myV = 0f;
				}
			} else { myV = myV < 0.5f ? (float)1 : (float)0; }
		}
		}
		
		//clear and set original
		this.mesh.Clear();
		
		this.mesh.vertices = this.vertices;
		if(this.vertexcolormode != 0) {
			this.mesh.colors = this.colors;	
		}
		
		// Triangles are set after vertices so that every index already refers to an existing
		// vertex.
		this.mesh.triangles = this.triangles;
		if(this.uvmode != 0) {
			this.mesh.uv = this.uvs;
		}
		if(this.useNormals) {
			this.mesh.RecalculateNormals();
		}
		// Until this runs, every vertex sits at the origin.
		Rebuild();
		
	}
	/// <summary>
	/// Rewrites vertex positions (and colors) for up to ringSpan rings sampled every ringSpacing
	/// rings, then uploads them to the mesh. Since maximumRenderRing never exceeds
	/// minimumRenderRing + ringSpan × ringSpacing, each branch writes at most ringSpan rows, which
	/// fits the buffers Build made.
	/// </summary>
	private void Rebuild() {
        if (!hasBuilt)
        {
            return;
        }
        // Both prescanner arrays are indexed by ring number, so in the jump modes they must cover
        // every ring in the window.
        Color[] ringColorsJumpDistance = FlightPlanPrescanner.Instance.ringColorsByJumpDistance;
        Color[] ringColorsJumpTime = FlightPlanPrescanner.Instance.ringColorsByJumpTime;
        // Example: a playhead at ring 500 with the default offset −2 starts the window at ring
        // 498; the Max keeps it at 0 near the start of the track.
        int minimumRenderRing = Mathf.Max(0, SongSync.Playhead.iCurrentRing + startRingOffset);
        if (renderFullTrack)
        {
            minimumRenderRing = 0;
        }
        else if (stretchToFinish)
        {
            // Example: with 5000 rings, window start 498 and ringSpan 1000, the spacing is (5000 −
            // 498)/1000 = 4 and the start moves to 5000 − 4000 = 1000. The samples then run 1000,
            // 1004, … 4996 and end at the last ring. These modes overwrite the ringSpacing field
            // on every call.
            ringSpacing = (rings.Length - minimumRenderRing) / ringSpan;
            if (ringSpacing < 1) { ringSpacing = 1; }
            minimumRenderRing = Mathf.Max(0, rings.Length - (ringSpacing * ringSpan));
        }
        else if (stretchFromStart)
        {
            // Example: window start 2498 with ringSpan 1000 gives spacing 2 and rings 0, 2, …
            // 1998, covering the track behind the playhead. The spacing is floored at 1 so the
            // loops always advance.
            ringSpacing = minimumRenderRing / ringSpan;
            if (ringSpacing < 1) { ringSpacing = 1; }
            minimumRenderRing = 0;
        }
        // The window end is clamped to the track length. Near the end of the track fewer than
        // ringSpan rows are written, and the tail fill below handles the rest.
        int maximumRenderRing = Mathf.Min(rings.Length, minimumRenderRing + (ringSpan * ringSpacing));
        maximumRenderRing = Mathf.Min(maximumRenderRing, rings.Length);
        int extrusionRingStartIndex = 0;
        int ringIndex = 0;
        Vector3 pos;
        TrackServer.Node ring;
        Color color = new Color(1f, 0f, 0f, 1f);
        Color vertColor = new Color(1f, 0f, 0f, 1f);
        switch (this.vertexcolormode)
        {
            case COLORMODE.NONE:
                {
                    // Positions only: each point is rotated by the ring's orientation and offset
                    // to its position, and no colors are written, matching the absent color
                    // buffer.
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight; ; }
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            Vector3 posoriginal = ring.rot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex++] = posoriginal + pos;
                        }
                    }
                }
                break;
            // The STRAIGHT variants use the ring's straightPos and straightRot instead of pos and
            // rot, with the ring's color scaled per point in HIGHWAYSCALED_STRAIGHT.
            case COLORMODE.HIGHWAY_STRAIGHT:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].straightPos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight; ; }
                        color = ring.color;
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            Vector3 posoriginal = ring.straightRot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos;
                            this.colors[extrusionRingStartIndex] = color;
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            case COLORMODE.HIGHWAYSCALED_STRAIGHT:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].straightPos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight; ; }
                        color = ring.color;
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            Vector3 posoriginal = ring.straightRot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos;
                            this.colors[extrusionRingStartIndex] = color * this.extrusionColorScalers[ringIndex];
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            case COLORMODE.HIGHWAY:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight;; }
                        color = ring.color;
                        for (ringIndex = 0; ringIndex < extrusionPoints.Length; ++ringIndex)
                        {
                            Vector3 posoriginal = ring.rot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos;
                            this.colors[extrusionRingStartIndex] = color;
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            // Ring color times the point's scaler; for example, scalers {1, 0.5, 0.5, 1} darken
            // the two middle points of each ring to half.
            case COLORMODE.HIGHWAYSCALED:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight; ; }
                        color = ring.color;
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            Vector3 posoriginal = ring.rot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos;
                            this.colors[extrusionRingStartIndex] = color * this.extrusionColorScalers[ringIndex];
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            // The ring color is scaled by the square of its intensity and then by the point's
            // scaler, so intensity 0.5 with scaler 1 gives a quarter of the ring color.
            case COLORMODE.AURORA:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight; ; }
                        color = ring.color;
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            Vector3 posoriginal = ring.rot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos;
                            this.colors[extrusionRingStartIndex] = (color * ring.intensity * ring.intensity) * this.extrusionColorScalers[ringIndex];
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            // JUMPDISTANCE and JUMPTIME take one color per whole ring from the prescanner arrays.
            case COLORMODE.JUMPDISTANCE:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight;; }
                        color = ringColorsJumpDistance[i];
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            Vector3 posoriginal = ring.rot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos;
                            this.colors[extrusionRingStartIndex] = color;
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            case COLORMODE.JUMPTIME:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight; ; }
                        color = ringColorsJumpTime[i];
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            Vector3 posoriginal = ring.rot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos;
                            this.colors[extrusionRingStartIndex] = color;
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
			
            case COLORMODE.JUMPTIMEHIGHWAYMERGED:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight; ; }
                        color = ring.color;
                        // The highway color is replaced by white where jump markers are enabled
                        // and this ring's jump-time color is anything but black.
                        if(useJumpMarkers && ringColorsJumpTime[i] != Color.black)
                        {
                            color = Color.white;
                        }
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            var posoriginal = ring.rot* extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos;
                            this.colors[extrusionRingStartIndex] = color * this.extrusionColorScalers[ringIndex];
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            // One fixed color for every vertex, with positions placed as in HIGHWAY.
            case COLORMODE.STATIC:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight; ; }
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            Vector3 posoriginal = ring.rot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos;
                            this.colors[extrusionRingStartIndex] = staticModeColor;
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            // Raises each ring by its best-jump height instead of replacing y, and ignores
            // useGuardrailHeights. Rings with a positive height get staticModeColor and the rest
            // get black.
            case COLORMODE.VERYBESTJUMPARCS:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;

                        float jumpHeight = rings[i].veryBestJumps_JumpHeight;
                        pos.y += jumpHeight;
                        color = Color.black;
                        if(jumpHeight > 0f)
                        {
                            color = staticModeColor;
                        }
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            var posoriginal = ring.rot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos;
                            this.colors[extrusionRingStartIndex] = color * this.extrusionColorScalers[ringIndex];
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            case COLORMODE.STATICIGNOREHIGHWAYTILT4:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight;; }
                        color = ring.color;
                        // After the last pass, points 0 and 3 are rotated by the ring, while
                        // points 1 and 2 are copies of rotated points 0 and 3 raised by the y of
                        // original points 1 and 2. Those edges therefore stand straight up in
                        // world y however the ring tilts. Point 2 is final only after the last
                        // pass, so the writing loop below must stay separate.
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            rotatedExtrusionPoints4[ringIndex] = ring.rot * extrusionPoints[ringIndex];
                            rotatedExtrusionPoints4[1] = rotatedExtrusionPoints4[0];
                            rotatedExtrusionPoints4[1].y += this.extrusionPoints[1].y;
                            rotatedExtrusionPoints4[2] = rotatedExtrusionPoints4[3];
                            rotatedExtrusionPoints4[2].y += this.extrusionPoints[2].y;
                        }
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            this.vertices[extrusionRingStartIndex] = rotatedExtrusionPoints4[ringIndex] + pos;
                            this.colors[extrusionRingStartIndex] = color * this.extrusionColorScalers[ringIndex];
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            // Lifts each ring by the recorded ghost's jump height and colors it by trick ID: 1
            // green, 2 blue, 3 yellow, 4 red, anything else dark gray. gNodes is indexed by ring
            // number, so it must cover the window.
            case COLORMODE.GHOSTRIDER:
                {
                    var jumpHeight = new Vector3(0f, 0f, 0f);
                    Color trickColor;
                    Color ghostriderUntrickedColor = new Color(0.1f, 0.1f, 0.1f);
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        jumpHeight.y = gNodes[i].jumpHeight;
                        switch (gNodes[i].trickID)
                        {
                            case 1:
                                trickColor = Color.green;
                                break;
                            case 2:
                                trickColor = Color.blue;
                                break;
                            case 3:
                                trickColor = Color.yellow;
                                break;
                            case 4:
                                trickColor = Color.red;
                                break;
                            default: //no trick
                                trickColor = ghostriderUntrickedColor;
                                break;
                        }
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            var posoriginal = ring.rot * extrusionPoints[ringIndex];
                            this.vertices[extrusionRingStartIndex] = posoriginal + pos + jumpHeight;
                            this.colors[extrusionRingStartIndex] = trickColor;
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            case COLORMODE.HIGHWAYSCALEDREMOVEROLL:
                {
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight;; }
                        color = ring.color;
                        // Keeps only a turn of rotVector.x degrees about world up, dropping the
                        // rest of the ring's rotation so the cross-section is not rolled.
                        Quaternion rot = Quaternion.AngleAxis(ring.rotVector.x, Vector3.up);
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            this.vertices[extrusionRingStartIndex] = (rot * extrusionPoints[ringIndex]) + pos;
                            this.colors[extrusionRingStartIndex] = color * this.extrusionColorScalers[ringIndex];
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            case COLORMODE.CANJUMPBINARYNOTELITE:
                {
                    // Clamps each point before rotating it: x to ±11 and y to at most −2, unless
                    // the ring's jumpSeconds is at least 1.5, where the 99999 limits effectively
                    // leave the point alone. For example, a point at (15, 3) becomes (11, −2) on a
                    // short-jump ring. The initial −4 is overwritten on every ring.
                    float maxWidth = 11f;
                    float maxHeight = -4f;
                    for (int i = minimumRenderRing; i < maximumRenderRing; i += ringSpacing)
                    {
                        maxWidth = 11f;
                        maxHeight = -2f;
                        ring = rings[i];
                        pos = rings[i].pos;
                        if (useGuardrailHeights) { pos.y = ring.guardrailHeight; ; }
                        if (rings[i].jumpSeconds >= 1.5f)
                        {
                            maxWidth = 99999f;
                            maxHeight = 99999f;
                        }
                        color = this.staticModeColor;
                        for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
                        {
                            Vector3 point = this.extrusionPoints[ringIndex];
                            if (point.x > maxWidth)
                            {
                                point.x = maxWidth;
                            }
                            if (point.x < -maxWidth)
                            {
                                point.x = -maxWidth;
                            }
                            if (point.y > maxHeight)
                            {
                                point.y = maxHeight;
                            }
                            this.colors[extrusionRingStartIndex] = color * this.extrusionColorScalers[ringIndex];
                            point = ring.rot * point;
                            this.vertices[extrusionRingStartIndex] = point + pos;
                            extrusionRingStartIndex++;
                        }
                    }
                }
                break;
            default:
                break;
        }
        // Rows left unused when the window reaches the track end are set to the last written
        // vertex so their triangles collapse to zero area; if nothing was written they collapse to
        // the origin. For example, 300 remaining rings with 4 points write 1200 vertices, and the
        // other 2800 go to vertex 1199.
        pos = new Vector3(0f, 0f, 0f);
        if (extrusionRingStartIndex > 0)
        {
            pos = this.vertices[extrusionRingStartIndex - 1];
        }
        for (; extrusionRingStartIndex < this.vertices.Length; ++extrusionRingStartIndex)
        {
            this.vertices[extrusionRingStartIndex] = pos;
        }
        // Only positions, colors and UVs are re-uploaded, and Build's triangle list is reused.
        // Bounds are recalculated because the vertices move along the track and stale bounds would
        // misplace culling.
        this.mesh.vertices = this.vertices;
        if (vertexcolormode != 0)
        {
            this.mesh.colors = this.colors;
        }
        if (uvmode != 0)
        {
            this.mesh.uv = this.uvs;
        }
        if (this.useNormals)
        {
            this.mesh.RecalculateNormals();
        }
        mesh.RecalculateBounds();
    }

}
