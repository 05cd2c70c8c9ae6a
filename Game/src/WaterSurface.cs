/*
 * Builds an audio-reactive wake of cube rows that follows the highway, one row per fixed time
 * step. Start allocates one cube cache and one set of per-row state arrays for each of numRows
 * rows, and OnEnable takes the highway's rings. Each LateUpdate steps an accumulator: every step
 * ages all rows and then rebuilds the oldest one from the live 512-bin spectrum in BuildRow,
 * reusing the rows as a ring buffer. It then draws every row at its own point along the highway.
 * GetHeight reads back the newest row's column heights, so it needs Start and at least one
 * BuildRow first.
 */
using UnityEngine;
using System.Linq;

public class WaterSurface : MonoBehaviour {
	public GameObject prefab;
	public float totalHalfWidth = -8.0f;
	/// <summary>
	/// Column count; BuildRow's switch maps exactly 18 columns to bands, so changing this needs the
	/// mapping changed too.
	/// </summary>
	private int cubesPerRow = 18;
	public int rowsPerRing;
	public int numRows;
	public int numRampupRows = 0;
	public float brightness = 1.0f;
	public float strafeOffset = 0;
	public float ringOffset = 0;
	public float ringOffsetExtra = 0;

	/// <summary>
	/// Width and depth of a cube before BuildRow adds its random extra.
	/// </summary>
	public Vector3 baseScale = new Vector3(0.529f, 1.0f, 0.529f);
	public float startHeightScaler;
	public float fallRate;
	/// <summary>
	/// Length of one row step in seconds; LateUpdate builds one row for every whole threshold of
	/// elapsed time.
	/// </summary>
	public float updateThreshold = 0.01666f; // 60 Hz

	public float minRenderedHeight;
	public float frontVShapeRingDeltaPerRow = -1.0f;
	public float sidewaysSpeed = -0.300f;
	public Material wakeMaterial;
	public Mesh testMesh;

	public AttachToHighway ath;
	public float leanStrafeOffsetScaler;
	public float leanMaxAngle = -45.0f;
	public bool  scaleHeightByLean = false;

 	public float maxRandomShift = 1.0f;
 	public float maxRandomStrafeSpeed = 1.0f;
 	public float maxRandomExtraHeight = 0.3f;
 	public float maxRandomExtraWidthDepth = 1.0f;

	private WakeWavesCubeCache[] cubeCaches;
	private Vector3[] cacheScales;

	private int currRow = 0;
	/// <summary>
	/// Index of the newest row, where drawing starts.
	/// </summary>
	private int frontRow = 0; //id of the one closest to player
	private float[] cacheRingOffsets;
	private float[] cacheAges;
	private float[] cacheStrafes;
	private float[] cacheLeans;
	private float[] strafeSpeeds;
	private float[] strafes;
	private TrackServer.Node[] rings;
	private int ringSpan;
	private float rowSpacing;

	private Vector3 cubeScale;
	private float colSize;

	private SongSync.HighwayPosition playhead;
	private float[] fft12;
	/// <summary>
	/// Heights of the newest row before its 0.4 downward shift, read by GetHeight.
	/// </summary>
	private float[] wakeHeights;
	private Vector3 vTemp;
	private float myTimer = 0.0f;

  MaterialPropertyBlock mpb;
  int colorID;

	private float strafe = 0;
	private Transform parentTransform;

	private void Start()

	{
		Logger.Log("WakeWaves Start()");
		vTemp = new Vector3(0.0f,0.0f,0.0f);
		fft12 = new float[12];
		playhead = new SongSync.HighwayPosition();
		cacheRingOffsets = new float[numRows];
		cubeCaches = new WakeWavesCubeCache[numRows];
		cacheAges = new float[numRows];
		cacheScales = new Vector3[numRows];
		cacheStrafes = new float[numRows];
		cacheLeans = new float[numRows];
		strafeSpeeds = new float[numRows];
		for ( int f=0; f<numRows; f++ )
		{
			cubeCaches[f] = new WakeWavesCubeCache();
			cubeCaches[f].Init(cubesPerRow);
			cacheScales[f] = new Vector3(1.0f,1.0f,1.0f);
			cacheRingOffsets[f] = ringOffset;
			cacheAges[f] = 0.0f;
			cacheStrafes[f] = 0.0f;
			cacheLeans[f] = 0.0f;
			strafeSpeeds[f] = 0.0f;
		}
		if (gameObject.transform.parent!=null)
		{
			parentTransform = gameObject.transform.parent;
			print ("parentTransform: "+parentTransform.localPosition.x);
		}
		else
		{
			parentTransform = null;
		}

	  mpb = new MaterialPropertyBlock ();
		colorID = Shader.PropertyToID("_Color");

		// Column spacing across the full width; with the defaults, -2 * -8 / 17 ≈ 0.941.
		colSize = -2.0f * totalHalfWidth/(cubesPerRow-1.0f);

		cubeScale = new Vector3(baseScale.x, baseScale.y, baseScale.z);
		wakeHeights = new float[cubesPerRow];
	  for ( int col=0; col<cubesPerRow; col++ )
	  {
	    wakeHeights[col] = 0.0f;
	  }
	}

