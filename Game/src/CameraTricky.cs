/*
 * This drives a surfer-following camera whose whole per-frame update is
 * ManualLateUpdateCalledFromBoatCS, called from Boat's LateUpdate. It blends between a
 * first-person pose and a near third-person pose by thirdPersonBias, which eases over time, and in
 * third person it also blends toward a far pose by a slope-based bias. A third blend,
 * externalCamBias, moves from a stationary intro view to the normal view and announces when the
 * fly-in is complete. The camera also moves and rotates its AttachToHighway_NoRotation parent, and
 * it copies its final transform to two UniskyCamera objects. Awake leaves it disabled, and
 * OnGameplayStart enables it or destroys the whole tree.
 */
using UnityEngine;

public class CameraTricky : MonoBehaviour 
{
	private AttachToHighway_NoRotation highwayParent;
	
	public Surfer surfer;
	public SurferTricks surferTricks;
	public int followedPlayerNum = 0;
	public GameObject root;
	public Camera[] cameras;
	
	[HideInInspector]
	public float biasSmooth = 0;
	private float camBias = 0;
	private float wideStrafe = 0;
	private float wideRoll = 0;
	private float wideHeightBoost = 0;
	private bool bTricky = false;
	private bool isElite = false;
	private bool bMulti = false;
	private Vector3 freeLookAngles = new Vector3(0, 0, 0);
	
	public float closeHeight = -0.7f;
	public float farHeight = 3.0f;
	public float closeZ = -2.0f;
	public float farZ = -6.0f;
	public float farExtraTilt = 33.0f;
	public float closePanScaler = -4.0f;
	public float farPanScaler = -5.0f;
	private bool finishedIntoFlyin = false;
	
	public float closeExtraTilt = 0.0f;
	
	public bool forceCamBias = false;
	public bool forcedCamBiasIsClose = false;
	
	public bool useDebugPositionAndRotation = false;
	public Vector3 debugLocalPosition = new Vector3(0, 0, 0);
	public Vector3 debugLocalRotation = new Vector3(0, 0, 0);
	public Vector3 extremeDistantPosition = new Vector3(0, 0, 0);
	public Vector3 extremeDistantRotation = new Vector3(0, 0, 0);
	
	public float wideStrafeAmount = 0.35f;
	public float wideStrafeDistJump = 9.0f;
	public bool useWideStrafeCam = false;
	public bool useThirdPersonForJumps = false;
	
	/// <summary>
	/// Values above 9999 mean no lean has been captured for the current jump yet.
	/// </summary>
	private float jumpLean = 99999.0f;
	
	private bool lastFrame_wasJumping = false;
	
	private float extraFreelookPan = 0.0f;
	private float extraFreelookTilt = 0.0f;
	public float sideExtraPan = 30.0f;
	public float sideExtraPanSpeed = 3.0f;
	private float jumpSnapHeightOffset = 0.0f;
	
	public Transform armTransform;
	private bool bExtremeSteep = false;
	private bool hasRolled = false;
	private float armZ;
	private float originalArmZ;
	
	public MeshRenderer[] egoArmRenderers;
	
	public float externalCamTransitionSpeed = 2.0f;
	private float firstExternalTransitionTimer = 0.0f;
	
	private float externalCamBias = 1.0f;
	private float desiredExternalCamBias = 1.0f;
	
	private bool prevIsCamExternal = false;
	private bool cameraIsExternal = true;
	
	private float prev_DesiredThirdPersonBias = 1.0f;
	
	private string rstickH = "joy_h";
	private string rstickV = "joy_v";
	
	public UniskyCamera uniCam1, uniCam2;
	
	private bool dynamicFOV = false;
	
	public RenderTexture visualizerModeRenderTexture;
	
	/// <summary>
	/// This hides Component.transform and is filled in Awake.
	/// </summary>
	private Transform transform;
	
	private float wideStrafeSnapSpeed = 1.0f;
	
