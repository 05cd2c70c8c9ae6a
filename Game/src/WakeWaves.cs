using System;
using UnityEngine;
	
public class WakeWaves : MonoBehaviour
{
	public GameObject prefab;
	public int rowsPerRing;
	public int numRows; // needs to be a number where the modulo of the rowsPerRing is zero.
	public int numRampupRows; // This is the wavefront goin' out in front of us.
	public float strafeOffset; // This gets us closer to the center, mathematically, by allowing us to brutishly offset our center.

	// Track Positioning & Stuff
	public float totalHalfWidth = -8.0f;
	float ringOffset = 0.0f;
	public float ringOffsetExtra = 0f;

	// Configurables
	// --------------------
	public Vector3 baseScale = new Vector3(0.529f, 1.0f, 0.529f);
	public float startHeightScaler;
	public float updateThreshold = 0.01666f; // For when I'm trying to simplify the number of updates. Set to zero when it doesn't matter. 0.01666f
	public float fallRateNormal;
	public float frontVShapeRingDeltaPerRow = -1.0f;
	public float sidewaysSpeed = -0.3f;
	public float leftStrafe = -7.5f;
	public float rightStrafe = +7.5f;
	public float sprayWidthScaler = 2.0f;
	public float sprayHeighScaler = 0.1f;
	public float sprayExtraHeight = 0.04f;
	public float fallRateWhenOnJumpSpot;
	public float leanStrafeOffsetScaler;
	public float minRenderedHeight;
	public float leanMaxAngle = -45f;
	public bool scaleHeightByLean = false;
	public float randStrafeMin = 0f;
	public float randStrafeMax = 0f;

    private bool bRunning;

	public Material wakeMaterial;
	public Material wakeMaterialUnderwater;
	public Material wakeMaterialSpray;
	public Rail_WavingWater railWaterSurface;

    public Mesh testMesh;

	public AttachToHighway ath;
	public Surfer surfer;

	public int renderLayer;
	public int renderLayerUnderwater;
	public int renderLayerSpray;

	public Color waterColor;
	public Color topColor;
	public bool useTrackColorForTop;
	public bool useTrackColorForBottom;
	public bool useNormals;

	// --------------------

	private float fallRate;

	[HideInInspector]
	public WakeWavesCubeCache[] cubeCaches;
	private Vector3[] cacheScales;
	private int currRow = 0;
	[HideInInspector]
	public int frontRow = 0;

	[HideInInspector]
	public Matrix4x4[] cacheMatrices_Left;
	[HideInInspector]
	public Matrix4x4[] cacheMatrices_Right;
	private float[] cacheRingOffsets;
	private float[] cacheAges;
	private float[] cacheStrafes;
	private float[] cacheLeans;
	private float[] cacheFallRates;



	// Working values...
	private TrackServer.Node[] rings;
	private int ringSpan;
	private float rowSpacing;
	
	private Vector3 cubeScale;
	private int cubesPerRow = 18;
	private float colSize;

	private SongSync.HighwayPosition playhead;

	private float[] fft12;
	private float[] wakeHeights;

	private Vector3 vTemp;
	
	public float brightness = 1.0f; // varies overall brightness of the wakes
	
	private float myTimer = 0.0f;
	
	private MaterialPropertyBlock mpb;
	private int colorID;
	private int headWaveID;

	private bool extraCodeWarned;
	
	public struct LuaParams{
		public float height;
		public float fallRate;
        public string shaderName;
		public Color? bottomColor;
		public Color? topColor;
		public bool renderSpray;
		public Material material;
		public int renderLayer;

		public bool isChanged(LuaParams lparams){
			if (height != lparams.height){
				return true;
			}
			if (fallRate != lparams.fallRate){
				return true;
			}
			if(bottomColor != lparams.bottomColor){
				return true;
			}
			if(topColor != lparams.topColor){
				return true;
			}
			if(renderSpray != lparams.renderSpray){
				return true;
			}
			if(renderLayer != lparams.renderLayer){
				return true;
			}
			return false;
		}

	}
	
	private float strafe = 0f;
	public void SetRingOffset(float newOffset) {
		ringOffset = newOffset + ringOffsetExtra;
	}
	public void SetStrafe(float newStrafe) {
		strafe = newStrafe;
	}

	public float GetHeight(float strafe) {
		if( !bRunning ) { return 0f; }
		// See if we're between the two wakeWaves fins...
		float dist = Mathf.Abs(strafe - strafeOffset);
		float ourHalfWidth = Mathf.Abs(totalHalfWidth);
		if(dist > ourHalfWidth){
			return 0f;
		}
		// Interpolate the strafes
		float midIndex = 8.5f;
		float leftIndex = midIndex + 8.0f * (dist / ourHalfWidth);
		int x0 = (int)(leftIndex);
		float t0 = leftIndex - x0;
		int x1 = x0 + 1;
		if( x1 >= wakeHeights.Length ) { x1 -= 1; }
		return 0.4f * Mathf.Lerp(wakeHeights[x0], wakeHeights[x1], t0);
	}

