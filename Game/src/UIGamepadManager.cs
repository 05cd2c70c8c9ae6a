using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Menu navigation driver: moves hover focus between controls along UIGamepadCompass links,
/// auto-repeats stick moves, fires hotkeys and creates shared services on demand.
/// </summary>
public class UIGamepadManager : MonoBehaviour {
	
	public enum GAMEPAD_DIRECTION {
		UP,
		DOWN,
		LEFT,
		RIGHT,
		NONE
	};
	
	/// <summary>
	/// Starting auto-repeat interval in seconds; each repeat shortens it by 0.005 down to
	/// minScrollTimeThreshold, so with both at 0.15 there is no speed-up.
	/// </summary>
	public float scrollTimeThreshold = 0.15f;
	public float minScrollTimeThreshold = 0.15f;
	public float invokeDelayOnTap = 0.15f;
	public bool mirrorCompasses = true;
	public bool createNavBar = true;
	[HideInInspector]
	public float sliderSpeed = 0.1f;
	
	/// <summary>
	/// Static, so it blocks taps from every manager at once while set.
	/// </summary>
	public static bool somethingElseHasFocus;
	private static Vector2 prevResolution;
	
	public class HotkeyInfo
	{
		public string trigger;
		public KeyCode keyCode;
		public AutoSpriteControlBase control;

		/// <summary>
		/// An unrecognised trigger is logged and leaves keyCode at its default value, so the hotkey
		/// stays registered but bound to that default key.
		/// </summary>
		public HotkeyInfo(string theTrigger, AutoSpriteControlBase theControl)
		{
			trigger = theTrigger;
			if (theTrigger == "START")
				keyCode = Game.Instance.GetSTARTkeycode();
			else if (theTrigger == "A")
				keyCode = Game.Instance.GetAkeycode();
			else if (theTrigger == "BACK")
				keyCode = Game.Instance.GetBACKkeycode();
			else if (theTrigger == "B")
				keyCode = Game.Instance.GetBkeycode ();
			else if (theTrigger == "X")
				keyCode = Game.Instance.GetXkeycode();
			else if (theTrigger == "Y")
				keyCode = Game.Instance.GetYkeycode();
			else
				Logger.LogError("ERROR: unknown hotkey: " + theTrigger);

			control = theControl;
		}
	}
	
	private List<HotkeyInfo> hotkeys;
	
	public EZAnimation.EASING_TYPE listEaseType;
	private float listEaseTime = 0.25f;
	private float deadzone = 0.65f;
	private bool useGamepadIfAvailable = true;
	private bool useGamepad;
	private bool gamepadAvailable;
	
	
	private UIManager uiManager;
#region Singleton info
private static UIGamepadManager s_Instance = null;
	/// <summary>
	/// Lazily found in the scene; returns null if none exists, so callers must check.
	/// </summary>
	public static UIGamepadManager instance {
	    get {
	        if (s_Instance == null) {
	         	s_Instance = FindObjectOfType(typeof(UIGamepadManager)) as UIGamepadManager;
	            if (s_Instance == null && Application.isEditor)
				{
	                Debug.LogWarning("Could not locate a UIGampadManager object. You should have exactly one UIGampadManager in the scene.");
				}
	        }

	        return s_Instance;
	    }
	}
	
