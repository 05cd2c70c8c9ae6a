/*
 * Draws an audio-driven wake of cube columns that rides along the highway near the playhead. A
 * fixed pool of numRows rows works as a ring buffer, and each row remembers one highway ring
 * index. In LateUpdate, every row that has fallen more than five rings behind the playhead is
 * rebuilt by BuildRow from the live spectrum and given the next ring from currRing. All rows are
 * then drawn with Graphics.DrawMesh at a point pulled toward the playhead, offset sideways by a
 * strafe that drifts per row. Start sizes the per-row arrays, and OnEnable fetches the highway
 * rings that LateUpdate and BuildRow index.
 */
using UnityEngine;

public class WaterSurfaceRolling : MonoBehaviour {

	public GameObject prefab;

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
	public float maxRandomStrafeSpeed = 1f;
	public float maxRandomExtraHeight = .3f;
	public float maxRandomExtraWidthDepth = 1f;

	public Material wakeMaterial;

	/// <summary>
	/// One baked mesh per row; index r in every cache array and in strafeSpeeds describes the same
	/// row.
	/// </summary>
	WakeWavesCubeCache[] cubeCaches;
	Vector3[] cacheScales;
	/// <summary>
	/// BuildRow's switch maps exactly 18 columns, and each column adds three cubes, so each cache
	/// is sized cubesPerRow * 3.
	/// </summary>
	int cubesPerRow = 18;
	int currRow;
	int frontRow;
	float[] cacheRingOffsets;
	float[] cacheAges;
	float[] cacheStrafes;
	float[] cacheLeans;
	float[] strafeSpeeds;
	float[] strafes;
	/// <summary>
	/// Highway ring index each row was built for, stored as a float; the -1 set in Start marks a
	/// row as free.
	/// </summary>
	float[] cacheRings;
	
	int currRing;	// the latest/frontmost ring from the highway that we should render
	TrackServer.Node[] rings;	// all rings in the highway
	int ringSpan;
	float rowSpacing;
	Vector3 cubeScale;
	float colSize;
	/// <summary>
	/// Reused for every row's node lookup in LateUpdate; Init repoints it each time.
	/// </summary>
	SongSync.HighwayPosition playhead;

	public Mesh testMesh;

	public AttachToHighway ath;


	/// <summary>
	/// Twelve spectrum bands, refilled at the start of every BuildRow call.
	/// </summary>
	float[] fft12;
	float[] wakeHeights;
	
	
	Vector3 vTemp;
	
	float myTimer;
	
	MaterialPropertyBlock mpb;
	int colorID;
	
	float strafe;
	
	Transform parentTransform;

	public float leanStrafeOffsetScaler;
	public bool scaleHeightByLean;

	
	void Start () 
	{
		Logger.Log("WakeWavesRolling Start()");
		
		vTemp = new Vector3(0f,0f,0f);



		fft12 = new float[12];
		playhead = new SongSync.HighwayPosition();
		
		
		cacheRingOffsets = new float[numRows];
		cubeCaches = new WakeWavesCubeCache[numRows];
		cacheAges = new float[numRows];
		cacheScales = new Vector3[numRows];
		cacheStrafes = new float[numRows];
		cacheLeans = new float[numRows];
		strafeSpeeds = new float[numRows];
		cacheRings = new float[numRows];
		
		for (int r=0; r<numRows; r++) 
		{
			cubeCaches[r] = new WakeWavesCubeCache();
			cubeCaches[r].Init(cubesPerRow * 3);
			cacheScales[r] = new Vector3(1f,1f,1f);
			
			cacheRingOffsets[r] = ringOffset;
			cacheAges[r] = 0f;
			cacheStrafes[r] = 0f;
			cacheLeans[r] = 0f;
			strafeSpeeds[r] = 0f;
			// With -1 the row goes stale as soon as the playhead passes ring 4 (the cutoff,
			// playheadRing - 5, then exceeds -1), so LateUpdate builds every row at that point.
			cacheRings[r] = -1;
		}


		// The parent's local x becomes the strafe on each LateUpdate, so moving the parent
		// sideways shifts where new rows start.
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
		colorID = Shader.PropertyToID("_Color");
		
		// Spacing between column centers, chosen so the row spans from totalHalfWidth to its
		// negation. With -8 and 18 columns, colSize is 16/17 ≈ 0.941: column 0 sits at -8 and
		// column 17 at +8, both plus strafeOffset.
		colSize = -2f * totalHalfWidth / (float)(cubesPerRow-1);
		
		cubeScale = new Vector3(baseScale.x, baseScale.y, baseScale.z);
		
		wakeHeights = new float[cubesPerRow];
		for (int c=0; c<cubesPerRow; c++) { wakeHeights[c] = 0f;}
	}