	private float songLength = 0.0f;
	
	
	public Vector3 trickPosOffset = new Vector3(0f, 0f, 0f);
	public Vector3 trickRotOffset = new Vector3(0f, 0f, 0f);
	public float trickOffsetTransitionSpeed = 2.0f;
	
	private bool preferFirstPersonOnGround = true;
	/// <summary>
	/// The large start value keeps the short third-person window after a landing closed until a
	/// landing actually happens.
	/// </summary>
	private float timeSinceLastLanding = 999999.0f;
	
	
	private float camStateUpdateTicker = 0.0f;
	
	private float currentCamBias = 1.0f;
	private float thirdPersonBias = 1.0f;
	
	
	public LegMover legMover;
	
	
	private float secondsZoomOutToThird = 1.0f;
	private float secondsZoomInToFirst = 1.0f;
	/// <summary>
	/// This is the 0–1 progress of the current first/third zoom, and it is clamped after each step.
	/// </summary>
	private float secondsZoomFirstThird_Ticker = 1.0f;
	private bool prevShownPerspectiveIsThird = true;
	private float viewerY = 0.0f;
	
	void Awake()
	{
		// Message listeners are added here and removed only in OnDestroy, so they keep receiving
		// messages while the component is disabled.
		enabled = false;
		
		transform = gameObject.transform;
		
		freeLookAngles = new Vector3(0f, 0f, 0f);
		
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		Messenger.AddListener("GameplayEnd", OnGameplayEnd);
		Messenger<bool>.AddListener("CameraIsNowExternal", OnCameraIsNowExternal);
		Messenger<bool>.AddListener("UpdateDynamicFOV", OnUpdateDynamicFOV);
		
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger<int, float>.AddListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
	}
	
	void Start()
	{
		Game.Instance.SetIsCameraExternal( cameraIsExternal );
		
		EnableEgoArmRenders(false);
		
		desiredExternalCamBias = 1.0f;
		
		if ( Game.Instance.visMode != Game.VisualizerModes.Breaker )
		{
			// The stationary intro eye starts 33 units back in every visualizer mode except
			// Breaker, and it is reset to 0 once the fly-in ends.
			debugLocalPosition.z = -33.0f;
		}
		
		if ( CharacterManager.Instance.sideScroller )
		{
			trickPosOffset.x = 640f;
			trickRotOffset.y = -77f;
		}
	}
	
	private void OnDestroy()
	{
	    Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger.RemoveListener("GameplayEnd", OnGameplayEnd);
		Messenger<bool>.RemoveListener("CameraIsNowExternal", OnCameraIsNowExternal);
		Messenger<bool>.RemoveListener("UpdateDynamicFOV", OnUpdateDynamicFOV);
		
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger<int, float>.RemoveListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
	}
	
	void OnPlayerJumped(float airTime)
	{
	}
	
	private void OnPlayerLanded(float airTime)
	{
		// Resetting the timer keeps third person preferred for 0.2 seconds after any landing. Each
		// landing after more than 2 seconds of air adds another -2 to the height dip, which then
		// decays in the update.
		timeSinceLastLanding = 0.0f;
		
		if ( airTime > 2 )
		{
			jumpSnapHeightOffset += -2.0f;
		}
	}
	
	private void OnPlayerLandedFromDistance(int i, float f)
	{
		// Only the air time is used, and crash landings pass 0, so they never add a dip.
		OnPlayerLanded(f);	
	}
	
	private void OnPlayerCrashLanded()
	{
		OnPlayerLanded(0f);
	}
	
	public bool GetIsFirstPerson()
	{
		return !cameraIsExternal;
	}
	
	private void OnUpdateDynamicFOV(bool fov)
	{
		dynamicFOV = fov;
	}
	
	private void EnableEgoArmRenders(bool bEnable)
	{
		// The ego arms and legs stay hidden until the intro fly-in has finished, whatever the
		// caller asks for.
		if ( !finishedIntoFlyin )
		{
			bEnable = false;
		}
		
		for( int i = 0; i < egoArmRenderers.Length; i++ )
		{
			egoArmRenderers[i].enabled = bEnable;			
		}
		
		legMover.ShowLegs(bEnable);
	}
	
