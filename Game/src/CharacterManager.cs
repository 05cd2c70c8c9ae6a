/*
 * Holds the gameplay tuning for the chosen league and character as one shared object that other
 * code reads through Instance. The first access to Instance constructs it, and the constructor
 * runs Reset, which sizes trickTimeScalers and applies character 0 of the current league.
 * SetCharacter first restores a baseline for most fields, then a switch on league and character ID
 * overrides a subset. Any field a case leaves alone keeps its baseline value, and fields outside
 * the baseline keep whatever the previous call set. Most cases also unlock all tricks in Game as a
 * side effect.
 */
using UnityEngine;
using AssemblyCSharp;

public class CharacterManager {
	
	/// <summary>
	/// SetCharacter resets this to deletesingle; among the cases here only Pro 8 picks deleteall.
	/// </summary>
	public enum GREYBLOCKMODE {stayingrid, deletesingle, deletecolumn, deleteall};
	/// <summary>
	/// NA is the enum's zero value, which character holds until a SetCharacter case assigns one.
	/// </summary>
	public enum CHARACTER {NA, Newbie, Newbie2, Newbie3,Wakeboarder, Wakeboarder2, Wakeboarder3, Vegas, Flood, AntiEraser, PowerupScooper, Spotter, Cloner, SideScroller, DV, FastFlipper, Pusher, Eraser, SafetyDancer, };

	public bool useRamps;
	public bool useTraffic;
	public bool useAirBlocks;
	public bool canPush;
	public bool canScoop;
	public bool multiLane;
	public bool greyRandomDistribution;
	public bool caterpillars;
	public float minimumMultiplier;
	public bool canClone;
	public bool sideScroller;
	public bool fixGreysAtLandingZone;
	public bool useSkis;
	/// <summary>
	/// Four entries, one per trick tier, allocated in Reset; the FastFlipper cases scale them down
	/// to between 0.5 and 0.8.
	/// </summary>
	public float[] trickTimeScalers;
	public float secondsToBlockSquattingAfterLanding;
	public bool forceEasyTraffic;
	public bool jumpButton;
	public bool jumpAuto;
	public bool forceClear;
	public float startingscore;
	public float pointspergrey;
	public float pointspercolor;
	public bool bDownhillOnly;
	public bool airStrafing;
	public bool allowRailedBlocksToGrey;
	public bool cameraIgnoreSlope;
	public float camStaticZone;
	public bool useXInARowText;
	public bool useBlockTrailToOptimalJumps;
	public bool usePinatas;
	public int removeBlocksNearOptimalJumps;
	public float fullGrid_CollectionGraceTime;


    // ********************* "HIDDEN" CONFIGURATION OPTIONS:
    public bool useJumpMarkers = true; // These markers show you when your jump is not optimal
    // ********************* END *************************

	
	private int characterID;

	// Jump mechanics section
    public bool blocksInLanes = true;
	public bool safeTricksOnly = true;
	/// <summary>
	/// The baseline grid is 7 rows by 3 columns, and only Pro 1 lowers the rows to 6.
	/// </summary>
	public int puzzleRows = 7;
	public int puzzleCols = 3;
	public int colorCount = 1;
	public float greyPercent = 0.3f;
	public float jumpOptimizationFudge_Scaler = 1f; // A scaler for the JUGGLING jump calessness. All it really does is affect how quickly you can get a "perfect jump" indicator. Too low a number and playing a jump straight produces "optimal".
	public bool onOverflow_CollectOnlyOneColumn = true;
	public bool clearGridOnLanding = true;
	public float launchTrickMultiplier = 1f;
	public bool autoFinishGamepadJumpStrafes = true;
	public bool autoFinishMouseJumpStrafes = true;
	public float matchCollectionPointsMultiplier = 1f;
	public float noGreysHit_MultiplierToFinalScore = 1f;
	
	public GREYBLOCKMODE greyBlockMode = GREYBLOCKMODE.deletesingle;
	public bool usePuzzleGrid = true;
    public bool canJump = true;
    public bool jumpWake = true;
	
	public float minimumJump_Time = 0.5f;
	public float minimumJump_MaxHeight = 3.0f;
	
	// Time to collect a group of matches after hitting InitiateCollectionFromMatch
	public float matchCollectionTime = 1.5f;
	
	// trick properties
	public float[] trickDurations = new float[] {1f, 2f, 3f, 5f};
	public float[] trickPoints = new float[] {400f, 1000f, 3000f, 10000f};

	// player properties
	public float playerminspeed=0.1f;
	public float playerspeed=2.9f;

	// By how much do we dial back the time the player has for a best jump?
	public float minimumBestJumpTime=2.5f;

