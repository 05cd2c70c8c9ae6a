/*
 * Places sprites along the highway's rings through a sprite cache, choosing rings whose intensity
 * reaches a threshold taken from a target fraction of all rings. Ring data and the threshold
 * arrive with the highway-built message. Gameplay start loads the texture and starts a repeating
 * timer that rebuilds from the current playhead ring. Lua-driven parameter updates can change
 * texture, shader, size, fraction, shadows and layer, and rebuild at once when the fraction
 * changes. In air mode the sprites follow the surfer's jump arc up to the landing ring and are
 * drawn only then.
 */
using UnityEngine;

public class TunnelSprites : MonoBehaviour
{
	public struct LuaParams
	{
		public string texPath;
		public string shaderName;
        public Shader shader;
		public float size;
		public float percentRinged;
		public bool hideAirRings;
		public string lastLoadedTexturePath;
		public bool castShadows;
		public bool receiveShadows;
		public int renderLayer;

		/// <summary>
		/// Compares texture path, shader name, size, fraction and air-ring hiding only; the shader
		/// object, shadow flags, layer and last loaded path are ignored.
		/// </summary>
		public bool isChanged(LuaParams other)
		{
			if (other.texPath != this.texPath) return true;
			if (other.shaderName != this.shaderName) return true;
			if (other.size != this.size) return true;
			if (other.percentRinged != this.percentRinged) return true;
			if (other.hideAirRings != this.hideAirRings) return true;
			return false;
		}
	}

    public SpriteCache spriteCache;

    public Surfer surfer;

    public float percentRingsHaveTunnel = 0.2f;
    public int maxCount = 50;
    public float updateCheckInterval_Seconds = 5.0f;
    public Vector3 spriteScale = new Vector3(1, 1, 1);
    public Vector3 spriteScaleAirborne = new Vector3(1, 1, 1);

    public bool airMode = false;
    public Vector3 offset;
    public float tiltScaler = 0.5f;
    public float tiltScalerVisualizer = 1.0f;

    public bool useWhiteForVertexColors;

    public bool useSelectedRingDesign = false;

    float airStrafe;

    float intensityThreshold;
    TrackServer.Node[] rings;
    /// <summary>
    /// Ring spacing set from the quality level: 6 on level 0, 2 on level 1, and 0 above.
    /// </summary>
    int ringSkip = 0;

    /// <summary>
    /// Scratch list of chosen ring indices, holding at most maxCount entries.
    /// </summary>
    int[] renderRings;

    bool hasStarted = false;

    void Start()
    {
        int qualityLevel = QualitySettings.GetQualityLevel();
        switch (QualitySettings.GetQualityLevel())
        {
            // Low quality
            case 0:
                ringSkip = 6;
                break;

            // Medium quality
            case 1:
                ringSkip = 2;
                break;

            // High and above
            default:
                ringSkip = 0;
                break;
        }

        renderRings = new int[maxCount];



        // Init mesh
        spriteCache.Init(maxCount);

        // Applies the stored ring design once at startup; later changes come through
        // OnUpdateRingsLua, which waits until Start has run.
        if (useSelectedRingDesign && Game.Instance.selectedRingDesign != null)
        {
            UpdateToLuaParams(Game.Instance.tunnelSpritelparams);
        }


        hasStarted = true;

    }

	void OnUpdateRingsLua(LuaParams lparams)
	{
		if (hasStarted && useSelectedRingDesign)
		{
			UpdateToLuaParams(lparams);
		}
	}

	void LoadTexture(LuaParams lparams)
	{
		if (!string.IsNullOrEmpty(lparams.texPath))
		{
			if (lparams.texPath != lparams.lastLoadedTexturePath)
			{
                // Use our Loader
                Loader.instance.AsyncLoadTextureInto(lparams.texPath, this.gameObject, renderer.material);

                lparams.lastLoadedTexturePath = lparams.texPath;
			}
		}
	}

