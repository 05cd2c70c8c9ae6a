/*
 * Draws the arc of a jump as a tube extruded along the track. The heights come from the surfer's
 * current jump or, in preview mode, from a flight calculated for the next best jump. On
 * GameplayStart, Build allocates the buffers and a fixed triangle list once. Rebuild then refills
 * positions and colors on each PlayerJumped message, and on a timer while the surfer is jumping or
 * preview is on. The drawn span is trimmed by frontNoRenderSeconds after takeoff and
 * backNoRenderSeconds before landing, and the trimmed start and end rings of the surfer's jump are
 * exposed to other code.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class RailJump : MonoBehaviour {

	public enum UVMODE {
		NONE = 0,
		REPEATEDAROUND = 1,
		WRAPPEDAROUND = 2,
		WAPPEDAROUNDCONTINUOUS = 3
	}

	public Vector3[] extrusionPoints = new Vector3[] {
		new Vector3(-0.5f, 0.5f, 0f),
		new Vector3(0.5f, 0.5f, 0f),
		new Vector3(0.5f, -0.5f, 0f),
		new Vector3(-0.5f, -0.5f, 0f)
		};

	public float[] extrusionColorScalers = new float[] { 1f, 1f, 1f, 1f };
	public bool shouldCloseExtrusionLoop = true;
	public float updateIntervalSeconds = 5f;
	public int ringSpan = 1000;
	public int ringSpacing = 1;
	public int startRingOffset = -2;
	public bool useNormals = false;
	public bool useTangents = false;
	public UVMODE uvmode = UVMODE.NONE;
    public bool useGuardrailHeights = false;
	public Surfer surfer;
	/// <summary>
	/// Outside preview, the rail keeps its previous mesh unless the surfer's jump time reaches this
	/// many seconds.
	/// </summary>
	public float minAirTimeForRendering = 4f;
	public bool isPreviewOnly = false;
	/// <summary>
	/// Seconds cut from the start and end of the jump before drawing, converted into ring numbers
	/// by Highway.
	/// </summary>
	public float frontNoRenderSeconds = 1f;
	public float backNoRenderSeconds = 1f;
	
	private TrackServer.Node[] rings;
	private Mesh mesh;
	private Vector3[] vertices;
	private int[] triangles;
	private Color[] colors;
	private Vector2[] uvs;
	private int numQuads;
	private Vector3[] rotatedExtrusionPoints4;
	private GhostRecorder.GHOSTNODE[] gNodes;
	/// <summary>
	/// firstRenderRing and lastRenderRing bound the rings drawn, while railFirstRing and
	/// railLastRing hold the trimmed span of the surfer's jump that the getters report.
	/// </summary>
	private int firstRenderRing;
	private int lastRenderRing;
	private int railFirstRing;
	private int railLastRing;
	private SongSync.HighwayPosition playhead;
	
	private Transform transform;
	
	void Awake() {
		this.transform = this.gameObject.transform;
	}

	void Start() {
		this.playhead = new SongSync.HighwayPosition();
		this.rotatedExtrusionPoints4 = new Vector3[4];
		// Bakes the transform into the cross-section points and then resets it, so the world-space
		// vertices built from ring positions are not transformed twice.
		for(int i = 0; i < this.extrusionPoints.Length; ++i) {
			this.extrusionPoints[i] = this.transform.TransformPoint(this.extrusionPoints[i]);
		}
		this.transform.localPosition = new Vector3(0f, 0f, 0f);
		this.transform.rotation = Quaternion.identity;
		this.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	void OnEnable(){
		Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt", OnHighwayBuilt);
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
	}

	void OnDisable(){
		Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt", OnHighwayBuilt);
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		CancelInvoke();
	}

	void OnHighwayBuilt(TrackServer.Node[] hRings){
		this.rings = hRings;
	}

	void OnGameplayStart(){
		this.Build();
		// Any earlier timer is cancelled before TimedUpdate is scheduled, so only one repeating
		// update exists.
		CancelInvoke();
		InvokeRepeating("TimedUpdate", updateIntervalSeconds, updateIntervalSeconds);
	}

	void OnPlayerJumped(float airSeconds) {
		this.Rebuild();
	}
	void TimedUpdate() {
		// While the surfer is on the ground, non-preview rails keep their last mesh.
		if(this.isPreviewOnly || this.surfer.isJumping) {
			this.Rebuild();
		}
	}
	//API OUTPUT
	public int GetAirRoadStartRing() {
		return this.railFirstRing;
	}
	//API OUTPUT
	public float GetAirRoadEndRing() {
		return railLastRing;
	}
	
	/// <summary>
	/// Builds the layout Rebuild expects: extrusionPoints.Length × ringSpan vertices, a color
	/// buffer in every case, and a triangle list that Rebuild re-sends unchanged.
	/// </summary>
	private void Build() {
		this.mesh = new Mesh();
		//calc the number of verts
		int numVertex = this.extrusionPoints.Length * this.ringSpan;
		this.numQuads = ( this.ringSpan - 1)*(this.extrusionPoints.Length - (this.shouldCloseExtrusionLoop ? 0 : 1));
		int numTris = this.numQuads*6;
		this.vertices = new Vector3[numVertex];
		this.colors = new Color[numVertex];
		//init to hot pink
		for(int i = 0; i < numVertex; ++i){
			this.colors[i] = new Color(1f, 0f, 1f, 1f);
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
		this.mesh.colors = this.colors;
		
		this.mesh.triangles = this.triangles;
		if(this.uvmode != 0) {
			this.mesh.uv = this.uvs;
		}
		if(this.useNormals) {
			this.mesh.RecalculateNormals();
		}
		Rebuild();
		
	}
	private void Rebuild() {
        // Jumps shorter than minAirTimeForRendering leave the previous mesh in place.
        if (!isPreviewOnly)
        {
            if (this.surfer.GetJumpTime() < minAirTimeForRendering)
            {
                return;
            }
        }
		int minimumRenderRing = Mathf.Max(0, SongSync.Playhead.iCurrentRing + this.startRingOffset);
		int maximumRenderRing = Mathf.Min(rings.Length, minimumRenderRing + (this.ringSpan * this.ringSpacing));
		maximumRenderRing = Mathf.Min(maximumRenderRing, rings.Length);
		int firstJumpRing = this.surfer.GetJumpFirstRing();
		float[] jumpHeights = this.surfer.GetJumpHeights();
		int airroadEndRing = this.surfer.GetLandingRing();

		// The takeoff ring is moved forward and the landing ring moved back by the no-render
		// times, and the drawn range then starts no earlier than the playhead window.
		this.railFirstRing = Highway.Instance.GetNextRingByTimeDelta(firstJumpRing, frontNoRenderSeconds);
		this.railLastRing = Highway.Instance.GetNextRingByTimeDelta(airroadEndRing, -backNoRenderSeconds);
		this.firstRenderRing = Mathf.Max(this.railFirstRing, minimumRenderRing);
		maximumRenderRing = Mathf.Min(maximumRenderRing, this.railLastRing);
		this.lastRenderRing = maximumRenderRing;
		
		bool show = true;
		// Preview ignores the surfer and takes the first entry in Game.Instance.bestJumps whose
		// ring lies more than 11 past the window start; if there is none, the mesh is cleared and
		// nothing is drawn.
		if(this.isPreviewOnly) {
			show = false;
			FlightPlanPrescanner.JUMPNODE[] localBest = Game.Instance.bestJumps;
			for(int i = 0; i < localBest.Length; ++i) {
				if(localBest[i].highwayRing > minimumRenderRing + 11) {
					firstJumpRing = localBest[i].highwayRing;
					show = true;
					break;
				}
			}
			if(!show) { this.mesh.Clear(); return; }
			var jumpHighwayPos = new SongSync.HighwayPosition();
			jumpHighwayPos.InitUnsafe(firstJumpRing);
			// CalculateJumpHeights returns the jump length in rings, which sets the landing ring,
			// and the heights are then read from jumpHeightsLocalPlayer. Unlike the surfer path,
			// the preview start is not clamped to the playhead window.
			var jumpDistance = FlightPathCalculator.Instance.CalculateJumpHeights(jumpHighwayPos, rings);
			jumpHeights = FlightPathCalculator.Instance.jumpHeightsLocalPlayer;
			airroadEndRing = firstJumpRing + jumpDistance;
			this.firstRenderRing = Highway.Instance.GetNextRingByTimeDelta(firstJumpRing, frontNoRenderSeconds);
			this.lastRenderRing = Highway.Instance.GetNextRingByTimeDelta(airroadEndRing, -backNoRenderSeconds);
			maximumRenderRing = rings.Length - 1;
			maximumRenderRing = Mathf.Min(maximumRenderRing, this.lastRenderRing);
			this.lastRenderRing = maximumRenderRing;
		}
		// Caps the range at ringSpan rings past the first drawn ring, so with ringSpacing of at
		// least 1 no more than ringSpan rows are written into the buffers.
		maximumRenderRing = Mathf.Min(firstRenderRing+this.ringSpan, maximumRenderRing);
		
		int extrusionRingStartIndex = 0;
		int ringIndex = 0;
		Vector3 pos;
		TrackServer.Node ring;
		Color color = new Color(1f, 0f, 0f, 1f);
		Color vertColor = new Color(1f, 0f, 0f, 1f);
		for (int i = this.firstRenderRing; i < maximumRenderRing; i += ringSpacing)
		{
			ring = rings[i];
			pos = rings[i].pos;
			
			// Heights are indexed from the takeoff ring and replace y outright. With takeoff at
			// ring 1200 and the first drawn ring at 1230, the first row reads jumpHeights[30].
			pos.y = jumpHeights[i-firstJumpRing];
			color = Color.white;
			
			for (ringIndex = 0; ringIndex < this.extrusionPoints.Length; ++ringIndex)
			{
				var posoriginal = ring.rot* extrusionPoints[ringIndex];
				this.vertices[extrusionRingStartIndex] = posoriginal + pos;
				this.colors[extrusionRingStartIndex] = color * this.extrusionColorScalers[ringIndex];
				extrusionRingStartIndex++;
			}
		}
		// Unused rows collapse onto the last written vertex. When no row was written they collapse
		// onto vertex 0, which keeps its value from the previous rebuild.
		pos = this.vertices[Mathf.Max(0, extrusionRingStartIndex - 1)];
		for (; extrusionRingStartIndex < this.vertices.Length; ++extrusionRingStartIndex)
		{
			this.vertices[extrusionRingStartIndex] = pos;
		}
		
		this.mesh.vertices = this.vertices;
		this.mesh.colors = this.colors;
		this.mesh.triangles = this.triangles;
		if(this.uvmode != 0) {
			this.mesh.uv = this.uvs;
		}
		if(this.useNormals) {
			this.mesh.RecalculateNormals();
		}
		mesh.RecalculateBounds();
	}
}
