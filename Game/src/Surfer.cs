/*
 * Moves a surfer sideways (strafe) and vertically along a highway made of rings, and sets its
 * orientation, using stick or mouse input and switching control method on the fly.
 * Update_PostAttachToHighway is the per-frame entry point. It picks the control method and strafe
 * limits, turns input into desiredLean, starts a jump when strafe crosses the wake trigger width,
 * and follows a precomputed jump height path, the ground height or a quick-flip arc. It then
 * writes local rotation, local x and the highway parent's y. DoJump chooses a take-off ring and
 * fills jumpHeights and landingRing, LandFromJump ends the jump as a clean or crash landing, and
 * FixedUpdate applies gravity to the two vertical velocities. OnGameplayStart must run and cache
 * the rings before the per-frame update goes past its strafe-limit step.
 */
using System;
using UnityEngine;


/// <summary>
/// Start fetches this component, and the per-frame update queries its trick-charging state every
/// frame.
/// </summary>
[RequireComponent(typeof(SurferTricks))]
public class Surfer : MonoBehaviour, IAttachToHighwayPostUpdater
{
    /// <summary>
    /// Sideways offset, clamped each frame to ±maxStrafe; it reaches the transform through
    /// strafeCosmetic.
    /// </summary>
    public float strafe = 0;
    /// <summary>
    /// Value actually written to localPosition.x: a copy of strafe under mouse control, otherwise
    /// easing toward strafe at cosmeticStrafeSpeed per second.
    /// </summary>
    [HideInInspector] public float strafeCosmetic;
    public float maxStrafeSpeed = 40.0f;
    public float cosmeticStrafeSpeed = 1.0f;
    public float maxStrafe = 15.0f;
    public float maxStrafeJump = 9f;
    /// <summary>
    /// Limits used under mouse control; the per-frame update applies maxStrafeMouseJump while
    /// jumping or charging a trick.
    /// </summary>
    public float maxStrafeMouse = 2.2f;
    public float maxStrafeMouseJump = 2.2f;
    public Boat myBoat;
    [HideInInspector] public bool isJumping = false;
    [HideInInspector] public bool isJumpForced = false;
    public WakeWaves boatWake;
    public WakeWaves myWake;
    public FlightPlan flightPlan;
    /// <summary>
    /// -1 means no trick; LandFromJump resets it to -1.
    /// </summary>
    public int trickID = -1;
    [HideInInspector] public float forcedJumpCounter = 0f;
    public float forcedJumpDuration = 2.5f;
    [HideInInspector] public float jumpHeight = 0.0f;
	public bool useAutoCenter;
	public PuzzleRenderer puzzleRenderer;
	public bool useLaneSmartSnapping = true;
    public int playerNum = 0;
	/// <summary>
	/// Ring where the current jump path ends: jumpFirstRing + jumpDistance.
	/// </summary>
	[HideInInspector] public int landingRing = 0;
	public TrafficManager trafficManager;
	public float quickFlipDuration;

    [HideInInspector] public float flipAngle;
    [HideInInspector] public float spinAngle;
    [HideInInspector] public float rollAngle;
    [HideInInspector] public float wingedRollAngle;
	
	/// <summary>
	/// Copies the inspector strafe limits into the nonMouse fields before Start or a control switch
	/// can replace maxStrafe with mouse values, so switching back to gamepad restores them.
	/// </summary>
	void Awake() {
		transform = gameObject.transform;
		jumpRot = new Quaternion();
		nonMouseMaxStrafe = maxStrafe;
		nonMouseMaxStrafeJump = maxStrafeJump;
	}
	
	/// <summary>
	/// Handler for the "ControlMethodChanged" message; the per-frame update recomputes maxStrafe
	/// anyway once it runs.
	/// </summary>
	public void OnControlMethodChanged(bool isMouse) {
		if (isMouse) {
			maxStrafe = maxStrafeMouse;
			maxStrafeJump = maxStrafeMouseJump;
		} else {
			maxStrafe = nonMouseMaxStrafe;
			maxStrafeJump = nonMouseMaxStrafeJump;
		}
	}
	
	public GameObject root;
    public SurferCharacter surferCharacter;
    // Use this for initialization
    void Start() {
        // Input axis names are fetched once here and later passed to Input.GetAxis and GetAxisRaw.
        Horizontal = Game.Instance.GetLStickH();
        Horizontal2 = Game.Instance.GetRStickH();

		bool isMouse = Game.Instance.GetIsMouseControl();
		if (isMouse) {
			maxStrafe = maxStrafeMouse;
			maxStrafeJump = maxStrafeMouseJump;
		}
		
        // Requires a parent transform and an assigned puzzleRenderer; either missing throws here.
        parentGO = transform.parent.gameObject;
		laneSpacing = puzzleRenderer.laneSpacing;
        mode = Game.Instance.mode;

		surferTricks = gameObject.GetComponent<SurferTricks>();
		if (surferTricks == null) {
			Debug.LogError("Surfer: cannot find SurferTricks");
		}

        // bMulti and isMulti carry the same test; only isMulti drives the per-player side lock in
        // the update.
        bMulti = false;
        if (Game.Instance.playerCount > 1) {
            bMulti = true;
        }
		
		isCasual = Game.Instance.GetLeague() == Game.Leagues.Casual;
		useRamps = CharacterManager.Instance.useRamps;
		isElite = Game.Instance.GetLeague() == Game.Leagues.Elite;
		isMulti = Game.Instance.playerCount > 1;
    }
    public bool isCrashed { get { return bCrashed; } }


    void OnEnable()
    {
        bMulti = false;
        if (Game.Instance.playerCount > 1)
        {
            bMulti = true;
        }
        // Each listener added here has a matching RemoveListener in OnDisable, so a disabled
        // surfer stops reacting to these messages.
        Messenger<int, int, Vector3>.AddListener("TrafficCollected", OnTrafficCollected);
        Messenger.AddListener("GameplayStart", OnGameplayStart);
		
		Messenger<bool>.AddListener("ControlMethodChanged", OnControlMethodChanged);

		Messenger<bool>.AddListener("SetSurferAutoCentering", OnSetSurferAutoCentering);
		Messenger<float>.AddListener("SetSurferMaxStrafe", OnSetSurferMaxStrafe);
		Messenger<bool>.AddListener("SetUseSnowboardPhysics", OnSetUseSnowboardPhysics);

    }