    void UpdateToLuaParams(LuaParams lparams)
    {
		if (airMode)
		{
			// Air-mode instances ignore the passed parameters and use the air set.
			lparams = Game.Instance.tunnelSpritelparams_Air;
		}

		// A size of zero disables this object and empties the cache; a negative size keeps it
		// active but leaves the scale unchanged.
		if (lparams.size == 0)
		{
			this.gameObject.SetActive(false);
            spriteCache.Clear();
            return;
		}

		if (!string.IsNullOrEmpty(lparams.texPath))
		{
			LoadTexture(lparams);
		}

        if (lparams.shader != null)
        {
            this.renderer.material.shader = lparams.shader;
        }

        if (lparams.size > 0)
        {
            spriteScale.x = lparams.size;
            spriteScale.y = lparams.size;
        }

        // Recomputing only for a positive fraction that differs avoids a rebuild when the same
        // design is applied again.
        if (lparams.percentRinged > 0 && lparams.percentRinged != this.percentRingsHaveTunnel)
        {
            this.percentRingsHaveTunnel = lparams.percentRinged;

            // Need to update our intensity threshold
            rings = Highway.Instance.rings;
			// The threshold is the intensity at that fraction of the intensity-sorted ring list,
			// e.g. 0.2 of 1000 indices selects entry 200. A fraction of 1 selects the last entry.
			int index = Highway.Instance.ringIndicesByIntensity[Mathf.Min((int)(Highway.Instance.ringIndicesByIntensity.Length * this.percentRingsHaveTunnel), Highway.Instance.ringIndicesByIntensity.Length - 1)];
            this.intensityThreshold = rings[index].intensity;

			// Rebuild right now.
			ReBuild(SongSync.Playhead.iCurrentRing);
        }

		// Shadow flags and layer are applied on every update, whatever else changed.
		renderer.castShadows = lparams.castShadows;
		this.renderer.receiveShadows = lparams.receiveShadows;

		gameObject.layer = lparams.renderLayer;
    }

    void OnEnable()
    {
        Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
        Messenger.AddListener("GameplayStart", OnGameplayStart);
        Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger<LuaParams>.AddListener("UpdateRingsLua", OnUpdateRingsLua);
    }

    void OnDisable()
    {
        Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
        Messenger.RemoveListener("GameplayStart", OnGameplayStart);
        Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger<LuaParams>.RemoveListener("UpdateRingsLua", OnUpdateRingsLua);
        CancelInvoke();
    }

    void OnHighwayBuilt_LateOne(TrackServer.Node[] rings)
    {
        this.rings = rings;
		
		// Same threshold lookup as in UpdateToLuaParams, using the fraction current when the
		// highway is built.
		int index = Highway.Instance.ringIndicesByIntensity[Mathf.Min((int)(Highway.Instance.ringIndicesByIntensity.Length * this.percentRingsHaveTunnel), Highway.Instance.ringIndicesByIntensity.Length - 1)];
        this.intensityThreshold = rings[index].intensity;
    }

    void OnGameplayStart()
    {
        if (Game.Instance.mode == Game.Modes.Visualizer)
        {
            tiltScaler = tiltScalerVisualizer;
        }

		LoadTexture(airMode ? Game.Instance.tunnelSpritelparams_Air : Game.Instance.tunnelSpritelparams);

        // Cancelling first keeps a repeated GameplayStart from stacking timers; the first rebuild
        // runs immediately, then every updateCheckInterval_Seconds.
        CancelInvoke();
        InvokeRepeating("TimedUpdate", 0.0f, updateCheckInterval_Seconds);
    }

    void TimedUpdate()
    {
		// With air rings shown, air-mode sprites are rebuilt only while airborne; every other case
		// rebuilds each tick, and ReBuild draws nothing in air mode when air rings are hidden.
		if (airMode && !Game.Instance.tunnelSpritelparams.hideAirRings)
        {
			if (surfer.isJumping)
            {
                ReBuild(SongSync.Playhead.iCurrentRing);
            }
        }
        else
        {
            ReBuild(SongSync.Playhead.iCurrentRing);
        }
    }

    void OnPlayerJumped(float airSeconds)
    {
		if (airMode && !Game.Instance.tunnelSpritelparams.hideAirRings)
        {
            // The sideways strafe offset restarts at zero for each jump.
            airStrafe = 0;
            ReBuild(SongSync.Playhead.iCurrentRing);
        }
    }