	// exxxSTEEP Slope Characteristics
	public float exsteepUphillScaler = 0.8f;
	public float exsteepDownhillScaler = 1.55f;
	public bool useAveragedFlatSlopes = true;
	
	public float fTiltSmootherUphill = 0.03f;
	public float fTiltSmootherDownhill = 0.06f;
	
	/// <summary>
	/// Chainspans reads this at gameplay start and moves each chain endpoint this fraction of the
	/// way toward the playhead.
	/// </summary>
	public float trafficCompression = 0.65f;
	public float waterCompression = 0.45f;
	
	// set to 4 to avoid any test score bonuses
	public int minMatchSize = 3;
	
	public bool useAutomaticTrafficCollision = true;

	// How much do we want the camera to track height changes because of hills
	public float cameraHeightTrackingRatio = 1f;
	
	// By how much do we scale the time to adjust for hitting blocks (NOTE: Since movement has been adjusted so that higher jumps have more height, this may no longer be necessary)
	public float postPhysicsJumpHeightScaler = 1f;	

	public float landing_CollectionGraceTime = 1f;

	public int numRenderedWaterChunks = -1;
	
	private CHARACTER character;
	
	/// <summary>
	/// Backing field for gravity; Reset and SetCharacter both restore -0.45.
	/// </summary>
	private float _gravity = -0.45f;
	
	
///	*********************** Singleton **************************
	private static CharacterManager instance;
	
    // Constructor
	public CharacterManager() 
	{
	    // A second construction logs, skips OneTimeInit and leaves the stored instance unchanged;
	    // the new object has only its field initializers.
	    if (instance != null)
	    {
	        Debug.LogError("CharacterManager.cs DOH: tried to create a second singleton");
	        return;
	    }
	    
		OneTimeInit();
	    // The instance is stored only after OneTimeInit returns, so Instance still reads null
	    // while Reset and SetCharacter run.
	    instance = this;
		}

    public static CharacterManager Instance
    {
        get
        {
			// The constructor assigns instance itself, so the result of new is not kept here.
			if(instance == null)
			{
				new CharacterManager();
			}
	        return instance;
        }
    }
///	*********************** END Singleton **************************


	public bool canDowngradeTricks
	{
		get
		{
			// Tricks can be downgraded only for characters not limited to safe tricks.
			return !safeTricksOnly;
		}
	}

	private void OneTimeInit()
	{
		Reset();
	}
	
	private void Reset()
	{
		_gravity = -0.45f;
		// SetCharacter writes entries 0 to 3, so this four-entry array must exist before its first
		// call.
		trickTimeScalers = new float[4];
		trickTimeScalers[0] = 1.0f;
		trickTimeScalers[1] = 1.0f;
		trickTimeScalers[2] = 1.0f;
		trickTimeScalers[3] = 1.0f;

		// The default setup is character 0 of the league Game holds (Pro unless one was chosen).
		SetCharacter(Game.Instance.GetLeague(), 0);
	}
		
	
	public bool GetIsUsingJumpMarkers()
	{
		// The tutorial flag overrides the character's setting.
		if(TutorialPopups.forceJumpMarkersOff)
			return false;
        return useJumpMarkers;
	}
	
	public float gravity
	{
		get
		{
			return _gravity;
		}
		set
		{
			_gravity = value;
		}
	}
	
	public CHARACTER GetCharacter()
	{
		return character;
	}
	
	public int GetCharacterID()
	{
        return characterID;
	}
	