    void OnDisable()
    {
        Messenger<int, int, Vector3>.RemoveListener("TrafficCollected", OnTrafficCollected);
        Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger<bool>.RemoveListener("ControlMethodChanged", OnControlMethodChanged);
		Messenger<bool>.RemoveListener("SetSurferAutoCentering", OnSetSurferAutoCentering);
		Messenger<float>.RemoveListener("SetSurferMaxStrafe", OnSetSurferMaxStrafe);
		Messenger<bool>.RemoveListener("SetUseSnowboardPhysics", OnSetUseSnowboardPhysics);
    }

	private void OnSetUseSnowboardPhysics(bool use) {
		usesnowboardphysics = use;
	}
	
	private void OnSetSurferAutoCentering(bool autocent) {
		useAutoCenter = autocent;
	}
	
	/// <summary>
	/// Sets all six limits, including the nonMouse copies, so later control-method switches keep
	/// the new value.
	/// </summary>
	private void OnSetSurferMaxStrafe(float ms) {
		maxStrafe = ms;
		maxStrafeJump = ms;
		maxStrafeMouse = ms;
		maxStrafeMouseJump = ms;
		nonMouseMaxStrafe = ms;
		nonMouseMaxStrafeJump = ms;
	}

    /// <summary>
    /// Caches the ring array that the per-frame update indexes; the gameplayStarted gate keeps the
    /// update from reading it before this runs.
    /// </summary>
    void OnGameplayStart()
    {
        gameplayStarted = true;
        rings = Highway.Instance.rings;
    }
    [HideInInspector] public bool isPosing;
    public void SetIsPosing(bool isPosingNow)
    {
        isPosing = isPosingNow;
    }

    public float GetLean()
    {
        return cosmeticLean;
    }

    public void SetGrindHeight(float height)
    {
        grindHeight = height;
    }

    [HideInInspector] public float lean;
    private float worldHeight = 0.0f;
    float vel = 0f;
    float vel_snowboard = 0f;
    float prevHeight = 0.0f;
    /// <summary>
    /// Heights per ring counted from jumpFirstRing, taken from FlightPathCalculator after each
    /// DoJump; null until the first jump.
    /// </summary>
    float[] jumpHeights = null;
    int jumpDistance;
    int jumpFirstRing;
    private float prevStrafe = 0.0f;
    private bool bUseJumpPath = false;
    private float laneSpacing = 0.0f;
    private Game.Modes mode;
    private string DPadH;
    /// <summary>
    /// Random sag between about 0 and 1, only moved on the ground while |lean| is at most 0.35.
    /// </summary>
    [HideInInspector] public float slackDroop = 0.0f;
    private float desiredSlackDroop = 0.0f;
    private float slackDroopDir = -1f;
    private bool isMulti = false;
    public float leanSpeed = 2.0f;
    public float leanSpeedPreJump = 6.0f;
    public float mouseSpeed = 0.35f;
    private float desiredLean = 0.0f;
    private float prevDesiredLean_LargeDeadzone = 0.0f;
    private float prevWakeHeight = 0.0f;
    public float maxRingDistAheadOfSongPos = 5.0f;
	private TrackServer.Node[] rings;
	
	public bool bSnapToTrafficLanes = true;
	
    private bool bCrashed = false;
    private int startLane = 0;

    public float autoLeanMagnitude = -0.10f;
    public float cosmeticLeanSmoothingSpeed = 5.0f;
    private float cosmeticLean = 0;
    private bool jumpStrafeReturningToCenter = false;
    public float jumpReturnToCenterSpeed = 22f;
    private bool bMulti = false;
    /// <summary>
    /// Both are multiplied by CharacterManager's fudge scaler and passed to FindBestJumpRing as the
    /// search window around the current ring.
    /// </summary>
    public float jumpConsistencyPreScanSeconds = -0.7f;
    public float jumpConsistencyPostScanSeconds = 0.3f;
    public float extraHeight = 0.4f;
    private float vibrationL = 0;
    private float vibrationR = 0;
    private float grindPanAngle = 0f;
    public float leanSpeedScaler_TrickCharging = 1.1f;
    public float leanSpeedScaler = 0.85f;
    public float squattedStrafeSpeed = 44.5f;
    /// <summary>
    /// |strafe| beyond which crossing outward can trigger a wake jump.
    /// </summary>
    public float jumpTriggerWidth = 6.5f;
    private float grindHeight;

    private bool bQuickFlipping = false;
    private float quickFlipTimer = 0f;
    private bool bQuickFlipRight = false;

    public void EndForcedJumpAnimation()
    {
		flipAngle = 0;
		spinAngle = 0;
		rollAngle = 0;
    }

	public void DoQuickflip() {
		bQuickFlipping = true;
		quickFlipTimer = 0f;
	}
    

    private GameObject parentGO;
    private SurferTricks surferTricks;
    /// <summary>
    /// Jump and GhostJump share DoJump; a ghost jump runs the same ring search and broadcasts but
    /// leaves isJumping false, so the path is not followed and no airborne points are scheduled.
    /// </summary>
    public void Jump(SongSync.HighwayPosition playhead, bool isForced)
    {
        DoJump(playhead, isForced, false);
    }
    public void GhostJump(SongSync.HighwayPosition playhead) {
        DoJump(playhead, false, true);

    }

    public Puzzle puzzle;
	private float tensionRingOffset = 0f;
	public Vehicle vehicle;

    public static float singlePlayerOnly_latestStrafe;

    public float GetDesiredLean()
    {
        return desiredLean;
    }

    /// <summary>
    /// Speed falls with the room left in the lean direction. Leaning left, the fraction is
    /// (strafe+max)/(2·max), floored at 0.05 and square-rooted. With max 15 and speed 40: strafe 0
    /// gives sqrt(0.5)·40 ≈ 28.3, while strafe -15 hits the floor, giving about 8.9. Intensity 0
    /// halves the result and 1 keeps it.
    /// </summary>
    public float GetStrafeSpeed(float currentLean, float currentStrafe, bool useIntensity, float intensity)
    {
        float strafeCalcScaler = 0;
        if (currentLean < 0)
        {
            strafeCalcScaler = (currentStrafe + maxStrafe) / (maxStrafe * 2);
        }
        else
        {
            strafeCalcScaler = (currentStrafe - maxStrafe) / (maxStrafe * -2);
        }

        strafeCalcScaler = Mathf.Max(0.05f, strafeCalcScaler);

        float intenseScaler = 1f;
        if (useIntensity)
        {
            intenseScaler = 0.5f + (0.5f) * intensity;
        }
        return intenseScaler * (Mathf.Sqrt(strafeCalcScaler) * maxStrafeSpeed);
    }

