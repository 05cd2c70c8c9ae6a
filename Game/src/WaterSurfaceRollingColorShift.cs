/*
 * Draws a water surface of cube columns along the highway, plus three deeper cubes per column on a
 * separate underwater layer, tinted by track traffic near the playhead. A ring buffer of numRows
 * rows ties each row to a highway ring. A row is rebuilt by BuildRow once it falls five rings
 * behind the playhead, then takes currRing, which advances by ringSkip. Each LateUpdate draws
 * every row twice at a point pulled toward the playhead by trafficCompression, with its height
 * taken from the highway's waving-water height. The surface is colored between waterColor and the
 * ring color by interpolated trafficStrength, and nothing draws until OnEnable finds the highway's
 * intensity index.
 */
using UnityEngine;

public class WaterSurfaceRollingColorShift : MonoBehaviour {

	public int rowsPerRing;
	public int numRows;
	public int numRampupRows;

	public float strafeOffset;
	public float ringOffset;
	public float ringOffsetExtra;
	public float totalHalfWidth = -8f;

	public float startHeightScaler;
	public float fallRate;
	public float minRenderedHeight;
	public float brightness = 1f;

	public Vector3 baseScale = new Vector3(.529f, 1f, .529f);
	
	public float updateThreshold = 0.01666f;
	public float frontVShapeRingDeltaPerRow = -1f;
	public float sidewaysSpeed = -0.3f;
	public float leanMaxAngle = -45f;

	public float maxRandomShift = 1f;
	public float minRandomShift = -1f;
	public float maxRandomShiftSurface = 1f;
	public float minRandomShiftSurface = -1f;
	public float maxRandomStrafeSpeed = 1f;
	public float maxRandomExtraHeight = .3f;
	public float maxRandomExtraWidthDepth = 1f;

	public Material wakeMaterial;

	WakeWavesCubeCache[] cubeCaches;
	/// <summary>
	/// Per-row mesh holding three cubes per column below the surface, drawn on
	/// renderLayerUnderwater.
	/// </summary>
	WakeWavesCubeCache[] cubeCachesUnderwater;
	Vector3[] cacheScales;
	/// <summary>
	/// With 15 columns BuildRow only takes its c &lt; 18 branch; surface caches hold 15 cubes and
	/// underwater caches hold 45.
	/// </summary>
	int cubesPerRow = 15;
	int currRow;
	int frontRow;
	float[] cacheRingOffsets;
	float[] cacheAges;
	float[] cacheStrafes;
	float[] cacheLeans;
	float[] strafeSpeeds;
	float[] strafes;
	float[] cacheRings;
	
	int currRing;	// the latest/frontmost ring from the highway that we should render
	TrackServer.Node[] rings;	// all rings in the highway
	int ringSpan;
	float rowSpacing;
	Vector3 cubeScale;
	float colSize;
	SongSync.HighwayPosition playhead;

	public Mesh testMesh;

	public AttachToHighway ath;


	float[] fft12;
	float[] wakeHeights;
	
	
	Vector3 vTemp;
	Vector3 vTemp2;
	
	float myTimer;

	public float percentRingsHaveTunnel;

	public int renderLayerSurface;
	public int renderLayerUnderwater = 11;
	public Rail_WavingWater railWaterSurface;

	public Color waterColor;

	
	MaterialPropertyBlock mpb;
	/// <summary>
	/// Set to white once in Start and never cleared, then used for every underwater draw, while mpb
	/// is cleared and refilled for each row.
	/// </summary>
	MaterialPropertyBlock mpbWhite;
	int colorID;

	/// <summary>
	/// Rings advanced per rebuilt row; a value of 2 places consecutive new rows two rings apart.
	/// </summary>
	public int ringSkip = 1;
	
	float strafe;
	
	Transform parentTransform;

	public float leanStrafeOffsetScaler;
	public bool scaleHeightByLean;

	/// <summary>
	/// Gate for LateUpdate, set only in OnEnable when the highway's intensity index exists. If the
	/// index is null at that moment, nothing draws until the component is enabled again.
	/// </summary>
	bool hasInit;