	private void OnCameraIsNowExternal(bool cameraIsExternalNew)
	{
		// A head_cam skin forces the internal view and a third skin forces the external view. Arms
		// and legs are toggled only for skins other than third.
		if ( SkinManager.camType == SkinManager.CAMTYPE.head_cam )
		{
			cameraIsExternalNew = false;
		}
		
		if ( SkinManager.camType == SkinManager.CAMTYPE.third )
		{
			cameraIsExternalNew = true;	
		}
		
		if ( SkinManager.camType != SkinManager.CAMTYPE.third ) 
		{
			if ( cameraIsExternalNew )
			{
				EnableEgoArmRenders(false);
			}
			else
			{
				EnableEgoArmRenders(true);
			}
		}
		
		cameraIsExternal = cameraIsExternalNew;
	}
	
	private void DisableThisTree()
	{
		Destroy(root);
	}
	
	private void OnGameplayStart()
	{
		songLength = Music.Instance.GetCurrentSong().DurationSeconds;
		
		rstickH = Game.Instance.GetRStickH();
		rstickV = Game.Instance.GetRStickV();
		
		
		originalArmZ = armTransform.localPosition.z;
		
		bExtremeSteep = true;
		
		bTricky = ( Game.Instance.mode == Game.Modes.Tricky || Game.Instance.mode == Game.Modes.Visualizer );
		bMulti = ( Game.Instance.playerCount > 1 );
		isElite = ( Game.Instance.GetLeague() == Game.Leagues.Elite );
		
		// In multiplayer, player 1 gets the left half of the screen and player 2 the right half; a
		// single player gets the full screen.
		if ( bMulti )
		{
			for ( int i = 0; i < cameras.Length; i++ )
			{
				if ( followedPlayerNum == 1 )
				{
					if ( cameras[i] != null )
					{
						cameras[i].rect = new Rect(0.0f, 0.0f, 0.5f, 1.0f);
					}
				}
				else if ( followedPlayerNum == 2 )
				{
					if ( cameras[i] != null )
					{
						cameras[i].rect = new Rect(0.5f, 0.0f, 0.5f, 1.0f);
					}
				}
			}
		}
		else
		{
			for ( int i = 0; i < cameras.Length; i++ )
			{
				if ( cameras[i] != null )
				{
					cameras[i].rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				}
			}
		}
		
		// Only the camera that follows player 1, or any camera in multiplayer, stays active; any
		// other camera has its root destroyed.
		if ( followedPlayerNum == 1 || bMulti )
		{
			enabled = true;
		}
		else
		{
			DisableThisTree();
		}
		
		highwayParent = transform.parent.gameObject.GetComponent<AttachToHighway_NoRotation>();
		
		
		SetSnapSpeedToFast();
		
		foreach ( Camera c in cameras )
		{
			if ( Game.Instance.renderGameCamerasToTexture )
			{
				c.targetTexture = visualizerModeRenderTexture;
			}
			else
			{
				c.targetTexture = null;
			}
		}
	}
	
	private void SetSnapSpeedToSlow()
	{
		wideStrafeSnapSpeed = 4.0f;
	}
	
	private void SetSnapSpeedToFast()
	{
		wideStrafeSnapSpeed = 9.0f;
	}
	
	private void OnGameplayEnd()
	{
		enabled = false;	
	}
	
	private void GetFreeLookAngles()
	{
	}
	
	public float GetCamBias()
	{
		return camBias;
	}
	
	public float GetCurrentCamBias()
	{
		return currentCamBias;
	}
	