	bool hasInit = false;
	void Start() {
		Logger.Log("WakeWaves Start()");
		
		vTemp = new Vector3(0.0f, 0.0f, 0.0f);
		
		fft12 = new float[12];
		
		playhead = new SongSync.HighwayPosition();
		
		cacheRingOffsets = new float[numRows];

		cubeCaches = new WakeWavesCubeCache[numRows];
		cacheAges = new float[numRows];
		cacheScales = new Vector3[numRows];
		cacheStrafes = new float[numRows];
		cacheLeans = new float[numRows];
		cacheFallRates = new float[numRows];
		
		cacheMatrices_Left = new Matrix4x4[numRows];
		cacheMatrices_Right = new Matrix4x4[numRows];
		
		for( int i = 0; i < numRows; ++i ) {
			cubeCaches[i] = new WakeWavesCubeCache();
			cubeCaches[i].Init(cubesPerRow);
			cubeCaches[i].SetUsingNormals(useNormals);
			
			cacheScales[i] = new Vector3(1,1,1);
			
			cacheRingOffsets[i] = ringOffset;
			cacheAges[i] = 0;
			cacheStrafes[i] = 0.0f;
			cacheLeans[i] = 0.0f;
			cacheFallRates[i] = 0.0f;
			
			cacheMatrices_Left[i] = Matrix4x4.identity;
			cacheMatrices_Right[i] = Matrix4x4.identity;
		}
		if(this.gameObject.transform.parent != null){
			parentTransform = this.gameObject.transform.parent;
			print("parentTransform: " + parentTransform.localPosition.x);
		}else{
			parentTransform = null;
		}
			
		mpb = new MaterialPropertyBlock();
		colorID = Shader.PropertyToID("_Color");
		
		colSize = -2.0f * totalHalfWidth / (cubesPerRow - 1.0f);
		cubeScale = new Vector3(baseScale.x, baseScale.y, baseScale.z);
		
		wakeHeights = new float[cubesPerRow];
		for( int i = 0; i < cubesPerRow; ++i ) {
			wakeHeights[i] = 0.0f;
		}

		// Used to set render queue
		SetMaterialRenderQueue wakeMaterialRenderQueueSetter = this.gameObject.GetComponent<SetMaterialRenderQueue>();
		if( wakeMaterialRenderQueueSetter != null ) {
			wakeMaterial.renderQueue = wakeMaterialRenderQueueSetter.GetRenderQueue();
		}

		hasInit = true;
	}

	void OnEnable()
	{
		Messenger<WakeWaves.LuaParams>.AddListener("UpdateWakeLua", OnUpdateWakeLua);
		#if !JUST_DEMO
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		#endif
	}

	void OnDisable()
	{
		Messenger<WakeWaves.LuaParams>.RemoveListener("UpdateWakeLua", OnUpdateWakeLua);
		#if !JUST_DEMO
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		#endif
	}

    public bool GetIsRunning() {
        return bRunning;
    }

	void OnGameplayStart() {
        bRunning = true;
		rings = Highway.Instance.rings;
		OnUpdateWakeLua(Game.Instance.wakeWavelparams);
	}

	void OnUpdateWakeLua(LuaParams lparams){
        if (lparams.height == 0) {
            bRunning = false;
        } else {
			if(rings != null){
				bRunning = true;
			}
			if(lparams.height > 0){
				startHeightScaler = lparams.height;
			}
			if(lparams.fallRate > 0){
				fallRateNormal = lparams.fallRate;
			}
			wakeMaterial = lparams.material;
			if(null != lparams.bottomColor){
				waterColor = (Color)lparams.bottomColor;
				useTrackColorForBottom = false;
			}else{
				waterColor = Color.white;
				useTrackColorForBottom = true;
			}
			if(null != lparams.topColor){
				topColor = (Color)lparams.topColor;
				useTrackColorForTop = false;
			}else{
				topColor = Color.black;
				useTrackColorForTop = true;
			}
			renderSpray = lparams.renderSpray;
			renderLayer = lparams.renderLayer;
		}

		// Used to set render queue
		SetMaterialRenderQueue wakeMaterialRenderQueueSetter = this.gameObject.GetComponent<SetMaterialRenderQueue>();
		if( wakeMaterialRenderQueueSetter != null ) {
			wakeMaterial.renderQueue = wakeMaterialRenderQueueSetter.GetRenderQueue();
		}
	}
	