	private void OnEnable ()

	{
		Logger.Log ("WakeWaves OnEnable()");
		 rings = Highway.Instance.rings;
	}

	public void SetRingOffset (float newOffset)

	{
		ringOffset = newOffset;
	}

	public void SetStrafe (float newStrafe)

	{
		strafe = newStrafe;
	}

	public float GetHeight(float strafe)
	{
		// Outside the span from totalHalfWidth to its negation there is no wake, so the height is
		// 0.
		if (strafe < totalHalfWidth || strafe > -1.0f * totalHalfWidth)
		{
			return 0.0f;
		}

		// Finds the column and linearly blends its neighbours; with the defaults, strafe 0 gives
		// fIndex (0 + 8) / 0.941 = 8.5, so half of column 8 plus half of column 9.
		float fIndex = (strafe - totalHalfWidth) / colSize;
		int baseIndex = (int)fIndex;
		float frac = fIndex - baseIndex;
		int nextIndex = baseIndex + 1;

		// At the right edge there is no next column, so the last one is blended with itself.
		if (nextIndex >= wakeHeights.Length)
		{
			nextIndex--;
		}

		float height = Mathf.Lerp (wakeHeights[baseIndex], wakeHeights[nextIndex], frac);

		return height;
	}

	/// <summary>
	/// Fills one cube cache with a row of cubes whose heights follow the live spectrum, then bakes
	/// it into its mesh.
	/// </summary>
	private void BuildRow (WakeWavesCubeCache cubeCache, TrackServer.Node oneNode, float lean)

	{

		Color ringColor = rings[SongSync.Playhead.iCurrentRing].color;
		Color color;
	 	float[] liveFFT = Music.Instance.GetLiveUnalignedFFT512();


	  // Sums the square roots of 42 bins per band into 12 bands starting at bin 1, so the bands
	  // cover bins 1 to 504; k stops the loop from writing a 13th band.
	  int k = 0;
	  for (int frequency=1; frequency<512; frequency+=42)
	  {
	    if (k < 12)
	    {
	      fft12[k] = 0.0f;
	      for (int freq=0; freq<42; freq++)
	      {
	        fft12[k] += Mathf.Sqrt(liveFFT[frequency+freq]);
	      }
	      fft12[k] *= startHeightScaler;
	      k++;
	    }
	  }
		Quaternion myQuat = Quaternion.AngleAxis (leanMaxAngle * lean, new Vector3(0,0,1));

	  float height = 0.0f;
	  for (int col=0; col<cubesPerRow; col++)
	  {
	    // Mirrors the bands around the centre: columns 8 and 9 take band 0 and the outer columns
	    // take higher bands, up to band 8 at both edges.
	    switch (col)
	    {
	      case 0:
	        height = fft12[8];
	        break;
	      case 1:
	        height = fft12[7];
	        break;
	      case 2:
	        height = fft12[6];
	        break;
	      case 3:
	        height = fft12[5];
	        break;
	      case 4:
	        height = fft12[4];
	        break;
	      case 5:
	        height = fft12[3];
	        break;
	      case 6:
	        height = fft12[2];
	        break;
	      case 7:
	        height = fft12[1];
	        break;
	      case 8:
	        height = fft12[0];
	        break;
	      case 9:
	        height = fft12[0];
	        break;
	      case 10:
	        height = fft12[1];
	        break;
	      case 11:
	        height = fft12[2];
	        break;
	      case 12:
	        height = fft12[3];
	        break;
	      case 13:
	        height = fft12[4];
	        break;
	      case 14:
	        height = fft12[5];
	        break;
	      case 15:
	        height = fft12[6];
	        break;
	      case 16:
	        height = fft12[7];
	        break;
	      case 17:
	        height = fft12[8];
	        break;
	    }

			vTemp.z = 0.0f; // back and forth strafe

			// Near-silent bands drop to -0.5 before the random extra, so their cubes sit low.
			if ( height < 0.02f )
			{
				height = -0.5f;
			}
			height += Random.Range(0.0f, maxRandomExtraHeight);

			vTemp.x = strafeOffset + totalHalfWidth + col*colSize;
			vTemp.x += Random.Range(0.0f, maxRandomShift);

			// Brightness grows with height; at brightness 1 a height of 4 gives the full ring
			// colour, and any higher is clamped by Lerp.
			color = Color.Lerp (Color.black, ringColor, brightness*(height / 4.0f));
	    wakeHeights[col] = height;
			height -= 0.400f;

			cubeScale.x = baseScale.x + Random.Range(0.0f, maxRandomExtraWidthDepth);
			cubeScale.z = baseScale.z + Random.Range(0.0f, maxRandomExtraWidthDepth); //row length from player's pov

	    cubeCache.AddOne(vTemp, myQuat, cubeScale, height, color, Color.grey );
		}
		cubeCache.Bake();
	}