	public void ManualLateUpdateCalledFromBoatCS()
	{
		// The scroll wheel sets the ground view only while the surfer is on the ground: up picks
		// first person and down picks third.
		if ( !surfer.isJumping )
		{
			float scroll = Input.GetAxis("Mouse ScrollWheel");
			
			if ( scroll > 0.0f ) 
			{
				preferFirstPersonOnGround = true;
			}
			else if ( scroll < 0.0f )
			{
				preferFirstPersonOnGround = false;
			}
		}
		
		// Third person is preferred for any of these: the ground choice, a third skin, a crash, an
		// active trick, charging when pushing is off, a jump, or the 0.2 seconds after a landing.
		bool prefer3p = !preferFirstPersonOnGround || SkinManager.camType == SkinManager.CAMTYPE.third || surfer.isCrashed || surferTricks.trickID > 0 || 
			( surferTricks.GetIsTrickCharging() && !CharacterManager.Instance.canPush ) ||
			surfer.isJumping || timeSinceLastLanding < 0.2f;
		
		if ( SkinManager.camType == SkinManager.CAMTYPE.head_cam )
		{
			prefer3p = false;
		}
		
		// Until the fly-in finishes, third person wins over even the head_cam override above.
		if ( !finishedIntoFlyin )
		{
			prefer3p = true;
		}
		
		timeSinceLastLanding += Time.deltaTime;
			
		
		bool showThirdPerson = true;
		float desiredThirdPersonBias = prefer3p ? 1.0f : 0.0f;
		
		
		if ( desiredThirdPersonBias != prev_DesiredThirdPersonBias )
		{
			// When the target flips, progress becomes 1 minus its old value, so the new ease
			// starts from a matching point instead of restarting. For example, 0.3 of the way
			// toward third becomes 0.7 toward first.
			secondsZoomFirstThird_Ticker = 1.0f - secondsZoomFirstThird_Ticker;
		}
		
		if ( desiredThirdPersonBias > 0.5f )
		{	
			thirdPersonBias = EZAnimation.expOut(secondsZoomFirstThird_Ticker, 0.0f, 1.0f, secondsZoomOutToThird);
			
			// The bias snaps to the exact end value near either end, so showThirdPerson can turn
			// false and the blends reach their end poses.
			if ( thirdPersonBias > 0.95f )
				thirdPersonBias = 1.0f;
		}
		else
		{
			thirdPersonBias = EZAnimation.expIn(secondsZoomFirstThird_Ticker, 1.0f, -1.0f, secondsZoomInToFirst);
			
			if ( thirdPersonBias < 0.05f )
				thirdPersonBias = 0.0f;
		}
		
		if ( thirdPersonBias > 0.0f )
		{
			showThirdPerson = true;
		}
		else
		{
			showThirdPerson = false;
		}
		
		
		secondsZoomFirstThird_Ticker += Time.deltaTime;
		secondsZoomFirstThird_Ticker = Mathf.Clamp01(secondsZoomFirstThird_Ticker);
		prev_DesiredThirdPersonBias = desiredThirdPersonBias;
		
		if ( prevShownPerspectiveIsThird != showThirdPerson )
		{
			// We've switched perspectives this update frame.
			Game.Instance.SetIsCameraExternal( showThirdPerson );
		}
		
		prevShownPerspectiveIsThird = showThirdPerson;
		
		
		if ( highwayParent != null )
		{
			// The parent's ring offset goes from 0 in first person to -1 in full third person.
			highwayParent.ringOffset = -thirdPersonBias;
		}
		
		
		// For the first 3 seconds desiredExternalCamBias keeps the 1 set in Start, so the
		// stationary view holds. After that it is 0.
		if ( firstExternalTransitionTimer < 3.0f )
		{
			firstExternalTransitionTimer += Time.deltaTime;
			if ( firstExternalTransitionTimer >= 3.0f )
			{
				// transition out of stationary cam to normal
				desiredExternalCamBias = 0.0f;
			}
		}
		else
		{
			if ( Game.Instance.GetLeague() != Game.Leagues.Elite )
			{
				desiredExternalCamBias = 0.0f;
			}
		}
		
		
		float prevExternalCamBias = externalCamBias;
		// This eases toward the target by a fraction of the gap each frame: speed 2, dt 0.02 and a
		// bias of 1 heading to 0 give 0.96.
		externalCamBias = externalCamBias + Time.deltaTime * externalCamTransitionSpeed * (desiredExternalCamBias - externalCamBias);
		
		
		// Stationary cam transition OUT
		if ( prevExternalCamBias > 0.04f && externalCamBias <= 0.04f )
		{
			if ( !finishedIntoFlyin )
			{
				finishedIntoFlyin = true;
				
				Messenger.Broadcast("IntroFlyinComplete", MessengerMode.DONT_REQUIRE_LISTENER);
			}
			
			externalCamBias = 0.0f;
			
			debugLocalPosition.z = 0;
		}
		
		
		SongSync.HighwayPosition playhead = SongSync.Playhead;
		TrackServer.Node[] rings = Highway.Instance.rings;
		
		
		freeLookAngles.y = 0;
		freeLookAngles.x = 0;
		
		GetFreeLookAngles();
		
		float desiredBias = 0.0f;
		
		// The slope is averaged over the 10 rings before the current one and mapped onto the
		// highway's slope range. With a minimum of -10, a maximum of 30 and a slope of 10, the
		// bias is 0.5; slopes outside that range give values outside 0–1.
		float currentSlope = Highway.Instance.GetAverageTilt(playhead.iCurrentRing - 10, playhead.iCurrentRing);
		desiredBias = (currentSlope - Highway.Instance.minSlope) / (Highway.Instance.maxSlope - Highway.Instance.minSlope);
		
		
		if ( surfer.isJumping ) 
		{
			desiredBias = 0;
		}
		
		float changeRate = 22.0f;
		// At a rate of 22 per second and 60 frames per second, each frame closes about 37% of the
		// remaining gap.
		currentCamBias = currentCamBias + Time.deltaTime * changeRate * (desiredBias - currentCamBias);
		
		// A forced bias applies only when forceCamBias is set and the mode is not FreeRide in the
		// visualizer.
		if ( ( Game.Instance.mode == Game.Modes.Visualizer && Game.Instance.visMode == Game.VisualizerModes.FreeRide ) || !forceCamBias )
		{
			camBias = currentCamBias;
		}
		else
		{
			camBias = (forcedCamBiasIsClose) ? 1.0f : 0.0f;
		}
		
		float fovBias = currentCamBias;
		
		// This needs at least four cameras. Cameras 0, 1 and 3 span 70–120 degrees and camera 2
		// spans 80–95, so a bias of 0.5 gives 95 and 87.5.
		if ( dynamicFOV )
		{
			cameras[0].fieldOfView = 70.0f + 50.0f * fovBias;
			cameras[1].fieldOfView = 70.0f + 50.0f * fovBias;
			cameras[2].fieldOfView = 80.0f + 15.0f * fovBias;
			cameras[3].fieldOfView = 70.0f + 50.0f * fovBias;
		}
		else
		{
			cameras[0].fieldOfView = SkinManager.fov;
			cameras[1].fieldOfView = SkinManager.fov;
			cameras[2].fieldOfView = SkinManager.fov;
			cameras[3].fieldOfView = SkinManager.fov;
		}
		
		float desiredWideStrafe = 0;
		float desiredLean = surfer.GetDesiredLean();
		
		float leanDist = 9.0f;
		
		
		if ( surfer.isJumping )
		{
			// The lean is captured once at the start of each jump and reset to the marker when the
			// surfer is back on the ground.
			if ( jumpLean > 9999.0f )
			{
				jumpLean = surfer.GetLean();
			}
			
			int landRing = surfer.GetLandingRing();
			float landRingSeconds = rings[landRing].seconds;
			int currentRing = playhead.iCurrentRing;
			
			// The seconds until landing, taken from ring times; the wide jump view needs at least 1.
			float secondsToLand = landRingSeconds - rings[currentRing].seconds;
			
			
			if ( !useThirdPersonForJumps || secondsToLand < 1.0f )
			{
				desiredWideStrafe = 0.0f;
			}
			else
			{
				// The wide view swings to the side opposite the lean captured at take-off.
				desiredWideStrafe = jumpLean > 0.0f ? -wideStrafeDistJump : wideStrafeDistJump;
			}
		}
		else
		{
			jumpLean = 99999.0f;
			
			if ( useWideStrafeCam )
			{
				// With the defaults, a full lean of 1 gives 0.35 × 9 = 3.15.
				desiredWideStrafe = wideStrafeAmount * (desiredLean * leanDist);
			}
			else
			{ 
				desiredWideStrafe = 0;
			}
		}
		
		float snapSpeed = wideStrafeSnapSpeed;
		
		// During jumps the sideways move uses a fixed rate of 2 instead of the slow or fast snap
		// speed.
		if ( surfer.isJumping ) snapSpeed = 2.0f;
		
		wideStrafe += Time.deltaTime * snapSpeed * (desiredWideStrafe - wideStrafe);
		
		float desiredExtraPan = 0;
		float desiredExtraTilt = 0;
		
		float strafeClampTo = 2.5f;
		
		// Once the cosmetic strafe reaches ±2.5, the pan target becomes sideExtraPan on the side
		// opposite the strafe, and only when the surfer is not jumping and not charging a trick.
		if ( !surfer.isJumping && !surferTricks.GetIsTrickCharging() )
		{
			if ( surfer.strafeCosmetic >= strafeClampTo || surfer.strafeCosmetic <= - strafeClampTo )
			{
				if ( surfer.strafeCosmetic >= strafeClampTo )
				{
					desiredExtraPan = -sideExtraPan;
				}
				else if ( surfer.strafeCosmetic <= -strafeClampTo )
				{
					desiredExtraPan = sideExtraPan;
				}
			}
		}
		
		extraFreelookPan += Time.deltaTime * sideExtraPanSpeed * (desiredExtraPan - extraFreelookPan);
		freeLookAngles.y += extraFreelookPan;
		
		extraFreelookTilt += Time.deltaTime * 2.0f * (desiredExtraTilt - extraFreelookTilt);
		freeLookAngles.x += extraFreelookTilt;
		
		// did just land
		if ( lastFrame_wasJumping != surfer.isJumping )
		{
			if ( !surfer.isJumping )
			{
				// The arm is pushed forward on landing, and the block near the end slides it back
				// to its original z at 0.99 units per second.
				armZ = 0.9f;
			}
		}
		
		if ( jumpSnapHeightOffset != 0 )
		{
			// The dip decays by 2.1 times itself per second: -2 with dt 0.02 becomes -1.916.
			jumpSnapHeightOffset += (-jumpSnapHeightOffset * 2.1f * Time.deltaTime);
		}
		
		if ( highwayParent != null )
		{
			Vector3 hwPPos = highwayParent.transform.position;
			// The parent is raised by the surfer's jump height plus the landing dip.
			hwPPos.y += (jumpSnapHeightOffset + surfer.jumpHeight);
			highwayParent.transform.position = hwPPos;
		}
		
		
		float cp = 0.0f;
		
		Vector3 firstPerson1p = new Vector3(SkinManager.firstPersonPos.x + SkinManager.firstStrafeFactor * surfer.strafeCosmetic, 
			SkinManager.firstPersonPos.y + cp, SkinManager.firstPersonPos.z);
		Vector3 thirdPersonNear1p = new Vector3(SkinManager.ThirdPersonNearPos.x + SkinManager.thirdPersonNearStrafeFactor  * surfer.strafeCosmetic, 
			SkinManager.ThirdPersonNearPos.y, SkinManager.ThirdPersonNearPos.z);
		// The first-person and near third-person positions shift sideways with the cosmetic
		// strafe, scaled by SkinManager factors, and thirdPersonBias blends between them.
		Vector3 localPos = Vector3.Lerp(firstPerson1p, thirdPersonNear1p, thirdPersonBias);
		
		Vector3 firstPersonRot1p = SkinManager.firstPersonRot;
		Vector3 thirdPersonNearRot1p = SkinManager.ThirdPersonNearRot;
		Vector3 localRot = Vector3.Lerp(firstPersonRot1p, thirdPersonNearRot1p, thirdPersonBias);
		
		Vector3 thirdPersonFar1p = new Vector3(SkinManager.ThirdPersonFarPos.x + SkinManager.thirdPersonFarStrafeFactor  * surfer.strafeCosmetic, 
			SkinManager.ThirdPersonFarPos.y, SkinManager.ThirdPersonFarPos.z);
		Vector3 thirdPersonFarRot1p = SkinManager.ThirdPersonFarRot;
		
		
		if ( Game.Instance.mode == Game.Modes.Visualizer && Game.Instance.visMode == Game.VisualizerModes.FreeRide )
		{
			thirdPersonFar1p = new Vector3(0.0f, 55.224f, -18.0f);
			localPos = new Vector3(0.0f, 14.43f, -3.626f);
		}
		
		
		Vector3 stationaryEyePos;
		Vector3 desiredBiasedPos;
		Quaternion stationaryEyeRot;
		Quaternion desiredBiasedRot;
		
		
		Vector3 eyeBase = debugLocalPosition;
		// The stationary eye moves along x by 1.5 times the jump height and rises by the jump
		// height.
		eyeBase.x += surfer.jumpHeight * 1.5f;
		
		stationaryEyePos = eyeBase + new Vector3(0.0f, surfer.jumpHeight, 0.0f);
		stationaryEyeRot = Quaternion.Euler(debugLocalRotation);
		Quaternion extremeRot = Quaternion.Euler(extremeDistantRotation);
		
		
		// This is a low-pass copy of camBias, smoothed at SkinManager.smoothBiasSpeed.
		biasSmooth = biasSmooth + (camBias - biasSmooth) * Time.deltaTime * SkinManager.smoothBiasSpeed;
		
		
		// A mod-forced camera comes first. In third person, biasSmooth blends from the far pose
		// (0) to the local pose (1); otherwise the local pose is used as it is.
		if ( SkinManager.useModForcedCamera )
		{
			desiredBiasedPos = SkinManager.modForcedPos;
		}
		else if ( prefer3p )
		{
			desiredBiasedPos = Vector3.Lerp(thirdPersonFar1p, localPos, biasSmooth);
		}
		else
		{
			desiredBiasedPos = localPos;
		}
		
		
		// roll
		if ( !surfer.isJumping )
		{
			freeLookAngles.z = 0.0f;
			hasRolled = false;
		}
		else if ( !hasRolled )
		{
			// Roll rises at 200 degrees per second to 55 (about 0.275 seconds), then falls back to
			// 0 at the same rate, once per jump.
			freeLookAngles.z += Time.deltaTime * 200f;
			if ( freeLookAngles.z >= 55f ) 
			{ 
				freeLookAngles.z = 55f;
				hasRolled = true;
			}
		}
		else
		{
			if ( freeLookAngles.z > 0f )
			{
				freeLookAngles.z -= Time.deltaTime * 200f;
				if ( freeLookAngles.z < 0f ) 
				{ 
					freeLookAngles.z = 0f;
				}
			}
		}
		
		
		if ( Game.Instance.mode == Game.Modes.Visualizer && Game.Instance.visMode == Game.VisualizerModes.Breaker )
		{
			// In Breaker visualizer mode this selects the extreme distant end of the placement
			// blend below.
			externalCamBias = 1.0f;
		}
		
		
		// Angles are averaged from 7 rings behind to 11 ahead. A side scroller drops both
		// components, and cameraIgnoreSlope drops only y.
		Vector3 tilt = Highway.Instance.GetAverageAngles(playhead.iCurrentRing - 7, playhead.iCurrentRing + 11);
		
		if ( CharacterManager.Instance.sideScroller )
		{
			tilt.x = 0.0f;
			tilt.y = 0.0f;
		}
		
		if ( CharacterManager.Instance.cameraIgnoreSlope )
		{
			tilt.y = 0.0f;
		}
		
		
		float sz = CharacterManager.Instance.camStaticZone;
		
		// The camera keeps its height until the parent moves more than sz away from it. With sz 2
		// and viewerY 10, a parent at 11 leaves viewerY at 10 (local y -1); a parent at 13 moves
		// viewerY to 11 (local y -2).
		if ( sz > 0f )
		{
			float ph = highwayParent.transform.position.y;
			
			if ( ph > viewerY ) // going up a slope
			{
				viewerY = Mathf.Max(viewerY, ph - sz);
			}
			else				// going down a slope
			{
				viewerY = Mathf.Min(viewerY, ph + sz);				
			}
			
			
			float tmpY = viewerY - ph;
			
			desiredBiasedPos = new Vector3(desiredBiasedPos.x, tmpY, desiredBiasedPos.z);
			stationaryEyePos = new Vector3(stationaryEyePos.x, tmpY, stationaryEyePos.z);
		}
		
		
		if ( SkinManager.useModForcedCamera )
		{
			desiredBiasedRot = Quaternion.Euler(SkinManager.modForcedRot);
		}
		else if ( prefer3p )
		{
			desiredBiasedRot = Quaternion.Euler(Vector3.Lerp(thirdPersonFarRot1p, localRot, biasSmooth));
		}
		else
		{
			desiredBiasedRot = Quaternion.Euler(localRot);
		}
		
		
		// A bias of 0 to 0.5 blends from the normal pose to the stationary eye, and 0.5 to 1
		// blends from there to the extreme distant pose; for example, 0.75 lands halfway between
		// the stationary and extreme poses.
		if ( externalCamBias == 0 )
		{
			transform.localPosition = desiredBiasedPos;
			transform.localRotation = desiredBiasedRot;
		}
		else if ( externalCamBias < 0.5 )
		{
			transform.localPosition = Vector3.Lerp(desiredBiasedPos, stationaryEyePos, externalCamBias * 2.0f);
			transform.localRotation = Quaternion.Lerp(desiredBiasedRot, stationaryEyeRot, externalCamBias * 2.0f);
		}
		else
		{
			transform.localPosition = Vector3.Lerp(stationaryEyePos, extremeDistantPosition, (externalCamBias - 0.5f) * 2.0f);
			transform.localRotation = Quaternion.Lerp(stationaryEyeRot, extremeRot, (externalCamBias - 0.5f) * 2.0f);
		}
		
		
		if ( highwayParent != null )
		{
			Quaternion desiredRot = highwayParent.transform.rotation;
			
			if ( Game.Instance.visMode == Game.VisualizerModes.Breaker )
			{
				externalCamBias = 0.0f;
			}
			
			// At a bias of 0 the parent takes the averaged highway angles fully (pitch from
			// tilt.y, yaw from tilt.x). Higher values keep more of its current rotation.
			highwayParent.transform.rotation = 
				Quaternion.Lerp(Quaternion.Euler(tilt.y, tilt.x, 0.0f), desiredRot, externalCamBias);
			
			
			if ( CharacterManager.Instance.cameraHeightTrackingRatio != 1.0f )
			{
				Vector3 camPos = highwayParent.transform.position;
				// For example, a ratio of 0.5 with the parent at height 40 gives 20.
				camPos.y = camPos.y * CharacterManager.Instance.cameraHeightTrackingRatio;
				highwayParent.transform.position = camPos;
			}
		}
		
		
		lastFrame_wasJumping = surfer.isJumping;
		
		
		if ( armZ > originalArmZ )
		{	
			armZ -= Time.deltaTime * 0.99f;
			
			if ( armZ < originalArmZ )
			{
				armZ = originalArmZ;
			}
			
			armTransform.localPosition = 
				new Vector3(
					armTransform.localPosition.x, 
					armTransform.localPosition.y, 
					armZ);
		}
		
		
		// The sky cameras are copied last so they match this frame's final camera pose.
		uniCam1.CopyTransform( transform );
		uniCam2.CopyTransform( transform );
	}
}