    private bool prev_WasTrickCharging = false;
    private int prev_trickIDForHeldButtons = 0;
    private bool autoJumpOnButtonRelease = false;
    private float prevWakeTriggerWidth = 0f;

    [HideInInspector] public float airborneSecondsSoFar = 0f;
    [HideInInspector] public float airSeconds;

    /// <summary>
    /// Zero on the ground; the difference turns negative if the surfer stays airborne past
    /// airSeconds.
    /// </summary>
    public float GetAirTimeRemaining()
    {
        if (!isJumping)
        {
            return 0f;
        }
        return airSeconds - airborneSecondsSoFar;
    }

    /// <summary>
    /// Scheduled repeatedly by DoJump and cancelled in LandFromJump; each call broadcasts 50
    /// points.
    /// </summary>
    private void AddAirbornePoints()
    {
        Messenger<int, bool, double>.Broadcast("AddPoints", 50, false, 0.2);
    }

    private void DoJump(SongSync.HighwayPosition playhead, bool isForced, bool isGhostJump)
    {
        // Resets the per-jump air timer and center-return flag before the new path is computed.
        airborneSecondsSoFar = 0f;
        
        
		jumpStrafeReturningToCenter = false;
        this.isJumpForced = isForced;
        if (isForced)
        {
            // Forced jumps tint the character red for forcedJumpDuration and restart the
            // forced-jump counter.
            this.surferCharacter.ChangeColorForTime(Color.red, forcedJumpDuration);
            forcedJumpCounter = 0;
        }
		if (!isGhostJump) {
			this.isJumping = true;
		}

        TrackServer.Node[] rings = Highway.Instance.rings;
        // The take-off ring can differ from the playhead ring: with the default scaler the search
        // spans from 0.7 s before to 0.3 s after the current ring, times the fudge scaler.
        TrackServer.Node bestNode = FindBestJumpRing(rings, playhead.iCurrentRing, CharacterManager.Instance.jumpOptimizationFudge_Scaler * jumpConsistencyPreScanSeconds, CharacterManager.Instance.jumpOptimizationFudge_Scaler * jumpConsistencyPostScanSeconds);
        int newFirstRingOfJumpPath = bestNode.index;
        this.jumpFirstRing = newFirstRingOfJumpPath;

        float jumpStartSeconds;
        jumpStartSeconds = rings[this.jumpFirstRing].seconds;
		
		Debug.Log("JUMPINGJUMPINGJUMPINGJUMPINGJUMPING. expected air time: " + rings[this.jumpFirstRing].jumpSeconds);
		
		
		SongSync.HighwayPosition positionAtJumpFirstRing = new SongSync.HighwayPosition();
        positionAtJumpFirstRing.Init(newFirstRingOfJumpPath);
		
        // CalculateJumpHeights returns the ring count of the jump and leaves the heights in
        // jumpHeightsLocalPlayer, so that field must be read after this call.
        jumpDistance = FlightPathCalculator.Instance.CalculateJumpHeights(positionAtJumpFirstRing, rings);
		this.jumpHeights = FlightPathCalculator.Instance.jumpHeightsLocalPlayer;
		vel = vel + FlightPathCalculator.Instance.jumpVel;
		// Setting bUseJumpPath makes the update follow jumpHeights and stops FixedUpdate from
		// adding gravity to vel.
		bUseJumpPath = true;
		landingRing = jumpFirstRing + jumpDistance;

        float landingSeconds = rings[landingRing].seconds;

        
        // maxRing becomes the last ring at or after landing whose time is within 2 s of landing;
        // with rings every 0.1 s and landing at 10.0 s, that is the ring at 12.0 s.
        float maxAirTimeConsidered = 2f;

        int maxRing = landingRing;
        airSeconds = landingSeconds - jumpStartSeconds;
		Debug.Log("JUMPING. calculated air time: " + airSeconds);
        secondsSinceLanded = 0f;
		for (int i = landingRing; i < rings.Length; i++) {
			if (rings[i].seconds <= landingSeconds + maxAirTimeConsidered) {
				maxRing = i;
			}
		}
		// For jumps of 2 s or more, and only when the CharacterManager flag is set, traffic from 5
		// rings before landing up to maxRing is recolored.
		if (airSeconds >= 2f && CharacterManager.Instance.fixGreysAtLandingZone) {
			trafficManager.TurnGreysToColors(landingRing - 5, maxRing);
		}
		
		Messenger<float>.Broadcast("PlayerJumped", airSeconds);
		
		float mul = puzzle.GetTrickMultiplier();
        Messenger<float, int, float>.Broadcast("PlayerJumpedFromRingWithMultiplier", airSeconds, jumpFirstRing, mul, MessengerMode.DONT_REQUIRE_LISTENER);
		
        parentGO.BroadcastMessage("MsgJumped", true);

        // Clears auto strafing so it does not carry into the air.
        autoStrafeToWake = false;
		// Airborne points start 1 s into a real jump and repeat every 0.3 s until LandFromJump
		// cancels them.
		if (isJumping) {
			InvokeRepeating("AddAirbornePoints", 1f, 0.30f);
		}
    }

	public int GetLandingRing() {
		return landingRing;
	}
	
    /// <summary>
    /// Maps an absolute ring to the jump array. With jumpFirstRing 100 and 40 heights, ring 120
    /// returns jumpHeights[20], while ring 140 or 99 returns the -9999999 sentinel. Requires a
    /// prior DoJump, since jumpHeights is null before it.
    /// </summary>
    public float GetJumpHeight(int ringID)
    {
        int ringOffset = ringID - jumpFirstRing;
        if (ringOffset >= jumpHeights.Length || ringOffset < 0)
        {
            return -9999999f;
        }
        return jumpHeights[ringOffset];
    }
	