	/// <summary>
	/// Advances the row buffer in fixed steps and draws all rows every frame.
	/// </summary>
	private void LateUpdate()

	{
		// NOTE: This is crucial!
		// Since both the parent's position as well as this gameObject's position are changed
		// asynchronously, we need to make sure to not only read the the node's position after
		// all updates have been made (which can't be guaranteed between Update()-calls or
		// between LateUpdate()-calls either. Both could execute BEFORE the other one as can't
		// be guaranteed by the Unity API.
		// In short: Update positions exclusively in LateUpdate() and nowhere else!
		if (parentTransform != null)
		{
			SetStrafe (parentTransform.localPosition.x);
		}

		if (ath != null)
		{
			this.SetRingOffset (ath.ringOffset + ringOffsetExtra); // = ringOffset + ringOffsetExtra
		}

		float ringPos = SongSync.Playhead.ringPos;
		int row = 0;

		// calculate how many rows of cubes we need to make
		myTimer += Time.deltaTime;
		// Each step moves every row back by one row's share of a ring; with rowsPerRing 4, a row
		// is 0.75 rings behind after three steps.
		float cacheOffsetDelta = 1.0f / rowsPerRing;
		while ( myTimer > updateThreshold )
		{
		    myTimer -= updateThreshold;

			row = 0;
			while ( row < numRows )
			{
				cacheRingOffsets[row] -= cacheOffsetDelta;
				// Rows shrink geometrically; with fallRate 0.9, height is 0.729 after three steps.
				cacheScales[row].y *= fallRate;
				cacheAges[row] += 1;
				row++;
	  	}

	    // The newest row is placed at the current ring offset and takes the oldest slot, which
	    // wraps to 0 after numRows - 1.
	    playhead.Init(ringPos+ringOffset);
	    TrackServer.Node node = Highway.Instance.GetInterpolatedNode(playhead);
	    BuildRow(cubeCaches[currRow], node, cacheLeans[currRow]);
			cacheRingOffsets[currRow] = 0.0f;
			cacheScales[currRow] = new Vector3(1.0f, 1.0f, 1.0f);
			cacheAges[currRow] = 0.0f;
			cacheStrafes[currRow] = strafe;
			// Each new row drifts sideways at its own random speed, added every frame below.
			strafeSpeeds[currRow] = Random.Range(0.0f, maxRandomStrafeSpeed);
			frontRow = currRow;
			currRow++;
			if ( currRow >= numRows )
			{
	    	currRow = 0;
			}
		}

		// Walks from the newest row backwards, wrapping to the end, so all numRows rows are drawn
		// once.
		row = frontRow;
		for ( int nn = 0; nn < numRows; nn++ )
		{
			cacheStrafes[row] = cacheStrafes[row] + strafeSpeeds[row]*Time.deltaTime;

			playhead.Init(ringOffset + ringPos + cacheRingOffsets[row]);
			var node = Highway.Instance.GetInterpolatedNode(playhead);

			mpb.Clear();
			mpb.AddColor(colorID, new Color(1.0f, 1.0f, 1.0f));
			// Strafe is applied along the node's local x axis, so the row stays across the highway
			// as it curves.
			Vector3 posDrawing = node.pos + node.rot*new Vector3(cacheStrafes[row], 0.0f, 0.0f);

			if (scaleHeightByLean)
			{
				Vector3 scalerAdjusted = cacheScales[row];
				// Height factor runs from 0.2 at lean 0 to 1.5 at lean 1.
				scalerAdjusted.y = scalerAdjusted.y *  (0.2f + 1.3f * Mathf.Abs (cacheLeans[row]));
				Graphics.DrawMesh (cubeCaches[row].mesh, Matrix4x4.TRS(posDrawing, node.rot, scalerAdjusted), wakeMaterial, 0, null, 0, mpb);
			}
			else
			{
				Graphics.DrawMesh
					(
					cubeCaches[row].mesh,
					Matrix4x4.TRS( posDrawing , node.rot, cacheScales[row]),
					wakeMaterial,
					0,
					null,
					0,
					mpb
				);
			}

			row--;
			if ( row < 0 )
			{
				row = numRows - 1;
			}
		}
	}
}