	public static bool Exists() {
	    if( s_Instance == null )
	      s_Instance = FindObjectOfType(typeof(UIGamepadManager)) as UIGamepadManager;
		return s_Instance != null;
	}
#endregion
    private void OnApplicationQuit()
    {
		Debug.LogWarning("OnShutdown message sent");
		Game.Instance.OnShutdown();
    
    }
    private void CreateSingletons()
	{
           
        // Each service is created from a Resources prefab only when missing; this runs every frame
        // from Update, so a destroyed service is recreated on the next frame.
        if( AudioPlayer_CrossScene.instance == null )
           AudioPlayer_CrossScene.instance = ( (GameObject)Instantiate( Resources.Load( "AudioPlayer_CrossScene" ) ) ).GetComponent<AudioPlayer_CrossScene>();
        if( StorageManager.instance == null )
           StorageManager.instance = ( (GameObject)Instantiate( Resources.Load( "StorageManager" ) ) ).GetComponent<StorageManager>();
        if( LeaderboardContents.instance == null ) {
           LeaderboardContents.instance = ( (GameObject)Instantiate( Resources.Load( "LeaderboardContents" ) ) ).GetComponent<LeaderboardContents>();
           if(LeaderboardContents.instance == null) {
              Debug.LogError("wtf");
           }
        }
        if( LeaderboardData.instance == null )
           LeaderboardData.instance = new LeaderboardData();
        // run() is called on every pass, not just when the instance is first created.
        LeaderboardData.instance.run();
        if( GameSocket.Instance == null ) {
           GameSocket.Instance = ( (GameObject)Instantiate( Resources.Load( "GameSocket" ) ) ).GetComponent<GameSocket>();
           if( GameSocket.Instance == null ) {
              Debug.LogError("wtfx2");
           }
        }
        if(Loader.instance == null)
           Loader.instance = ((GameObject)Instantiate(Resources.Load("Loader"))).GetComponent<Loader>();
		if (LuaMods.instance == null) {
		     LuaMods.instance =
		               ((GameObject)Instantiate (Resources.Load ("LuaMods"))).GetComponent<LuaMods>();
		}            
		if (ObjReader.instance == null) {
		     ObjReader.instance =
		               ((GameObject)Instantiate (Resources.Load ("ObjReader"))).GetComponent<ObjReader>();
		}      
		              
        // Looked up with GetComponentInChildren because the script may sit on a child of the
        // prefab root.
        if( createNavBar && NavFrame.instance == null ) {
            GameObject go = (GameObject) Instantiate(Resources.Load("__NavFrame"));
            NavFrame navScript = go.GetComponentInChildren<NavFrame>();
            NavFrame.instance = navScript;
        }
                  
	}

	void Awake()
	{				
		// Cleared so Start's delayed HoverFocusTo uses only a hover chosen by this scene.
		Game.Instance.startingHover = null;
		Initialize();
		CreateSingletons();	
	}
	private bool bInitialized = false;
	
	/// <summary>
	/// Guarded so RegisterHotkeys can call this before Awake without resetting the list twice.
	/// </summary>
	private void Initialize()
	{
		if( bInitialized )
			return;
		
		hotkeys = new List<HotkeyInfo>();
		
		ptr = new POINTER_INFO();	
		
		gamepadAvailable = (Input.GetJoystickNames().Length > 0)?true:false;
		if (useGamepadIfAvailable)
		{
			useGamepad = true;
		}

		scrollTimeThresholdVertical = scrollTimeThreshold;
		scrollTimeThresholdHorizontal = scrollTimeThreshold;

		bInitialized = true;
	}
	
	private string Horizontal;
	private string Vertical;
	private string Horizontal2;
	private string Vertical2;
	
	private KeyCode keyA;
	private KeyCode keyB;
	private KeyCode keySTART;
	private KeyCode keyBACK;
	private KeyCode keyLB;
	private KeyCode keyRB;
	
	IEnumerator Start () 
	{
		uiManager = gameObject.GetComponent<UIManager>();
		
		Horizontal = Game.Instance.GetLStickH();
		Vertical = Game.Instance.GetLStickV();
		// The second pair reads the same left stick as the first.
		Horizontal2 = Game.Instance.GetLStickH();
		Vertical2 = Game.Instance.GetLStickV();
		
		keyA = Game.Instance.GetAkeycode();
		keyB = Game.Instance.GetBkeycode();
		keySTART = Game.Instance.GetSTARTkeycode();
		keyBACK = Game.Instance.GetBACKkeycode();
		keyLB = Game.Instance.GetLBkeycode();
		keyRB = Game.Instance.GetRBkeycode();
        

		//roundtrip a few frames to allow for things to Start()
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// Runs after the three frame waits so other controls have finished Start and registered
		// their compasses.
		HoverFocusTo(Game.Instance.startingHover);
	}
	private bool skipInputPolling = false;

