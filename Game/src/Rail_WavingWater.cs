/*
 * Extrudes a cross-section, the extrusionPoints polygon, along a window of track rings into a tube
 * or strip mesh that is rebuilt every frame. Rings come from the HighwayBuilt_LateOne message.
 * GameplayStart picks the league palette and calls Build, which sizes the buffers and fixes the
 * triangle and UV layout once. Update then calls Rebuild, which does nothing until Build has run;
 * it places one cross-section per visited ring and colors its vertices according to
 * vertexcolormode. Start must run first, since it converts the extrusion points to world space and
 * resets the transform.
 */
using UnityEngine;


[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class Rail_WavingWater : MonoBehaviour {
	/// <summary>
	/// Selects both how ring heights are found and what each vertex color is in Rebuild; NONE also
	/// skips allocating and assigning the color array.
	/// </summary>
	public enum COLORMODE {NONE, HIGHWAY, HIGHWAYSCALED, JUMPDISTANCE, JUMPTIME, JUMPTIMEHIGHWAYMERGED, STATIC, JUMPBLEACHERS};
	public enum UVMODE {NONE, REPEATEDAROUND, WRAPPEDAROUND};
	public COLORMODE vertexcolormode;
	public Color staticModeColor;
	public bool useNormals;
	public UVMODE uvmode;
	public int ringSpan = 1000;
	public int ringSpacing = 1;
	public int startRingOffset = -2;
	public bool stretchToFinish;
	public bool stretchFromStart;
	public bool useGuardrailHeights;
	/// <summary>
	/// Cross-section corners, giving one vertex per corner on each ring. They are local until Start
	/// transforms them, and the default is a unit square around the ring center.
	/// </summary>
	public Vector3[] extrusionPoints = new Vector3[]{
		new Vector3(-0.5f, 0.5f, 0f), 
		new Vector3(0.5f, 0.5f, 0f),
		new Vector3(0.5f, -0.5f, 0f),
		new Vector3(-0.5f, -0.5f, 0f)
			};
	
	/// <summary>
	/// Per-corner brightness factors for HIGHWAYSCALED; Start falls back to NONE when their count
	/// differs from extrusionPoints.
	/// </summary>
	public float[] extrusionColorScalers = new float[]{1f, 1f, 1f, 1f};
	
	public bool autoCalcWaterColor = true;
	
	public float waveCompression = 0.65f;
	
	public Color color1 = new Color(0f/255f, 158/255f, 190/255f);
	public Color color2 = new Color(18f/255f, 30f/255f, 181/255f);
	
	public Color color1Dark = new Color(0f/255f, 158/255f, 190/255f);
	public Color color2Dark = new Color(18f/255f, 30f/255f, 181/255f);
	
	bool useJumpMarkers = true;
	
	TrackServer.Node[] rings;
	
	Mesh mesh;			
	Vector3[] vertices;
	int[] triangles;
	Color[] colors;
	Vector2[] uvs;
	
	int numQuads;
	
	bool hasBuilt;
	
	/// <summary>
	/// When true, an extra quad joins the last corner back to the first, giving a closed tube
	/// instead of an open strip.
	/// </summary>
	public bool shouldCloseExtrusionLoop = true;
	
	Color aqua;
	Color deepBlue;
	
	
	Transform transform;
	private void Awake () {
		transform = this.gameObject.transform;
	}
	// Use this for initialization
	private void Start () {
		// The compression value and jump-marker flag come from shared singletons and replace
		// whatever the inspector held.
		waveCompression = Game.Instance.GetWavingWaterCompression();
		
		useJumpMarkers = CharacterManager.Instance.useJumpMarkers;
		
		if ((vertexcolormode == COLORMODE.HIGHWAYSCALED) && (extrusionColorScalers.Length != extrusionPoints.Length)) {
			vertexcolormode = COLORMODE.NONE;
		}
		
		for (int i=0;i<extrusionPoints.Length;i++) {
			// Corners are baked into world space with the current transform before it is reset to
			// identity, so Rebuild can add them to ring positions directly.
			extrusionPoints[i] = transform.TransformPoint ( extrusionPoints[i] );
		}
		
		transform.localPosition = new Vector3( 0f, 0f, 0f );
		transform.rotation = Quaternion.identity;
		transform.localScale = new Vector3(1f, 1f, 1f);
		
		if (stretchFromStart && stretchToFinish) {
			// The two stretch modes exclude each other, and stretchToFinish wins.
			stretchFromStart = false;
		}
	}
	
	void SetColors() {
		// Elite uses the dark pair. aqua and deepBlue are the two ends of the automatic water
		// color blend in STATIC and JUMPBLEACHERS.
		if (Game.Instance.GetLeague() == Game.Leagues.Elite) {
			aqua = color1Dark;
			deepBlue = color2Dark;
		}
		else {
			aqua = color1;
			deepBlue = color2;
		}
	}
	
	private void OnEnable() {
		Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}
	private void OnDisable() {
		Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		this.CancelInvoke();
	}
	
	private void OnHighwayBuilt_LateOne(TrackServer.Node[] rings) {
		this.rings = rings;
	}
	
	private void OnGameplayStart() {
		SetColors();
		Build();
	}
	void Update() {
		Rebuild();
	}
	void Build() {
		mesh = new Mesh();
		
		int n = extrusionPoints.Length * ringSpan;
		
		// Quads per ring pair are one per corner pair, plus the closing quad. With 4 corners,
		// ringSpan 1000 and a closed loop, that is 999 × 4 = 3996 quads and 23976 triangle
		// indices.
		numQuads = ( (ringSpan - 1) * (extrusionPoints.Length - (shouldCloseExtrusionLoop ? 0 : 1)));
		
		int m = numQuads * 6;
		vertices = new Vector3[ n ];
		
		if (vertexcolormode != COLORMODE.NONE) {
			colors = new Color[ n ];
			for (int i=0;i<n;i++) {
				// Magenta fills every slot; Rebuild overwrites only the slots it visits.
				colors[i] = new Color(1, 0, 1, 1);
			}	
		}
				
		
		triangles = new int[ m ];
		
		
		this.GetComponent<MeshFilter>().mesh = mesh;
		
		int quadI = 0;
		
		int extrusionPointsLength = extrusionPoints.Length;
		int lessThanLength = extrusionPoints.Length - 1;
		// Offset from a ring's first corner to the next ring's last corner: with 4 corners, 4 + 3
		// = 7.
		int skip = extrusionPoints.Length + (extrusionPoints.Length - 1);
		
		for (int ring=0;ring<ringSpan-1;ring++) {
			int bottomLeft = (extrusionPointsLength)*ring;
			for (int j=0;j<lessThanLength;j++) {	// row
				// Two triangles per quad link corners j and j+1 on this ring and the next; for
				// ring 0 with 4 corners, j 0 gives (0,4,5) and (0,5,1).
				triangles[quadI] = bottomLeft+j;
				triangles[quadI+1] = bottomLeft+j+extrusionPointsLength;
				triangles[quadI+2] = bottomLeft+j+extrusionPointsLength+1;
				
				triangles[quadI+3] = bottomLeft+j;
				triangles[quadI+4] = bottomLeft+j+extrusionPointsLength+1;
				triangles[quadI+5] = bottomLeft+j+1;
				
				quadI+=6;
			}
			
			if (shouldCloseExtrusionLoop) {
				// The closing quad links the last and first corners: with 4 corners on ring 0, it
				// is (3,7,4) and (3,4,0).
				triangles[quadI]   = bottomLeft+lessThanLength;
				triangles[quadI+1] = bottomLeft+skip;
				triangles[quadI+2] = bottomLeft+extrusionPointsLength;
				
				triangles[quadI+3] = bottomLeft+lessThanLength;
				triangles[quadI+4] = bottomLeft+extrusionPointsLength;
				triangles[quadI+5] = bottomLeft;
				
				quadI+=6;
			}
		}
		
		
		
		// uvs
		if (uvmode != UVMODE.NONE) {
			uvs = new Vector2[ n ];
			int quadbase = 0;
			
			float u = 1;
			float v = 0;
			for (int i=0;i<ringSpan;i++) {
				for (int j=0;j<extrusionPoints.Length;j++) {
					if (uvmode == UVMODE.WRAPPEDAROUND) {
						// WRAPPEDAROUND spreads U evenly from 0 to 1 across the corners, giving 0,
						// 1/3, 2/3 and 1 for four corners.
						u = (float)j/(float)(extrusionPoints.Length-1);
					}
					else if (uvmode == UVMODE.REPEATEDAROUND) {
						// REPEATEDAROUND alternates U between 0 and 1 per corner. u is not reset
						// between rings, so with an odd corner count the pattern shifts each ring.
						u = u < 0.5f ? 1 : 0;
					}
					uvs[quadbase] = new Vector2(u, v);
					quadbase++;
				}
				
				// V flips between 0 and 1 on each ring, so a texture spans one ring gap and
				// mirrors on the next.
				v = v < 0.5f ? 1 : 0;
			}
		}
		
		mesh.Clear();
		mesh.vertices = vertices;
		if (vertexcolormode != COLORMODE.NONE) {
			mesh.colors = colors;
		}
		mesh.triangles = triangles;
		if (uvmode != UVMODE.NONE) {
			mesh.uv = uvs;
		}
		if (useNormals) {
			mesh.RecalculateNormals();
		}
		
		hasBuilt = true;
		Rebuild();
	}
	
	void Rebuild() {
		
		// Only in the Windows editor is the palette re-read every frame, so league or color
		// changes show while playing.
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			SetColors();
		}
		
		// Update calls this every frame, so it must skip until Build has made the buffers.
		if (!hasBuilt) {
			return;
		}
		
		Color[] ringColorsByJumpDistance = FlightPlanPrescanner.Instance.ringColorsByJumpDistance;
		Color[] ringColorsByJumpTime 		 = FlightPlanPrescanner.Instance.ringColorsByJumpTime;
		
		int startKnot = Mathf.Max( 0, SongSync.Playhead.iCurrentRing + startRingOffset );
		
		if (stretchToFinish) {
			// stretchToFinish spreads ringSpan cross-sections from the playhead to the last ring.
			// With 5000 rings, startKnot 998 and ringSpan 1000, spacing is 4002 / 1000 = 4 and
			// startKnot moves to 5000 - 4000 = 1000.
			ringSpacing = (int)((float)(rings.Length - startKnot) / ringSpan);
			if (ringSpacing < 1) {
				ringSpacing = 1;
			}
			startKnot = Mathf.Max( 0, rings.Length - ringSpacing*ringSpan );
		}
		else if (stretchFromStart) {
			// stretchFromStart spreads them from ring 0 up to the playhead instead: startKnot 3000
			// and ringSpan 1000 give spacing 3 over rings 0 to 2999.
			ringSpacing = (int)((float)startKnot / ringSpan);
			if (ringSpacing < 1) {
				ringSpacing = 1;
			}
			startKnot = 0;
		}
		
		// endKnot caps the window so at most ringSpan cross-sections are written, which fits the
		// buffers made in Build.
		int endKnot = Mathf.Min( rings.Length, startKnot + ringSpan*ringSpacing );
		endKnot = Mathf.Min( endKnot, rings.Length );
		
		TrackServer.Node ring;
		
		int vert = 0;
		int v;
		
		if (vertexcolormode == COLORMODE.NONE) {
			Highway h = Highway.Instance;
			Vector3 newVert;
			Vector3 ringPos = new Vector3(0f, 0f, 0f);
			for (int i=startKnot; i<endKnot; i+=ringSpacing) {
				ring = rings[i];
				ringPos.x = rings[i].pos.x;
				
				// The surface moves only 18.75% of the way toward the waving-water height: with
				// water height 4 and ring y 0, the ring is raised by 0.75.
				float y = h.GetWavingWaterHeight(i, waveCompression) - rings[i].pos.y;
				y *= 0.1875f;
				
				ringPos.y = rings[i].pos.y + y;
				
				ringPos.z = rings[i].pos.z;
				if (useGuardrailHeights) {
					ringPos.y = ring.guardrailHeight;
				}
				
				for (v=0;v<extrusionPoints.Length;v++) {
					// Each corner is turned by the ring's rotation and offset to the ring
					// position. Vertices are written in visit order, so with spacing above 1,
					// neighboring mesh rings skip track rings.
					newVert = ring.rot * extrusionPoints[v];
					vertices[vert] = newVert + ringPos;
					vert++;
				}
			}
		}
		else if (vertexcolormode == COLORMODE.HIGHWAY) {
			Highway h = Highway.Instance;
			Vector3 ringPos = new Vector3(0f, 0f, 0f);
			for (int i=startKnot; i<endKnot; i+=ringSpacing) {
				ring = rings[i];
				ringPos.x = rings[i].pos.x;
				ringPos.y = h.GetWavingWaterHeight(i, waveCompression);
				ringPos.z = rings[i].pos.z;
				if (useGuardrailHeights) {
					ringPos.y = ring.guardrailHeight;
				}
				Color thisColor = ring.color;
				for (v=0;v<extrusionPoints.Length;v++) {
					Vector3 newVert = ring.rot * extrusionPoints[v];
					vertices[vert] = newVert + ringPos;
					colors[vert] = thisColor;
					vert++;
				}
			}
		}
		else if (vertexcolormode == COLORMODE.HIGHWAYSCALED) {
			// Rings sit at their own positions with no water height, and each corner's color is
			// the ring color times that corner's scaler.
			Color thisColor = new Color( 1f, 0, 0, 1 );
			Vector3 ringPos;
			for (int i=startKnot; i<endKnot; i+=ringSpacing) {
				ring = rings[i];
				ringPos = rings[i].pos;
				if (useGuardrailHeights) {
					ringPos.y = ring.guardrailHeight;
				}
				thisColor = ring.color;
				for (v=0;v<extrusionPoints.Length;v++) {
					Vector3 newVert = ring.rot * extrusionPoints[v];
					vertices[vert] = newVert + ringPos;
					colors[vert] = thisColor * extrusionColorScalers[v];
					vert++;
				}
			}
		}
		
		else if (vertexcolormode == COLORMODE.JUMPDISTANCE) {
			Vector3 ringPos;
			for (int i=startKnot; i<endKnot; i+=ringSpacing) {
				ring = rings[i];
				ringPos = rings[i].pos;
				if (useGuardrailHeights) {
					ringPos.y = ring.guardrailHeight;
				}
				// Colors are looked up by the track ring index i, not by the mesh ring.
				Color myColor = ringColorsByJumpDistance[i];
				for (v=0;v<extrusionPoints.Length;v++) {
					Vector3 newVert = ring.rot * extrusionPoints[v];
					vertices[vert] = newVert + ringPos;
					colors[vert] = myColor;
					vert++;
				}
			}
		}
		
		else if (vertexcolormode == COLORMODE.JUMPTIME) {
			Vector3 ringPos;
			for (int i=startKnot; i<endKnot; i+=ringSpacing) {
				ring = rings[i];
				ringPos = rings[i].pos;
				if (useGuardrailHeights) {
					ringPos.y = ring.guardrailHeight;
				}
				Color myColor = ringColorsByJumpTime[i];
				for (v=0;v<extrusionPoints.Length;v++) {
					Vector3 newVert = ring.rot * extrusionPoints[v];
					vertices[vert] = newVert + ringPos;
					colors[vert] = myColor;
					vert++;
				}
			}
		}
		
		
		else if (vertexcolormode == COLORMODE.JUMPTIMEHIGHWAYMERGED) {
			Vector3 ringPos;
			for (int i=startKnot; i<endKnot; i+=ringSpacing) {
				ring = rings[i];
				ringPos = rings[i].pos;
				if (useGuardrailHeights) {
					ringPos.y = ring.guardrailHeight;
				}
				Color myColor = ringColorsByJumpTime[i];
				Color tColor = ring.color;
				for (v=0;v<extrusionPoints.Length;v++) {
					Vector3 newVert = ring.rot * extrusionPoints[v];
					vertices[vert] = newVert + ringPos;
					// The first two corners take the jump-time color and the rest the ring color;
					// with the default square, those are the two corners at y 0.5.
					if (v < 2) {
						colors[vert] = myColor;
					}
					else {
						colors[vert] = tColor;
					}
					vert++;
				}
			}
		}
		
		else if (vertexcolormode == COLORMODE.STATIC) {
			Vector3 ringPos = new Vector3(0f, 0f, 0f);
			Color myColor = staticModeColor;
			Highway h = Highway.Instance;
			
			for (int i=startKnot; i<endKnot; i+=ringSpacing) {
				ring = rings[i];
				ringPos.x = rings[i].pos.x;
				ringPos.y = h.GetWavingWaterHeight(i, waveCompression);
				ringPos.z = rings[i].pos.z;
				if (useGuardrailHeights) {
					ringPos.y = ring.guardrailHeight;
				}
				if (autoCalcWaterColor) {
					// With autoCalcWaterColor the color is blended from aqua to deepBlue by the
					// highway's extraReturn_WavingWaterIntensity. When jump markers are on, any
					// ring whose jump-time color is not black then turns white.
					myColor = Color.Lerp(aqua, deepBlue, h.extraReturn_WavingWaterIntensity);
				}
				if (useJumpMarkers && ringColorsByJumpTime[i] != Color.black) {
					myColor = Color.white;
				}
				for (v=0;v<extrusionPoints.Length;v++) {
					Vector3 newVert = ring.rot * extrusionPoints[v];
					vertices[vert] = newVert + ringPos;
					colors[vert] = myColor;
					vert++;
				}
			}
		}
		
		else if (vertexcolormode == COLORMODE.JUMPBLEACHERS) {
			Vector3 ringPos = new Vector3(0f, 0f, 0f);
			Color myColor = staticModeColor;
			Highway h = Highway.Instance;
			
			for (int i=startKnot; i<endKnot; i+=ringSpacing) { 
				ring = rings[i];
				ringPos.x = rings[i].pos.x;
				ringPos.y = h.GetWavingWaterHeight(i, waveCompression);
				ringPos.z = rings[i].pos.z;
				if (useGuardrailHeights) {
					ringPos.y = ring.guardrailHeight;
				}
				if (autoCalcWaterColor) {
					myColor = Color.Lerp(aqua, deepBlue, h.extraReturn_WavingWaterIntensity);
				}
				if (useJumpMarkers && ringColorsByJumpTime[i] != Color.black) {
					myColor = Color.white;
				}
				for (v=0;v<extrusionPoints.Length;v++) {
					Vector3 newVert = ring.rot * extrusionPoints[v];
					vertices[vert] = newVert + ringPos;
					colors[vert] = myColor;
					vert++;
				}
			}
		}
		
		// give unused verts same value as the last one
		Vector3 newVert2 = vert > 0 ? vertices[vert-1] : rings[rings.Length-1].pos;
		for (;vert<vertices.Length;vert++) {
			vertices[vert] = newVert2;
		}
		
		mesh.vertices = vertices;
		if (vertexcolormode != COLORMODE.NONE) {
			mesh.colors = colors;
		}
		if (uvmode != UVMODE.NONE) {
			mesh.uv = uvs;
		}
		if (useNormals) {
			mesh.RecalculateNormals();
		}
		mesh.RecalculateBounds();
	}
}