	/// <summary>
	/// When true, Start copies trafficCompression from CharacterManager; otherwise it uses
	/// staticCompression. Either way the value is fixed once Start has run.
	/// </summary>
	public bool useAutoCompression = true;
	public float staticCompression = 0.6f;
	/// <summary>
	/// Fraction of the distance to the playhead by which each row is pulled in: at 0.6, a row on
	/// ring 30 with the playhead at 20 is placed at ring 24.
	/// </summary>
	float trafficCompression;
	/// <summary>
	/// Extra stretch around ringOfHeight, used when sampling traffic strength and water height;
	/// read once from Game in Start.
	/// </summary>
	float wavingWaterCompression;
	
	void Start () 
	{
		wavingWaterCompression = Game.Instance.GetWavingWaterCompression();
		Logger.Log("WakeWavesRolling Start()");

		if(useAutoCompression)
		{
			trafficCompression = CharacterManager.Instance.trafficCompression;
		}
		else
		{
			trafficCompression = staticCompression;
		}

		vTemp = new Vector3(0f,0f,0f);
		vTemp2 = new Vector3(0f,0f,0f);
		
		fft12 = new float[12];
		playhead = new SongSync.HighwayPosition();
		
		
		cacheRingOffsets = new float[numRows];
		cubeCaches = new WakeWavesCubeCache[numRows];
		cubeCachesUnderwater = new WakeWavesCubeCache[numRows];
		cacheAges = new float[numRows];
		cacheScales = new Vector3[numRows];
		cacheStrafes = new float[numRows];
		cacheLeans = new float[numRows];
		strafeSpeeds = new float[numRows];
		cacheRings = new float[numRows];
		
		for (int r=0; r<numRows; r++) 
		{
			cubeCaches[r] = new WakeWavesCubeCache();
			cubeCaches[r].Init(cubesPerRow);
			
			cubeCachesUnderwater[r] = new WakeWavesCubeCache();
			cubeCachesUnderwater[r].Init(cubesPerRow*3);
			
			cacheScales[r] = new Vector3(1f,1f,1f);
			
			cacheRingOffsets[r] = ringOffset;
			cacheAges[r] = 0f;
			cacheStrafes[r] = 0f;
			cacheLeans[r] = 0f;
			strafeSpeeds[r] = 0f;
			// -1 marks the row as free, so it is rebuilt once the playhead passes ring 4.
			cacheRings[r] = -1;
		}


		if(transform.parent !=null)
		{
			parentTransform = transform.parent;
			
			print("parentTransform: " + parentTransform.localPosition.x);
		}
		else
		{
			parentTransform = null;
		}
		
		mpb = new MaterialPropertyBlock();
		mpbWhite = new MaterialPropertyBlock();
		colorID = Shader.PropertyToID("_Color");
		mpbWhite.AddColor(colorID, Color.white);
		
		// Column spacing, chosen so the row spans from totalHalfWidth to its negation: with -8 and
		// 15 columns, colSize is 16/14 ≈ 1.143.
		colSize = -2f * totalHalfWidth / (float)(cubesPerRow-1);
		
		cubeScale = new Vector3(baseScale.x, baseScale.y, baseScale.z);
		
		wakeHeights = new float[cubesPerRow];
		for (int c=0; c<cubesPerRow; c++) { wakeHeights[c] = 0f;}
	}

	void OnEnable()
	{
		rings = Highway.Instance.rings;
		if(Highway.Instance.ringIndicesByIntensity != null)
		{
			hasInit = true;
		}
	}

	
	public void SetRingOffset(float newOffset)
	{
		ringOffset = newOffset;
	}
	
	public void SetStrafe(float newStrafe)
	{
		strafe = newStrafe;
	}
	