	private Transform parentTransform;
	private void BuildRow(WakeWavesCubeCache cubeCache, TrackServer.Node oneNode, float lean) {
		if(!shouldEmitNewWaves){
			cubeCache.Clear();
			return;
		}
		Color ringColor = rings[SongSync.Playhead.iCurrentRing].color;
		Color wakeColor;
		float[] fft = Music.Instance.GetLiveUnalignedFFT512();
		int index = 0;
		for( int i = 1; i < 512; i += 42 ) {
			if( index < 12 ) {
				fft12[index] = 0.0f;
				for( int j = 0; j < 42; ++j ) {
					fft12[index] += Mathf.Sqrt(fft[i+j]);
				}
				fft12[index] *= startHeightScaler;
				++index;
			}
		}
		
		float scale;
		float scaleFactor;
		
		Quaternion baseRot = Quaternion.AngleAxis(leanMaxAngle * lean, Vector3.forward);
		Quaternion posturedRot;

		float fftVal = 0.0f;
		
		if(useTrackColorForTop){
			topColor = ringColor;
		}
		if(useTrackColorForBottom){
			waterColor = ringColor;
		}
		
		for( int i = 0; i < cubesPerRow; ++i ) {
			
			switch(i) {
			case 0: fftVal = fft12[ 8 ]; break;
			case 1: fftVal = fft12[ 7 ]; break;
			case 2: fftVal = fft12[ 6 ]; break;
			case 3: fftVal = fft12[ 5 ]; break;
			case 4: fftVal = fft12[ 4 ]; break;
			case 5: fftVal = fft12[ 3 ]; break;
			case 6: fftVal = fft12[ 2 ]; break;
			case 7: fftVal = fft12[ 1 ]; break;
			case 8: fftVal = fft12[ 0 ]; break;
			case 9: fftVal = fft12[ 0 ]; break;
			case 10: fftVal = fft12[ 1 ]; break;
			case 11: fftVal = fft12[ 2 ]; break;
			case 12: fftVal = fft12[ 3 ]; break;
			case 13: fftVal = fft12[ 4 ]; break;
			case 14: fftVal = fft12[ 5 ]; break;
			case 15: fftVal = fft12[ 6 ]; break;
			case 16: fftVal = fft12[ 7 ]; break;
			case 17: fftVal = fft12[ 8 ]; break;
				
			}
			
			if(i > 9){
				vTemp.z = frontVShapeRingDeltaPerRow * (i-9);
			}else if(i<8){
				vTemp.z = frontVShapeRingDeltaPerRow * (8-i);
			}else{
				vTemp.z = 0f;
			}
			
			fftVal *= oneNode.intensity;
			if( fftVal < 0.002f ) {
				fftVal = 0.002f;
			} else if( fftVal > 20.0f ) {
				// you can get this from people yelling "HEY!" in the mic...
				fftVal = 0.002f;
			}
			
			vTemp.x = strafeOffset + totalHalfWidth + i * colSize;
			vTemp.x += UnityEngine.Random.Range(randStrafeMin, randStrafeMax);
			
			wakeColor = Color.Lerp(waterColor, topColor, Mathf.Clamp01(brightness * (fftVal/2.0f)) );
			
			if( i <= 8 ) {
				scale = 8.0f - i;
			} else {
				scale = i - 9.0f;
			}

			scaleFactor = 1f - Mathf.Min(1.0f, scale / 6.0f);

			if (oneNode.rotVector.y <= 0f){
				posturedRot = baseRot;
			}else{
				posturedRot = Quaternion.AngleAxis(-oneNode.rotVector.y, Vector3.right) * baseRot;
			}
			
			cubeCache.AddOne(vTemp, Quaternion.Lerp(baseRot, posturedRot, scaleFactor), cubeScale, fftVal, wakeColor, waterColor, 0f);
			
			wakeHeights[i] = fftVal;
		}
		
		cubeCache.Bake();
	}

