using UnityEngine;
using Random = System.Random;

//does tricks and calls jump
public class SurferTricks : MonoBehaviour {
	public Surfer surfer;
	public TronTrail[] trickTrails;
	public TrickHUD_Manager trickHUD_Manager;
	public GameObject trickOnlyObjects;

	KeyCode strA;
	KeyCode strX;
	KeyCode strY;
	KeyCode strB;

	[HideInInspector] public int trickID = -1;
	[HideInInspector] public float trickDuration = 1.0f;
	[HideInInspector] public float trickTimer = 0; //counts up to the trickDuration before finishing the trick
	
	GameObject parentGO;

	int thisTrickScore; //pending score of the current trick
	int prevTrickID = 1; //used to detect transition from no-trick to trick to know when to activate the trick-only objects (i.e. quarterpipe)
	
	bool aDown = false;
	bool bDown = false;
	bool xDown = false;
	bool yDown = false;
	int prevDownButtonCount; //used to know when a button is pushed down or let up
	
	public bool shouldJumpImmediatelyOnButtonPress = false;
	
	//CHARACTERMANAGER
	bool isCasual;	//true when on the casual playlist
	bool useRamps; 	//true when the character uses ramps
	//CHARACTERMANAGER END
	
	bool isElite;	//true when on the elite playlist
	int nextOptimalJumpIndex = 0; //index of the next "best jump" to do. Increments when the playhead passes this jump's ring.
	bool blockSquattingAndTricks = false; //set briefly after landing until the first tutorial is finished
	
	bool useXboxButtonColorsForTrickTrails = false;
	bool isLaunchTrick = false; 	//is this trick being started at the moment of the jump
	
	bool useMouseButtonsForJumps; 	//true when the character can neither push nor scoop
	
	bool trickChargingBlockedBecauseButtonHeldWhenLanded = false;
	
	int downButtonCount;
	bool prevADown = false;
	float airTime; //used to display trick trails only after full jump height which keeps them from appearing beside crouched surfer

	public static bool jumpedOnLeft = true;

	void Start () {
		// Assumes this component sits under a parent; a root object would throw on
		// transform.parent.
		parentGO = transform.parent.gameObject;
		
		GetKeyCodes();
		
		isCasual = Game.Instance.GetLeague() == Game.Leagues.Casual;
		useRamps = CharacterManager.Instance.useRamps;
		isElite = Game.Instance.GetLeague() == Game.Leagues.Elite;
		
		// Mouse buttons drive jumps directly only for a character that can neither push nor scoop;
		// otherwise they count only while airborne (see Update).
		useMouseButtonsForJumps = !CharacterManager.Instance.canPush && !CharacterManager.Instance.canScoop;
	}
	
	public bool GetIsLaunchTrick()
	{
		return isLaunchTrick;
	}
	
	void GetKeyCodes()
	{
		strA = Game.Instance.GetAkeycode();
		strX = Game.Instance.GetXkeycode();
		strY = Game.Instance.GetYkeycode();
		strB = Game.Instance.GetBkeycode();
	}
	
	/// <summary>
	/// The isMouse flag is ignored; key codes are simply re-read from Game.
	/// </summary>
	public void OnControlMethodChanged(bool isMouse)
	{
		GetKeyCodes();
	}
	
	void SetTrickTrailColors(Color newColor)
	{
		for (int i = 0; i < trickTrails.Length; i++)
		{
			trickTrails[i].SetStartColor(newColor);
		}
	}
	
	void SetTrickTrailSizeScaler (float scaler)
	{
		for (int i = 0; i < trickTrails.Length; i++)
		{
			trickTrails[i].SetSizeScaler(scaler);
		}
	}
	
	void ResetTrickTrailColors ()
	{
		for (int i = 0; i < trickTrails.Length; i++)
		{
			trickTrails[i].ResetColors();
		}
	}
	