	/// <summary>
	/// Builds one row into two caches: one surface cube per column, and three underwater cubes
	/// beneath it, with heights that fall off by column index plus noise.
	/// </summary>
	void BuildRow(WakeWavesCubeCache cubeCache, WakeWavesCubeCache cubeCacheUnderwater)
	{
		Color newColor = new Color();
		float[] fft512 = Music.Instance.GetLiveUnalignedFFT512();
		
		int j = 0;
		// Twelve 42-bin bands starting at bin 1, each summed as square roots and scaled; the
		// thirteenth pass at i = 505 is skipped by the j < 12 check.
		for (int i=1; i<512; i+=42)
		{
			if (j < 12)
			{
				fft12[j] = 0;
				for (int k=0; k<42; k++)
				{
					fft12[j] += Mathf.Sqrt(fft512[i+k]);
				}
				fft12[j] *= startHeightScaler;
				
				j++;
			}
		}
		
		float wakeHeight = 0f;
		int harmonicIndex;
		// we started by taking a mirrored layout, but that was more complex than just taking the first 18.
		// so we left a stubby little vestigual artifact:  harmonicIndex. harmonicIndex is just iterator converted to
		// a number between 0 and 18, instead of 0 and 35
		
		for (int c=0; c < cubesPerRow; c++)
		{
			vTemp.z = 0f;
			vTemp2.z = 0f;

			if (c >= 18)
			{
				harmonicIndex = c - 18;
				harmonicIndex = 17-harmonicIndex;
				wakeHeight = -(harmonicIndex / 35f) - 0.2f;
			}
			else 
			{
				// Height drops by 1/35 per column from -0.2, so column 0 starts at -0.2 and column
				// 14 at -0.6 before the random extra is added.
				wakeHeight = -(c / 35f) - 0.2f;
			}
			
			wakeHeight += Random.Range(0f, maxRandomExtraHeight);
			// Caps the height at 0.15. With the default maxRandomExtraHeight of 0.3, the highest
			// possible value is 0.1 at column 0, so the cap only takes effect if that setting
			// exceeds 0.35.
			wakeHeight = Mathf.Min(0.15f, wakeHeight);
			
			vTemp.x = strafeOffset + totalHalfWidth + (float)c * colSize;
			// vTemp2 starts from the same column center, so surface and underwater cubes get
			// independent random shifts from one base x.
			vTemp2.x = vTemp.x;
			// mixing in the random shift AFTER we calculate the true column position, so we can synchronize the edges of the wake
			vTemp.x += Random.Range(minRandomShiftSurface, maxRandomShiftSurface);
			vTemp2.x += Random.Range(minRandomShift, maxRandomShift);
			
			vTemp.y = 0f;
			vTemp2.y = 0f;
			// Surface cubes get a random dark grey between 1% and 30% of white.
			newColor = Color.Lerp(Color.black, Color.white, Random.Range(0.01f, 0.3f) );

			wakeHeights[c] = wakeHeight;			

			cubeScale.x = baseScale.x + Random.Range(0f,maxRandomExtraWidthDepth);
			cubeScale.z = baseScale.z + Random.Range(0f,maxRandomExtraWidthDepth);
			
			cubeCache.AddOne(vTemp, Quaternion.identity, cubeScale, wakeHeight, newColor, Color.white, -0.1f);
			
			// spawn underwater cube
			vTemp2.y -= Random.Range(1.5f,3f);
			
			// Underwater depths accumulate: this cube sits 1.5 to 3 below the surface, the next a
			// further 2.5 to 5, and the last a further 4.5 to 7, so 8.5 to 15 down in total.
			cubeCacheUnderwater.AddOne(vTemp2, Quaternion.identity, cubeScale, wakeHeight, Color.white, Color.white, -0.1f);
			
			// spawn 3rd cube
			vTemp2.y -= Random.Range(2.5f,5f);
			
			cubeCacheUnderwater.AddOne(vTemp2, Quaternion.identity, cubeScale, wakeHeight, Color.white, Color.white, -0.1f);
			
			// spawn 4th cube
			vTemp2.y -= Random.Range(4.5f,7f);
			
			cubeCacheUnderwater.AddOne(vTemp2, Quaternion.identity, cubeScale, wakeHeight, Color.white, Color.white, -0.1f);
			
		}
		
		cubeCache.Bake();
		cubeCacheUnderwater.Bake();
	}
	