	void Update () 
	{
    
		// update the resolution info
		if( UIGamepadManager.prevResolution.y != Screen.height ) {
			// the height changed, so the compasses need to rescan their world position
			// use a messenger, so it may be easier for them to check a unique thing,
			// instead of checking the height, which gets dirty flagged all the time by
			// mouse movement on PC builds!
			UIGamepadManager.prevResolution.y = Screen.height;
			UIGamepadManager.prevResolution.x = Screen.width;
			Messenger.Broadcast( "ResolutionChanged", MessengerMode.DONT_REQUIRE_LISTENER );
		}

		CreateSingletons();


		// Set while a delayed button tap is pending, so no second tap or move can start during it.
		if (skipInputPolling || suspended)
		{
			return;
		}
		
		bool modalControlGetsInput = false;
		// Once a modal compass has focus, only hotkeys belonging to the focused control fire.
		for (int i=0; i<hotkeys.Count; i++)
		{
			// only look for the modal control if there's a modal control
			if( activeCompass != null && activeCompass.modal )
			{
				modalControlGetsInput = true;
				if (hotkeys[i].control == activeControl)
				{
					if( Input.GetKeyDown(hotkeys[i].keyCode) )
					{
						HandleTap(hotkeys[i].control);
					}
				}
			}
			
			// only allow non-modal control hotkeys
			if( !modalControlGetsInput ) 
			{
				if( Input.GetKeyDown( hotkeys[i].keyCode ) )
				{
					UIGamepadCompass control = hotkeys[i].control.gameObject.GetComponent< UIGamepadCompass >();
					// Tapping a modal control's hotkey suppresses the rest of this frame's
					// non-modal hotkeys and the OK press.
					if( control != null && control.enabled )
						if( control.modal )
							modalControlGetsInput = true;

					HandleTap(hotkeys[i].control);
				}
			}
		}

		CheckActiveInputMethod();
		if (useGamepad)
		{
			PollGamepadStick();

			if( !modalControlGetsInput )
			{
				// Return, keypad Enter, 1 and Space also confirm, but only while gamepad mode is
				// on.
				if((Input.GetButtonDown("UI OK") || 
					Input.GetKeyDown(keySTART)||
					Input.GetKeyDown((KeyCode.Return))||
					Input.GetKeyDown((KeyCode.KeypadEnter))||
					Input.GetKeyDown((KeyCode.Alpha1))||
					Input.GetKeyDown((KeyCode.Space)) ))
				{
					bool bOverride=false;
					if (activeControl!=null)
					{
						UIGamepadCompass compass = activeControl.gameObject.GetComponent< UIGamepadCompass >();
						// hotkeysOnly controls ignore the generic OK press and react only to their
						// own hotkeys.
						if (compass != null && compass.hotkeysOnly)
						{
							bOverride = true;
						}
					}
					if (bOverride==false)
						HandleTap(activeControl);

				}
				else if (Input.GetButtonUp("UI OK") || Input.GetKeyUp(keySTART))
				{
					if (activeControl is UIButton)
					{
						ReleaseButton((UIButton)activeControl);
					}
				}
			}
		}
	}