	void OnEnable()
	{
		Logger.Log("WakeWaves OnEnable()");
		// Unity calls OnEnable before Start, so rings is ready for the first LateUpdate; enabling
		// the component again refreshes it from the current highway.
		rings = Highway.Instance.rings;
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
	/// Fills one row's cube cache from the live spectrum. Heights come from the band sums, and
	/// color comes from the playhead ring's color scaled by height. Bake runs once all 54 cubes
	/// have been added, so the mesh LateUpdate draws holds the whole row.
	/// </summary>
	void BuildRow(WakeWavesCubeCache cubeCache)
	{
		Color color = rings[SongSync.Playhead.iCurrentRing].color;
		Color newColor = new Color();
		float[] fft512 = Music.Instance.GetLiveUnalignedFFT512();
		
		int j = 0;
		// Each band sums 42 bins starting at bin 1, taking square roots first: band j covers bins
		// 1+42j to 42+42j, so band 11 covers 463 to 504. The loop makes a thirteenth pass at i =
		// 505, which the j < 12 check skips, so fft12 gets exactly 12 entries.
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
		
		for (int c=0; c < cubesPerRow; c++)
		{
			// we're going to have to line the actual hard coded waking height values 
			// in "fft12" to the visual height map, so that it's symmetrical
			switch(c)
			{
			case 0:
				wakeHeight = fft12[0];
				break;
			case 1:
				wakeHeight = fft12[1];
				break;
			case 2:
				wakeHeight = fft12[2];
				break;
			case 3:
				wakeHeight = fft12[3];
				break;
			case 4:
				wakeHeight = fft12[4];
				break;
			case 5:
				wakeHeight = fft12[5];
				break;
			case 6:
				wakeHeight = fft12[6];
				break;
			case 7:
				wakeHeight = fft12[7];
				break;
			case 8:
				wakeHeight = fft12[8];
				break;
			case 9:
				wakeHeight = fft12[8];
				break;
			case 10:
				wakeHeight = fft12[7];
				break;
			case 11:
				wakeHeight = fft12[6];
				break;
			case 12:
				wakeHeight = fft12[5];
				break;
			case 13:
				wakeHeight = fft12[4];
				break;
			case 14:
				wakeHeight = fft12[3];
				break;
			case 15:
				wakeHeight = fft12[2];
				break;
			case 16:
				wakeHeight = fft12[1];
				break;
			case 17:
				wakeHeight = fft12[0];
				break;
				
				
			}
			
			vTemp.z = 0f;
			
			// Quiet bands sink to -0.5 instead of sitting just above zero; the random extra added
			// next can lift them no higher than -0.5 + maxRandomExtraHeight.
			if (wakeHeight < 0.02f) { wakeHeight = -0.5f; }
			
			wakeHeight += Random.Range(0f, maxRandomExtraHeight);
			
			vTemp.x = strafeOffset + totalHalfWidth + (float)c * colSize;
			
			// mixing in the random shift AFTER we calculate the true column position, so we can synchronize the edges of the wake
			vTemp.x += Random.Range(0f, maxRandomShift);
			
			vTemp.y = 0f;
			// Color.Lerp clamps its factor to 0..1. With brightness 1, a height of 2 gives half
			// the ring color, anything from 4 up gives the full color, and negative heights give
			// black.
			newColor = Color.Lerp(Color.black, color, brightness * (wakeHeight / 4f));
			
			// wakeHeights keeps the value from before the 0.4 drop that the cubes use.
			wakeHeights[c] = wakeHeight; 
			wakeHeight -= 0.4f;
			
			cubeScale.x = baseScale.x + Random.Range(0f,maxRandomExtraWidthDepth);
			cubeScale.z = baseScale.z + Random.Range(0f,maxRandomExtraWidthDepth);
			cubeCache.AddOne(vTemp, Quaternion.identity, cubeScale, wakeHeight, newColor, Color.grey);
			
			// spawn 2nd cube
			vTemp.y -= 3f;
			
			// The second and third cubes hang 3 and then 7 units below the surface cube, at the
			// same x and height.
			cubeCache.AddOne(vTemp, Quaternion.identity, cubeScale, wakeHeight, Color.grey, Color.white, -0.1f);
			
			// spawn 3rd cube
			vTemp.y -= 4f;
			
			cubeCache.AddOne(vTemp, Quaternion.identity, cubeScale, wakeHeight, Color.white, Color.white, -0.1f);
			
		}
		
		cubeCache.Bake();
	}
	
	/// <summary>
	/// Reads strafe and ring offset as they stand this frame, recycles stale rows, then draws all
	/// rows.
	/// </summary>
	void LateUpdate()
	{	
		if(parentTransform != null)
		{
			SetStrafe(parentTransform.localPosition.x);
		}
		
		if(ath != null)
		{
			SetRingOffset(ath.ringOffset + ringOffsetExtra);
		}

		float playheadRingPos = SongSync.Playhead.ringPos;
		int playheadRing = SongSync.Playhead.iCurrentRing;

		myTimer += Time.deltaTime;

		// check for new ring to appear
		int cutoffRing = playheadRing - 5;
		// Every row whose ring is below cutoffRing is rebuilt, possibly several in one frame, and
		// each takes the next currRing. Example: with the playhead at ring 20 the cutoff is 15, so
		// rows on rings 14 or lower are reused.
		for (int c=0; c<numRows; c++)
		{
			if (cacheRings[c] < cutoffRing)
			{
				currRow = c;

				cacheRings[currRow] = currRing;
				BuildRow(cubeCaches[currRow]);
				
				cacheRingOffsets[currRow] = 0;
				cacheScales[currRow] = new Vector3(1f,1f,1f);
				cacheAges[currRow] = 0f;
				cacheStrafes[currRow] = strafe;
				strafeSpeeds[currRow] = Random.Range(0f, maxRandomStrafeSpeed);
				// The last row rebuilt becomes frontRow, where the draw walk below starts.
				frontRow = currRow;
				currRing++;
				
				// Keeps currRing at most rings.Length - 2; once that is reached, every rebuilt row
				// takes that same ring.
				if (currRing >= rings.Length-1) 
				{
					currRing = rings.Length-2;
				}
			}
		}
		
		// update rows
		int cycle = frontRow;
		Highway highway = Highway.Instance;
		// Walks backward from frontRow with wraparound, so each of the numRows rows is drawn once
		// per frame, newest first.
		for (int s=0; s<numRows; s++)
		{
			// let wave strafe form left to right to pop out a lot of chaos (or 'life')
			cacheStrafes[cycle] += strafeSpeeds[cycle] * Time.deltaTime;
			
			// Pulls a row 60% of the way toward the playhead, since ring - 0.6 * (ring - playhead)
			// = 0.4 * ring + 0.6 * playhead. A row on ring 30 with the playhead at 20 is placed at
			// ring 24.
			float ringOfHeight = cacheRings[cycle] - (0.6f * (cacheRings[cycle] - playheadRingPos));
			
			playhead.Init(ringOfHeight);
			
			// find the interpolated value for the node
			TrackServer.Node newNode = highway.GetInterpolatedNode(playhead);

			mpb.Clear();
			mpb.AddColor(colorID, new Color(1f, 1f, 1f));
			// The row's strafe is applied along the node's local x, so the offset follows the
			// track's turns.
			Vector3 finalVector = newNode.pos + newNode.rot * new Vector3(cacheStrafes[cycle],0,0);
			
			// Every row shares one white color block and draws on layer 0.
			Graphics.DrawMesh(cubeCaches[cycle].mesh, Matrix4x4.TRS( 
			                                                        finalVector,
			                                                        newNode.rot,
			                                                        cacheScales[cycle]),
			                                         wakeMaterial, 0, null, 0, mpb);
			
			cycle--;
			if (cycle < 0) { cycle = numRows-1;}
		}
	
	}
}