    void ReBuild(int startRing)
    {
        bool renderingFloating = false;

		float[] jumpHeights = null;
		int jumpFirstRing = -1;
		int landingRing = -1;

		// Jump data is fetched only while airborne; otherwise landingRing stays -1, which keeps
		// the arc branch below away from the null heights.
		if (airMode && surfer.isJumping && !Game.Instance.tunnelSpritelparams.hideAirRings)
        {
			jumpHeights = this.surfer.GetJumpHeights();
			jumpFirstRing = this.surfer.GetJumpFirstRing();

			if (startRing < jumpFirstRing)
			{
				startRing = jumpFirstRing; // Don't render sprites in start or air region and land on player.
			}

			landingRing = surfer.landingRing;
        }

		if (!airMode || !Game.Instance.tunnelSpritelparams.hideAirRings)
		{
	        Vector3 pos = new Vector3(0, 0, 0);
	        Vector3 strafeOffset = new Vector3(0, 0, 0);
	
	        int renderCount = 0;
	
	        // First, select the rings you want to render between
	        int nextRenderRingCount = 0;
			int previousRenderRingIndex = 0;
	        // -999 lets the first qualifying ring pass the spacing test.
	        int lastIndexSelected = -999;
	        for (int i = startRing; i < rings.Length; i++)
	        {
                // Picks rings at or above the threshold whose index is at least ringSkip+1 past
                // the last pick, e.g. ringSkip 2 with qualifying rings 10, 11, 12 and 13 selects
                // 10 and 13.
                if (rings[i].intensity >= intensityThreshold && i > lastIndexSelected + ringSkip)
	            {
	                lastIndexSelected = i;
	                previousRenderRingIndex = i;
	                renderRings[nextRenderRingCount++] = i;
	
	                renderCount++;
	                if (renderCount >= maxCount)
	                {
	                    break;
	                }
	            }
	        }

	        // For whatever I hit, start rendering by working backwards... thats how our sprite cache mesh is built.
	        renderCount = 0;
	        for (int r = nextRenderRingCount-1; r >= 0; r--)
	        {
	            int i = renderRings[r];
	
	            // Yaw comes from rotVector.x about world up, and pitch from rotVector.y scaled by
	            // tiltScaler about the right axis; the offset is rotated by both.
	            Quaternion degLeftRighto = Quaternion.AngleAxis(rings[i].rotVector.x, Vector3.up);
	            Quaternion degUpDowno = Quaternion.AngleAxis(rings[i].rotVector.y * tiltScaler, Vector3.right);
	
	            Quaternion qPureViz = (degLeftRighto * degUpDowno);
	
	            pos.x = rings[i].pos.x;
	            pos.y = rings[i].pos.y;
	            pos.z = rings[i].pos.z;
	            renderingFloating = false;
	
	            // Apply offset
	            pos += qPureViz * offset;
	
	            // If in air mode, then we should render rings on the ARC until landing ring
	            if (airMode && i < landingRing)
	            {
					// Index into the jump height curve, counted from the ring where the jump
					// began; rings outside the curve stay on the track and are skipped in air
					// mode.
					int jumpIndex = i - jumpFirstRing;
		            if (jumpIndex >=0 && jumpIndex < jumpHeights.Length)
					{
			            pos.y = jumpHeights[jumpIndex];
		
			            strafeOffset.x = airStrafe;
			            strafeOffset.y = 0;
			            strafeOffset.z = 0;
			            // Strafe is sideways relative to the ring's yaw only, ignoring pitch.
			            strafeOffset = degLeftRighto * strafeOffset;
		
			            pos += strafeOffset;
			
			
			            renderingFloating = true;
					}
	            }
	
	            // Ground mode adds every chosen ring; air mode adds only rings placed on the arc.
	            if (!airMode || (airMode && renderingFloating))
	            {
	                spriteCache.AddOne(pos, qPureViz, renderingFloating ? spriteScaleAirborne : spriteScale, (useWhiteForVertexColors ? Color.white : rings[i].color));
	
	                renderCount++;
	                if (renderCount >= maxCount)
	                {
	                    break;
	                }
	            }
	
	            if (i < (startRing - 50))
	            {
	                break;
	            }
	        }
	
	        // When nothing was added, Bake is not called.
	        if (renderCount > 0)
	        {
	            spriteCache.Bake();
	        }
		}
    }
}