    private bool isSpeedScrolling=false;
	private void PollGamepadStick()			
	{
		isSpeedScrolling = false;
		// Holding either shoulder button makes the repeat timer advance six times faster.
		if (Input.GetKey(keyLB) || Input.GetKey(keyRB))
		{
			isSpeedScrolling = true;
		}

		// Values inside ±0.65 count as centred; pushing up gives a positive axis and maps to dir
		// -1.
		float actionV = Input.GetAxisRaw("UI Vertical");
		if( actionV < deadzone && 
			actionV > -deadzone ) {
			actionV = 0;
		}
		
		if( actionV != 0 )
		{
			// the stick moved
			// let's see how it moved
			if( prevStickVertical == 0 )
			{
				// if the stick was previously not pushed in either dir
				// move immediately
				scrollTimeThresholdVertical = scrollTimeThreshold;
				stickVerticalDir = (actionV > 0)?-1:1;
				MoveVertical(stickVerticalDir);
				stickVerticalCounter = 0;
			}else{
				int dir = (actionV > 0)?-1:1;
				if( dir == stickVerticalDir )
				{
					// it was moving in the current direction
					// find out how long it's been, since we
					// send repeated moves
					stickVerticalCounter += (( isSpeedScrolling )?6:1) * Time.deltaTime/Time.timeScale;
					// increment a counter
					if( stickVerticalCounter > scrollTimeThresholdVertical )
					{						
						// A loop rather than a single move so a long frame still emits every
						// repeat it covered, e.g. counter 0.35 with interval 0.15 gives two moves
						// and leaves 0.05.
						while(stickVerticalCounter > scrollTimeThresholdVertical)
						{
							// it's been long enough
							// send a move in the current direction
							MoveVertical(stickVerticalDir);
							stickVerticalCounter -= scrollTimeThresholdVertical;
							// let's go faster by shortening the timeout
							scrollTimeThresholdVertical -= 0.005f;
							if(scrollTimeThresholdVertical < minScrollTimeThreshold)
							{
								scrollTimeThresholdVertical = minScrollTimeThreshold;
							}
						}
					}
				}else
				{
					// the direction must be different now
					scrollTimeThresholdVertical = scrollTimeThreshold;
					stickVerticalCounter = (float)0;
					stickVerticalDir = dir;
					MoveVertical(stickVerticalDir);
				}
			}
		}else{
			// the stick went to zero position
			scrollTimeThresholdVertical = scrollTimeThreshold;
			stickVerticalCounter = (float)0;
		}
		prevStickVertical = actionV;
		
		// now do the same thing for the horizontal
		float actionH = Input.GetAxisRaw("UI Horizontal");
		if( actionH < deadzone && 
			actionH > -deadzone ) {
			actionH = 0;
		}
		
		if( actionH != 0 )
		{
			// the stick moved
			// let's see how it moved
			if( prevStickHorizontal == 0 )
			{
				// if the stick was previously not pushed in either dir
				// send the event now
				scrollTimeThresholdHorizontal = scrollTimeThreshold;
				// Positive horizontal maps to dir -1, which MoveHorizontal turns back into RIGHT.
				stickHorizontalDir = (actionH > 0)?-1:1;
				MoveHorizontal(stickHorizontalDir);
				stickHorizontalCounter = (float)0;
			}else{
				int dir = (actionH > 0)?-1:1;
				if( dir == stickHorizontalDir )
				{
					// it was moving in the current direction
					// find out how long it's been
					stickHorizontalCounter += (( isSpeedScrolling )?6:1) * Time.deltaTime/Time.timeScale;
					// increment a counter
					if( stickHorizontalCounter > scrollTimeThresholdHorizontal )
					{						
						while(stickHorizontalCounter > scrollTimeThresholdHorizontal)
						{
							// send a press in the current direction
							MoveHorizontal(stickHorizontalDir);
							stickHorizontalCounter -= scrollTimeThresholdHorizontal;
							// let's go faster
							scrollTimeThresholdHorizontal -= 0.005f;
							if(scrollTimeThresholdHorizontal < minScrollTimeThreshold)
							{
								scrollTimeThresholdHorizontal = minScrollTimeThreshold;
							}
						}
					}
				}else
				{
					// the direction must be different now
					scrollTimeThresholdHorizontal = scrollTimeThreshold;
					stickHorizontalCounter = (float)0;
					stickHorizontalDir = dir;
					MoveHorizontal(stickHorizontalDir);
				}
			}
		}else{
			// the stick went to zero position
			scrollTimeThresholdHorizontal = scrollTimeThreshold;
			stickHorizontalCounter = (float)0;
		}
		prevStickHorizontal = actionH;
	}

	public bool GetIfUsingGamepad()
	{
		return useGamepad;
	}
	
	private void RemoveHoverFrom(AutoSpriteControlBase unfocusedControl)
	{
		if (unfocusedControl == null)
		{
			return;
		}
		// MOVE_OFF lets the control drop its hover look before its compass is told it lost hover.
		ptr.Reset(0);
		// tell the PREVIOUS focusObject that the pointer has moved AWAY
		ptr.evt = POINTER_INFO.INPUT_EVENT.MOVE_OFF;
		unfocusedControl.OnInput(ptr);
		UIGamepadCompass compass = unfocusedControl.gameObject.GetComponent< UIGamepadCompass >();
		if( compass != null ) {
			compass.OnHoverChange( false );
		}
	}
	
	public void RevertFocusToPreviousControl()
	{
		if (prevActiveControl != null)
			HoverFocusTo(prevActiveControl.gameObject);
	}
	
	public void ClearHoverFocus()
	{
		activeCompass = null;
		activeControl = null;
	}
	