    public void SetCharacter(Game.Leagues league, int charID)
    {
		Debug.Log("SetCharacter "+league + " "+charID);
        // Baseline: these fields are reset on every call before the league switch, so through them
        // one character's settings don't carry over to the next.
        useAirBlocks = false;
        blocksInLanes = true;
        useAutomaticTrafficCollision = true;
		
		useRamps = false;
		characterID = charID;
		gravity = -0.45f;
		canPush = false;
		colorCount = 1;
		greyPercent = 0.3f;
		greyRandomDistribution = false;
		puzzleRows = 7;
		puzzleCols = 3;
		
        Game.Instance.SetLeague(league);
        minimumMultiplier = 0.0f;
		safeTricksOnly = false;
        sideScroller = false;
        launchTrickMultiplier = 1f;
		clearGridOnLanding = false;
		onOverflow_CollectOnlyOneColumn = false;
		autoFinishGamepadJumpStrafes = true;
		autoFinishMouseJumpStrafes = false;
		useSkis = false;
		trickTimeScalers[0] = 1.0f;
		trickTimeScalers[1] = 1.0f;
		trickTimeScalers[2] = 1.0f;
		trickTimeScalers[3] = 1.0f;
		matchCollectionPointsMultiplier = 1f;
		greyBlockMode = GREYBLOCKMODE.deletesingle;
		noGreysHit_MultiplierToFinalScore = 1f;
		useJumpMarkers = false;
		secondsToBlockSquattingAfterLanding = 0f;
		usePuzzleGrid = true;
        forceEasyTraffic = false;
        canJump = true;
		caterpillars = false;
        forceClear = true;
		fixGreysAtLandingZone = false;
        airStrafing = false;
        cameraIgnoreSlope = false;
        useXInARowText = false;
        canScoop = false;
        jumpOptimizationFudge_Scaler = 1f;
        canClone = false;
        multiLane = false;


        // useTraffic and character are not in the baseline, so a case that omits them keeps the
        // previous call's value. MonoClassic knows only ID 0 and ignores other IDs without
        // logging.
        if (league == Game.Leagues.MonoClassic)
        {
            switch (charID)
            {
                case 0:
                character = CHARACTER.Newbie;
                
               	useRamps = false;
                useTraffic = true;
                useJumpMarkers = false;
                // This character cannot jump and plays without the puzzle grid.
                canJump = false;
                usePuzzleGrid = false;
                break;
            
            default:
                break;
            }
        }
        else if (league == Game.Leagues.Casual)
        {
            // Casual ID 0 is the only one here with jump markers and the puzzle grid; IDs 1 and 2
            // are both Newbie2 and differ only in useTraffic.
            switch (charID)
            {
                case 0:
                character = CHARACTER.Newbie;
                
               	useRamps = false;
                useTraffic = false;
                useJumpMarkers = true;
				safeTricksOnly = true;
				Game.Instance.UnlockAllTricks();
				useSkis = false;
				secondsToBlockSquattingAfterLanding = 0.5f;
                break;

            case 1:
                character = CHARACTER.Newbie2;
                
               	useRamps = false;
                useTraffic = false;
                useJumpMarkers = false;
				safeTricksOnly = true;
				Game.Instance.UnlockAllTricks();
				secondsToBlockSquattingAfterLanding = 0.5f;
				useSkis = false;
                usePuzzleGrid = false;
                break;

            case 2:
                character = CHARACTER.Newbie2;
                
               	useRamps = false;
                useTraffic = true;
                useJumpMarkers = false;
				safeTricksOnly = true;
				Game.Instance.UnlockAllTricks();
				secondsToBlockSquattingAfterLanding = 0.5f;
				useSkis = false;
                usePuzzleGrid = false;
                break;


            default:
                Debug.LogError("Unknown character selected");
                break;
            }
        }
        else if (league == Game.Leagues.Pro)
        {
			
			
            switch (charID)
            {
			
			// 9999 is the Spotter of ID 0 with jump markers on and squatting blocked for 0.5 s,
			// and it does not unlock all tricks.
			case 9999:
				character = CHARACTER.Spotter;
				
				useRamps = false;
				useTraffic = true;
				useJumpMarkers = true;
				safeTricksOnly = true;
				greyBlockMode = GREYBLOCKMODE.deletesingle;
				clearGridOnLanding = true;
				useSkis = false;
				secondsToBlockSquattingAfterLanding = 0.5f;
				break;

			case 0:
				character = CHARACTER.Spotter;
				
				useRamps = false;
				useTraffic = true;
				useJumpMarkers = false;
				safeTricksOnly = true;
				Game.Instance.UnlockAllTricks();
				greyBlockMode = GREYBLOCKMODE.deletesingle;
				clearGridOnLanding = true;
				useSkis = false;
				secondsToBlockSquattingAfterLanding = 0f;
				break;
				
            // Pro 1 is Pro 2 plus jump markers, six puzzle rows and a zero jump optimization
            // fudge.
            case 1:
                character = CHARACTER.FastFlipper;
                
               	useRamps = false;
                useTraffic = true;
                useJumpMarkers = true;
				safeTricksOnly = false;
				Game.Instance.UnlockAllTricks();
				// The four tiers' trick times are scaled to 0.5, 0.6, 0.7 and 0.8.
				trickTimeScalers[0] = 0.5f;
				trickTimeScalers[1] = 0.6f;
				trickTimeScalers[2] = 0.7f;
				trickTimeScalers[3] = 0.8f;
				clearGridOnLanding = true;
				greyBlockMode = GREYBLOCKMODE.deletesingle;
				
				puzzleRows = 6;
				
				jumpOptimizationFudge_Scaler = 0f;
                break;
            case 2:
                character = CHARACTER.FastFlipper;
                
               	useRamps = false;
                useTraffic = true;
                useJumpMarkers = false;
				safeTricksOnly = false;
				Game.Instance.UnlockAllTricks();
				trickTimeScalers[0] = 0.5f;
				trickTimeScalers[1] = 0.6f;
				trickTimeScalers[2] = 0.7f;
				trickTimeScalers[3] = 0.8f;
				clearGridOnLanding = true;
				greyBlockMode = GREYBLOCKMODE.deletesingle;
                break;
				
            case 3:
                character = CHARACTER.Wakeboarder3;
                
                useRamps = false;
                useTraffic = true;
                useJumpMarkers = false;
				safeTricksOnly = false;
				Game.Instance.UnlockAllTricks();
				clearGridOnLanding = false;
				greyBlockMode = GREYBLOCKMODE.deletesingle;
                launchTrickMultiplier = 1.5f;
                matchCollectionPointsMultiplier = 0.5f;
                break;
				
			case 4:
                // Pro 4 sets only these fields; useTraffic keeps the previous call's value and the
                // rest come from the baseline.
                character = CHARACTER.Wakeboarder2;
                
               	Game.Instance.UnlockAllTricks();
				greyBlockMode = GREYBLOCKMODE.deletesingle;
                canScoop = true;
                clearGridOnLanding = false;
                break;	
                
			case 5:
                character = CHARACTER.Pusher;
                
               	useRamps = false;
                useTraffic = true;
                useJumpMarkers = false;
				safeTricksOnly = true;
				Game.Instance.UnlockAllTricks();
				canPush = true;
				colorCount = 2;
				greyPercent = 0f;
				clearGridOnLanding = true;
				matchCollectionPointsMultiplier = 1.5f;
				
                break;	
				
			// Pro 6 assigns no character, so the previous value stays.
			case 6:
				
                useRamps = false;
                useTraffic = true;
                usePuzzleGrid = false;
                useJumpMarkers = false;
				safeTricksOnly = false;
                noGreysHit_MultiplierToFinalScore = 1f;
				Game.Instance.UnlockAllTricks();
				greyPercent = 0.5f;
				
			break;
				
			// Pro 7 matches Pro 3 except that it keeps the baseline match collection multiplier of
			// 1.
			case 7:
                character = CHARACTER.Wakeboarder3;
                
                useRamps = false;
                useTraffic = true;
                useJumpMarkers = false;
				safeTricksOnly = false;
				Game.Instance.UnlockAllTricks();
				clearGridOnLanding = false;
				greyBlockMode = GREYBLOCKMODE.deletesingle;
                launchTrickMultiplier = 1.5f;
                break;	

			case 8:
				// useJumpMarkers is assigned twice in this case; the later false is the value that
				// stays.
				usePuzzleGrid = false;
				forceEasyTraffic = true;
				useJumpMarkers = true;
				character = CHARACTER.Wakeboarder;
				
                useRamps = false;
                useTraffic = true;
                useJumpMarkers = false;
				safeTricksOnly = true;
				Game.Instance.UnlockAllTricks();
				greyBlockMode = GREYBLOCKMODE.deleteall;
				noGreysHit_MultiplierToFinalScore = 1.25f;
				clearGridOnLanding = true;
				useSkis = false;
                break;
				
			case 9:
                character = CHARACTER.SideScroller;
                
               	useRamps = false;
                useTraffic = true;
                useJumpMarkers = false;
				safeTricksOnly = false;
				Game.Instance.UnlockAllTricks();
				sideScroller = true;
                break;

			case 10:
				character = CHARACTER.DV;
                
               	useRamps = false;
                useTraffic = true;
                useJumpMarkers = false;
				safeTricksOnly = false;
				Game.Instance.UnlockAllTricks();
				multiLane = true;
                break;
				
            default:
                Debug.LogError("Unknown character selected");
                break;
            }
        }
		
		else if(league == Game.Leagues.Elite)
		{
			// Elite turns off jumping before the switch, so it applies to every ID, unknown ones
			// included.
			canJump = false;
			switch (charID)
	        {
			case 0:
	            character = CHARACTER.Pusher;

	           	useRamps = false;
	            useTraffic = true;
	            useJumpMarkers = false;
				safeTricksOnly = false;
				Game.Instance.UnlockAllTricks();
				canPush = true;
				break;

			case 1:
	            character = CHARACTER.Eraser;

	           	useRamps = false;
	            useTraffic = true;
	            useJumpMarkers = false;
				safeTricksOnly = false;
				Game.Instance.UnlockAllTricks();
				break;

			case 2:
	            character = CHARACTER.SafetyDancer;

	           	useRamps = false;
	            useTraffic = true;
	            useJumpMarkers = false;
				safeTricksOnly = false;
				Game.Instance.UnlockAllTricks();
				break;
				
			default:
                Debug.LogError("Unknown character selected");
                break;
			}
		}
        else
        {
            // An unknown league keeps the baseline applied above and leaves character unchanged.
            Debug.LogError("Unknown league selected in CharacterManager.cs");
        }
    }

}
