/*
 * Runs the in-game training for the wakeboard and wakeboard grid modes. Awake decides from the
 * chosen mode and the saved training level whether the course runs at all, and Start waits for
 * gameplay to begin, then resumes at the step that matches that level. Steps show timed popup text
 * and arm waiting flags or counters, and the Messenger event handlers at the end of the class
 * judge the player's jumps and tricks against them. Takeoff resets the per-jump trick counts and
 * stores the predicted air time and multiplier. Landing compares those with whatever challenge is
 * armed, then clears its flag or invokes its callback by name. Pause and UnPause freeze and
 * restore the game around yes/no popups whose buttons name the next step to run.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Drives the training flow. Steps are chained either by coroutines that poll waiting flags or by
/// Invoke calls made by method name, so renaming a step method silently breaks every string that
/// names it.
/// </summary>
public class TutorialPopups : MonoBehaviour {
	/// <summary>
	/// Refreshes both the child images and the text of the popup already open, using the three
	/// strings saved by the last LaunchPopup, so switching devices mid-popup changes its wording at
	/// once.
	/// </summary>
	private void OnCurrentInputDeviceChanged(Game.ControlMethod cm) { LoadAllTexturesByControlMethod(); SetPopupTextByControlMethod(); }
	public PauseScreenManager psm;
	public TrickHUD_Manager trickHUDManager;
	public GameObject focusToOnClose;
	/// <summary>
	/// Shows challenge progress. UpdateMissionText writes "n/2" here only while double flips are
	/// tracked and blanks it otherwise.
	/// </summary>
	public SpriteText missionText;
	/// <summary>
	/// Separate alert object driven by LaunchAlert through SetText and Open messages, apart from
	/// the main popup.
	/// </summary>
	public GameObject missionAlert;
	/// <summary>
	/// Small popup used by LaunchPopup and RepeatPopup. ClosePopup only broadcasts Close to it,
	/// while HidePopup deactivates it outright.
	/// </summary>
	public GameObject popup;
	public GameObject closeButton;
    /// <summary>
    /// ShowTraffic sets this manager's hide and collision flags together with the chainspans hide
    /// flag.
    /// </summary>
    public TrafficManager trafficManager;
    public Chainspans chainspans;
	
	/// <summary>
	/// The four pointer objects below are switched through their active flag. The minimap and score
	/// pointers also schedule their own hide.
	/// </summary>
	public GameObject minimapPointer;
	public GameObject scorePointer;
	public GameObject wakeL_Pointer;
	public GameObject wakeR_Pointer;
	public GameObject AApic;
	public GameObject hintButton;
	public GameObject howToJumpImage;
	public GameObject buttonBlueImage;
	public GameObject buttonRedImage;
	public GameObject buttonGreenImage;
	public GameObject buttonYellowImage;
	
	/// <summary>
	/// Large popup for long welcome texts. LaunchPopupBig opens it and freezes time, and
	/// CloseBigPopup closes it and restores time.
	/// </summary>
	public GameObject popupBig;
	public GameObject closeButtonBig;
	/// <summary>
	/// ShowYesNo_OnPopup sets these two buttons, writing the method name each one calls when
	/// clicked.
	/// </summary>
	public GameObject popup_YesButton;
	public GameObject popup_NoButton;
	public GameObject multiplierDisplay;
	public GameObject multiplierDisplayTrack;
	/// <summary>
	/// Used for the multiplier display toggles, while trickHUDManager above is used only to hide
	/// the trick HUDs when the big popup opens.
	/// </summary>
	public TrickHUD_Manager trickHUD;
	
	/// <summary>
	/// The three texts of the popup now showing, one per input device. They are kept so the text
	/// can be picked again when the device changes.
	/// </summary>
	private string popupText_Gamepad = string.Empty;
	private string popupText_Mouse = string.Empty;
	private string popupText_Keyboard = string.Empty;
	
	/// <summary>
	/// Set at takeoff and cleared in JumpEnded. Several steps wait or reschedule themselves while
	/// it is true, so tips do not appear mid-air. Once basic training is done, OnPlayerJumped
	/// returns before setting it.
	/// </summary>
	private bool isJumping = false;
	private bool isTricking = false;
	/// <summary>
	/// Counts takeoffs. The jump-teaching steps reset it to zero.
	/// </summary>
	private int jumpsStarted = 0;
	private int jumpsEnded = 0;
	private int tricksCompleted = 0;
	private int tricksStarted = 0;
    /// <summary>
    /// Completed-trick counts for the current jump, indexed by trick ID. Takeoff zeroes it and
    /// OnTrickDone adds to it.
    /// </summary>
    private int[] tricksCompletedThisJump;
    private int rampsMissed;

    /// <summary>
    /// Air time predicted at takeoff. Every air-time challenge and the jump-sign setting are judged
    /// on this value at landing.
    /// </summary>
    private float jumpTotalTime = 0f;
    private float jumpElapsedTime = 0f;
    private float jumpTimeStep = .1f;

    private int greysHit;
    private int optimalWakeboardJumpsMissed;
    /// <summary>
    /// Multiplier sent at takeoff by PlayerJumpedWithMultiplier. Both multiplier challenges compare
    /// against this value rather than currentMultiplier.
    /// </summary>
    private float jumpMultiplier;

    /// <summary>
    /// Set in OnPlayerJumped from the best-jump table and cleared at each takeoff.
    /// </summary>
    private bool jumpWasAtAnOptimalCountdownSpot = false;

    private int matchesCollected = 0;

    /// <summary>
    /// Highest predicted air time of any takeoff in this scene. It only grows.
    /// </summary>
    private float mostAirTimeThisRun = 0f;
    private int mostTricksThisRun = 0;

    /// <summary>
    /// Armed by the level 6 combo challenge. OnPlayerLanded clears it once one jump lands two
    /// different trick IDs from 1 to 4.
    /// </summary>
    private bool waitingForLandingAfterTrickCombo;
    private bool waitingForMultiplier_2;
    /// <summary>
    /// Latest value from TrickMultiplierChanged. It is shown in the text after the level 51
    /// multiplier challenge.
    /// </summary>
    private float currentMultiplier;
    private bool justTaughtJumping;
    private bool waitingForFirstJump;
    private bool trackingFirstDecentJump;
    private bool waitingForLanding;
    /// <summary>
    /// Threshold compared against jumpTotalTime at landing, for example 2 seconds for the first
    /// jump challenge.
    /// </summary>
    private float waitingForLanding_RequiredAirTime;
    /// <summary>
    /// Method invoked on success, or null when a coroutine polls waitingForLanding instead.
    /// </summary>
    private string waitingForLanding_SuccessFunctionName = string.Empty;
    private bool waitingForTrickLanding;
    /// <summary>
    /// Read only while waitingForTrickLanding is true, and WaitForLandingAfterTrick sets both
    /// together, so the -1 start value is never used as an index.
    /// </summary>
    private int waitingForTrickLanding_trickID = -1;
    private int waitingForTrickLanding_count;
    private string waitingForTrickLanding_SuccessFunctionName = string.Empty;
    private int numJumpsWithTricksCompleted;
    private bool waitingForFirstMultiplierChallenge;
    /// <summary>
    /// Name invoked half a second after the first multiplier challenge succeeds. It is set together
    /// with its waiting flag.
    /// </summary>
    private string firstMultiplierChalleng_CallbackFunction = string.Empty;
    private bool waitingForFinalChallenge;
    /// <summary>
    /// Points one landing must reach to clear waitingForFinalChallenge. The level 52 path raises it
    /// to 12000, and FinalChallenge does not change it.
    /// </summary>
    private int finalChallengeRequiredPoints = 8000;
    private bool waitingForFirstTrickSuccess;
    private int doubleFlipTrackedCounter;
    private bool waitingForBackflip;
    private bool waitingForTwist;
    private bool watchingForMultiplierChallenge;
    /// <summary>
    /// Multiplier a jump must have at takeoff for either multiplier challenge. Both challenge
    /// setups write 2, and Pro6 shows this value in its text, which reads "1.8" if nothing has
    /// changed it.
    /// </summary>
    private float multiplierChallengeMultiplier = 1.8f;
    private bool trackingDoubleFlipTricks;
    private int numDoubleFlipTricksDone;
    private bool trackingProUnlockScoreJump;
    private int pointsUsedToUnlockAllCharacters;
    private int decentAirTimeCounter;
    private int totatTricksCompletedThisJump;
    private int mediumJumpAirTime = 2;
    private int bigJumpAirTime = 4;
    private float firstTrickMultiplierGoal = 2f;
    private int jumpPointsToUnlockAllCharacters = 15000;

    /// <summary>
    /// Static, so it keeps its value across scene loads. Awake resets it before deciding again.
    /// </summary>
    public static bool useTutorial = false;

    /// <summary>
    /// Also static and recomputed in each Awake. It is true only while the tutorial runs past level
    /// 1.
    /// </summary>
    public static bool forceJumpMarkersOff = false;

	private void Awake() { 
		// Both statics are cleared first so that a value from an earlier scene cannot carry into a
		// mode that no longer qualifies. The mode name is lowercased, so "Wakeboard Grid" matches
		// "wakeboard grid".
		useTutorial = false;
		// && binds tighter than ||, so this reads as (wakeboard and level under 50) or (grid and
		// level under 100). Levels 50 to 99 resume the second course only in grid mode.
		if(ModeSelect.selectedModeScript.dir.Name.ToLower() == "wakeboard" && Game.Instance.settings.trainingLevel < 50 ||
		   ModeSelect.selectedModeScript.dir.Name.ToLower() == "wakeboard grid" && Game.Instance.settings.trainingLevel < 100){
			useTutorial = true;
		}
		
		forceJumpMarkersOff = false;
		// Level 0 keeps the white jump markers and so does level 1. From level 2 on, the player
		// has moved past the rewind that removes them.
		if(useTutorial && Game.Instance.settings.trainingLevel > 1){
			forceJumpMarkersOff = true;
		}
    }

	/// <summary>
	/// Runs as a coroutine. It hides the jump image and the yes/no buttons at once, then waits
	/// frame by frame for gameplay to start before touching the popups, the HUD and the saved
	/// level.
	/// </summary>
	IEnumerator Start() {
		ShowHowToJumpImage(false);
		ShowYesNo_OnPopup(false);
		
		// There is no timeout, so if gameplay never starts, the tutorial never begins.
		while(!Game.Instance.gameplayStarted) { yield return new WaitForEndOfFrame(); }
		popup.SetActiveRecursively(false);
		popupBig.SetActiveRecursively(false);
		UpdateMissionText();

		if(!useTutorial) {
			// Outside the tutorial, the multiplier HUD is hidden only in non-grid modes. Grid mode
			// keeps it.
			if(!CharacterManager.Instance.usePuzzleGrid){
				trickHUD.ShowMultiplier(false);
				multiplierDisplay.renderer.enabled = false;
				multiplierDisplayTrack.SetActive(false);
			}
			
			// Disabling the object runs OnDisable, so no player events reach a tutorial that is
			// not in use.
			this.gameObject.SetActive(false);
		} else {
			// The tutorial starts with the multiplier display and traffic hidden. Only the level
			// 50 to 52 cases below turn them back on.
			trickHUD.ShowMultiplier(false);
			multiplierDisplay.renderer.enabled = false;
			multiplierDisplayTrack.SetActive(false);
			ShowTraffic(false);
			// trainingLevel is the saved checkpoint. Each case resumes the chain at the step that
			// set it, so any new value written in a step needs a matching case here. Level 5, for
			// example, falls to the error branch.
			switch(Game.Instance.settings.trainingLevel){
			// For example, a saved level of 2 starts PostRewind with true, so its first popup
			// mentions the rewind, while 3 passes false.
			case 0:
				StartCoroutine(StartWakeboardTutorial());
				CharacterManager.Instance.useJumpMarkers = true;
				break;
			case 1:
				StartCoroutine(WakeboardTutorial_FirstDoubleFlip());
				CharacterManager.Instance.useJumpMarkers = true;
				break;
			case 2:
				StartCoroutine(WakeboardTutorial_PostRewind(true));
				CharacterManager.Instance.useJumpMarkers = false;
				break;
			case 3:
				StartCoroutine(WakeboardTutorial_PostRewind(false));
				CharacterManager.Instance.useJumpMarkers = false;
				break;
			case 4:
				StartCoroutine(ExplainingTricks1_StartsPauseCO());
				// StartCoroutine runs the coroutine up to its first yield before returning. Its
				// LockAllTricks and its unlocks of tricks 1 and 2 therefore happen first, and this
				// UnlockAllTricks runs after them, so at level 4 every trick ends up unlocked.
				Game.Instance.UnlockAllTricks();
				CharacterManager.Instance.useJumpMarkers = false;
				break;
			case 6:
				StartCoroutine(FinishWakeboardTutorial1_FinalChallenge());
				Game.Instance.UnlockAllTricks();
				CharacterManager.Instance.useJumpMarkers = false;
				break;
			case 50:
				// StartWakeboardTutorial2 yields at once, so the settings below take effect before
				// any of its popups. Traffic stays hidden until it calls ShowTraffic(true) later.
				StartCoroutine(StartWakeboardTutorial2());
                CharacterManager.Instance.useJumpMarkers = false;
				Game.Instance.UnlockAllTricks();
				ShowTraffic(false);
				trickHUD.ShowMultiplier(true);
				multiplierDisplay.renderer.enabled = true;
				multiplierDisplayTrack.SetActive(true);
				break;
			case 51:
                StartCoroutine(SecondPart_WakeboardTutorial2());
				CharacterManager.Instance.useJumpMarkers = false;
				Game.Instance.UnlockAllTricks();
				ShowTraffic(true);
				trickHUD.ShowMultiplier(true);
				multiplierDisplay.renderer.enabled = true;
				multiplierDisplayTrack.SetActive(true);
				break;
			case 52:
                StartCoroutine(ThirdPart_WakeboardTutorial2());
				CharacterManager.Instance.useJumpMarkers = false;
				Game.Instance.UnlockAllTricks();
				ShowTraffic(true);
				trickHUD.ShowMultiplier(true);
				multiplierDisplay.renderer.enabled = true;
				multiplierDisplayTrack.SetActive(true);
				break;
			default:
				Debug.LogError("Training level not recognized: " + Game.Instance.settings.trainingLevel);
				break;
			}
		}
		// The per-jump trick counter is created only after gameplay starts. A jump or trick event
		// arriving before then would index a null array. Landing events also index it while the
		// component stays disabled only if the listeners were registered first.
		tricksCompletedThisJump = new int[ 5 ];
	}

	/// <summary>
	/// Freezes play around a question popup. It sets the pause flag, pauses the music, drops the
	/// time scale and frees the mouse pointer, and UnPause reverses each of these.
	/// </summary>
	private void Pause() {
		isTutorialPaused = true;
		// Pause and UnPause must pair up. UnPause also restores the volume to full and relocks the
		// cursor, which undoes the music fade done before Pause.
		Music.Instance.Pause(true);
		// The time scale is kept just above zero rather than at zero. Popups and fades therefore
		// time themselves with realtimeSinceStartup or frame waits, because WaitForSeconds would
		// hardly advance here.
		Time.timeScale = 0.0000001f;
		Screen.lockCursor = false;
	}

	/// <summary>
	/// Only Pause and UnPause set this. The big popup freezes time through its own coroutine, and
	/// CloseBigPopup restores time without changing this flag.
	/// </summary>
	public static bool isTutorialPaused = false;

	private void UnPause() {
		isTutorialPaused = false;
		// Sets the scale to 1 outright rather than restoring an earlier value.
		Time.timeScale = 1f;
		Music.Instance.Pause(false);
		Music.Instance.SetVolume(1f);
		Screen.lockCursor = true;
		// Clears the gamepad focus left on the yes/no buttons so input returns to gameplay.
		UIGamepadManager.instance.ClearHoverFocus();
	}

	private void ShowTraffic(bool show){
		trafficManager.hideBlocks = !show;
		trafficManager.ignoreCollisions = !show;
		// Hiding blocks and ignoring collisions are always set together, so blocks that can't be
		// seen also can't be hit.
		chainspans.hide = !show;
	}

	private void LoadAllTexturesByControlMethod(){
		// Each child image chooses its own texture for the current input device. Receivers are
		// optional.
		gameObject.BroadcastMessage("LoadTextureByControlMethod", SendMessageOptions.DontRequireReceiver);
	}
	
	public void ShowYesNo_OnPopup(bool show, string yesText = null, string yesFunc = null, string noText = null, string noFunc = null){
		// A button is shown only if its label is non-empty and show is true. Its click calls the
		// named method on the button's target through UIButton.methodToInvoke.
		if(yesText != null && yesText.Length > 0 && show){
			popup_YesButton.SetActiveRecursively(true);
			UIGamepadManager.instance.HoverFocusTo(popup_YesButton);
			// The button's target method is rewritten on each call, so the button calls the method
			// named by the latest popup. For example, Yes "RestartAfterAlerting" with Later
			// "UnpauseAnd_ContinueWithWhiteMarks" shows both buttons, with focus on Yes.
			UIButton theButton = popup_YesButton.GetComponentInChildren<UIButton>();
			theButton.methodToInvoke = yesFunc;
			popup_YesButton.SendMessage("SetText", yesText);
		} else {
			popup_YesButton.SetActiveRecursively(false);
		}
		if(noText != null && noText.Length > 0 && show){
			popup_NoButton.SetActiveRecursively(true);
			// Gamepad focus goes to No only when there is no Yes button. Otherwise focus stays on
			// Yes.
			if(yesText == null || yesText.Length < 1) {
				UIGamepadManager.instance.HoverFocusTo(popup_NoButton);
			}
			UIButton theButton = popup_NoButton.GetComponentInChildren<UIButton>();
			theButton.methodToInvoke = noFunc;
			popup_NoButton.SendMessage("SetText", noText);
		} else {
			popup_NoButton.SetActiveRecursively(false);
		}
	}
	
	public void ShowGreenButton(bool show){
		LoadAllTexturesByControlMethod();
		// Ignores show and always hides the image.
		buttonGreenImage.renderer.enabled = false;
	}
	
	public void ShowBlueButton(bool show){
		LoadAllTexturesByControlMethod();
		// Ignores show and always hides the image.
		buttonBlueImage.renderer.enabled = false;
	}
	
	public void ShowRedButton(bool show){
		LoadAllTexturesByControlMethod();
		buttonRedImage.renderer.enabled = show;
	}
	
	public void ShowYellowButton(bool show){
		LoadAllTexturesByControlMethod();
		buttonYellowImage.renderer.enabled = show;
	}
	
	public void ShowHowToJumpImage(bool show){
		LoadAllTexturesByControlMethod();
		howToJumpImage.renderer.enabled = show;
	}
	
	public void ShowHint(bool show){
	}
	
	public void ShowHintButton(bool show){
	}
	
	private void ShowAAPic(bool show){
		// Uses the active flag, which acts on this object only and not recursively as
		// SetActiveRecursively does.
		AApic.active = show;
	}
	
	private void ShowWakePointers(){
		wakeL_Pointer.active = true;
		wakeR_Pointer.active = true;
	}
	
	private void HideWakePointers(){
		wakeL_Pointer.active = false;
		wakeR_Pointer.active = false;
	}
	
	private void ShowMinimapPointer(){
		minimapPointer.active = true;
		// Hides itself after 5 seconds of game time. An earlier explicit Hide call does not cancel
		// this pending Invoke.
		Invoke("HideMinimapPointer", 5f);
	}
	
	private void HideMinimapPointer(){
		minimapPointer.active = false;
	}
	
	private void ShowScorePointer(){
		scorePointer.active = true;
		// Same self-hiding pattern as the minimap pointer, after 4 seconds. Invoke counts game
		// time, so while the tutorial is paused this delay barely advances.
		Invoke("HideScorePointer", 4f);
	}
	
	private void HideScorePointer(){
		scorePointer.active = false;
	}
	
	/// <summary>
	/// The wait is measured in level time, so it stalls while the tutorial's pause holds the time
	/// scale near zero.
	/// </summary>
	IEnumerator QuietMusicForTime(float quietTime){
		// For example, with quietTime 6 the volume sits at 0.2 for about 6 unpaused seconds, then
		// returns to 1.
		Music.Instance.SetVolume(.2f);
		float startTime = Time.timeSinceLevelLoad;
		float currentTime = startTime;
		while(currentTime - startTime < quietTime) {
			currentTime = Time.timeSinceLevelLoad;
			// The time is read before yielding, so the loop ends on the first frame whose check
			// sees the full quietTime elapsed.
			yield return new WaitForEndOfFrame();
		}
		Music.Instance.SetVolume(1);
		yield return 0;
	}

    /// <summary>
    /// Counts real time, so the wait still ends while the time scale is nearly zero.
    /// </summary>
    public static
    IEnumerator WaitForRealSeconds(float seconds) {
        // The end time is fixed on entry. Called at a real time of 10 with 2 seconds, it resumes
        // on the first frame at or after 12.
        float endTime = Time.realtimeSinceStartup + seconds;
        while(Time.realtimeSinceStartup < endTime) {
            yield return null;
        }
    }

	/// <summary>
	/// First course, level 0. Each challenge arms a waiting flag, which OnPlayerLanded clears, and
	/// the coroutine polls that flag. RepeatPopup reshows the current text every 45 seconds until
	/// it is cancelled.
	/// </summary>
	IEnumerator StartWakeboardTutorial(){
		// This course uses only trick 1, so all tricks are locked first and then that one is
		// unlocked, whatever an earlier run left unlocked.
		Game.Instance.LockAllTricks();
		Game.Instance.UnlockTrick(1);
		
		LaunchPopup("Watch how the water is shaped by the music.", 6f);
		// WaitForSeconds counts game time. This course does not pause, so these waits match real
		// seconds.
		yield return new WaitForSeconds(2);
		ShowMinimapPointer();
		yield return new WaitForSeconds(3);
		HideMinimapPointer();
		yield return new WaitForSeconds(5);
		
		LaunchPopup("When the song is quiet, the track slopes up.",6f);
		yield return new WaitForSeconds(6);
		LaunchPopup("When the song is loud, the track rushes down.",6f);
		yield return new WaitForSeconds(6);
		LaunchPopup("These ups and downs form wavetops to jump from.",6f);
		yield return new WaitForSeconds(6);
		LaunchPopup("For now, White lines on the water mark wavetops for you.",6f);
		yield return new WaitForSeconds(6);
		
		ShowWakePointers();
		// The three-string overload takes gamepad, mouse and keyboard text in that order, and
		// SetPopupTextByControlMethod picks one.
		LaunchPopup("Wake-Jump: HOLD A and turn sharp.",
			"Wake-jump: HOLD click (or space) and then steer into a wake.",
			"Wake-Jump: HOLD SPACE and turn sharp.",6f);
		ShowHowToJumpImage(true);
		
		justTaughtJumping = true;
		jumpsStarted = 0;
		ShowYesNo_OnPopup(false);
		// The first repeat comes after 45 seconds and then every 45. Each time, RepeatPopup
		// reopens the current text for 6 seconds, until CancelInvoke stops it.
		InvokeRepeating("RepeatPopup",45,45);
		
		// A threshold of 0.1 seconds accepts any jump at all as the first wake-jump.
		WaitForLandingAfterAirTime(.1f, null);
		// Polled each frame. OnPlayerLanded clears the flag, and since no callback name was given,
		// nothing else runs.
		while(waitingForLanding){ yield return null; }
		
		HideWakePointers();
		CancelInvoke("RepeatPopup");
		
		LaunchPopup("Good.",6f);
		yield return new WaitForSeconds(1.5f);
		
		LaunchPopup("Jump Challenge: wakejump, and catch 2.0 seconds of air off a white wavetop.",6f);
		ShowYesNo_OnPopup(false);
		InvokeRepeating("RepeatPopup",45,45);
		WaitForLandingAfterAirTime(2f, null);
		// The jump image shown earlier is shown again here. Each call also reloads the device
		// textures.
		ShowHowToJumpImage(true);
		while(waitingForLanding){ yield return null; }
		
		CancelInvoke("RepeatPopup");
		LaunchPopup("Good!",6f);
		yield return new WaitForSeconds(1.5f);
		
		LaunchPopup("Trick challenge: wakejump, then press A while in the air to flip.",
			"Trick challenge: wakejump, then left click while in the air to flip.",
			"Trick challenge: wakejump, then press '1' while in the air to flip.",6f);
		InvokeRepeating("RepeatPopup",45,45);
		ShowYesNo_OnPopup(false);
		// Trick ID 1 is the flip unlocked above, and a count of 1 needs one flip to be landed.
		WaitForLandingAfterTrick(1,1, null);
		while(waitingForTrickLanding) { yield return null; }
		
		LaunchPopup("Great!",6f);
		yield return new WaitForSeconds(1.5f);
		LaunchPopup("With big air, your can flip more than once",6f);
		
		yield return new WaitForSeconds(6f);
		// Hands over to the level 1 step and lets this coroutine end. The next coroutine writes
		// level 1 before its first yield.
		StartCoroutine(WakeboardTutorial_FirstDoubleFlip());
	}

    /// <summary>
    /// Level 1. This step is saved before its challenge, so quitting midway resumes here.
    /// </summary>
    IEnumerator WakeboardTutorial_FirstDoubleFlip() {
        // Locking again means the trick set is the same whether this step is reached from level 0
        // or from a saved level 1.
        Game.Instance.LockAllTricks();
        Game.Instance.UnlockTrick(1);
        Game.Instance.settings.trainingLevel = 1;

        LaunchPopup("Trick challenge: wakejump, then complete a double-flip jump (press A twice).",
            "Trick challenge: wakejump, then complete a double-flip jump (click twice).",
            "Trick challenge: wakejump, then complete a double-flip jump ('1' twice).", 6f);
        InvokeRepeating("RepeatPopup", 45, 45);

        ShowYesNo_OnPopup(false);
        // Counts reset at each takeoff, so both flips must land within one jump.
        WaitForLandingAfterTrick(1, 2, null);
        while(waitingForTrickLanding) { yield return null; }

        LaunchPopup("You did it! Each flip scores 300 points!", 6f);
        yield return new WaitForSeconds(4);
        LaunchPopup("You've finished your first phase of training!", 6f);
        yield return new WaitForSeconds(6);
        LaunchPopup("Now you'll catch air without the white lines marking wavetops for you.", 6f);
        yield return new WaitForSeconds(6f);
        // The countdown steps are 2 seconds of game time apart.
        LaunchPopup("Rewinding song in 3...", 6f);
        yield return new WaitForSeconds(2);
        LaunchPopup("2...", 6f);
        yield return new WaitForSeconds(2);
        LaunchPopup("1...", 6f);
        yield return new WaitForSeconds(2);

        CharacterManager.Instance.useJumpMarkers = false;
        // Saved as level 2 before the scene reloads, so Start resumes with
        // WakeboardTutorial_PostRewind(true).
        Game.Instance.settings.trainingLevel = 2;
        Game.Instance.settings.save();
        // The reload runs Start again, which reads the saved level 2 and resumes there.
        Application.LoadLevel("RestartGameplay");
    }

    /// <summary>
    /// Levels 2 and 3. At level 2 the text mentions the song restart; at level 3 it is a plain
    /// resume. The step is re-saved as 3 at once, so a second reload does not claim a rewind.
    /// </summary>
    IEnumerator WakeboardTutorial_PostRewind(bool didJustRewind) {
        // Same trick set as the earlier steps: only the flip.
        Game.Instance.LockAllTricks();
        Game.Instance.UnlockTrick(1);
        if(didJustRewind){
            LaunchPopup("Same song. No white stripes marking wavetops for you.", 6f);    
        } else {
            LaunchPopup("Now there's no white stripes marking wave tops.", 6f);
        }
        Game.Instance.settings.trainingLevel = 3;
        
        // The score pointer hides itself 4 seconds later through its own Invoke.
        ShowScorePointer();
        yield return new WaitForSeconds(6);
        LaunchPopup("You can't get good air everywhere, just at certain places.", 6f);
        yield return new WaitForSeconds(6);
        // Each tip waits until the player has landed, so popups do not appear in the middle of a
        // jump.
        while(isJumping) { yield return null; }
        
        HideScorePointer();
        yield return new WaitForSeconds(5);
        
        while(isJumping) { yield return null; }
        ShowMinimapPointer();
        LaunchPopup("The minimap shows the biggest jumps.", 6f);
        yield return new WaitForSeconds(5);
        
        while(isJumping) { yield return null; }
        HideMinimapPointer();
        LaunchPopup("Big changes in song intensity (quiet to loud) => big air!",6f);
        yield return new WaitForSeconds(5);
        
        while(isJumping) { yield return null; }
        ShowHowToJumpImage(true);
        LaunchPopup("Now catch 2.0 seconds of air off a wavetop (no white lines marking wavetops for you).",6f);
		ShowYesNo_OnPopup(false);
        InvokeRepeating("RepeatPopup",45,45);
        // Judged on predicted air time, so a jump predicted at 2.0 seconds or more passes.
        WaitForLandingAfterAirTime(2f, null);
        while(waitingForLanding){ yield return null; }

        CancelInvoke("RepeatPopup");
        ShowHowToJumpImage(false);
        LaunchPopup("Excellent!",6f);
        yield return new WaitForSeconds(1.5f);
        LaunchPopup("To complete 3 flips in one jump, you'll first need to catch at least 3 seconds of air.", 6f);
        yield return new WaitForSeconds(6f);
        LaunchPopup("You can't catch 3.0 seconds of air just anywhere, only off bigger wavetops (check your minimap).", 6f);
        yield return new WaitForSeconds(6f);
        LaunchPopup("Trick challenge: wakejump, then do 3 flips in one jump (A button).",
            "Trick challenge: wakejump, then do 3 flips in one jump (Left-Click or '1' key).",
            "Trick challenge: wakejump, then do 3 flips in one jump ('1' key).", 6f);
		ShowYesNo_OnPopup(false);
        InvokeRepeating("RepeatPopup",45,45);
        // Three flips of trick 1 must land in one jump. The popup notes this needs about 3 seconds
        // of air.
        WaitForLandingAfterTrick(1,3, null);
        while(waitingForTrickLanding){ yield return null; }

        LaunchPopup("Awesome!", 6f);
        yield return new WaitForSeconds(2f);

        StartCoroutine(ExplainingTricks1_StartsPauseCO());
    }

    /// <summary>
    /// Level 4 step. It unlocks the flip and the backflip (IDs 1 and 2), shows the backflip popups
    /// and then ends, leaving the named callback to start the next coroutine when the backflip
    /// lands.
    /// </summary>
    IEnumerator ExplainingTricks1_StartsPauseCO() {
        Game.Instance.LockAllTricks();
        Game.Instance.UnlockTrick(1);
        Game.Instance.UnlockTrick(2);
        Game.Instance.settings.trainingLevel = 4;

        LaunchPopup("You've unlocked a 2-second backflip trick (wakejump, then X button).",
            "You've unlocked a 2-second backflip trick (wakejump, then Mousewheel Back or '2' key).",
            "You've unlocked a 2-second backflip trick (wakejump, then '2' key).",
            6f);
        yield return new WaitForSeconds(6);
        LaunchPopup("Trick Challenge: wakejump, then do a backflip (X button)",
            "Trick Challenge: wakejump, then do a backflip (Mousewheel back)",
            "Trick Challenge: wakejump, then do a backflip ('2' key)",
            6f);
        // Continues through a named callback instead of polling the flag, which ends this
        // coroutine.
        WaitForLandingAfterTrick(2, 1, "Report_FirstBackflipDoneWithoutLines");
    }

    /// <summary>
    /// Invoke and popup buttons call methods by name. Calling an iterator method that way only
    /// builds its enumerator and runs none of its body, so this plain method starts the coroutine.
    /// </summary>
    void Report_FirstBackflipDoneWithoutLines() {
        StartCoroutine(ContinueTutorialAfterBackflip());
    }

    IEnumerator ContinueTutorialAfterBackflip() {
        LaunchPopup("YES! Each 2-second backflip is worth 1,000 points!", 6f);
        yield return new WaitForSeconds(6);
        // Unlocks the twist (3) and the uber-trick (4) before the twist challenge.
        Game.Instance.UnlockTrick(3); Game.Instance.UnlockTrick(4);
        LaunchPopup("Now try the 3-second triple twist trick (wakejump, then B button)",
            "Now try the 3-second triple twist trick (wakejump, then Right-Click or '3' key)",
            "Now try the 3-second triple twist trick (wakejump, then '3' key)", 6f);
        // Only trick ID 3 meets this wait. An uber-trick alone leaves it armed, unlike the
        // waitingForTwist check in OnPlayerLanded.
        WaitForLandingAfterTrick(3, 1, null);
        while(waitingForTrickLanding) { yield return null; }
        LaunchPopup("SuWeeeet! Each 3-second twist is worth 3,000 points!", 6f);
        yield return new WaitForSeconds(6);
        LaunchPopup("The uber-trick takes 5-seconds and is worth 10,000 points! (wakejump, then Y button)",
            "The uber-trick takes 5-seconds and is worth 10,000 points! (wakejump, then Both Mouse buttons or '4' key)",
            "The uber-trick takes 5-seconds and is worth 10,000 points! (wakejump, then '4' key)", 6f);
        // After this wait the music fades and the game pauses for the uber explanation chain.
        yield return new WaitForSeconds(4);

        // Fades the volume from 1 to 0 over one real second before pausing. For example, 0.4
        // seconds in, the volume is 0.6.
        float fadeStartTime = Time.realtimeSinceStartup;
        while(true) {
            float delta = Time.realtimeSinceStartup - fadeStartTime;
            if(delta <= 1){
                Music.Instance.SetVolume(1f - delta);
            } else {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        // Popup buttons chain the paused steps: OK calls ExplainingUber2, then ExplainingUber3,
        // then ExplainingUber4, which unpauses.
        ShowYesNo_OnPopup(true, "OK", "ExplainingUber2");
        
        // Paused after the buttons are set up. The buttons work in real time, so they respond
        // while the game is frozen.
        Pause();
    }

    /// <summary>
    /// Runs from the OK button while the game is still paused. LaunchPopup clears the buttons, so
    /// the next button is set after it.
    /// </summary>
    void ExplainingUber2(){
        ShowMinimapPointer();
        LaunchPopup("Some songs have big enough wavetops to pull off the 5-second uber-trick. Watch for them!", 6f);
        ShowYesNo_OnPopup(true, "I will", "ExplainingUber3");

        // Unlocks every trick and records that in settings.
        Game.Instance.UnlockAllTricks();
        Game.Instance.settings.unlockedAllTricks = true;
    }

    void ExplainingUber3() {
        LaunchPopup("You're now ready to collect blocks for extra points while jumping and tricking.", 6f);
        ShowYesNo_OnPopup(true, "Yes", "ExplainingUber4");
    }

    void ExplainingUber4() {
        // Unpausing comes first, since the countdown coroutine below waits in game time and would
        // barely advance at the paused scale.
        UnPause();
        HidePopup();
        StartCoroutine(AddBlocksAfterCountdown());
        // The pointer's own 5 second hide was queued in game time during the pause, so it is
        // hidden here directly.
        HideMinimapPointer();
    }

    IEnumerator AddBlocksAfterCountdown() {
        // Counts game time, so the countdown starts 4 seconds after unpausing and ticks once per
        // second.
        yield return new WaitForSeconds(4);
        LaunchPopup("3...", 6f);
        yield return new WaitForSeconds(1);
        LaunchPopup("2...", 6f);
        yield return new WaitForSeconds(1);
        LaunchPopup("1...", 6f);
        yield return new WaitForSeconds(1);
        HidePopup();
        // Blocks appear only after "1..." has been hidden.
        ShowTraffic(true);
        yield return new WaitForSeconds(5);
        LaunchPopup("Hit colors. Dodge greys. Jump and trick too!", 2f);
        // The 20 second wait runs in game time, so it only counts down while the game is unpaused.
        yield return new WaitForSeconds(20);

        StartCoroutine(FinishWakeboardTutorial1_FinalChallenge());
    }

    IEnumerator FinishWakeboardTutorial1_FinalChallenge(){
        // Written first so that a reload during this challenge resumes here through Start's case
        // 6.
        Game.Instance.settings.trainingLevel = 6;
        LaunchPopup("Trick Combo Challenge: do at least 2 different tricks in a single jump.", 2f);
        // Cleared in OnPlayerLanded when a single jump lands at least two different tricks among
        // IDs 1 to 4. Trick ID 0 is not counted.
        waitingForLandingAfterTrickCombo = true;
        while(waitingForLandingAfterTrickCombo) {yield return null;}

        // Level 50 starts the grid course and also stops this tutorial from running in plain
        // wakeboard mode, per Awake.
        Game.Instance.settings.trainingLevel = 50;
        // Flags the grid mode as newly unlocked. The string matches the lowercased mode name that
        // Awake compares against.
        Game.Instance.justUnlockedCharacters = true;
        Game.Instance.justUnlockedCharacter = "wakeboard grid";
        LaunchPopup("Mode unlocked! Wakeboard Grid", 2f);
        // Stops any popup repeater still running from earlier challenges.
        CancelInvoke("RepeatPopup");
        yield return new WaitForSeconds(7f);
        HidePopup();
    }

    #region WakeboardTutorial2

    IEnumerator StartWakeboardTutorial2() {
        // All waits here count game time. Traffic appears 23 seconds in (7 + 6 + 6 + 4), and the
        // second part starts at 57 seconds.
        yield return new WaitForSeconds(7);
        LaunchPopup("Now you're ready to compete.", 6f);
        yield return new WaitForSeconds(6);
        LaunchPopup("There's on online leaderboard for every song.", 6f);
        yield return new WaitForSeconds(6);
        LaunchPopup("Use your trick multiplier (shown on your board and above the grid) for big points.", 6f);
        yield return new WaitForSeconds(4);
        ShowTraffic(true);
        yield return new WaitForSeconds(20);

		// These popups stay open for 1 real second while the waits between them are 6 seconds, so
		// each text shows briefly and its close timer then closes it.
		LaunchPopup("The more blocks in your grid, the higher your trick multiplier",1f);
        yield return new WaitForSeconds(6);
		LaunchPopup("Your trick multiplier applies to every trick you do in a jump",1f);
        yield return new WaitForSeconds(6);
		LaunchPopup("Multiplier challenge: Fill your grid up enough so that your multiplier gets to 2.0 (or higher)",1f);
        yield return new WaitForSeconds(2);

        StartCoroutine(SecondPart_WakeboardTutorial2());
    }

    /// <summary>
    /// Level 51 resumes here. The flag clears when the multiplier reported by
    /// TrickMultiplierChanged reaches 2 or more.
    /// </summary>
    IEnumerator SecondPart_WakeboardTutorial2() {
        // The flag is cleared only in OnTrickMultiplierChanged. A multiplier that is already 2 or
        // more when this runs counts only at the next change event.
        waitingForMultiplier_2 = true;
        while(waitingForMultiplier_2) { yield return null; }

		// The format "#.#" shows 2 as "2", and shows 2.34 as "2.3".
		LaunchPopup("Great! You filled up your grid enough so that your multiplier got to " + currentMultiplier.ToString("#.#"),1f);

        // Written after the challenge, so a reload at level 51 replays this challenge but skips
        // the intro of the level 50 step.
        Game.Instance.settings.trainingLevel = 51;

        //fade the music
        float fadeStartTime = Time.realtimeSinceStartup;
        while(true) {
            float delta = Time.realtimeSinceStartup - fadeStartTime;
            if(delta <= 1){
                Music.Instance.SetVolume(1f - delta);
            } else {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        // The OK button leads into the paused chain ExplainingMultiplier2, 2p5, 3 and 4, each of
        // which sets the next button.
        ShowYesNo_OnPopup(true, "OK", "ExplainingMultiplier2");
        
        Pause();
    }

    void ExplainingMultiplier1p5() {
        LaunchPopup("That means if you wakejumped right now you'd get double the points for your trick(s)", 12f);
        ShowYesNo_OnPopup(true, "Got it", "ExplainingMultiplier2");
        Game.Instance.UnlockAllTricks();
        Game.Instance.settings.unlockedAllTricks = true;
    }

    void ExplainingMultiplier2() {
        // Popups in this chain stay open for 12 real seconds. Their close timer runs on real time,
        // so it reaches its Close broadcast even while the game is paused.
        LaunchPopup("It's tough to keep your multiplier high because the blocks keep collecting.", 12f);
        ShowYesNo_OnPopup(true, "Uh Oh", "ExplainingMultiplier2p5");

        Game.Instance.UnlockAllTricks();
        Game.Instance.settings.unlockedAllTricks = true;
    }

    void ExplainingMultiplier2p5() {
        LaunchPopup("You'll have to be skilled (or lucky) to carry a big multiplier right into a great jump spot in the song.", 12f);
        ShowYesNo_OnPopup(true, "I'll practice", "ExplainingMultiplier3");
    }

    void ExplainingMultiplier3() {
        LaunchPopup("If you jump right when you have a full grid, your multiplier will be 3.3 -- tripling the score for each trick.", 12f);
        ShowYesNo_OnPopup(true, "Awesome!", "ExplainingMultiplier4");
    }

    void ExplainingMultiplier4() {
        // Unpauses before starting the next challenge, so its waits and the player's jumps run
        // normally.
        UnPause();
        HidePopup();
        StartCoroutine(Twop5Part_WakeboardTutorial2());
    }


    /// <summary>
    /// Cleared in OnPlayerLanded only when the multiplier at takeoff meets the goal and at least
    /// one trick was finished in that jump.
    /// </summary>
    IEnumerator Twop5Part_WakeboardTutorial2(){        
		LaunchPopup("Multiplier Challenge: land a trick with at least a 2.0 multiplier.", 1f);
        // The flag is armed before its threshold is written. Both happen in the same frame, before
        // any landing can be handled.
        watchingForMultiplierChallenge = true;
        multiplierChallengeMultiplier = 2f;
        while(watchingForMultiplierChallenge) { yield return null; }
        LaunchPopup("YeeHaww! Trick multipliers rule!", 2f);
        yield return new WaitForSeconds(4);

        
        StartCoroutine(ThirdPart_WakeboardTutorial2());
    }

	IEnumerator ThirdPart_WakeboardTutorial2(){
		// Level 52 is written first, so a reload resumes at this final challenge.
		Game.Instance.settings.trainingLevel = 52;
		LaunchPopup("Final Challenge: To unlock everything, score 12,000 points in a single jump.", 1f);
		
		waitingForFinalChallenge = true;
		// This overrides the 8000 default before the landing check. The check is pointsEarned >=
		// 12000.
		finalChallengeRequiredPoints = 12000;
		
		while(waitingForFinalChallenge) { yield return null; }
		
        Game.Instance.settings.trainingLevel = 101;
        Game.Instance.justUnlockedCharacters = true;
        // From here on, OnPlayerJumped and OnPlayerLanded return at once and the mission text
        // stays blank.
        Game.Instance.settings.basicTrainingDone = true;
		// Saved explicitly here, as at the rewind (level 2);
		// level 101 takes both modes out of the tutorial.
		Game.Instance.settings.save();
		
		LaunchPopup("BOOYA!",6f);
		yield return new WaitForSeconds(1.5f);
		LaunchPopup("Everything unlocked!",6f);
		yield return new WaitForSeconds(5);
		HidePopup();
		
	}

    #endregion WakeboardTutorial2

	private void MonoAlert_Start(){
		// Invoke-chain version of the opening, in which each step names the next with a game-time
		// delay. The pointer shows at 2 seconds and its first hide runs at 5, while
		// ShowMinimapPointer also queues a second hide at 7.
		LaunchPopup("Watch how the water is shaped by the music.", 6f);
		Invoke("MonoAlert3", 10f);
		Invoke("ShowMinimapPointer", 2f);
		Invoke("HideMinimapPointer", 5f);
		// Lowers the music for the first 6 seconds of the opening.
		StartCoroutine(QuietMusicForTime(6f));
	}

	private void MonoAlert3(){
		LaunchPopup("When the song is quiet, the track slopes up.", 6f);
		Invoke("MonoAlert4", 6f);
	}

	private void MonoAlert4(){
		LaunchPopup("When the song is loud, the track rushes down.", 6f);
		Invoke("AirAlert4", 6f);
	}

	private void AirAlert4(){
		LaunchPopup("These ups and downs form wavetops to jump from.", 6f);
		Invoke("AirAlert6", 6f);
	}

	private void AirAlert6(){
		LaunchPopup("For now, White lines on the water mark wavetops for you.", 6f);
		Invoke("LaunchPopup_ExplainJumping", 6f);
		HideMinimapPointer();
	}

	private void LaunchPopup_ExplainJumping(){
		ShowWakePointers();
		LaunchPopup("Wake-Jump: HOLD A and turn sharp.",
			"Wake-jump: HOLD SPACE and then steer into a wake.",
			"Wake-Jump: HOLD SPACE and turn sharp.", 6f);
		ShowHowToJumpImage(true);
		justTaughtJumping = true;
		jumpsStarted = 0;
		ShowYesNo_OnPopup(false);
		InvokeRepeating("RepeatPopup", 45, 45);
		// Any jump of 0.1 seconds or more passes, and the callback continues the chain.
		WaitForLandingAfterAirTime(.1f, "Report_FirstJumpOfAnyDuration");
	}

	private void Report_FirstJumpOfAnyDuration(){
		// The repeater started in LaunchPopup_ExplainJumping is stopped before the next challenge
		// starts its own.
		CancelInvoke("RepeatPopup");
		Invoke("Challenge1", 1.5f);
	}

	/// <summary>
	/// Only one air-time wait is active at a time. A new call replaces the old threshold and
	/// callback.
	/// </summary>
	private void WaitForLandingAfterAirTime(float requiredAirTime, string successFunctionName){
		waitingForLanding = true;
		waitingForLanding_RequiredAirTime = requiredAirTime;
		// A null name makes OnPlayerLanded skip the Invoke, which suits the coroutine steps that
		// poll waitingForLanding. StartWakeboardTutorial, for example, passes null.
		waitingForLanding_SuccessFunctionName = successFunctionName;
	}

	/// <summary>
	/// Only one trick wait is active at a time. The trick ID indexes tricksCompletedThisJump and
	/// must be 0 to 4.
	/// </summary>
	private void WaitForLandingAfterTrick(int trickID, int trickCount, string successFunctionName){
		// Calling this again before a landing replaces the trick, the count and the callback of
		// the earlier wait.
		waitingForTrickLanding = true;
		waitingForTrickLanding_trickID = trickID;
		waitingForTrickLanding_count = trickCount;
		waitingForTrickLanding_SuccessFunctionName = successFunctionName;
	}

	private void Challenge1(){
		HideWakePointers();
		LaunchPopup("Jump Challenge: Catch 2.0 seconds of air off a white wavetop.", 6f);
		ShowYesNo_OnPopup(false);
		InvokeRepeating("RepeatPopup", 45, 45);
		// The 2 second threshold is compared with predicted air time at landing, and success calls
		// Report_FirstDecentJump.
		WaitForLandingAfterAirTime(2f, "Report_FirstDecentJump");
	}

	private void Report_FirstDecentJump(){
		// Tells other listeners that a tutorial challenge was completed. The message carries no
		// arguments.
		Messenger.Broadcast("TutorialChallengeComplete");
		CancelInvoke("RepeatPopup");
		ShowHintButton(false);
		// The congratulation follows 1 second later, and the trick challenge 2 seconds after that.
		Invoke("Challenge1Congrats", 1f);
	}

	private void Challenge1Congrats(){
		LaunchPopup("Good.", 6f);
		Invoke("TrickChallenge1", 2f);
	}

	private void TrickChallenge1(){
		LaunchPopup("Trick challenge: press A while in the air to flip.",
			"Trick challenge: left click while in the air to flip.",
			"Trick challenge: press '1' while in the air to flip.", 6f);
		InvokeRepeating("RepeatPopup", 45, 45);
		ShowYesNo_OnPopup(false);
		// One landed flip (trick 1) in a single jump completes this challenge.
		WaitForLandingAfterTrick(1, 1, "Report_FirstTrickChallengeComplete_SingleFlip");
	}

	private void Report_FirstTrickChallengeComplete_SingleFlip(){
		LaunchPopup("With big air, your can flip more than once", 6f);
		Invoke("TrickChallenge2", 6f);
	}

	private void TrickChallenge2(){
		LaunchPopup("Trick challenge: complete a double-flip jump (press A twice).",
			"Trick challenge: complete a double-flip jump (click twice).",
			"Trick challenge: complete a double-flip jump ('1' twice).", 6f);
		InvokeRepeating("RepeatPopup", 45, 45);
		ShowYesNo_OnPopup(false);
		// Two flips must land within one jump, because the counts reset at each takeoff.
		WaitForLandingAfterTrick(1, 2, "Report_SecondTrickChallengeComplete_TwoFlips");
	}

	private void Report_SecondTrickChallengeComplete_TwoFlips(){
		LaunchPopup("You've finished your first phase of training!", 6f);
		// Leads into the rewind: StartingRewind after 5 seconds, then a three-step countdown of 2
		// seconds each before RestartSong.
		Invoke("StartingRewind", 5f);
	}

	private void StartingRewind(){
		LaunchPopup("Now you'll catch air without the white lines marking wavetops for you.", 6f);
		Invoke("RestartSongAfterCountdown", 6f);
	}

	private void Challenge2(){
		LaunchPopup("Now catch 3.0 seconds of air.", 6f);
		ShowYesNo_OnPopup(false);
		InvokeRepeating("RepeatPopup", 45, 45);
		// Needs three seconds of predicted air time. Success goes to Report_SecondDecentJump,
		// which writes level 1.
		WaitForLandingAfterAirTime(3f, "Report_SecondDecentJump");
	}

	private void Report_SecondDecentJump(){
		Game.Instance.settings.trainingLevel = 1;
		CancelInvoke("RepeatPopup");
		ShowHintButton(false);
		Invoke("LaunchPopup_ExplainEnjoyJumpingForAWhile", .5f);
	}

	private void Checkpoint1Start(){
		// The trick intro follows after 6 seconds, and the no-lines question after 30.
		LaunchPopup("Play around with jumping for a while.", 6f);
		Invoke("LaunchPopup_IntroduceBasicTricks", 6f);
		ShowHowToJumpImage(true);
		Invoke("AskIfReadyForNoLines", 30f);
	}

	private void LaunchPopup_ExplainEnjoyJumpingForAWhile(){
		LaunchPopup("Great! Play around with jumping for a while.", 6f);
		Invoke("AskIfReadyForNoLines", 30f);
	}

	private void LaunchPopup_IntroduceBasicTricks(){
		Game.Instance.UnlockTrick(0);
		Game.Instance.UnlockTrick(1);
		LaunchPopup("Try flipping in the air (A button).",
			"Try flipping in the air (MOUSE WHEEL forward) or ('1' key).",
			"Try flipping in the air ('1' key).", 6f);
	}

	private void AskIfReadyForNoLines(){
		// Same by-name wrapper as Report_FirstBackflipDoneWithoutLines. The coroutine must be
		// started here for its body to run.
		StartCoroutine(LaunchPopup_AskIfReadyForNoLines());
	}

	private IEnumerator LaunchPopup_AskIfReadyForNoLines(){
		LaunchPopup("Ready to jump without white marks?", 6f);
		float fadeStartTime = Time.realtimeSinceStartup;
		float delta = 0f;
		// The condition recomputes delta before each check, so the volume follows 1 minus the
		// elapsed real time; 0.25 seconds in, for example, gives 0.75. The last volume set comes
		// from the final frame within the second, so it can stay slightly above zero until UnPause
		// restores it.
		while((delta = Time.realtimeSinceStartup - fadeStartTime) <= 1){
			Music.Instance.SetVolume(1f - delta);
			yield return new WaitForEndOfFrame();
		}
		// Both buttons are shown, with focus on Yes. Yes keeps the game paused and asks about the
		// rewind, while Later unpauses and asks again later.
		ShowYesNo_OnPopup(true, "Yes", "RestartAfterAlerting", "Later", "UnpauseAnd_ContinueWithWhiteMarks");
		Pause();
	}

	private void UnpauseAnd_ContinueWithWhiteMarks(){
		UnPause();
		HidePopup();
		// After Later, the question comes back 31 seconds later: Checkpoint1Start runs after 1
		// second and asks again 30 seconds after that.
		Invoke("Checkpoint1Start", 1f);
	}

	private void LaunchPopup_RemoveLines(){
		ShowHowToJumpImage(false);
		CharacterManager.Instance.useJumpMarkers = false;
		UnPause();
		HidePopup();
		LaunchPopup("Now you'll catch air without the white lines marking wavetops for you.", 6f);
		// RestartSong reloads the scene at once, so this popup text lasts only until the load.
		RestartSong();
	}

	private void RestartAfterAlerting(){
		ShowHowToJumpImage(false);
		CharacterManager.Instance.useJumpMarkers = false;
		LaunchPopup("Now you'll catch air without the white lines marking wavetops for you. Rewinding song...", 6f);
		// The game stays paused here, and the Rewind button calls RestartSong directly.
		ShowYesNo_OnPopup(true, "Rewind", "RestartSong");
	}

	private void RestartSongAfterCountdown(){
		LaunchPopup("Rewinding song in 3...", 6f);
		Invoke("RestartSongAfterCountdown2", 2f);
	}

	private void RestartSongAfterCountdown2(){
		LaunchPopup("2...", 6f);
		Invoke("RestartSongAfterCountdown1", 2f);
	}

	private void RestartSongAfterCountdown1(){
		LaunchPopup("1...", 6f);
		Invoke("RestartSong", 2f);
	}

	private void RestartSong(){
		CharacterManager.Instance.useJumpMarkers = false;
		// Level 2 makes the reloaded scene's Start resume with WakeboardTutorial_PostRewind(true).
		Game.Instance.settings.trainingLevel = 2;
		Application.LoadLevel("RestartGameplay");
	}

	private void LaunchPopup_ExplainPlayingWithoutLines(){
		// Marks the checkpoint in settings before the hints start.
		Game.Instance.settings.passedTutorial1_Checkpoint3 = true;
		Game.Instance.settings.trainingLevel = 22;
		LaunchPopup("Same song. No white stripes marking wavetops for you.", 6f);
		ShowScorePointer();
		Invoke("ExplainThreeHints", 6f);
	}

	private void LaunchPopup_ExplainPlayingWithoutLinesDidNotRewind(){
		LaunchPopup("Now there's no white stripes marking wave tops.", 6f);
		Invoke("GoodJumpSpots", 7f);
	}

	private void GoodJumpSpots(){
		LaunchPopup("You can't get good air everywhere, just at certain places.", 6f);
		Invoke("ExplainThreeHints", 7f);
	}

	private void ExplainThreeHints(){
		// When the player is in the air, the step reschedules itself 5 seconds later and returns,
		// so each hint waits for a landing. The same pattern runs through the hint steps below.
		if(isJumping){ Invoke("ExplainThreeHints", 5f); return; }
		HideScorePointer();
		LaunchPopup("4 ways to tell when you can catch air...", 6f);
		Invoke("ExplainColor", 5f);
	}

	private void ExplainColor(){
		if(isJumping){ Invoke("ExplainColor", 5f); return; }
		LaunchPopup("... color shifts in the track...", 6f);
		Invoke("ExplainSlope", 3f);
	}

	private void ExplainSlope(){
		if(isJumping){ Invoke("ExplainSlope", 5f); return; }
		LaunchPopup("... a hill coming up in the distance...", 6f);
		Invoke("ExplainMinimap", 3f);
	}

	private void ExplainMinimap(){
		if(isJumping){ Invoke("ExplainMinimap", 5f); return; }
		ShowMinimapPointer();
		LaunchPopup("... a hill coming up in the distance...", 6f);
		Invoke("ExplainMusicAnticipation", 3f);
	}

	private void ExplainMusicAnticipation(){
		if(isJumping){ Invoke("ExplainMusicAnticipation", 5f); return; }
		HideMinimapPointer();
		LaunchPopup("... big changes in song intensity = big air!", 6f);
		// The no-lines air challenge starts 8 seconds after the last hint.
		Invoke("ChallengeNoLines1", 8f);
	}

	private void NoLines_TrickChallenge1(){
		LaunchPopup("Trick challenge: complete a double-flip jump (press A twice).",
			"Trick challenge: complete a double-flip jump (click twice).",
			"Trick challenge: complete a double-flip jump ('1' twice).", 6f);
		InvokeRepeating("RepeatPopup", 45, 45);
		ShowYesNo_OnPopup(false);
		// Two flips must land in one jump. Success goes to
		// Report_NoLinesTrickChallengeComplete_TwoFlips, which schedules the next step by name.
		WaitForLandingAfterTrick(1, 2, "Report_NoLinesTrickChallengeComplete_TwoFlips");
	}

	private void Report_NoLinesTrickChallengeComplete_TwoFlips(){
		Invoke("ExplainingTricks1_StartsPause", 1.5f);
	}

	private void ChallengeNoLines1(){
		ShowHowToJumpImage(true);
		LaunchPopup("Now catch 2.0 second of air (no white lines).", 6f);
		ShowYesNo_OnPopup(false);
		InvokeRepeating("RepeatPopup", 45, 45);
		WaitForLandingAfterAirTime(2f, "Report_FirstDecentNoLinesJump");
	}

	private void Report_FirstDecentNoLinesJump(){
		CancelInvoke("RepeatPopup");
		ShowHowToJumpImage(false);
		Invoke("ChallengeNoLinesCongrats", .5f);
	}

	private void ChallengeNoLinesCongrats(){
		LaunchPopup("Good.", 6f);
		// Written with the congratulation, after the 2 second challenge is passed.
		Game.Instance.settings.trainingLevel = 3;
		Invoke("ChallengeNoLines2", 2f);
	}

	private void ChallengeNoLines2(){
		LaunchPopup("Now catch 3.0 seconds of air", 6f);
		ShowYesNo_OnPopup(false);
		InvokeRepeating("RepeatPopup", 45, 45);
		// Needs three seconds of predicted air time. Success writes level 4 and asks about tricks.
		WaitForLandingAfterAirTime(3f, "Report_SecondDecentNoLinesJump");
	}

	private void Report_SecondDecentNoLinesJump(){
		CancelInvoke("RepeatPopup");
		LaunchPopup("Awesome!", 6f);
		Game.Instance.settings.trainingLevel = 4;
		Invoke("AskIfReadyForTricks", 2f);
	}

	private void AskIfReadyForTricks(){
		StartCoroutine(LaunchPopup_AskIfReadyForTricks());
	}

	private IEnumerator LaunchPopup_AskIfReadyForTricks(){
		LaunchPopup("Ready to learn tricks?", 6f);
		float fadeStartTime = Time.realtimeSinceStartup;
		float delta = 0f;
		while((delta = Time.realtimeSinceStartup - fadeStartTime) <= 1){
			Music.Instance.SetVolume(1f - delta);
			yield return new WaitForEndOfFrame();
		}
		// Yes leads to ExplainingTricks1 with the game still paused. Later unpauses and asks again
		// after 30 seconds.
		ShowYesNo_OnPopup(true, "Yes", "ExplainingTricks1", "Later", "UnpauseAnd_ContinueWithoutTricks");
		Pause();
	}

	private void UnpauseAnd_ContinueWithoutTricks(){
		UnPause();
		HidePopup();
		Invoke("AskIfReadyForTricks", 30f);
	}

	private void ExplainingTricks1(){
		ShowHowToJumpImage(false);
		LaunchPopup("You can do 4 different tricks while in the air.", 6f);
		// Still paused. The OK button names ExplainingTricks2 as the next step.
		ShowYesNo_OnPopup(true, "OK", "ExplainingTricks2");
	}

	private IEnumerator DelayedMoveRight(){
		// Same one-frame delay as DelayedMoveUp, so the MoveRight tween plays after the popup's
		// Open broadcast.
		yield return new WaitForEndOfFrame();
		popup.SendMessage("PlayTweens", "MoveRight");
	}

	private void Checkpoint2Start(){
		// The block question first comes 90 seconds of game time after this checkpoint starts.
		Invoke("AskIfReadyForBlocks", 90f);
	}

	private void AskIfReadyForBlocks(){
		// Level 5 is written on every try, including the retries 20 seconds apart.
		Game.Instance.settings.trainingLevel = 5;
		// Asks again every 20 seconds until at least two jumps have each finished a trick.
		if(numJumpsWithTricksCompleted >= 2){
			StartCoroutine(LaunchPopup_AskIfReadyForBlocks());
		} else {
			Invoke("AskIfReadyForBlocks", 20f);
		}
	}

	private IEnumerator LaunchPopup_AskIfReadyForBlocks(){
		LaunchPopup("Ready to add beat blocks to collect?", 6f);
		float fadeStartTime = Time.realtimeSinceStartup;
		float delta = 0f;
		while((delta = Time.realtimeSinceStartup - fadeStartTime) <= 1){
			Music.Instance.SetVolume(1f - delta);
			yield return new WaitForEndOfFrame();
		}
		// Yes continues the block explanation while still paused. Later unpauses and asks again
		// after 30 seconds.
		ShowYesNo_OnPopup(true, "Yes", "DoTheBlockAsking_StillPaused", "Later", "UnpauseAnd_ContinueWithoutBlocks");
		Pause();
	}

	private void UnpauseAnd_ContinueWithoutBlocks(){
		UnPause();
		HidePopup();
		Invoke("AskIfReadyForBlocks", 30f);
	}

	private void DoTheBlockAsking_StillPaused(){
		// Traffic and the multiplier display are turned on while the game is frozen, so they are
		// in place when play resumes.
		ShowTraffic(true);
		trickHUD.ShowMultiplier(true);
		multiplierDisplay.renderer.enabled = true;
		multiplierDisplayTrack.SetActive(true);
		LaunchPopup("Collect color blocks to increase your TRICK MULTIPLIER.", 6f);
		ShowYesNo_OnPopup(true, "OK", "DoTheBlockAsking2_StillPaused");
	}

	private IEnumerator DelayedMoveUp(){
		yield return new WaitForEndOfFrame();
		popup.SendMessage("PlayTweens", "MoveUp");
	}

	private void DoTheBlockAsking2_StillPaused(){
		LaunchPopup("Your TRICK MULTIPLIER is shown on your board.", 6f);
		// Waits one frame so the tween plays after the popup's Open broadcast.
		StartCoroutine(DelayedMoveUp());
		ShowYesNo_OnPopup(true, "OK", "MultiplierChallenge");
	}

	private void MultiplierChallenge(){
		LaunchPopup("Challenge: Jump and trick with a x2.0 multiplier (or better).", 6f);
		// LaunchPopup reopens the popup, so the MoveUp tween is started again one frame later.
		StartCoroutine(DelayedMoveUp());
		ShowYesNo_OnPopup(true, "Go", "UnpauseAndContinueWithMultiplierChallenge");
	}

	private void UnpauseAndContinueWithMultiplierChallenge(){
		// The popup is left open for its close timer to end. The multiplier threshold is set to 2
		// before the flag is armed, and the callback name is read at landing.
		UnPause();
		ShowYesNo_OnPopup(false);
		multiplierChallengeMultiplier = 2f;
		waitingForFirstMultiplierChallenge = true;
		firstMultiplierChalleng_CallbackFunction = "Callback_SucceededFirstMultiplierChallenge";
	}

	private void Callback_SucceededFirstMultiplierChallenge(){
		Game.Instance.settings.trainingLevel = 6;
		// Shows the multiplier sent at the successful takeoff; for example, 2.46 shows as "x2.5".
		LaunchPopup("Great! You had a x" + jumpMultiplier.ToString("#.#") + " multiplier on that jump!", 6f);
		// The multiplier tip comes next, and 6 seconds later the final challenge.
		Invoke("DoTheBlockAsking3", 4f);
	}

	private void DoTheBlockAsking3(){
		LaunchPopup("The multiplier applies to every trick you do in a jump.", 6f);
		Invoke("FinalChallenge", 6f);
	}

	private void FinalChallenge(){
		// Arms the final challenge with the threshold as it stands, 8000 by default.
		// OnPlayerLandedWithPoints clears the flag when a landing reaches it.
		waitingForFinalChallenge = true;
		LaunchPopup("Final Challenge: Score 12,000 points in a single jump", 6f);
	}

	private void Callback_SucceedFinalChallenge(){
		LaunchPopup("YES!", 6f);
		Invoke("UnlockNotification", 2.5f);
	}
	
	private void UnlockNotification(){
		LaunchPopup("You've unlocked all game modes.", 6f);
		Game.Instance.justUnlockedCharacters = true;
		
		Game.Instance.settings.unlockedPro = true;
		Game.Instance.settings.finishedTutorial1 = true;
		Game.Instance.settings.basicTrainingDone = true;
		// Level 100 is neither below 50 nor below 100, so Awake turns the tutorial off in both
		// modes on the next load.
		Game.Instance.settings.trainingLevel = 100;
		Game.Instance.showScoreboardTrainingPopup = true;
		
		// EndTutorial only hides the popup.
		Invoke("EndTutorial", 6f);
	}
	
	private void EndTutorial(){
		HidePopup();
	}
	
	private void UnpauseAndEnd() {
		UnPause();
		HidePopup();
		EndTutorial();
	}
	
	private void UnpauseAnd_StartBlockCountdown() {
		UnPause();
		HidePopup();
		// The countdown runs in 1.5 second steps of game time. AddTraffic then shows the blocks
		// and schedules ExplainDodge 4 seconds later.
		Invoke("BlockCountdown3", 1.5f);
	}
	
	private void BlockCountdown3(){
		LaunchPopup("Beat Blocks in 3...", 6f);
		Invoke("BlockCountdown2", 1.5f);
	}
	private void BlockCountdown2(){
		LaunchPopup("Beat Blocks in 2...", 6f);
		Invoke("BlockCountdown1", 1.5f);
	}
	private void BlockCountdown1(){
		LaunchPopup("Beat Blocks in 1...", 6f);
		Invoke("AddTraffic", 1.5f);
	}
	
	private void AddTraffic(){
		ShowTraffic(true);
		HidePopup();
		Invoke("ExplainDodge", 4);
	}
	
	private void ExplainDodge(){
		trickHUD.ShowMultiplier(true);
        multiplierDisplay.renderer.enabled = true;
		multiplierDisplayTrack.SetActive(true);
		// Punches once now, and the coroutine below repeats it every 2 seconds.
		multiplierDisplay.SendMessage("PlayTweens", "Punch");
		// Started by name, so StopCoroutine("RepeatedlyPunchMultiplier") is the only way to stop
		// this endless loop short of disabling the object.
		StartCoroutine("RepeatedlyPunchMultiplier");
		LaunchPopup("The more filled your grid, the higher your trick multiplier.",6f);
		popup.SendMessage("PlayTweens", "MoveLow");
		// The last multiplier tip comes after 30 seconds, and the popup is hidden 10 seconds after
		// that.
		Invoke("ExplainMultiplier2", 30f);
		ShowTraffic(true);
	}
	
	private IEnumerator RepeatedlyPunchMultiplier(){
		while(true){
			// A game-time wait, so the punches stop while time is frozen and resume afterwards.
			yield return new WaitForSeconds(2);
			multiplierDisplay.SendMessage("PlayTweens", "Punch");
		}
	}
	
	private void ExplainMultiplier2(){
		LaunchPopup("Your trick multiplier applies to every trick you finish in a jump. Have fun!",6f);
		popup.SendMessage("PlayTweens", "MoveLow");
        Invoke("EndTutorial", 10f);
	}

	private void LaunchPopup_ExplainTrick(){
		ShowHowToJumpImage(false);
		// tricksStarted counts every TrickStarted event since the scene loaded, so a player who
		// has already started a trick skips straight to the double-flip explanation.
		if(tricksStarted < 1){
			LaunchPopup("Trick challenge: press A while in the air to flip.",
				"Trick challenge: roll mouse wheel forward while in the air to flip.",
				"Trick challenge: press 1 or UP ARROW while in the air to flip.", 6f);
			ShowGreenButton(true);
			// OnPlayerLanded checks this flag for a landed flip (trick 1) and then calls
			// Report_FirstTrickSuccess.
			waitingForFirstTrickSuccess = true;
			InvokeRepeating("RepeatPopup",45,45);
		} else {
			LaunchPopup_ExplainDoubleTrick();
		}
	}

	private void Report_FirstTrickSuccess(){
		ShowGreenButton(false);
		Messenger.Broadcast("TutorialChallengeComplete");
        // Cleared here so that the next landing does not report the same success again.
        waitingForFirstTrickSuccess = false;
		Invoke("LaunchPopup_ExplainDoubleTrick", 2);
	}
	
	private void LaunchPopup_ExplainDoubleTrick(){
		CancelInvoke("RepeatPopup");
		LaunchPopup("With big air, you can flip (A button) more than once.",
			"With big air, you can flip (mousewheel forward) more than once.",
			"With big air, you can flip ('1' key) more than once.",6f);
		ShowGreenButton(true);
		Invoke("ExplainDoubleTrick2",5);
	}

	private void ExplainDoubleTrick2(){
		LaunchPopup("Trick challenge: complete two double-flip jumps.",6f);
		InvokeRepeating("RepeatPopup",45,45);
		ShowHintButton(true);
		ShowAAPic(true);
		// OnPlayerLanded adds one for each jump that lands two or more of trick 0 or of trick 1,
		// and reports once the count passes 1. For example, jumps with 2, then 1, then 3 flips
		// give counts of 1, 1 and 2, so the report comes on the third landing.
		trackingDoubleFlipTricks = true;
		doubleFlipTrackedCounter = 0;
	}

	private void ReportCompletedTwoDoubleFlipJumps(){
		Messenger.Broadcast("TutorialChallengeComplete");
		CancelInvoke("RepeatPopup");
		ShowHintButton(false);
		// Tracking stops here so later landings do not report again. The counter keeps its value
		// until the next step resets it.
		trackingDoubleFlipTricks = false;
		ReportCompletedTwoDoubleFlipJumps_WithoutWhiteLines();
	}

	private void LaunchPopup_DoubleFlipsNoLines(){
		if(isJumping){ Invoke("LaunchPopup_DoubleFlipsNoLines", 5f); return; }
		LaunchPopup("Trick challenge: complete two double-flip jumps.\n(no white lines)", 6f);
		InvokeRepeating("RepeatPopup", 45, 45);
		// The AA picture appears only for gamepad players.
		if(Game.Instance.GetControlMethod() == Game.ControlMethod.gamepad){
			ShowAAPic(true);
		}
		ShowHintButton(true);
		trackingDoubleFlipTricks = true;
		doubleFlipTrackedCounter = 0;
	}

	private void ReportCompletedTwoDoubleFlipJumps_WithoutWhiteLines(){
		ShowHintButton(false);
		trackingDoubleFlipTricks = false;
		Invoke("ExplainAllTricks", .5f);
		// Records the checkpoint in settings once the double flips are done.
		Game.Instance.settings.passedTutorial1_Checkpoint4 = true;
	}

	private void ExplainAllTricks(){
		UpdateMissionText();
		ShowAAPic(false);
		LaunchPopup("Now you can use all 4 buttons on your gamepad to do tricks.",
			"Now you can do all 4 kinds of tricks.",
			"Now you can use numbers 1-4 on your keyboard to do different tricks.", 6f);
		// The chain goes on in 5 second steps: trick air times, the minimap tip, then the backflip
		// challenge.
		Invoke("ExplainTrickAirTimes", 5f);
		Game.Instance.UnlockAllTricks();
		Game.Instance.settings.unlockedAllTricks = true;
	}

	private void ExplainTrickAirTimes(){
		LaunchPopup("Different tricks take different air times.", 6f);
		Invoke("ExplainMinimapAgain", 5f);
	}

	private void ExplainMinimapAgain(){
		LaunchPopup("Watch the minimap for peaks to catch big air from.", 6f);
		Invoke("ExplainXChallenge", 5f);
	}

	private void ExplainXChallenge(){
		LaunchPopup("Trick Challenge: do a double backflip (X button) for 1,000 points.",
			"Trick Challenge: do a double backflip (roll mousewheel backward) for 1,000 points.",
			"Trick Challenge: do a double backflip ('2' key) for 1,000 points.", 6f);
		ShowBlueButton(true);
		InvokeRepeating("RepeatPopup", 45, 45);
		// OnPlayerLanded accepts a landed backflip (2), twist (3) or uber-trick (4) and then calls
		// ReportDidBackflip.
		waitingForBackflip = true;
	}

	private void ReportDidBackflip(){
		ShowBlueButton(false);
		Messenger.Broadcast("TutorialChallengeComplete");
		CancelInvoke("RepeatPopup");
		// Cleared here so the next landing does not report again.
		waitingForBackflip = false;
		Invoke("SetupBlocks", .5f);
	}

	private void ExplainBChallenge(){
		// The default label comes first but still takes only control methods other than gamepad
		// and keyboard, such as mouse.
		switch(Game.Instance.GetControlMethod()){
		default:
			LaunchPopup("Trick Challenge: do a triple twist (Right Click) for 3,000 points.", 6f);
			break;
		case Game.ControlMethod.gamepad:
			// Only gamepad players get the red button image.
			ShowRedButton(true);
			LaunchPopup("Trick Challenge: do a triple twist (B button) for 3,000 points.", 6f);
			break;
		case Game.ControlMethod.keyboard:
			LaunchPopup("Trick Challenge: do a triple twist ('3' key) for 3,000 points.", 6f);
			break;
		}
		// The score pointer shows after 1 second and the minimap help after 4. The challenge
		// itself is armed only in ExplainBChallengeTake2.
		Invoke("ShowScorePointer", 1f);
		Invoke("TwistHelp", 4f);
	}

	private void TwistHelp(){
		LaunchPopup("Check your minimap. Songs with big peaks and dropoffs are best for big air.", 6f);
		Invoke("ExplainBChallengeTake2", 5f);
	}

	private void ExplainBChallengeTake2(){
		// Armed before the text, so a twist (3) or uber-trick (4) landed from this point on
		// counts.
		waitingForTwist = true;
		switch(Game.Instance.GetControlMethod()){
		default:
			LaunchPopup("Trick Challenge: do a triple twist (Right Click) for 3,000 points.", 6f);
			break;
		case Game.ControlMethod.gamepad:
			LaunchPopup("Trick Challenge: do a triple twist (B button) for 3,000 points.", 6f);
			break;
		case Game.ControlMethod.keyboard:
			LaunchPopup("Trick Challenge: do a triple twist ('3' key) for 3,000 points.", 6f);
			break;
		}
		InvokeRepeating("RepeatPopup", 45, 45);
	}

	private void ReportDidTwist(){
		ShowRedButton(false);
		Messenger.Broadcast("TutorialChallengeComplete");
		CancelInvoke("RepeatPopup");
		waitingForTwist = false;
		LaunchPopup("Pro League Unlocked! Now you can compete -- every song has its own scoreboard.", 6f);
		Game.Instance.justUnlockedCharacters = true;
		// Unlocks the Pro mode and marks the first tutorial finished in settings. The popup is
		// hidden 11 seconds later.
		Game.Instance.settings.unlockedPro = true;
		Game.Instance.settings.finishedTutorial1 = true;
		Invoke("HidePopup", 11f);
	}

	private void HidePopup(){
		// Deactivates the popup and its buttons at once, unlike ClosePopup, which only sends
		// Close.
		popup.SetActiveRecursively(false);
	}

	private void LaunchPopup_StartProTutorial(){
		// Invoke counts game time, and the big popup freezes time a few frames after it opens.
		// Pro1 therefore runs after about 7 seconds of unfrozen play, most of which passes after
		// the big popup is closed.
		Invoke("Pro1", 7f);
		string welcomeText = "Welcome to competitive Pro League -- every song has its own scoreboard.\r\n\r\nTo score big, watch the trick multiplier (shown by your hands).\r\nThe more blocks in your grid, the higher your trick multiplier gets.\r\n\r\nYour trick multiplier applies to every trick you do in a jump.";
		LaunchPopupBig(welcomeText);
	}

	private void Pro1(){
		LaunchPopup("Pro League is competitive.", 6f);
		// The Pro tips then follow in steps of 3, 4, 20, 20 and 11 seconds, up to the multiplier
		// challenge.
		Invoke("Pro2", 3f);
	}

	private void Pro2(){
		LaunchPopup("There's an online Leaderboard for every song.", 6f);
		Invoke("Pro3", 4f);
	}

	private void Pro3(){
		LaunchPopup("Use your trick multiplier (shown on your board) for big points.", 6f);
		Invoke("Pro4", 20f);
	}

	private void Pro4(){
		LaunchPopup("The more blocks in your grid, the higher your trick multiplier.", 6f);
		Invoke("Pro5", 20f);
	}

	private void Pro5(){
		LaunchPopup("Your trick multiplier applies to every trick you do in a jump.", 6f);
		Invoke("Pro6", 11f);
	}

	private void Pro6(){
		// ToString shows the current threshold, for example "1.8" with the default value, or "2"
		// once a challenge has set it to 2.
		LaunchPopup("Multiplier Challenge: land a trick with at least a " + multiplierChallengeMultiplier.ToString() + " multiplier", 6f);
		InvokeRepeating("RepeatPopup", 45, 45);
		// OnPlayerLanded clears this when a jump that had at least that multiplier at takeoff
		// lands a trick.
		watchingForMultiplierChallenge = true;
		Game.Instance.settings.passedTutorialPro_Checkpoint1 = true;
	}

	private void ReportMultiplierChallengeDone(){
		Messenger.Broadcast("TutorialChallengeComplete");
		CancelInvoke("RepeatPopup");
		watchingForMultiplierChallenge = false;
		// Pro7 follows 1.5 seconds later, then Pro8 and Pro9 in steps of 8 and 5 seconds.
		Invoke("Pro7", 1.5f);
	}

	private void Pro7(){
		LaunchPopup("Nice! To unlock Pusher Pro, score 12,000 points in a single jump.", 6f);
		Game.Instance.settings.finishedTutorialPro = true;
		Invoke("Pro8", 8f);
	}

	private void Pro8(){
		LaunchPopup("Check your minimap. Songs with big peaks and dropoffs are best for big air.", 6f);
		Invoke("Pro9", 5f);
	}

	private void Pro9(){
		LaunchPopup("With a multiplier, one big trick or several smaller tricks can get you 12,000 points.", 6f);
		Invoke("HideLastProStuff", 8f);
	}

	private void HideLastProStuff(){
		HidePopup();
	}

	private void Pro2CanCrashAndPush(){
		string welcomeText = "Welcome to Pro Pusher! This character offers big challenges and big rewards.\r\n\r\nThe challenge: You'll crash if you don't have enough air for tricks.\r\n(You can downgrade tricks in the air if you change your mind).\r\n\r\nThe reward: Don't want a column to overflow and clear the board? Now you can push blocks into other columns.  \r\nTo push blocks, use the right stick on your gamepad.";
		LaunchPopupBig(welcomeText);
		// Marked as taught as soon as the big popup opens, before the player closes it.
		Game.Instance.settings.taughtProPushCrash = true;
	}

	private void LaunchPopup_StartEliteTutorial(){
		// Same timing as the Pro welcome: Elite1 waits for about 7 seconds of unfrozen play.
		Invoke("Elite1", 7f);
		string welcomeText = "Welcome to Puzzle League. Here, blocks come in 3 colors.\r\nWhen 3 blocks of the same color touch, they make a color cluster.\r\nColor clusters increase your trick multiplier--the bigger the cluster, the higher the multiplier.\r\nHot colors like red and yellow earn more points than cool colors like purple.\r\nDev note: Puzzle League is still pretty rough.";
		LaunchPopupBig(welcomeText);
	}

	private void Elite1(){
		LaunchPopup("In Elite League, blocks come in 3 colors.", 6f);
		// The Elite tips follow in steps of 3, 22, 11, 5, 5 and 5 seconds.
		Invoke("Elite2", 3f);
	}

	private void Elite2(){
		LaunchPopup("Only matched color clusters increase your trick multiplier.", 6f);
		Invoke("Elite3", 22f);
	}

	private void Elite3(){
		LaunchPopup("Hot colors, like red and yellow, increase your score most.", 6f);
		Invoke("Elite3_5", 11f);
	}

	private void Elite3_5(){
		LaunchPopup("Only use A to jump in Elite.", 6f);
		Invoke("Elite4", 5f);
	}

	private void Elite4(){
		LaunchPopup("You can press X to collect points from matched color clusters...", 6f);
		Invoke("Elite5", 5f);
	}

	private void Elite5(){
		LaunchPopup("...but use clusters for big trick multipliers instead when you can.", 6f);
		Invoke("Elite6", 5f);
	}

	private void Elite6(){
		LaunchPopup("Training Complete! Have fun competing online and unlocking new skins.", 6f);
		// Records the Elite tutorial as finished when the last tip shows.
		Game.Instance.settings.finishedTutorialElite = true;
		Invoke("HidePopup", 7f);
	}

	private void LaunchPopup_ExplainBlocks(){
		LaunchPopup("Now there's blocks on the track, synchronized to the music. Collect colors to earn some points.", 6f);
		Invoke("LaunchPopup_ExplainBlocksChallenge", 30f);
	}
	
	private void LaunchPopup_ExplainBlocksChallenge(){
		LaunchPopup("To unlock another character, do 2 double flip tricks. Jump from wave tops (white stripes) to get enough air for 2 flips.\n\nPress A twice while you're in the air to do 2 flips for 800 points.", 6f);
		Game.Instance.settings.unlockedAllTricks = true;
		Game.Instance.justUnlockedCharacters = true;
		// Arms double-flip tracking with both counters at zero, so UpdateMissionText then shows
		// "0/2".
		trackingDoubleFlipTricks = true;
		numDoubleFlipTricksDone = 0;
		doubleFlipTrackedCounter = 0;
		UpdateMissionText();
	}
	
	private void LaunchPopup_ExplainAllTricks(){
		LaunchPopup("You're ready to master jumping from wave tops. The white lines are gone so to find wave tops pay attention to: music changes, color changes, upcoming hilltops, and the minimap.", 6f);
		Invoke("LaunchPopup_ExplainNoLinesChallenge", 30f);
	}
	
	private void LaunchPopup_ExplainNoLinesChallenge(){
		LaunchPopup("The blocks are gone, but they'll be back. First, do 2 2-flip tricks.  Then you'll get the blocks back.\n\nJump from wave tops to get enough air for 2 flips.\nPress A twice while you're in the air to do 2 flips for 800 points.", 6f);
		// ExplainAllTricks2 runs 60 seconds later whether or not the double flips have been done.
		Invoke("LaunchPopup_ExplainAllTricks2", 60f);
		trackingDoubleFlipTricks = true;
		numDoubleFlipTricksDone = 0;
		UpdateMissionText();
	}
	
	private void LaunchPopup_ExplainAllTricks2(){
		// Turns traffic back on by setting the same three fields that ShowTraffic(true) sets.
		trafficManager.hideBlocks = false;
		trafficManager.ignoreCollisions = false;
		chainspans.hide = false;
		LaunchPopup("Now the blocks are back and you've unlocked bigger tricks that are worth more points, but take longer to finish.\n\nA(green) is still a 1.0 second trick.\nX(blue) is for a 2.0 second trick.\nB(red) is for a 3.0 second trick.\nY(yellow) is for a 5.0 second Ultra trick. You'll need to jump from a large peak to do a 5.0 second trick - watch the minimap to see those coming.", 6f);
		Game.Instance.settings.taughtProUnlock = true;
		trackingDoubleFlipTricks = false;
		UpdateMissionText();
	}
	
	private void LaunchPopup_ExplainProUnlockChallenge(){
		LaunchPopup("You've really mastered jumping and are ready to start competing so the white stripes are still gone from wave tops. To unlock competitive Pro League, land a jump worth at least 3,000 points.\n\nA single 3.0 second red trick would give you 3,000 points.", 6f);
		Game.Instance.settings.unlockedPro = true;
		Game.Instance.justUnlockedCharacters = true;
		// OnPlayerLandedWithPoints clears this on any landing worth 3000 points or more.
		trackingProUnlockScoreJump = true;
		UpdateMissionText();
	}
	
	private void LaunchPopup_ExplainPro(){
		LaunchPopup("You can get way more points for tricks in Pro Leauge than you could in Casual. In Pro League, you have a trick multiplier that increases trick scores.\n\nTo get a big multiplier (it's the number by your hands) fill up your grid with blocks before a jump.", 6f);
		Invoke("LaunchPopup_MutiplierChallenge", 30f);
	}
	
	private void LaunchPopup_MutiplierChallenge(){
		LaunchPopup("Your next challenge is to get your multiplier (the number by your hands) up to x2.0.  If you do a trick with a x2.0 multiplier, it will double the score of that trick when you land.", 6f);
		Invoke("LaunchPopup_ExplainPro2", 60f);
	}
	
	private void LaunchPopup_ExplainPro2(){
		LaunchPopup("In Pro League, you can crash if you don't have enough air for your trick. However, you can downgrade tricks.  For example, press A while doing an Ultra (Y) to turn it into a single Flip if you change your mind.", 6f);
		Invoke("LaunchPopup_ExplainPro3", 30f);
	}
	
	private void LaunchPopup_ExplainPro3(){
		LaunchPopup("If you have a big grid full of blocks, try to carry them up with you into a jump to maximize your trick multiplier. However, even if you don't jump, a full grid of blocks will collect for lots of points.", 6f);
		Invoke("LaunchPopup_ExplainPro4", 20f);
	}
	
	private void LaunchPopup_ExplainPro4(){
		LaunchPopup("Every song has its own leaderboard. Look for leaderboards on the song selection screen. Try to beat your friends!", 6f);
		// Unlocks the Elite mode when the last Pro tip shows.
		Game.Instance.settings.unlockedElite = true;
		Game.Instance.justUnlockedCharacters = true;
	}
	
	private void LaunchPopup_ExplainElite(){
		LaunchPopup("In Elite League, blocks come in 4 different colors.  They only count towards your trick multiplier when 3 or more of the same color are touching in a cluster.", 6f);
		Invoke("LaunchPopup_ExplainElite2", 20f);
	}
	
	private void LaunchPopup_ExplainElite2(){
		LaunchPopup("Only matched blocks on your grid increase your trick multiplier. The bigger the color clusters the better. Hot colors, like RED and YELLOW boost your multiplier the most.", 6f);
		Invoke("LaunchPopup_ExplainElite3", 20f);
	}
	
	private void LaunchPopup_ExplainElite3(){
		LaunchPopup("In Elite, matched clusters don't automatically collect like they did in Pro. Press X to collect all the matched clusters in your grid for some points.\n\nTraining done -- see you on the leaderboards!", 6f);
		// Marks basic training done, which makes the jump and landing handlers return early from
		// then on.
		Game.Instance.settings.basicTrainingDone = true;
	}
	
	private void OnEnable(){
		// Each registration here has a matching removal in OnDisable with the same event name and
		// parameter types, so a new event needs both.
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger<float>.AddListener("PlayerJumpedWithMultiplier", OnPlayerJumpedWithMultiplier);
		Messenger<int, float>.AddListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
		Messenger.AddListener("PlayerMissedRamp", OnPlayerMissedRamp);
		Messenger<int>.AddListener("TrickStarted", OnTrickStarted);
		Messenger<int, int>.AddListener("TrickDone", OnTrickDone);
		Messenger<int,int,Vector3>.AddListener("TrafficCollected", OnTrafficCollected);
		Messenger.AddListener("WakeboarderCrossedOptimalJumpSpot", OnWakeboarderCrossedOptimalJumpSpot);
		Messenger<float>.AddListener("TrickMultiplierChanged", OnTrickMultiplierChanged);
		Messenger<float>.AddListener("PuzzleMatchesCollected", OnPuzzleMatchesCollected);
		Messenger<int, int>.AddListener("PlayerLandedWithPoints", OnPlayerLandedWithPoints);
		Messenger<Game.ControlMethod>.AddListener("CurrentInputDeviceChanged", OnCurrentInputDeviceChanged);
		
	}
	
	private void OnDisable(){
		// Also runs when the object is destroyed on a scene reload, so the old scene's handlers
		// stop receiving events.
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger<float>.RemoveListener("PlayerJumpedWithMultiplier", OnPlayerJumpedWithMultiplier);
		Messenger<int, float>.RemoveListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
		Messenger.RemoveListener("PlayerMissedRamp", OnPlayerMissedRamp);
		Messenger<int>.RemoveListener("TrickStarted", OnTrickStarted);
		Messenger<int, int>.RemoveListener("TrickDone", OnTrickDone);
		Messenger<int,int,Vector3>.RemoveListener("TrafficCollected", OnTrafficCollected);
		Messenger.RemoveListener("WakeboarderCrossedOptimalJumpSpot", OnWakeboarderCrossedOptimalJumpSpot);
		Messenger<float>.RemoveListener("TrickMultiplierChanged", OnTrickMultiplierChanged);
        Messenger<float>.RemoveListener("PuzzleMatchesCollected", OnPuzzleMatchesCollected);
		Messenger<int, int>.RemoveListener("PlayerLandedWithPoints", OnPlayerLandedWithPoints);
		Messenger<Game.ControlMethod>.RemoveListener("CurrentInputDeviceChanged", OnCurrentInputDeviceChanged);
	}

    #region Popup Behavior

    private void UpdateMissionText() {
        // Cleared first, so the text stays blank unless double flips are being tracked; a counter
        // of 1, for example, shows "1/2". Once basic training is done it stays blank.
        missionText.Text = string.Empty;
        if(Game.Instance.settings.basicTrainingDone) { return; }
        
        if(trackingDoubleFlipTricks){
			missionText.Text = doubleFlipTrackedCounter + "/2";
		}
    }

    /// <summary>
    /// Skips the first frame, then counts real time so that popups still close while the game is
    /// paused.
    /// </summary>
    private IEnumerator ClosePopupWhenAppropriate(float secondsOpen) {
        // Skipping the first frame means the timer starts on the frame after the popup opens. With
        // openSeconds 1, for example, the popup closes about one real second after that frame.
        yield return new WaitForEndOfFrame();
        float startTime = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - startTime < secondsOpen){
            yield return new WaitForEndOfFrame();
        }
        ClosePopup();
        yield return 0;
    }

    private void LaunchAlert(string text) {
        // Uses plain SendMessage, unlike the broadcasts to the popup, so the alert object itself
        // must have receivers for SetText and Open.
        missionAlert.SendMessage("SetText", text);
        missionAlert.SendMessage("Open");
    }

    public void ClosePopup() {
		// Clears gamepad focus first so it does not stay on a closing button. The Close broadcast
		// does not require receivers.
		UIGamepadManager.instance.ClearHoverFocus();
		popup.BroadcastMessage("Close",SendMessageOptions.DontRequireReceiver);
    }

    private void RepeatPopup(){
		// Reopens the last popup without calling the text setter, so the popup keeps whatever text
		// it already shows.
		bool yesButtonWasActive = popup_YesButton.active;
		bool noButtonWasActive = popup_NoButton.active;
		// Reactivating the popup recursively also turns on the yes/no buttons, so they are put
		// back to their earlier state.
		popup.SetActiveRecursively(true);
        popup.BroadcastMessage("Open", SendMessageOptions.DontRequireReceiver);
		if(!yesButtonWasActive) { popup_YesButton.SetActiveRecursively(false); }
		if(!noButtonWasActive) { popup_NoButton.SetActiveRecursively(false); }
		// Started by string so that this StopCoroutine can cancel any earlier close timer.
		// Otherwise an older timer could close the new popup too soon.
		StopCoroutine("ClosePopupWhenAppropriate");
		StartCoroutine("ClosePopupWhenAppropriate",6f);
    }

	private void SetPopupTextByControlMethod(){
		// Looks on the popup object itself, not its children. When no TextSetter is there, the
		// text is left as it is.
		TextSetter setter = popup.GetComponent<TextSetter>();
		if(setter != null) {
			switch(Game.Instance.GetControlMethod()){
			// Any device other than mouse or keyboard gets the gamepad text.
			default:
				setter.SetText(popupText_Gamepad);
				break;
			case Game.ControlMethod.mouse:
				setter.SetText(popupText_Mouse);
				break;
			case Game.ControlMethod.keyboard:
				setter.SetText(popupText_Keyboard);
				break;
			}
		}
	}
	
	private void LaunchPopup(string unifiedString, float openSeconds = 6f){
		// Sends the same text for all three devices.
		LaunchPopup(unifiedString,unifiedString,unifiedString,openSeconds);
	}

    private void LaunchPopup(string gamepadString, string mouseString, string keyboardString, float openSeconds = 6f) {
		// The texts are stored before the popup opens so that a later device change can pick among
		// them again.
		popupText_Gamepad = gamepadString;
		popupText_Mouse = mouseString;
		popupText_Keyboard = keyboardString;
        popup.SetActiveRecursively(true);
        // Every new popup clears its yes/no buttons. Callers that need buttons must call
        // ShowYesNo_OnPopup after LaunchPopup.
        ShowYesNo_OnPopup(false);
		// Open is broadcast before the text is set, and the close timer is restarted last, with
		// openSeconds counted in real time.
		popup.BroadcastMessage("Open",SendMessageOptions.DontRequireReceiver);
		SetPopupTextByControlMethod();
		StopCoroutine("ClosePopupWhenAppropriate");
		StartCoroutine("ClosePopupWhenAppropriate",openSeconds);
    }

    public void CloseBigPopup() {
        // Restores time and music but leaves the cursor unlocked and does not touch
        // isTutorialPaused, unlike UnPause.
        Time.timeScale = 1;
        Music.Instance.Pause(false);
        UIGamepadManager.instance.ClearHoverFocus();
        popupBig.BroadcastMessage("Close");
		closeButtonBig.SetActiveRecursively(false);
    }

    private IEnumerator PauseAndActivateCloseButtonAfterDelay() {
        Debug.Log("PauseAndActivateCloseButtonAfterDelay");
        // Waits four frames so the big popup's open animation can start before time is frozen.
        yield return new WaitForEndOfFrame(); yield return new WaitForEndOfFrame(); yield return new WaitForEndOfFrame(); yield return new WaitForEndOfFrame();
        
        Debug.Log("Setting Time.timeScale to .000000001f");
        Music.Instance.Pause(true);
        // Same near-zero scale as Pause, so game-time waits and Invokes stall until CloseBigPopup.
        Time.timeScale = 0.0000001f;
        Debug.Log("Time.timeScale changed");
        float startTime = Time.realtimeSinceStartup;
        // The close button appears only after 2 real seconds, so the text can't be skipped at
        // once.
        while(Time.realtimeSinceStartup - startTime < 2) {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("ACTIVATE close button");
        Screen.lockCursor = false;
        closeButtonBig.SetActiveRecursively(true);
        yield return 0;
    }

    private void LaunchPopupBig(string displayString) {
		// Hides the small popup and the trick HUDs first, so only the big popup shows.
		HidePopup();
        Debug.Log("LaunchPopupBig: " + displayString);
        trickHUDManager.HideTrickHUDs();
        popupBig.SetActiveRecursively(true);
        popupBig.BroadcastMessage("Open");
		
		// Kept hidden until the coroutine below enables it after the delay.
		closeButtonBig.SetActiveRecursively(false);

        // Searches the big popup's children, unlike the small popup, whose TextSetter must be on
        // the object itself.
        TextSetter setter = popupBig.GetComponentInChildren<TextSetter>();
        if(setter != null) {
            setter.SetText(displayString);
        }

		StartCoroutine(PauseAndActivateCloseButtonAfterDelay());
    }
	
    private void LaunchPopup_HowToUnlockAllCharacters() {
    }
	
    #endregion Popup Behavior

    #region TrickMultiplierTeach
    private void DoMultiplierTeachPopup() {
    }
    #endregion TrickMultiplierTeach

    #region WakeMarkers

    private void WakeboarderMaybeMissedOptimalJumpSpot() {
    }

    private void OnWakeboarderCrossedOptimalJumpSpot() {
    }
    #endregion WakeMarkers

    #region Events

    /// <summary>
    /// Called at every takeoff, so the counts only ever cover the current jump.
    /// </summary>
    private void ClearCompletedTricks() {
        for(int i = 0; i < tricksCompletedThisJump.Length; i++) {
            tricksCompletedThisJump[ i ] = 0;
        }
    }

    /// <summary>
    /// Arrives at takeoff and stays until the next takeoff, so landing checks read the multiplier
    /// of the jump just landed.
    /// </summary>
    private void OnPlayerJumpedWithMultiplier(float multiplier){ jumpMultiplier = multiplier; }

    /// <summary>
    /// Fires at takeoff with the predicted air time. Tutorial tracking stops once basic training is
    /// done.
    /// </summary>
    private void OnPlayerJumped(float airTime){
        // This early return also leaves isJumping, the trick counts and jumpTotalTime untouched
        // from then on.
        if(Game.Instance.settings.basicTrainingDone){ return; }
        // Counts every trick of this jump, whatever its ID. OnPlayerLanded reads it for the
        // multiplier challenges and the count of jumps with tricks.
        totatTricksCompletedThisJump = 0;
        
        if(airTime > mostAirTimeThisRun){
            mostAirTimeThisRun = airTime;
        }
        
        jumpWasAtAnOptimalCountdownSpot = false;
        // Uses the ring under the playhead at takeoff. A jump counts as optimal when it is within
        // 0.7 seconds of a best jump and has at least 75% of that jump's air time. For example,
        // against a 4 second best jump, 3 seconds of air qualifies.
        float takeoffSeconds = Highway.Instance.rings[ SongSync.Playhead.iCurrentRing ].seconds;
        // Every best jump is checked without stopping at a match, and any single match sets the
        // flag. Each entry's ring index gives its time in seconds.
        for(int i = 0; i < Game.Instance.bestJumps.Length; i++) {
            float optimalSeconds = (Highway.Instance.rings[Game.Instance.bestJumps[i].highwayRing]).seconds;
            float optimalAirDuration = Game.Instance.bestJumps[i].airDuration;
            if(Mathf.Abs(takeoffSeconds - optimalSeconds) < 0.7f
                && airTime >= 0.75f * optimalAirDuration) {
                jumpWasAtAnOptimalCountdownSpot = true;
            }
        }

        ClearCompletedTricks();
        isJumping = true;
        // The air-time challenges are judged on this prediction at landing.
        jumpTotalTime = airTime;
        jumpsStarted++;
        UpdateMissionText();
    }

    private void LaunchPopup_AllCharactersUnlocked() {
    }
	
    private void OnPlayerLandedWithPoints(int pointsEarned, int pointsPossibleIfNoCrash){
		// Unlike OnPlayerLanded, this does not return early once basic training is done.
		if(pointsEarned >= 3000){
			// Any landing worth 3000 points or more ends the Pro unlock tracking, and no further
			// step follows here.
			trackingProUnlockScoreJump = false;
		}
		
		// For example, with the threshold raised to 12000, a landing worth 11999 leaves the flag
		// set and one worth 12000 clears it.
		if(waitingForFinalChallenge && pointsEarned >= finalChallengeRequiredPoints){
			waitingForFinalChallenge = false;
		}
		UpdateMissionText();
	}

    /// <summary>
    /// Called only through OnPlayerLandedFromDistance. The checks below run in a fixed order on the
    /// same landing, so one jump can complete several armed challenges at once.
    /// </summary>
    private void OnPlayerLanded() {
        if(Game.Instance.settings.basicTrainingDone){ return; }

        // jumpMultiplier is the value sent at takeoff, not the current multiplier.
        if(watchingForMultiplierChallenge && jumpMultiplier >= multiplierChallengeMultiplier && totatTricksCompletedThisJump > 0) {
            watchingForMultiplierChallenge = false;
        }
        if(waitingForBackflip){
            // Twist (3) or uber (4) also satisfies the backflip step.
            if(tricksCompletedThisJump[ 2 ] > 0 || tricksCompletedThisJump[ 3 ] > 0 || tricksCompletedThisJump[ 4 ] > 0){
                ReportDidBackflip();
            }
        }
        if(waitingForTwist){
            if(tricksCompletedThisJump[ 3 ] > 0 || tricksCompletedThisJump[ 4 ] > 0){
                ReportDidTwist();
            }
        }
        if(trackingDoubleFlipTricks){
            // A jump counts when it has two or more of trick 0 or of trick 1. Two such jumps
            // complete the step.
            if(tricksCompletedThisJump[ 0 ] > 1 || tricksCompletedThisJump[ 1 ] > 1){
                doubleFlipTrackedCounter++;
			}
            if(doubleFlipTrackedCounter > 1) {
                ReportCompletedTwoDoubleFlipJumps();
            }
        }
        // mostTricksThisRun tracks only flips, trick ID 1.
        if(tricksCompletedThisJump[ 1 ] > mostTricksThisRun){ mostTricksThisRun = tricksCompletedThisJump[ 1 ]; }
        // Any jump predicted at 2 seconds or more turns the jump signs off in settings, and
        // nothing in this class turns them back on.
        if(jumpTotalTime >= 2f){ Game.Instance.settings.showJumpSigns = false;}
        

        // Report_FirstTrickSuccess clears this flag, so the same success cannot be reported again
        // on a later landing.
        if(waitingForFirstTrickSuccess && tricksCompletedThisJump[ 1 ] > 0) { Report_FirstTrickSuccess(); }

		if(trackingFirstDecentJump && jumpTotalTime >= 2){
			Report_FirstDecentJump();
		}

        if(waitingForLandingAfterTrickCombo) {
            // For example, a jump landing two flips and a backflip sets slots 1 and 2, so
            // numTricksDone is 2 and the flag clears. Two flips alone give 1.
            int numTricksDone = 0;
            if(tricksCompletedThisJump[1] > 0) {
                numTricksDone++;
            }
            if(tricksCompletedThisJump[2] > 0) {
                numTricksDone++;
            }
            if(tricksCompletedThisJump[3] > 0) {
                numTricksDone++;
            }
            if(tricksCompletedThisJump[4] > 0) {
                numTricksDone++;
            }
            if(numTricksDone > 1) {
                waitingForLandingAfterTrickCombo = false;
            }
        }

		// tricksCompletedThisJump has 5 slots, so the trick ID set in WaitForLandingAfterTrick
		// must be 0 to 4. Any other ID throws on the next landing.
		if(waitingForTrickLanding && tricksCompletedThisJump[waitingForTrickLanding_trickID] >= waitingForTrickLanding_count){
			waitingForTrickLanding = false;
			// An empty name is not null, so it still reaches Invoke. Pass null when a coroutine
			// polls waitingForTrickLanding itself and no callback is wanted.
			if(waitingForTrickLanding_SuccessFunctionName != null){ Invoke(waitingForTrickLanding_SuccessFunctionName, 0); }
		}
		
		// Air time is the time predicted at takeoff (jumpTotalTime), not the time measured in the
		// air. For example, a 2.1 second jump meets the 2.0 second challenge even though it is
		// judged on landing.
		if(waitingForLanding && jumpTotalTime >= waitingForLanding_RequiredAirTime){
			waitingForLanding = false;
			// Callbacks run through Invoke with zero delay, so they fire on a later update, after
			// the rest of this landing has been handled.
			if(waitingForLanding_SuccessFunctionName != null) { Invoke(waitingForLanding_SuccessFunctionName,0); }
		}

        if(totatTricksCompletedThisJump > 0) {
            // AskIfReadyForBlocks waits until this reaches 2.
            numJumpsWithTricksCompleted++;
        }
        // Same test as the multiplier challenge above, but this one invokes its callback half a
        // second later.
        if(waitingForFirstMultiplierChallenge && jumpMultiplier >= multiplierChallengeMultiplier && totatTricksCompletedThisJump > 0) {
            waitingForFirstMultiplierChallenge = false;
            if(firstMultiplierChalleng_CallbackFunction != null) {
                Invoke(firstMultiplierChalleng_CallbackFunction, .5f);
            }
        }
        UpdateMissionText();
    }

    private void JumpEnded() {
        // Clears isTricking as well, so a trick started but not finished before landing or
        // crashing does not carry into the next jump.
        isJumping = false;
        isTricking = false;
        jumpsEnded++;
    }

    /// <summary>
    /// Order matters: the landing is judged first, and only then is isJumping cleared.
    /// </summary>
    private void OnPlayerLandedFromDistance(int i, float f) {
        OnPlayerLanded();
        JumpEnded();
    }
    /// <summary>
    /// A crash ends the jump without judging it, so tricks in a crashed jump never complete a
    /// challenge.
    /// </summary>
    private void OnPlayerCrashLanded() { JumpEnded(); }
    private void OnPlayerMissedRamp() { }

    private void OnTrickStarted(int trickID) {
        // The trick ID is not used: every start counts, and LaunchPopup_ExplainTrick reads the
        // total.
        tricksStarted++;
        isTricking = true;
    }

    private void OnTrickDone(int trickID, int points) {
        // tricksCompleted counts for the whole scene, while the two per-jump counts below are
        // reset at takeoff. A flip, a flip and a backflip, for example, give a per-jump total of
        // 3, with slot 1 at 2 and slot 2 at 1.
        tricksCompleted++;
        isTricking = false;
        totatTricksCompletedThisJump++;
        // Trick IDs must be 0 to 4. A higher ID throws here.
        tricksCompletedThisJump[ trickID ]++;
    }

    private void OnTrafficCollected(int type, int lane, Vector3 pos) {
    }

    private void OnTrickMultiplierChanged(float trickMultiplier) {
        // Stored on every change. The flag clears at 2 or more, so 1.9 leaves it set and 2.0
        // clears it.
        currentMultiplier = trickMultiplier;
        if(waitingForMultiplier_2 && trickMultiplier >= 2) { waitingForMultiplier_2 = false; }
    }

    private void OnPuzzleMatchesCollected(float f) {
    }
    #endregion // Events
}