	public void SetActiveControl(GameObject focusObject)
	{
		// don't focus to the same object that is already
		// focused upon
		if (activeControl != null && focusObject == activeControl.gameObject)
		{
			return;
		}
		
		// don't focus to objects whose gameobjects aren't active
		if (!focusObject.active)
		{
			return;
		}
		
		// don't focus to objects that don't have controls
		AutoSpriteControlBase uiControl = focusObject.GetComponent<AutoSpriteControlBase>();
		if (uiControl == null)
		{
			
			return;
		}
		
		UIGamepadCompass compass = focusObject.GetComponent<UIGamepadCompass>();
		if (compass == null)
		{
			// controls MUST have a compass, or it will be left hanging
			return;
		}

		prevActiveControl = activeControl;
		activeControl = uiControl;

		activeCompass = compass;
		if (activeCompass != null)
		{
			// This notifies the newly active compass.
			activeCompass.OnHoverChange(true);
		}
		
		if( prevActiveControl != null && prevActiveControl != activeControl )
		{			
			RemoveHoverFrom(prevActiveControl);
		}
	}
	
	public void HoverFocusTo(GameObject focusObject)
	{
		if (focusObject == null)
		{
			return;
		}
		if (!focusObject.active)
		{
			return;
		}
		
		// cache the first hover to initialize when
		// we first access menus, at any time
		// but first, set the STARTING position
		if (focusObject != null)
		{
			// Every successful hover is remembered as the start point for the next menu visit.
			Game.Instance.startingHover = focusObject;
			if( firstHoverObject == null )
				firstHoverObject = focusObject;
		}
		UIGamepadCompass compass = focusObject.GetComponent<UIGamepadCompass>() ?? focusObject.GetComponentInChildren<UIGamepadCompass>();
		UIGamepadCompass passFocusTo = null;
		if (compass == null)
			return;
		else
		{
		  	// The compass may redirect focus to another compass; the result is dereferenced below
		  	// without a null check.
		  	passFocusTo = compass.PassFocusIfWanted();
		}
		
		prevActiveControl = activeControl;
		
		//move to the compass that's wanted
		// and forcefully set that as the active focusObject
		focusObject = passFocusTo.gameObject;
		
		AutoSpriteControlBase uiControl = focusObject.GetComponent<AutoSpriteControlBase>();
		if( uiControl == null )
		{
			Debug.LogError("HoverFocusTo object with no button:" + focusObject.name);
			Debug.LogError("UIGamepadManager unsupported UIGamepadManager control hit");
			return;
		}
		else
		{
			// hover to the control
			// pass nice data to the control so that it knows its been moved
			// on top of, gamepad-stylez

			ptr.Reset(0);
			ptr.evt = POINTER_INFO.INPUT_EVENT.MOVE;
			uiControl.OnInput( ptr );
		}
		
		if (prevActiveControl != null && prevActiveControl != uiControl)
			RemoveHoverFrom(prevActiveControl);
		activeControl = uiControl;
		activeCompass = activeControl.gameObject.GetComponent<UIGamepadCompass>();

		activeCompass.OnHoverChange(true);
	}	
	
	private void SendTAP(IUIObject uiobject)
	{
		ptr.Reset(0);
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		uiobject.OnInput( ptr );
	}
	
	IEnumerator SendTAP_WithFakedDelay(float invokeDelay, UIButton button)
	{		
		// HACK alert,
		if (button.soundOnClick != null)
		{
			button.soundOnClick.PlayOneShot(button.soundOnClick.clip);
		}
		skipInputPolling = true;
		uiManager.blockInput = true;
		button.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
		
		// The wait scales with timeScale, so at timeScale 0 there is no pause.
		yield return new WaitForSeconds(invokeDelay * Time.timeScale);
		AudioSource clickSound_saved = button.soundOnClick;
		// The click sound already played at press time, so it is detached for the real TAP and
		// then restored to avoid a double sound.
		button.soundOnClick = null;
		SendTAP(button);
		button.soundOnClick = clickSound_saved;
		
		skipInputPolling = false;
		uiManager.blockInput = false;
		button.SetControlState(UIButton.CONTROL_STATE.OVER);
		
	}
	