	public float[] GetJumpHeights()
	{
		return jumpHeights;
	}

    public void OnTrafficCollected(int type, int lane, Vector3 pos)
    {
        // Only Tricky mode reacts, and traffic type 6 is excluded; the rest give a 0.1 s left
        // vibration.
        if (Game.Instance.mode != Game.Modes.Tricky) {
            return;
        }
        if (type != 6) {
			VibrateForTime(false, 0.1f);
		}
    }
    void StopVibrationRight()
    {
        vibrationR = 0f;
    }
    void StopVibrationLeft()
    {
        vibrationL = 0f;
    }
    /// <summary>
    /// Sets the chosen motor value to 1 and schedules the matching Stop method after time seconds.
    /// </summary>
    void VibrateForTime(bool bRight, float time)
    {
        if (bRight)
        {
            vibrationR = 1f;
            Invoke("StopVibrationRight", time);
        }
        else
        {
            vibrationL = 1f;
            Invoke("StopVibrationLeft", time);
        }
    }

    /// <summary>
    /// While bCrashed is true, ground steering is skipped and mouse strafing returns early;
    /// RecoverFromCrash clears it and the trick angles after 1.5 s.
    /// </summary>
    void Crash()
    {
        bCrashed = true;
        surferCharacter.ChangeColorForTime(Color.red, 1.5f);
        Invoke("RecoverFromCrash", 1.5f);
        VibrateForTime(false, 0.9f);
    }

    void RecoverFromCrash()
    {
        bCrashed = false;
        flipAngle = 0;
        spinAngle = 0;
        rollAngle = 0;
		wingedRollAngle = 0;
    }

    private float quickFlipStartStrafe = 0f;
    private float quickFlipEndStrafe = 0f;

    //QUICKFLIP IS IN THIS SCRIPT!!!!
    void LandFromQuickFlip()
    {
        bQuickFlipping = false;
		
		
		Messenger.Broadcast("PlayerLanded");
		int dist = 10;
		float time = quickFlipDuration;
		Messenger<int, float>.Broadcast("PlayerLandedFromDistanceTime", dist, time);
		
        parentGO.BroadcastMessage("MsgLanded", true);
    }