	[HideInInspector]
    public bool shouldEmitNewWaves = true;
	public bool renderSpray = true;
	public void UpdateManual() {
        if( !bRunning ) { return; }

		if (!hasInit){ return; }
		
		if(parentTransform != null){
			SetStrafe(parentTransform.localPosition.x);
		}
		
		float ringPos = SongSync.Playhead.ringPos;
		int endIndex = Mathf.Min(rings.Length - 1, (SongSync.Playhead.iCurrentRing + 15));
		
		fallRate = fallRateNormal; 
		
        if (ath != null) {
			Debug.Log("ath not null");
            ringOffset = ath.ringOffset;
        }

		int i = 0;
		
		myTimer += Time.deltaTime;
		while( myTimer > updateThreshold ) {
			myTimer = (updateThreshold > 0f) ? myTimer - updateThreshold : updateThreshold;
			
			for( i = 0; i < numRows; ++i ) {
				cacheRingOffsets[i] -= (1.0f/(rowsPerRing*(1))); // Record dat waveFront motion!!
				cacheScales[i].y *= cacheFallRates[i];
				cacheStrafes[i] += cacheLeans[i] * sidewaysSpeed;
				cacheAges[i] += 1;
			}
			
			playhead.Init(ringPos+ringOffset);
			TrackServer.Node node = Highway.Instance.GetInterpolatedNode(playhead);
			
			BuildRow(cubeCaches[currRow], node, cacheLeans[currRow]);
			
			cacheRingOffsets[currRow] = 0;
			cacheScales[currRow] = new Vector3(1, 1, 1);
			cacheAges[currRow] = 0;
			cacheStrafes[currRow] = strafe;
			cacheFallRates[currRow] = fallRate;
			
			headWaveID = currRow;
			frontRow = currRow;
			
			++currRow;
			if( currRow >= numRows ) {
				currRow = 0;
			}
		}
		
		i = frontRow;
		int k = 0;
		
		Vector3 newScale = new Vector3(1.0f, 1.0f, 1.0f);
		Vector3 vLeft, vRight;
		
		Vector3 vLeftStrafe = new Vector3(leftStrafe, 0f, 0f);
		Vector3 vRightStrafe = new Vector3(rightStrafe, 0f, 0f);
		
		int renderAmount = numRows;
		if(!surfer.isJumping){
			renderAmount = 55;
		}
		Vector3 sprayScaler = new Vector3(1f,2f, 1f);
		// Moving waves...
		for( k = 0; k < renderAmount; ++k ) {
			playhead.Init(ringOffset+ringPos + cacheRingOffsets[i]);
			TrackServer.Node node = Highway.Instance.GetInterpolatedNode(playhead);
			float scaler = cacheScales[i].y / 1.0f;

			mpb.Clear();
			mpb.AddColor(colorID, Color.white);
			node.pos.y = Highway.Instance.GetWavingWaterHeight(playhead.ringPos, railWaterSurface.waveCompression);
            var scaleVec = cacheScales[i];

			vLeft = node.pos + node.rot*vLeftStrafe;
			vRight = node.pos + node.rot*vRightStrafe;
            cacheMatrices_Left[i] = Matrix4x4.TRS(vLeft, node.rot, scaleVec);
			Graphics.DrawMesh(cubeCaches[i].mesh, cacheMatrices_Left[i], wakeMaterial, renderLayer, null, 0, mpb);

            cacheMatrices_Right[i] = Matrix4x4.TRS(vRight, node.rot, scaleVec);
            Graphics.DrawMesh(cubeCaches[i].mesh, cacheMatrices_Right[i], wakeMaterial, renderLayer, null, 0, mpb);
        
				if(renderSpray){
                    vLeft.y += sprayExtraHeight;
                    vRight.y += sprayExtraHeight;

                    var sprayScale = new Vector3(scaleVec.x * sprayWidthScaler, scaleVec.y * sprayHeighScaler, scaleVec.z);

					Graphics.DrawMesh(cubeCaches[i].mesh, Matrix4x4.TRS(vLeft, node.rot, sprayScale), wakeMaterialSpray, renderLayerSpray, null, 0);
					Graphics.DrawMesh(cubeCaches[i].mesh, Matrix4x4.TRS(vRight, node.rot, sprayScale), wakeMaterialSpray, renderLayerSpray, null, 0);
				}
			--i;
			if( i < 0 ) {
				i = numRows - 1;
			}
		}
		
		newScale.y = 1.0f;
		
		mpb.Clear();
		mpb.AddColor(colorID, new Color(1.0f, 1.0f, 1.0f));
		
		float myScale;
		// Ramp-up waves...
		for( k = 0; k < numRampupRows; ++k ) {
			myScale = 1.0f - (k + 1.0f) / numRampupRows;
			myScale *= myScale;		// Square it baby!
			
			newScale.y = myScale;
			
			playhead.Init(ringOffset+ringPos + ((k+1) * (1.0f/rowsPerRing)) );
			TrackServer.Node node = Highway.Instance.GetInterpolatedNode(playhead);
			node.pos.y = Highway.Instance.GetWavingWaterHeight(playhead.ringPos, railWaterSurface.waveCompression);
			
			vLeft = node.pos + node.rot*vLeftStrafe;
			vRight = node.pos + node.rot*vRightStrafe;

			var backRot = node.rot * Quaternion.AngleAxis(180.0f, Vector3.forward);
	        Material wam = wakeMaterial;

			Graphics.DrawMesh(cubeCaches[headWaveID].mesh, Matrix4x4.TRS(
			    vLeft, node.rot, newScale), wam, renderLayer, null, 0, mpb);

			Graphics.DrawMesh(cubeCaches[headWaveID].mesh, Matrix4x4.TRS(
			    vRight, node.rot, newScale), wam, renderLayer, null, 0, mpb);
		}
	}
}