	// Used by new UITips - for now only, that way it works both for touch + gamepad
	public void ClickOn(GameObject go)
	{
		AutoSpriteControlBase uiControl = go.GetComponent<AutoSpriteControlBase>();
		if (uiControl != null)
		{
			HandleTap(uiControl);
		}
	}
	private void HandleTap(AutoSpriteControlBase control)
	{
      
		if (UIGamepadManager.somethingElseHasFocus)
		{
			return;
		}
		if (control == null)
		{
			return;
		}
		if (!control.gameObject.active)
		{
			return;
		}
		if ((control is UIButton) == false)
		{
			// take this code path ONLY for non UIButton classes
			// because UIButton type controls might have a delayed invoke, we want to use the delayed invoke
			SendTAP( control );
			// Re-sending MOVE restores the hover look that the tap cleared.
			if (control == activeControl)
			{
				ptr.Reset(0);
				ptr.evt = POINTER_INFO.INPUT_EVENT.MOVE;
				control.OnInput( ptr );
			}
	     }else
		{
			UIButton button = (UIButton)control;
			// Repeat buttons get only PRESS; their RELEASE comes from the OK button-up in Update.
			if( button.repeat )
			{
				ptr.Reset(0);
				ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
				button.OnInput(ptr);
				// do not send a TAP for repeat buttons these are PRESS only buttons
				return;
			}
			
			StartCoroutine(
			   SendTAP_WithFakedDelay(invokeDelayOnTap, button));
		}
		
	}
	
	private void ReleaseButton(UIButton button)
	{
		ptr.Reset(0);
		ptr.evt = POINTER_INFO.INPUT_EVENT.RELEASE;
		button.OnInput(ptr);
		
		if (button == activeControl)
		{
			button.SetControlState(UIButton.CONTROL_STATE.OVER);
		}
	}
	