	/// <summary>
	/// Every listener added here must be removed in OnDisable with the same signature, or the
	/// messenger keeps a stale handler.
	/// </summary>
	void OnEnable ()
	{
		Messenger<float>.AddListener ("PlayerJumped", OnPlayerJumped);
		Messenger<int>.AddListener ("Jumped_NumMatchedCells", OnJumped_NumMatchedCells);
		Messenger<int, float>.AddListener ("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.AddListener ("PlayerCrashLanded", OnPlayerCrashLanded);
		
		
		Messenger<bool>.AddListener("ControlMethodChanged", OnControlMethodChanged);
	}
	
	void OnDisable ()
	{
		Messenger<float>.RemoveListener ("PlayerJumped", OnPlayerJumped);
		Messenger<int>.RemoveListener ("Jumped_NumMatchedCells", OnJumped_NumMatchedCells);
		Messenger<int, float>.RemoveListener ("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.RemoveListener ("PlayerCrashLanded", OnPlayerCrashLanded);
		
		
		Messenger<bool>.RemoveListener("ControlMethodChanged", OnControlMethodChanged);
	}
	
	void RestoreSquattingAndTricks()
	{
		blockSquattingAndTricks = false;
	}
	
	void OnPlayerLandedOrCrashLanded ()
	{
		if (!Game.Instance.settings.finishedTutorial1)
		{
			blockSquattingAndTricks = true;
			// Invoke with a zero delay is avoided, so a non-positive setting unblocks immediately.
			if (CharacterManager.Instance.secondsToBlockSquattingAfterLanding > 0)
			{
				Invoke ("RestoreSquattingAndTricks", CharacterManager.Instance.secondsToBlockSquattingAfterLanding);
			}
			else //illegal to call Invoke with 0 seconds
			{
				RestoreSquattingAndTricks();
			}
		}
	}
	
	void OnPlayerCrashLanded()
	{
		OnPlayerLandedOrCrashLanded();
	}
	
	void OnPlayerLandedFromDistance(int dist, float time)
	{
		OnPlayerLandedOrCrashLanded();
	}
	
	public int GetCurrentTrickPendingScore() {
		return thisTrickScore;
	}
	
	public bool GetIsTrickCharging() //used by surfuserinput to determine if a strafe should start a trick when airborne (if an A/X/Y/B button [1-4] is held)
	{
		if (!CharacterManager.Instance.canJump)
			return false;
		
		if (blockSquattingAndTricks)
			return false;
		
		// Auto-strafing counts as charging even when no button is held.
		if (surfer.autoStrafeToWake)
			return true;
		
		
		return GetIsTrickButtonHeld();
	}
	
	bool GetIsTrickButtonHeld() //just a simple utility to condense some logic statements
	{
		return (aDown == true || bDown == true || xDown == true || yDown == true);
	}

	int CountDownButtons () //returns the number of held trick buttons
	{
		int num = 0;
		
		if (aDown)
			num++;
		if (bDown)
			num++;
		if (xDown)
			num++;
		if (yDown)
			num++;

		return num;
	}
	
	/// <summary>
	/// Ids: 1 = A, 2 = X, 3 = B, 4 = Y or A+B together. A+B is checked first so it wins over A
	/// alone; with several single buttons held, the earlier branch wins (A, then X, then Y, then
	/// B).
	/// </summary>
	public int GetTrickIDForCurrentButtons()
	{
		//determine which button is down
		//A = jump
		//B = spin
		if (aDown && bDown)
			return 4;
		else if (aDown)
			return 1;
		else if (xDown)
			return 2;
		else if (yDown)
			return 4;
		else if (bDown)
			return 3;
		return 0;
	}
	
	bool StartTrickIfButtonHeld() //simple utility to consolidate the repeated code of checking if a button is held to start a trick
	{
		int newTrick = GetTrickIDForCurrentButtons();
		if (newTrick > 0)
		{
			StartTrick(newTrick);
			return true;
		}
		return false;
	}
	
	/////EVENTS FROM SURFER.CS/////
	void OnJumped_NumMatchedCells(int numMatchedCells)
	{
	}
	
	void OnPlayerJumped(float airSeconds)
	{
		// Remembers the jump side so the spin trick in GetTrickRotation rolls the matching way; a
		// strafe of exactly 0 counts as right.
		jumpedOnLeft = surfer.strafe < 0.0f;
		airTime = 0;
		trickID = -1; //Make sure trickcycleduration is cleared out in case we didn't finish the previous trick.
		UpdateTrickScore (0);
		//if the trick is charging, we might want to start a trick immediately
		if (GetIsTrickCharging())
		{
			// Only X, Y or B buttons (id above 1) launch a trick at take-off; A alone is the plain
			// jump.
			if (GetTrickIDForCurrentButtons() > 1)
			{
				int newTrick = GetTrickIDForCurrentButtons();
				if (newTrick > 0) StartTrick(newTrick, true); //isLaunchTrick = true for more flexible trick restrictions
			}
			
			// This can run after the button trick above, so an auto-strafe trick overrides it.
			if (surfer.autoStrafeToWake && surfer.autoStrafeToWakeTrickID > 1)
			{
				StartTrick(surfer.autoStrafeToWakeTrickID, true);
			}
		}
	}
	
	void UpdateTrickScore (int newTrickScore)
	{
		thisTrickScore = newTrickScore;
	}
	
	//LOGIC / VALIDATION METHODS
	void MsgLanded() //called when the surfer lands
	{
		airTime = 0;
		trickID = -1; //Make sure trickcycleduration is cleared out in case we didn't finish the previous trick.
		
		ResetTrickTrailColors();
	}
	
	void MsgCrashLanded() //called when the surfer crash lands
	{
		airTime = 0;
		trickID = -1; //Make sure trickcycleduration is cleared out in case we didn't finish the previous trick.
		
		ResetTrickTrailColors();
	}
	
	//trick management
	void StartTrick(int trickID) { StartTrick(trickID, false); }
	/// <summary>
	/// isLaunchTrick is set before the unlock check, so even a rejected trick changes it.
	/// </summary>
	void StartTrick(int newTrickID, bool newIsLaunchTrick)
	{
		isLaunchTrick = newIsLaunchTrick;
		
		//if the trick isn't unlocked in the save data
		if (!Game.Instance.TrickUnlocked(newTrickID))
			return;
		
		if (newTrickID > 0 )
		{
			// Blocks a lower id when less than one second of the current trick remains. Example:
			// duration 2, timer 1.5 leaves 0.5, so the switch is refused.
			if (newTrickID < trickID && trickDuration - trickTimer < 1)
				return; //avoids downgrading to a lower trick near the start of the current one
			if (surfer.airSeconds <= 1.0f)
				return; //the jump must last more than 1 second to start a trick

			if (CharacterManager.Instance.safeTricksOnly)
			{
				// Example: 1.3 s of air left becomes 1.2 usable; a trick lasting 1.5 is refused
				// and TrickSafeFailed is broadcast.
				float timeLeftInAir = surfer.GetAirTimeRemaining() - 0.1f; //0.1f is 'safety' margin
				
				if (timeLeftInAir < CharacterManager.Instance.trickDurations[newTrickID - 1]) //trick IDs start at 1
				{
					Debug.Log("SAFESAFESAFESAFESAFESAFESAFESAFESAFESAFE failed. Air left:" + timeLeftInAir);
					Debug.Log("attempted trick required:" + CharacterManager.Instance.trickDurations[newTrickID - 1]);
					Messenger.Broadcast("TrickSafeFailed"); //the player's trick will not be started, so a GUI element is needed to inform them
					
					return;
				}
			}
			Messenger<int>.Broadcast("TrickStarted", newTrickID);
			
			//reset angles for single trick
			surfer.flipAngle = 0;
			surfer.spinAngle = 0;
			surfer.rollAngle = 0;
			
			// trickID only changes after every check above has passed, so a refused trick leaves
			// the running one untouched.
			trickID = newTrickID; //here is where trick is actually started

			//ADD TRICK POINTS
			float myMultiplier = isLaunchTrick ? CharacterManager.Instance.launchTrickMultiplier : 1.0f;
			
			switch (trickID)
			{
				case 0:
					Debug.LogError("SurferTricks: there is no trick 0");
					break;
			
				case 1: //a/jump
					trickDuration = CharacterManager.Instance.trickDurations[0];
					trickTimer = 0;
					// Score = global multiplier × (launch multiplier × points), truncated toward
					// zero by the int cast. Example: 2 × (1.5 × 100) = 300.
					UpdateTrickScore((int)(Game.Instance.GetTrickScoreMultiplier() * (myMultiplier * CharacterManager.Instance.trickPoints[0])));
					
					if (useXboxButtonColorsForTrickTrails) { SetTrickTrailColors(new Color(0, 1, 0)); }
					break;
				case 2: //x/wake jump
					trickDuration = CharacterManager.Instance.trickDurations[1];
					trickTimer = 0;
					UpdateTrickScore((int)(Game.Instance.GetTrickScoreMultiplier() * (myMultiplier * CharacterManager.Instance.trickPoints[1])));
					
					if (useXboxButtonColorsForTrickTrails) { SetTrickTrailColors(new Color(0, 0, 1)); }
					break;
				case 3: //b/spin
					trickDuration = CharacterManager.Instance.trickDurations[2];
					trickTimer = 0;
					UpdateTrickScore((int)(Game.Instance.GetTrickScoreMultiplier() * (myMultiplier * CharacterManager.Instance.trickPoints[2])));
					
					if (useXboxButtonColorsForTrickTrails) { SetTrickTrailColors(new Color(1, 0, 0)); }
					break;
				case 4: //y/both jump and spin
					trickDuration = CharacterManager.Instance.trickDurations[3];
					trickTimer = 0;
					UpdateTrickScore((int)(Game.Instance.GetTrickScoreMultiplier() * (myMultiplier * CharacterManager.Instance.trickPoints[3])));
					
					if (useXboxButtonColorsForTrickTrails) { SetTrickTrailColors(new Color(1, 0.75f, 0)); }
					break;
			}
		}
	}
	
	public void Update ()
	{
		// The previous count is kept before the flags are rebuilt, so UpdateTricks can spot a
		// press or release by comparing the two counts.
		prevDownButtonCount = downButtonCount;
		aDown = false;
		xDown = false;
		bDown = false;
		yDown = false;
		
		if (Input.GetButton("Button 1")) { aDown = true; } //A button
			if (Input.GetButton("Crouch (To Jump)"))	 { aDown = true; } //allow crouch button to jump
		if (Input.GetButton("Button 3")) { xDown = true; } //x button
		if (Input.GetButton("Button 2")) { bDown = true; } //b button
		if (Input.GetButton("Button 4")) { yDown = true; } //y button
		
		// The mouse only adds to the buttons while airborne, unless the mouse is the jump control.
		if (useMouseButtonsForJumps || surfer.isJumping) { if(Input.GetMouseButton(0)) { aDown = true; } } //mouse0, jump but only with mouse OR when jumping
		if (useMouseButtonsForJumps || surfer.isJumping) { if(Input.GetMouseButton(2)) { xDown = true; } } //mouse2, x button
		if (useMouseButtonsForJumps || surfer.isJumping) { if(Input.GetMouseButton(1)) { bDown = true; } } //mouse1, b button
		
		//fake y button
		if (useMouseButtonsForJumps || surfer.isJumping){
			// Left and right mouse together stand in for Y in the air, but only for A when
			// grounded, so a ground chord just charges a jump.
			if(Input.GetMouseButton(0) && Input.GetMouseButton(1)) {
				aDown = false;
				bDown = false;
				xDown = false;
				yDown = true;
		}}else{
			if(Input.GetMouseButton(0) && Input.GetMouseButton(1)) {
				aDown = true;
				bDown = false;
				xDown = false;
				yDown = false;
		}}

		downButtonCount = CountDownButtons();
	}
	
	//called when a trick finishes
	void OnTrickDone(int trickID, int points) {
		ResetTrickTrailColors();
		
		Messenger<int, int>.Broadcast("TrickDone", trickID, points);
		trickHUD_Manager.ReportTrickFinish(points);
	}

	void JumpAndStartTrick (int trickType)
	{
		// Types 0 and 1 only jump; A is the plain jump and not started as a trick here.
		surfer.Jump (SongSync.Playhead, false);
		
		if (trickType >= 2) StartTrick (trickType);
		
	}
	
	//jumping and trick handling
	public void Update_JumpHere() //must be called from surfer.cs at the appropriate place in the update logic
	{
		//jump at the optimal times (only on ramps)
		if (nextOptimalJumpIndex < Game.Instance.bestJumps.Length)
		{
			int highwayNumOptimalJump = Game.Instance.bestJumps[nextOptimalJumpIndex].highwayRing;
		
			// Once the playhead reaches the ring, the index always moves on whether or not a jump
			// happened, so each optimal jump is considered only once.
			if (SongSync.Playhead.iCurrentRing >= highwayNumOptimalJump)
			{
				//if this is a ramp (useRamps = true), jump immediately (if on a ramp-jump)
				if (!surfer.isJumping)
				{				
					if (useRamps)
					{
						// Even rings need strafe above 1 and odd rings need strafe below -1. A
						// strafe in [-1, 1] on the wrong side counts as a missed ramp.
						if ((highwayNumOptimalJump % 2 == 0 && surfer.strafe > 1) || (highwayNumOptimalJump % 2 != 0 && surfer.strafe < -1))
						{
							surfer.Jump(SongSync.Playhead, false);
							StartTrickIfButtonHeld();
						}
						else if ((highwayNumOptimalJump % 2 == 0 && surfer.strafe <= 1) || (highwayNumOptimalJump % 2 != 0 && surfer.strafe >= -1))
						{
							Messenger.Broadcast("PlayerMissedRamp", MessengerMode.DONT_REQUIRE_LISTENER);
						}
					}
					else
					{
						Messenger.Broadcast("WakeboarderCrossedOptimalJumpSpot", MessengerMode.DONT_REQUIRE_LISTENER);
					}
				}
	
				nextOptimalJumpIndex++;
			}
		}
		
		//JUMPING: jump when the A button is released
		if (CharacterManager.Instance.jumpButton)
		{
			// The jump fires on release: A was held last frame and is up now.
			if (!surfer.isJumping && !aDown && prevADown)
			{
				surfer.Jump(SongSync.Playhead, false); 
			}
		}
		
		// Must run after the release check, or prevADown would already equal aDown and no jump
		// would fire.
		prevADown = aDown; //this is here because jumping depends on the previous state of the jump keys
		
		
		//trickonlyobjects (currently quarterpipe ramp and pink bridge)
		if (trickID >= 0 && prevTrickID < 0)
		{
			trickOnlyObjects.SetActive(true);
		}
		else if (trickID < 0 && prevTrickID >= 0)
		{
			trickOnlyObjects.SetActive(false);
		}
		prevTrickID = trickID;
	} //end Update_JumpHere

	public void CancelTrick()
	{
		surfer.flipAngle = 0f;
		surfer.spinAngle = 0f;
		surfer.rollAngle = 0f;
		trickID = -1;
		trickTimer = 0;
	}
	
	/// <summary>
	/// The elapsed time is normalised by the trick's duration; past 1.0 there is no rotation.
	/// Example: trick 2 with duration 1 at 0.25 s gives 0.25 × -720 = a -180° flip.
	/// </summary>
	public static Vector3 GetTrickRotation(int trickID, float elapsed)
	{
		float progress;
		float localFlip = 0;
		float localSpin = 0;
		float localRoll = 0;
		switch (trickID)
		{
			case 1: //a/jump
				progress = elapsed / CharacterManager.Instance.trickDurations[0];
				if (progress > 1f) return Vector3.zero;
				localFlip = progress * 360f;
				break;
			case 2: //x/barrelroll
				progress = elapsed / CharacterManager.Instance.trickDurations[1];
				if (progress > 1f) return Vector3.zero;
				localFlip = progress * -2f * 360f;
				break;
			case 3: //b/spin
				progress = elapsed / CharacterManager.Instance.trickDurations[2];
				if (progress > 1f) return Vector3.zero;
				localRoll = progress * 3f * 360f * (jumpedOnLeft ? -1 : 1);
				break;
			case 4: //y/jumpSpin
				progress = elapsed / CharacterManager.Instance.trickDurations[3];
				if (progress > 1f) return Vector3.zero;
				localFlip = progress * 4f * 540f;
				localSpin = progress * 8f * 540f;
				localRoll = progress * 2f * 270f;
				break;
		}
		return new Vector3(localFlip, localSpin, localRoll);
	}
	
	//OVERALL DEGREE OF TRICK
	public float GetTrickAge() //age in the range of 0-1.
	{
		// Gives NaN or Infinity if trickDuration is 0.
		return (trickTimer / trickDuration);
	}
	
	public void UpdateTricks()
	{
		// trickID is passed as the size scale, so a higher trick draws wider trails.
		if (trickID > 0 && airTime > 0.2f) //only from high-ish points on the range
		{
			SetTrickTrailSizeScaler (trickID);
			if (!useXboxButtonColorsForTrickTrails) { SetTrickTrailColors(GlobalColors.HighwayColor); }
		}
		
		if (surfer.isJumping)
		{
			if (Game.Instance.GetIsMouseControl())
			{
				///MOUSE TRICK CONTROLS
				float wheel = Input.GetAxis("Mouse ScrollWheel");
				if (wheel > 0) { aDown = true; }
				if(Input.GetMouseButton(0)){
					aDown = true;
				}

				if(Input.GetMouseButton(0) && Input.GetMouseButton(1)) {
					if (trickID != 4)
					{
						// Y may replace another running trick only within its first 0.7 s.
						if (trickID < 0 || trickTimer < 0.7f)
						{
							StartTrick(4);
						}
					}
				} else if (Input.GetMouseButtonDown(0) || wheel > 0){
					if (CharacterManager.Instance.canDowngradeTricks || trickID < 0) //allow downgrade for this char, or no trick is running
					{
						if(trickID > 1 || trickID < 0) {
							if (wheel > 0) { StartTrick(1); }
							if (trickID != 4) { StartTrick(1); }
						}
					}
				} else if (wheel < 0 || Input.GetMouseButton(2)){
					if (CharacterManager.Instance.canDowngradeTricks || trickID < 0)
					{
						if(trickID > 2 || trickID < 0) {
								StartTrick(2); 
						}
					}
				} else if (Input.GetMouseButtonDown(1)){
					if (CharacterManager.Instance.canDowngradeTricks || trickID < 0)
					{
						if(trickID > 3 || trickID < 0) {
							if (trickID != 4) { StartTrick(3); }
						}
					}
				}
			}

			//START A TRICK OVERALL
			if (downButtonCount != prevDownButtonCount)
			{
				if (yDown || (aDown && bDown)) //y button or both jump and spin buttons
				{
					if (trickID > 4 || trickID < 0)
					{
						StartTrick(4);
					}
				}
				else
				{
					if(aDown){
						if (CharacterManager.Instance.canDowngradeTricks || trickID < 0)
						{
							if(trickID > 1 || trickID < 0){
								// A and X can't interrupt a Y trick until it has run more than one
								// second.
								if (trickID != 4 || trickTimer > 1.0f) { StartTrick(1); }
							}
						}
					}
					if(bDown){
					
						if (CharacterManager.Instance.canDowngradeTricks || trickID < 0)
						{
							if(trickID > 3 || trickID < 0){ StartTrick(3); }
						}
					}
					if(xDown){
						if (CharacterManager.Instance.canDowngradeTricks || trickID < 0)
						{
						if(trickID > 2 || trickID < 0){ if (trickID != 4 || trickTimer > 1.0f) { StartTrick(2); }
						}}
					}
				}
			}

			//TO DO TRICKS
			if (trickID > 0){
				surfer.wingedRollAngle = 0;
			
				//If at end of trick, report it and clear angles.
				if (trickTimer >= trickDuration)
				{
					surfer.flipAngle = 0;
					surfer.spinAngle = 0;
					surfer.rollAngle = 0;
					OnTrickDone(trickID, thisTrickScore);
					trickID = -1;
				}
				
				//Set angles based on time
				{
					float angle = trickTimer / trickDuration;
					Vector3 trickRot = GetTrickRotation(trickID, trickTimer);
					surfer.flipAngle = trickRot.x;
					surfer.spinAngle = trickRot.y;
					surfer.rollAngle = trickRot.z;
				}

				//raise trick timer
				trickTimer += Time.deltaTime;
			}
			
			airTime += Time.deltaTime;
		}
	} //end UpdateTricks()
}