	void LateUpdate()
	{	
		// Returns until OnEnable has seen the highway's intensity index.
		if(!hasInit)
		{
			return;
		}

		if(parentTransform != null)
		{
			SetStrafe(parentTransform.localPosition.x);
		}
		
		if(ath != null)
		{
			SetRingOffset(ath.ringOffset + ringOffsetExtra);
		}

		float playheadRingPos = SongSync.Playhead.ringPos;
		int playheadRing = SongSync.Playhead.iCurrentRing + 0;

		myTimer += Time.deltaTime;

		// check for new ring to appear
		int cutoffRing = playheadRing - 5;
		
		// Each row on a ring below cutoffRing is rebuilt and takes the next currRing. For example,
		// with the playhead at ring 20 and ringSkip 1, rows on ring 14 or less are reused for
		// currRing, currRing + 1 and so on.
		for (int c=0; c<numRows; c++)
		{
			if (cacheRings[c] < cutoffRing)
			{
				currRow = c;
				
				cacheRings[currRow] = currRing;
				BuildRow(cubeCaches[currRow], cubeCachesUnderwater[currRow]);
				
				cacheRingOffsets[currRow] = 0;
				cacheScales[currRow] = new Vector3(1f,1f,1f);
				cacheAges[currRow] = 0f;
				cacheStrafes[currRow] = strafe;
				strafeSpeeds[currRow] = Random.Range(0f, maxRandomStrafeSpeed);
				frontRow = currRow;
				currRing+=ringSkip;
				
				// Keeps currRing at most rings.Length - 2; after that, every rebuilt row takes
				// that ring.
				if (currRing >= rings.Length-1) 
				{
					currRing = rings.Length-2;
				}
			}
		}
		
		// update rows
		int cycle = frontRow;
		Highway highway = Highway.Instance;
		float ringOfHeight = 0f;
		// Walks back from frontRow with wraparound, so every row is drawn once per frame, newest
		// first.
		for (int s=0; s<numRows; s++)
		{
			// SHIFTS COLORS OF HEIGHTMAP
			ringOfHeight = cacheRings[cycle] - trafficCompression * (cacheRings[cycle] - playheadRingPos);
			
			// GetInterpolatedNode reads this compressed position before playhead is initialised
			// again for the traffic lookup, so the order of these steps matters.
			playhead.Init(ringOfHeight);
			
			// find the interpolated value for the node
			TrackServer.Node newNode = highway.GetInterpolatedNode(playhead);
			
			mpb.Clear();
			
			// ringPos compression (by trafficStrength)
			playhead.Init(ringOfHeight + wavingWaterCompression * (ringOfHeight - SongSync.Playhead.ringPos));
			
			// playhead now lies wavingWaterCompression times further from the playhead than
			// ringOfHeight does: 24 with compression 0.5 and the playhead at 20 gives 26.
			// trafficStrength is blended between that ring and the next by fRingLerp.
			float oldStrength = Mathf.Lerp(rings[playhead.iCurrentRing].trafficStrength, rings[playhead.iNextRing].trafficStrength, playhead.fRingLerp);
			// Within 10 rings ahead of the playhead the strength fades linearly, so a row 5 rings
			// ahead gets half. Behind the playhead the factor turns negative, and Color.Lerp
			// clamps it to 0, giving plain waterColor.
			if(ringOfHeight < playheadRingPos + 10)
			{
				// fade out
				oldStrength *= (ringOfHeight - playheadRingPos) / 10;
			}
			mpb.AddColor(colorID, Color.Lerp(waterColor, newNode.color, oldStrength));
			
			Vector3 finalVector = newNode.pos + newNode.rot * new Vector3(cacheStrafes[cycle],0,0);
			// The node's height is replaced by the highway's waving-water height at this row's
			// position, so the row rides the water.
			finalVector.y = highway.GetWavingWaterHeight(ringOfHeight, wavingWaterCompression);
            
			Graphics.DrawMesh(cubeCaches[cycle].mesh, Matrix4x4.TRS( 
			                                                        finalVector,
			                                                        newNode.rot,
			                                                        cacheScales[cycle]),
			                  wakeMaterial, renderLayerSurface, null, 0, mpb);
			
			// The underwater mesh uses the same transform but its own layer and the white block,
			// so it never takes the traffic tint.
			Graphics.DrawMesh(cubeCachesUnderwater[cycle].mesh, Matrix4x4.TRS( 
			                                                                  finalVector,
			                                                                  newNode.rot,
			                                                                  cacheScales[cycle]),
			                  wakeMaterial, renderLayerUnderwater, null, 0, mpbWhite);
			
			cycle--;
			if (cycle < 0) { cycle = numRows-1;}
		}
	}
}