	private UIGamepadCompass GetNextCompass(UIGamepadCompass compass, GAMEPAD_DIRECTION dir)
	{
		if (compass == null)
		{
			return null;
		}
		UIGamepadCompass returnObject = null;
		if( activeControl != null )
		{
			if( compass != null )
			{
				// it HAS a compass, so follow the compass direction
				returnObject = compass.GetNext( dir );
			}else{
				Debug.LogError("Trying to gamepad navigate away from object that doesn't have a UIGamepadCompass");
			}
		}
		
		return returnObject;
	}
	
	
	// go to the focused item, or the last focused item, or the lastly added
	// item under a modal
	private void FindAndHoverToAnActiveControl()
	{
		// Order of fallback: current control, current compass, first hovered object, then the
		// first compass found that is not a list button and has no hotkeys.
		if( activeControl != null )
		{
			HoverFocusTo( activeControl.gameObject ); 
			return;
		}
		if( activeCompass != null )
		{
			HoverFocusTo( activeCompass.gameObject );
			return;
		}
		
		if( firstHoverObject != null ) {
			HoverFocusTo( firstHoverObject );
			return;
		}

		UnityEngine.Object[] compasstIter = FindObjectsOfType(typeof(UIGamepadCompass));
		for( int i = 0; i < compasstIter.Length; i++ ) {
			UIGamepadCompass nextCompass = (UIGamepadCompass)compasstIter[i];
		
			UIListButton listButton = nextCompass.gameObject.GetComponent<UIListButton>();
			if( listButton == null && nextCompass.hotkeys.Length < 1 )
			{
				HoverFocusTo(nextCompass.gameObject);
				return;
			}
		}
		
		
	}
	
	
	private void MoveGamepadPointer(GAMEPAD_DIRECTION gdir)
	{
		if (activeCompass == null)
		{
			return;
		}		
		
		// hold down slider
		bool dirIsOnSlider = false;
		
		// On a slider, left and right change its value by sliderSpeed and do not move focus; up
		// and down still navigate.
		if( activeControl is UISlider ) {
			UISlider slider = (UISlider) activeControl;
			if( gdir == GAMEPAD_DIRECTION.LEFT ) {
				slider.Value -= sliderSpeed;
				dirIsOnSlider = true;
			} else if( gdir == GAMEPAD_DIRECTION.RIGHT ) {
				slider.Value += sliderSpeed;
				dirIsOnSlider = true;
			}

		}
		if (GetNextCompass(activeCompass, gdir) == null)
		{
			// if this is a left right move with nowhere to go ... send a custom "slide" message in case we want to do a sound for example:-
			if (gdir == GAMEPAD_DIRECTION.RIGHT || gdir == GAMEPAD_DIRECTION.LEFT)
			{
				if (activeControl != null)
                   activeControl.gameObject.SendMessage("slide", gdir == GAMEPAD_DIRECTION.RIGHT ? 1 : -1, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (!dirIsOnSlider)
		{
			UIGamepadCompass nextCompass = GetNextCompass(activeCompass, gdir);
			if( nextCompass != null )
			{
				HoverFocusTo( nextCompass.gameObject );
			}else{
				// With no neighbour, hover is re-sent to the current control so it keeps its
				// highlight.
				HoverFocusTo( activeCompass.gameObject );
			}
		}
	}
	
	float scrollTimeThresholdVertical;
	float prevStickVertical = 0;
	int stickVerticalDir = 0;
	float stickVerticalCounter = 0;

	float scrollTimeThresholdHorizontal;
	float prevStickHorizontal = 0;	
	int stickHorizontalDir = 0;
	float stickHorizontalCounter = 0;

	private void MoveVertical(int dir)
	{
		GAMEPAD_DIRECTION gdir = (dir>0)? GAMEPAD_DIRECTION.DOWN : GAMEPAD_DIRECTION.UP;
		MoveGamepadPointer(gdir);
	}
	
	private void MoveHorizontal(int dir)
	{
		GAMEPAD_DIRECTION gdir = (dir>0)? GAMEPAD_DIRECTION.LEFT : GAMEPAD_DIRECTION.RIGHT;
		MoveGamepadPointer(gdir);
	}

	/// <summary>
	/// Any mouse click or touch leaves gamepad mode; any stick movement re-enters it.
	/// </summary>
	private void CheckActiveInputMethod()
	{
		if (useGamepad)
		{
			if (Input.GetMouseButtonDown(0) ||
		    Input.GetMouseButtonDown(1) ||
		    Input.GetMouseButtonDown(2))
			{
				useGamepad = false;
			}
			
			if (Input.touchCount > 0)
			{
				useGamepad = false;
			}			
		}else if (useGamepadIfAvailable)
		{
			if (Input.GetAxis("UI Horizontal") != 0 ||
				Input.GetAxis("UI Vertical") != 0)
			{
				
				// if we switch to gamepad input and we don't have an active
				// control, create one
				if (activeControl == null &&
					firstHoverObject != null)
				{
					// Only activeControl is set here; no hover event is sent until the next move.
					activeControl = firstHoverObject.GetComponent<AutoSpriteControlBase>();
				}
				
				useGamepad = true;
			}
			
		}		
	}
	
	
	
	private bool suspended = false;
	private POINTER_INFO ptr;
	
	
	public AutoSpriteControlBase activeControl;
	private UIGamepadCompass activeCompass;	
	private AutoSpriteControlBase prevActiveControl;
	
	
	GameObject firstHoverObject = null;
	
	
	
	
	public void Suspend()
	{
		suspended = true;
	}
	
	public void Resume()
	{
		suspended = false;
	}
	
	private bool HotkeyExists(string trigger, AutoSpriteControlBase theControl)
	{
		if (hotkeys == null)
		{
			return false;
		}
		
		for (int i=0; i<hotkeys.Count; i++)
		{
			if( hotkeys[i].control == theControl &&
				hotkeys[i].trigger == trigger ) 
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Duplicate trigger and control pairs are skipped, so registering twice adds nothing.
	/// </summary>
	public void RegisterHotkeys( string[] triggers, AutoSpriteControlBase theControl )
	{
		if (hotkeys == null)
		{
			Initialize();
		}
		foreach( string trigger in triggers ) {
			if (HotkeyExists (trigger, theControl) == false)
			{
				hotkeys.Add(new HotkeyInfo(trigger, theControl));
			}
		}
	}
	
	public void DeRegisterHotkeys( AutoSpriteControlBase theControl )
	{
		if( theControl != null && hotkeys != null )
		{
			// Walks backwards so RemoveAt does not skip the entry after a removed one.
			for( int i=hotkeys.Count-1; i>=0; i-- )
			{
				if( hotkeys[i].control == theControl )
				{
					hotkeys.RemoveAt( i );
				}
			}
		}
	}
	
}