    void LandFromJump()
    {
		// Stops the airborne point stream started in DoJump.
		CancelInvoke("AddAirbornePoints");

        autoStrafeToWake = false;
        secondsSinceLanded = 0;

        isJumping = false;
        // A clean landing needs either safe-tricks mode or no trick in progress; any other active
        // trick ends in a crash landing.
        if (CharacterManager.Instance.safeTricksOnly || surferTricks.trickID < 0)
        {
            if (surferTricks.trickID >= 0) { 
                surferTricks.CancelTrick();
                Debug.LogWarning("WARNING: A Safe trick crashed and was cancelled on landing. Shouldn't happen.");
            }
			
			Messenger.Broadcast("PlayerLanded");
			// Distance and time come from the ring data between take-off and landing rings, not
			// from measured frame time.
			int dist = landingRing - jumpFirstRing;
			float time = rings[landingRing].seconds - rings[jumpFirstRing].seconds;
		    Debug.Log("LANDINGLANDINGLANDINGLANDINGLANDING airtime:" + time);
			Messenger<int, float>.Broadcast("PlayerLandedFromDistanceTime", dist, time);
			
            parentGO.BroadcastMessage("MsgLanded", true);
        }
        else
        {
            Messenger.Broadcast("PlayerCrashLanded");
            parentGO.BroadcastMessage("MsgCrashLanded", false);
            Crash();
        }
        // Forced jumps reset the trick angles on landing, whether the landing is clean or a crash.
        if (isJumpForced)
        {
            EndForcedJumpAnimation();
            isJumpForced = false;
        }

        trickID = -1;
    }

	
    /// <summary>
    /// Reduces the angle into (-360, 360), then treats it as safe within tolerance of 0 or of ±360.
    /// With tolerance 30: 725 becomes 5 and is safe, 190 is not, and -350 is below -330 and is
    /// safe.
    /// </summary>
    bool IsAngleSafeForLanding(float spinAngle, float tolerance)
    {
        while (spinAngle >= 360)
        {
            spinAngle -= 360;
        }
        while (spinAngle <= -360)
        {
            spinAngle += 360;
        }

        //safe  = tolerance to 360-tolerance !!!!
        if (spinAngle >= 0)
        {
            if (spinAngle < tolerance || spinAngle > 360f - tolerance)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (spinAngle > -tolerance || spinAngle < -360 + tolerance)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }


    
    float mouseMoveStartTime = 0f;
    /// <summary>
    /// Mouse strafing adds the frame's scaled mouse delta directly, while auto strafing moves at
    /// autoStrafeToWakeLean per second.
    /// </summary>
    private void StrafeByMouseControl() {
		float oldstrafe = strafe;
		if (isCrashed) {
			return;
		}
		if (autoStrafeToWake) {
			strafe += Time.deltaTime * autoStrafeToWakeLean;
		} else {
			float tempmouse = mouseSpeed * Input.GetAxis("Mouse X");
			strafe += tempmouse;
			// Moving the mouse while charging a trick on the ground starts auto strafing, with the
			// mouse delta kept as its lean, when the CharacterManager option is on.
			if (tempmouse != 0f && surferTricks.GetIsTrickCharging() && !isJumping && !isCrashed && CharacterManager.Instance.autoFinishMouseJumpStrafes) {
				autoStrafeToWake = true;
				autoStrafeToWakeLean = tempmouse;
			}
		}
		
		
		// Under a time scale below 0.5 the frame's movement is undone, but the clamp below still
		// applies.
		if (Time.timeScale < .5f) { //dont strafe at the start when we're slow.
			strafe = oldstrafe;
		}

		strafe = Mathf.Clamp(strafe, -maxStrafe, maxStrafe);
	}
	
    /// <summary>
    /// Per-frame driver, called with the highway parent. It runs control detection and strafe
    /// limits, then input and jump triggers, then the vertical update, steering, orientation and
    /// position, and finally writes the parent's y. The later steps depend on earlier ones in the
    /// same frame.
    /// </summary>
    public void Update_PostAttachToHighway(AttachToHighway highwayParent) {
		
		bool isMouse = Game.Instance.GetIsMouseControl();
		// A nonzero left-stick axis switches to gamepad. A mouse button, or Mouse X moving for
		// more than 0.2 s of real time, switches back to mouse; real time keeps this working while
		// the time scale is slowed.
		if (isMouse && Input.GetAxis(Horizontal) != 0f) {
			isMouse = false;
			Game.Instance.SetControlMethod(Game.ControlMethod.gamepad);
		}
		if (!isMouse) {
			if (Input.GetMouseButton(0) || Input.GetMouseButton(1)) {
				isMouse = true;
				Game.Instance.SetControlMethod(Game.ControlMethod.mouse);	
			}
			if (Input.GetAxis("Mouse X") == 0f) {
				mouseMoveStartTime = -1f;
			} else {
				if (mouseMoveStartTime < 0f) {
					mouseMoveStartTime = Time.realtimeSinceStartup;
				}
				if (Time.realtimeSinceStartup - mouseMoveStartTime > 0.2f) {
					isMouse = true;
					Game.Instance.SetControlMethod(Game.ControlMethod.mouse);
				}
			}
		}

		
		// maxStrafe is rebuilt every frame from the nonMouse default, replaced by the mouse or
		// mouse-jump limit, and maxStrafeJump is then set to match.
		maxStrafe = nonMouseMaxStrafe;
		if (isMouse) {
			maxStrafe = maxStrafeMouse;
			if (isJumping || surferTricks.GetIsTrickCharging()) {
				maxStrafe = maxStrafeMouseJump;
			}
		}
		maxStrafeJump = maxStrafe;

		// Before GameplayStart the ring array is not cached, so nothing past the strafe limits
		// runs.
		if (!gameplayStarted) {
			return;
		}
		myHighwayParent = highwayParent;
        SongSync.HighwayPosition playhead = SongSync.Playhead;


        if (desiredLean == 0)
        {
            prevDesiredLean_LargeDeadzone = 0;
        }
        else if (Mathf.Abs(desiredLean) > 0.4f)
        {
            prevDesiredLean_LargeDeadzone = desiredLean;
        }

        float h2sqrt = 0;

        desiredLean = 0f;
        if (desiredLean == 0f)
        {
            // The square root makes small stick moves stronger: raw 0.25 gives lean 0.5, with the
            // sign restored.
            desiredLean = Mathf.Sqrt(Mathf.Abs(Input.GetAxisRaw(Horizontal)));
			
            if (Input.GetAxisRaw(Horizontal) < 0)
            {
                desiredLean = -desiredLean;
            }



            // The right stick adds 1.5·sqrt(|axis|) once that exceeds 0.25 (a raw value above
            // about 0.028), so both sticks at full give a lean of 2.5.
            h2sqrt = 1.5f * Mathf.Sqrt(Mathf.Abs(Input.GetAxisRaw(Horizontal2)));
            if (h2sqrt > 0.25f)
            {
                if (Input.GetAxisRaw(Horizontal2) < 0) {
                    h2sqrt = -h2sqrt;
                }
                desiredLean += h2sqrt;
            }
            else
            {
                h2sqrt = 0f;
            }


        }

        bool TrickCharging = surferTricks.GetIsTrickCharging();

        if (autoJumpOnButtonRelease) {
            prev_WasTrickCharging = TrickCharging;
            if (prev_WasTrickCharging) {
                prev_trickIDForHeldButtons = surferTricks.GetTrickIDForCurrentButtons();
            }
            else {
                prev_trickIDForHeldButtons = 0;
            }
        }

        
        // Auto strafing overrides stick input for this frame.
        if (autoStrafeToWake) {
            desiredLean = autoStrafeToWakeLean;
        }

        // Keeps the full-strength lean before the ground step scales desiredLean by 0.25; the
        // trick-charging cosmetic lean uses it later.
        float tempLean = desiredLean;

		
        float newTriggerWidth = jumpTriggerWidth;

		// On jump-hint rings with air blocks enabled, the trigger narrows by 1.
		if (CharacterManager.Instance.useAirBlocks && rings[SongSync.Playhead.iCurrentRing].showAsJumpHint) {
			newTriggerWidth -= 1f;
		}
		
        // Fires only on the frame strafe crosses outward: the current strafe is tested against
        // this frame's width and prevStrafe against last frame's. With width 6.5, going from 6.4
        // to 6.6 jumps, but staying at 7 does not. The left stick alone never triggers it.
        if (((strafe > newTriggerWidth && prevStrafe <= prevWakeTriggerWidth) || (strafe < -newTriggerWidth && prevStrafe >= -prevWakeTriggerWidth)) && !isJumping && !bQuickFlipping) {
            if (isMouse || surferTricks.GetIsTrickCharging() || autoStrafeToWake || h2sqrt != 0f) {
                if (CharacterManager.Instance.jumpWake) {
                    Jump(playhead, false);
                }
            }
        }
		prevWakeTriggerWidth = newTriggerWidth;
        // Auto jumps need the flag and a current ring whose jumpSeconds exceeds 1.1.
        if (autoJumpAtEdges && rings[playhead.iCurrentRing].jumpSeconds > 1.1f && !isJumping && !bQuickFlipping) {
            if (CharacterManager.Instance.jumpAuto) {
                
                Jump(playhead, false);
            }
        }
		surferTricks.Update_JumpHere();
        
        
        
        float highwayy = highwayParent.transform.position.y;
        
		if (isJumping && !usesnowboardphysics) {
	        if (bUseJumpPath)
	        {
	            // ringPos splits into a ring index and a fraction. With ringPos 105.25 and
	            // jumpFirstRing 100, height is Lerp(h[5], h[6], 0.25). The jump lands once the
	            // next offset reaches jumpDistance.
	            int highwayRing = (int)playhead.ringPos;
	            float partialSeconds = playhead.ringPos - highwayRing;
	            int ringOffset = Mathf.Max(0, highwayRing - jumpFirstRing);
	            int ringOffsetNext = Mathf.Min(jumpHeights.Length - 1, ringOffset + 1);
	            bool tooHigh = ringOffsetNext > jumpDistance - 1;
	            if (tooHigh)
	            {
	                LandFromJump();
	            }
	            else
	            {
	                float lastHeight = worldHeight;
                    try
                    {
                        float curHeight = jumpHeights[ringOffset];
                        float nextHeight = jumpHeights[ringOffsetNext];
                        worldHeight = Mathf.Lerp(curHeight, nextHeight, partialSeconds);
                    }
                    catch {
                        Debug.LogError("Caught error on jumpHeights Lerp");
                        Debug.LogError("ringOffset: " + ringOffset);
                        Debug.LogError("ringOffsetNext: " + ringOffsetNext);
                        Debug.LogError("jumpHeights.Length: " + jumpHeights.Length);
                    }
                    // vel follows the path's vertical speed while on the path.
                    vel = (worldHeight - lastHeight) / Time.deltaTime;
	                // Below the highway before the path ends, height is held at the highway
	                // instead of landing.
	                if (worldHeight < highwayy)
	                {
						if (ringOffset > jumpDistance) {
							LandFromJump();
						} else {
		                    worldHeight = highwayy;
						}
	                }
	            }
	        }
	        else
	        {
	            // Without a path, height integrates vel (gravity comes from FixedUpdate), and the
	            // jump ends once below the highway without calling LandFromJump.
	            worldHeight += vel * Time.deltaTime;
	            if (worldHeight < highwayy)
	            {
	                isJumping = false;
	            }
	        }
	
	        surferTricks.UpdateTricks();
		}


        if (!isJumping)
        {
            secondsSinceLanded += Time.deltaTime;
            // On the ground, vel takes the track's current vertical speed and height snaps to the
            // highway.
            vel = FlightPathCalculator.Instance.GetCurrentYVel(Highway.Instance.rings, highwayParent.playhead);
            worldHeight = highwayy;
            if (Game.Instance.mode == Game.Modes.Tricky && !bQuickFlipping) {
                float minWakeHeight = 0f;
                // In Tricky mode, wake height decays at 15 units per second toward 0; it also
                // raises highwayy so jumpHeight is measured above it.
                float newWakeHeight = Mathf.Max(minWakeHeight, prevWakeHeight - Time.deltaTime * 15f);
                worldHeight += newWakeHeight;
                highwayy += newWakeHeight;
                prevWakeHeight = newWakeHeight;
            }
        }

        float quickFlipAddedHeight = 0f;

        if (bQuickFlipping)
        {
            quickFlipTimer += Time.deltaTime;
            float quickFlipProgress = quickFlipTimer / quickFlipDuration;
            if (quickFlipProgress >= 1f)
            {
                bQuickFlipping = false;
                LandFromQuickFlip();
            }
            else
            {
                // Adds a 3·sin(π·progress) arc: halfway through it peaks at 3 units, and at
                // progress 1 the flip lands.
                quickFlipAddedHeight = 3f * Mathf.Sin(quickFlipProgress * Mathf.PI);
                worldHeight += quickFlipAddedHeight;
            }

        }


        // Saved before this frame moves strafe, so the next frame's trigger test spans this
        // frame's movement.
        prevStrafe = strafe;
        if (!bCrashed && !bQuickFlipping && !isJumping)
        {
            

            float temp = 0f;
            // Pre-jump lean speed applies while charging or auto strafing, unless ramps are used.
            float leanSpeed = this.leanSpeed;
            if (surferTricks.GetIsTrickCharging() || autoStrafeToWake) {
				if (!useRamps) {
				    leanSpeed = leanSpeedPreJump;
				}
            }
            lean += (desiredLean - lean) * leanSpeed * Time.deltaTime;
            bool useSlidingCentering = false;
            // Sliding centering is for non-mouse auto-center: it applies only when not charging,
            // quick flipping or auto strafing, except that ramps always use it.
            if (useAutoCenter && !isMouse) {
                if (!surferTricks.GetIsTrickCharging() && !isJumping && !bQuickFlipping && !autoStrafeToWake) {
                    useSlidingCentering = true;
                }
                if (useRamps) {
                    useSlidingCentering = true;
                }
            }
            float useSlidingCenteringEffect = 0f;
            if (useSlidingCentering) {
                // Sliding centering places strafe at desiredLean·laneSpacing, so with lane spacing
                // 3 full stick holds strafe at 3. Otherwise strafe integrates
                // squattedStrafeSpeed·desiredLean, or 44.5 units per second at full stick.
                temp = useSlidingCenteringEffect + desiredLean * (laneSpacing) * 1f + 0f;
            } else {
                temp = Time.deltaTime * squattedStrafeSpeed * desiredLean + strafe;
            }

            temp = Mathf.Clamp(temp, -maxStrafe, maxStrafe);
            strafe = temp;
            
            // In multiplayer, player 1 is kept at or below -0.25 and player 2 at or above 0.25, so
            // they stay on their own sides.
            if (isMulti)
            {
                if (playerNum == 1)
                {
                    strafe = Mathf.Min(-0.25f, strafe);
                }
                else if (playerNum == 2)
                {
                    strafe = Mathf.Max(0.25f, strafe);
                }
            }

            // lean and desiredLean become a quarter of the input; the cosmetic code and the
            // character animation below see this scaled value.
            lean = desiredLean * 0.25f;
            desiredLean = lean;

            if (Mathf.Abs(lean) > 0.35)
            {
                desiredSlackDroop = 0;
            }
            else
            {
                // Random walk: the target drifts by up to 0.2 per frame in slackDroopDir,
                // reversing when slackDroop passes below 0 or above 1, and slackDroop eases toward
                // it at a random rate.
                desiredSlackDroop = desiredSlackDroop + slackDroopDir * UnityEngine.Random.Range(0f, 0.2f);
                if (slackDroopDir < 0f)
                {
                    if (slackDroop < 0)
                    {
                        slackDroopDir *= -1f;
                    }
                }
                else
                {
                    if (slackDroop > 1f)
                    {
                        slackDroopDir *= -1f;
                    }
                }
            }

            slackDroop = slackDroop + (desiredSlackDroop - slackDroop) * Time.deltaTime * UnityEngine.Random.Range(0f, 2f);
        }
        else if (isJumping) {
            // Stick air strafing uses the ground integration; mouse air strafing is handled by
            // StrafeByMouseControl below.
            if (CharacterManager.Instance.airStrafing) {
				if (!isMouse) {
	                float temp = Time.deltaTime * squattedStrafeSpeed * desiredLean + strafe;
	                temp = Mathf.Clamp(temp, -maxStrafe, maxStrafe);
	                strafe = temp;

	                lean = desiredLean * 0.25f;
	                desiredLean = lean;
				}
            } else {
				jumpStrafeReturningToCenter = true;
	            if (jumpStrafeReturningToCenter)
	            {
	                // Without air strafing, lean is zeroed after 0.2 s airborne while strafe keeps
	                // its value.
	                if (airborneSecondsSoFar > 0.2f)
	                {
	                    desiredLean = 0f;
	                    lean = 0f;
	                }
	            }
	            else
	            {
	                if (strafe > maxStrafeJump || strafe < -maxStrafeJump)
	                {
	                    desiredLean = 0f;
	                    lean = 0f;
	                    strafe = Mathf.Clamp(strafe, -maxStrafeJump, maxStrafeJump);
	                    jumpStrafeReturningToCenter = true;
	                }
	            }
			}
            // Counts only while jumping; GetAirTimeRemaining reads it.
            airborneSecondsSoFar += Time.deltaTime;
        }
        // Mouse strafing runs on the ground and, when air strafing is enabled, also in the air.
        if (!isJumping || CharacterManager.Instance.airStrafing) {

            if (isMouse) {
                StrafeByMouseControl();
            }
        }
        // A positive rotVector.y on the current ring pitches the surfer by -y/5 degrees; a value
        // of 10 gives -2.
        float rotFlyOff = rings[playhead.iCurrentRing].rotVector.y;
        float flyOffValue = 0;
        if (rotFlyOff > 0)
        {
            flyOffValue = -1 * (rotFlyOff / 5f);
        }

        // Final clamp after all strafe sources for the frame.
        strafe = Mathf.Clamp(strafe, -maxStrafe, maxStrafe);

		if (isMouse) {
	        strafeCosmetic = strafe;
		} else {
        	strafeCosmetic += Time.deltaTime * cosmeticStrafeSpeed * (strafe-strafeCosmetic);
		}
		
        float cosmeticLeanToUse = desiredLean;
        if (!useAutoCenter)
        {
            cosmeticLeanToUse = cosmeticLeanToUse * 4f;
        }
		if (!isJumping && desiredLean == 0f && useAutoCenter)
		{
            cosmeticLeanToUse = desiredLean + autoLeanMagnitude * (myBoat.strafe - strafe);
		}
        if (!isJumping && surferTricks.GetIsTrickCharging() && !useRamps) {
            cosmeticLeanToUse += tempLean * 0.75f;
        }
		
		
		
        float newWingedRollAngle = 0;
        bool useWingedCosmetic = false;
        if (!useWingedCosmetic)
        {
            cosmeticLeanToUse = 0f;
        }
        else
        {
            float wingedPlayerAngle = (strafeCosmetic / 3f);
			if (!useAutoCenter) {
				wingedPlayerAngle = lean;
			}
            wingedPlayerAngle = Mathf.Clamp(wingedPlayerAngle, -1, 1);

            newWingedRollAngle = -25 * wingedPlayerAngle;
        }




        // cosmeticLean eases toward its target at cosmeticLeanSmoothingSpeed per second, then
        // drives yaw at 65°, roll at -44° and pitch at -11°·|lean| per unit.
        cosmeticLean += Time.deltaTime * cosmeticLeanSmoothingSpeed * (cosmeticLeanToUse - cosmeticLean);
        float panAngle = grindPanAngle + spinAngle + 65f * cosmeticLean;

        transform.localRotation = Quaternion.Euler(flyOffValue + flipAngle + -11f * Mathf.Abs(cosmeticLean), panAngle, newWingedRollAngle + rollAngle + -44f * cosmeticLean);

        grindHeight = 0.0f;
        // The transform's local x comes from strafeCosmetic rather than strafe, so gamepad motion
        // shows smoothed.
        transform.localPosition = new Vector3(strafeCosmetic, grindHeight + extraHeight, 0f);

        //wake surfboat
        if (isJumping)
        {
            myWake.shouldEmitNewWaves = false;
        }
        else
        {
            myWake.shouldEmitNewWaves = true;
        }
        myWake.UpdateManual();
        surferCharacter.SetCharacterAnimationAngles(panAngle, bLeftOfWake, desiredLean);

        float snowboardShift = Mathf.Abs(strafeCosmetic);

        // In the air, board spin and nose-up decay toward 0 at 4 and 2 per second while above 5°.
        if (isJumping)
        {
            if (Mathf.Abs(boardSpin) > 5f)
            {
                boardSpin = boardSpin - Time.deltaTime * 4f * boardSpin;
            }
            if (Mathf.Abs(boardFrontUp) > 5f)
            {
                boardFrontUp = boardFrontUp - Time.deltaTime * 2f * boardFrontUp;
            }
        }
        else
        {
            // On the ground, the nose tilts from 0 to -30° as |strafeCosmetic| goes from 3 to 4.5,
            // and spin goes from 0 to ±30° (by strafe's sign) over 1 to 5. At 3.75 the nose is at
            // -15° and spin at 20°.
            if (snowboardShift > 3f)
            {
                float temp = snowboardShift - 3f;
                float newStrLean = Mathf.Clamp01(temp / (4.5f - 3f));
                boardFrontUp = newStrLean * -30f;
            }
            else
            {
                boardFrontUp = 0f;
            }
            if (snowboardShift > 1f)
            {
                float temp2 = snowboardShift - 1f;
                float newBoardSpin = Mathf.Clamp01(temp2 / (5f - 1f));
                float side = strafe < 0f ? -1 : 1;
                boardSpin = side * newBoardSpin * 30f;
            }
            else
            {
                boardSpin = 0f;
            }
        }
        surferCharacter.SetModelRotation(Quaternion.Euler(new Vector3(boardFrontUp, boardSpin, 0)));

        // SURFER EXTRA HEIGHT WHEN STRAFING
        float ehw = 0f;
        // Extra height is 0 up to 3.5 and rises linearly to 0.2 at 4.5.
        if (snowboardShift > 3.5f) //default is 3.5
        {
            float tempFG = snowboardShift - 3.5f;
            ehw = 0.2f * Mathf.Clamp01(tempFG);
        }

        surferCharacter.SetExtraHeightForWake(ehw);
		if (usesnowboardphysics) {
			
	        //SNOW BOARD PHYSICS CHECKER
			RaycastHit surfaceHit;
            //setting ray origin and target position variable
			float rayStartHeight = 25f;
			// Casts from 25 units above along the highway's up, for up to 37.5 units, and uses any
			// hit as the ground height.
			Vector3 sourcePos = transform.position + rayStartHeight * (highwayParent.transform.rotation * Vector3.up);
			Vector3 targetPos = Vector3.Normalize(transform.position - sourcePos);
			if (Physics.Raycast(sourcePos, targetPos, out surfaceHit, rayStartHeight * 1.5f)) {
				Vector3 newpos = sourcePos + targetPos * surfaceHit.distance;
				highwayy = newpos.y;
			}
	
	        // Predicts height from the previous height and vel_snowboard; within 0.1 of the ground
	        // it snaps down and drops any upward velocity. This replaces worldHeight, including
	        // any jump-path height.
	        float predictedNewHeight = prev_snowboardheight + vel_snowboard * Time.deltaTime;
	        if (predictedNewHeight <= highwayy + 0.1f)
	        {
	            predictedNewHeight = highwayy;
	            vel_snowboard = (predictedNewHeight - prev_snowboardheight) / Time.deltaTime;
	            if (vel_snowboard > 0) {
	                vel_snowboard = 0f;
	            }
	        }
			prev_snowboardheight = predictedNewHeight;
			worldHeight = predictedNewHeight;
		}
        // Height above ground, including any Tricky-mode wake height added above.
        jumpHeight = worldHeight - highwayy;

        // The surfer's vertical position is stored on the highway parent's y, and the vehicle
        // updates after it moves.
        var temp2Pos = highwayParent.transform.position;
        temp2Pos.y = worldHeight;
        highwayParent.transform.position = temp2Pos;
        vehicle.UpdateManual();

        // Static, so with several surfers the last one updated this frame wins.
        singlePlayerOnly_latestStrafe = strafe;
    }

    private float boardSpin = 0f;
    private float boardFrontUp = 0f;

    public float GetTensionRingOffset()
    {
        return tensionRingOffset;
    }

    private float tensionRingJumpingExtraOffset = 0f;
    private float prev_snowboardheight = 0f;
    private bool bLeftOfWake = true;

    /// <summary>
    /// False only for 5 and -1.
    /// </summary>
    public bool Not5AndNotNeg1(int num)
    {
        if (num == 5 || num == -1)
            return false;
        return true;
    }

	
	float acc = -0.55f;
	float acc_snowboard = -0.9f;

    private bool useRamps;
    private bool isElite;
	
	/// <summary>
	/// Gravity is added per fixed step without a time factor; vel_snowboard always gets it, and vel
	/// only while no jump path is set.
	/// </summary>
	private void FixedUpdate()
	{
        vel_snowboard += acc_snowboard;
		if (!bUseJumpPath) {
        	vel += acc;
		}
	}
    Transform transform;

    private float nonMouseMaxStrafe;
    private float nonMouseMaxStrafeJump;
    private string Horizontal;
    private string Horizontal2;

    Quaternion jumpRot;
    int jumpRot_UpdateFrame;
	bool gameplayStarted = false;
	AttachToHighway myHighwayParent = null;
    [HideInInspector] public bool autoStrafeToWake = false;

    [HideInInspector] public int autoStrafeToWakeTrickID = 0;
    private float autoStrafeToWakeLean = 0f;

	private bool isCasual = false;

	float secondsSinceLanded = 0f;

	private bool usesnowboardphysics = false;

    /// <summary>
    /// Cached per frame. It aims from ring highwayRing-1 to highwayRing with the y values taken
    /// from the path, one ring behind the height lookup. In the last 30 rings it blends toward the
    /// parent's rotation: 15 rings left gives a 50/50 mix. Requires jumpHeights from a prior jump.
    /// </summary>
    public Quaternion GetJumpRot() {
        if (jumpRot_UpdateFrame == Time.frameCount) {
            return jumpRot;
        }
        jumpRot_UpdateFrame = Time.frameCount;
        SongSync.HighwayPosition pos = SongSync.Playhead;
        int highwayRing = (int)pos.ringPos;
        int ringOffset = Mathf.Max(0, highwayRing - jumpFirstRing - 1);
        int ringOffsetNext = Mathf.Min(jumpHeights.Length - 1, ringOffset + 1);

        if (ringOffsetNext > jumpDistance - 1) {
        } else {
            try
            {
                float curHeight = jumpHeights[ringOffset];
                float nextHeight = jumpHeights[ringOffsetNext];

                Vector3 curTP = rings[highwayRing - 1].pos;
                Vector3 curTN = rings[highwayRing].pos;

                curTP.y = curHeight;
                curTN.y = nextHeight;

                jumpRot.SetLookRotation(curTN - curTP, Vector3.up);
            }
            catch
            {
                Debug.LogError("Caught error on GetJumpRot");
                Debug.LogError("ringOffset: " + ringOffset);
                Debug.LogError("ringOffsetNext: " + ringOffsetNext);
                Debug.LogError("jumpHeights.Length: " + jumpHeights.Length);
            }
        }

        int ringsRemain = jumpDistance - ringOffsetNext;

        if (ringsRemain < 30)
        {
            float percRemain = ((float)ringsRemain / 30f);
			if (myHighwayParent != null) {
	            jumpRot = Quaternion.Lerp(myHighwayParent.transform.rotation, jumpRot, percRemain);
			}
		}

        return jumpRot;
    }

    public int GetJumpFirstRing()
    {
        return jumpFirstRing;
    }

    public int GetJumpDistance()
    {
        return jumpDistance;
    }
    public float GetJumpTime()
    {
        return airSeconds;
    }

    /// <summary>
    /// The rings argument is ignored; the search goes to Highway with a limit of 999.
    /// </summary>
    public TrackServer.Node FindBestJumpRing(TrackServer.Node[] rings, int iCurrentRing, float prescanTime, float postscanTime) {
        return Highway.Instance.FindBestJumpRing(iCurrentRing, prescanTime, postscanTime, 999f);
    }

    /// <summary>
    /// Enables the automatic jump on rings whose jumpSeconds exceeds 1.1.
    /// </summary>
    public bool autoJumpAtEdges;
}
