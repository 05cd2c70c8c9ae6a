/*
 * Holds the process-wide game state as a lazily created singleton. This state covers saved player
 * progress with a fixed byte layout, trick unlocks, league and mode, per-controller input names
 * and lane geometry. LaunchGame drives a run in a fixed order: it updates unlock flags, optionally
 * scans frequency bins for traffic times, and prescans the song. It then calls BuildTrack to build
 * the highway and jump data, maps traffic times to ring indices and fires a staged series of
 * Messenger events before marking the game running. OnSongEnded closes the run: it lets listeners
 * finalize the score before falling back to ScorecardFinal, submits to the leaderboard, saves
 * settings and loads the next scene. Other systems read this state through Game.Instance and react
 * to the broadcasts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Game {
    public enum VisualizerModes { Kaleid, Breaker, FreeRide };
    public enum Skins { Black, White };

    public VisualizerModes visMode;
    public Skins skin;
    /// <summary>
    /// Overwritten by LaunchGame with its newPlayerCount argument; the one-argument LaunchGame
    /// passes this current value back in.
    /// </summary>
    public int playerCount = 1;
    public int userid;
    public int usersession;
    /// <summary>
    /// Distance in strafe units between adjacent lane centres; every lane and puzzle-column
    /// conversion below scales by it.
    /// </summary>
    public float laneSpacing;
    /// <summary>
    /// Only laneCount/2 is used, with integer division, so a count of 2 or 3 both give an offset of
    /// 1.
    /// </summary>
    public int laneCount;
    /// <summary>
    /// Set true at the end of LaunchGame and false by Reset and OnSongEnded.
    /// </summary>
    public bool gameIsRunning;
    /// <summary>
    /// Controller slot 0 to 3 used by the key and axis getters; any other value falls back to the
    /// slot-0 names. Change it through SetUserIndex so userChanges is counted.
    /// </summary>
    public uint userIndex = 0;
    public bool guideUp;
    public bool bUseAirPoses;
    /// <summary>
    /// Filled by BuildTrack from the prescanner and passed to Highway.MarkOptimalJumps; it keeps
    /// the previous song's jumps until the next build.
    /// </summary>
    public FlightPlanPrescanner.JUMPNODE[] bestJumps;
    /// <summary>
    /// Incremented once per LaunchGame; Reset does not clear it.
    /// </summary>
    public int songsStartedThisSession = 0;
    /// <summary>
    /// Allocated with 5 entries in OneTimeInit; TrickUnlocked rejects index 0, so usable trick IDs
    /// are 1 to 4.
    /// </summary>
    public bool[] trickUnlockStates;
    /// <summary>
    /// Cleared at the start of every LaunchGame and set when a first play, first 2 color run or
    /// first air run happens; OnSongEnded reads it to choose the scene flow.
    /// </summary>
    public bool justUnlockedCharacters = false;
    public string justUnlockedCharacter = "";
    public float minimumBestJumpTime = 2.5f;
    public string environment = "none";

    /// <summary>
    /// Native entry point in the DLLProject library; P/Invoke resolves it on first call, so a
    /// missing library only fails when it is invoked.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("DLLProject", EntryPoint="cpp_RebootConsole" )]
    private static extern void cpp_RebootConsole ();

    public int glowPasses = 4;
    public float glowSpread = .5f;
    public float minWaterDarknessScaler = .5f;
    public bool hideDefaultRails = true;
    public string minimap_colormode = "track";

    public enum Modes {
        Tricky,
        Puzzle,
        Duel,
        Visualizer,
        NA,
        EasyArcade,
    };
    /// <summary>
    /// Starts as NA, but OneTimeInit sets Tricky before the singleton is published.
    /// </summary>
    Modes _mode = Modes.NA;

    /// <summary>
    /// Plain wrapper with no side effects: assigning it does not broadcast GameplayModeSet, whereas
    /// SetMode and LaunchGame do.
    /// </summary>
    public Modes mode {
        set {
            _mode = value;
        }
        get {
            return _mode;
        }
    }

    public GameObject startingHover;

    public bool uiAltClick;

    public Texture2D selectedRingDesign;

    public WakeWaves.LuaParams wakeWavelparams;
    public TunnelSprites.LuaParams tunnelSpritelparams;
    public TunnelSprites.LuaParams tunnelSpritelparams_Air;
    public Color? waterTint;
    public string waterTextureName;

    public int numGreysHit;

    public bool showScoreboardTrainingPopup = false;

    /// <summary>
    /// Both are set true by LaunchGame; neither Reset nor OnSongEnded clears them.
    /// </summary>
    public bool highwayBuilt;
    public bool gameplayStarted;
    public bool skipTutorial = false;
    public uint graphicsLevel = 10;
    public bool useCubeWater = true;
    public bool useWater = true;
    public bool loopGameplay;

    public bool renderGameCamerasToTexture;

    public List<LuaMods.NOTATRANSFORM> visualizerTransforms;

    public enum Leagues {MonoClassic, Casual, Pro, Elite, NA};
    /// <summary>
    /// The initializer says Casual, but OneTimeInit replaces it with Pro, so Instance never exposes
    /// Casual until SetLeague is called.
    /// </summary>
    Leagues league = Leagues.Casual;

    public ScoreManager theScoreManager = null;

    float trickScoreMultiplier = 1;

    /// <summary>
    /// isMouseControl and currentControlMethod are kept in step by SetControlMethod; Reset sets
    /// them from the connected joystick count.
    /// </summary>
    bool isMouseControl = false;
    bool isCameraExternal = true;
    ControlMethod currentControlMethod = ControlMethod.mouse;

    public string username = "Rowan";
    public int userChanges = 1;

    /// <summary>
    /// Written by BuildTrack after a build; LaunchGame compares the current song's path with it to
    /// detect a song change.
    /// </summary>
    string songPathForLastBuiltTrack = "";
    /// <summary>
    /// Settings is a struct held by value, so call its methods on this field directly; changing a
    /// local copy leaves the game's settings untouched.
    /// </summary>
    public Settings settings;

    /// <summary>
    /// Traffic blocks per minute, computed in LaunchGame and truncated to an int when OnSongEnded
    /// submits it.
    /// </summary>
    public float trafficDensity;
    /// <summary>
    /// Zero or less skips the frequency-bin traffic scan entirely and leaves freqBlocks null.
    /// </summary>
    public int numSeperateFrequenncyBinsToCalculateTrafficFor;

    public enum ControlMethod
    {
        gamepad,
        mouse,
        keyboard,
        touch
    }

    /// <summary>
    /// Persisted player progress. serialize and unserialize share one field order that differs from
    /// the declaration order (basicTrainingDone comes after watchedProVideo), so a new field must
    /// be added at the same position in both methods, ideally at the end.
    /// </summary>
    public struct Settings {
        public float musicVolume;
        public float sfxVolume;
        public bool vibration;
        public int trainingLevel;
        public int puzzleLevel;
        public bool basicTrainingDone;
        public bool finishedTutorialPro;
        public bool finishedTutorialElite;
        public bool seenMonoAlerts;
        public bool seenAirAlerts;
        public bool passedTutorial1_Checkpoint3;
        public bool passedTutorial1_Checkpoint4;
        public bool passedTutorial1_Checkpoint5;
        public bool finishedTutorial1;
        public bool passedTutorialPro_Checkpoint1;
        public bool taughtJumpingWithoutWhiteLines;
        public bool showJumpSigns;
        public bool hidePreSongBrowserDialog;
        public bool watchedProVideo;
        public bool taughtProUnlock;
        public bool finishedFirstPlay;
        public bool unlockedAllTricks;
        public bool unlockedPro;
        public bool taughtGrid;
        public bool unlockedElite;
        public bool taughtMulticolorGrid;
        public bool taughtProPushCrash;

        /// <summary>
        /// BitConverter writes each float and int as 4 bytes and each bool as 1 byte, in machine
        /// byte order. The layout is 4+4+1+4+4 bytes followed by 22 bools, 39 bytes in total.
        /// </summary>
        public byte[] serialize () {
            return System.BitConverter.GetBytes (musicVolume)
                .Concat(System.BitConverter.GetBytes (sfxVolume))
                .Concat(System.BitConverter.GetBytes (vibration))
                .Concat(System.BitConverter.GetBytes (trainingLevel))
                .Concat(System.BitConverter.GetBytes (puzzleLevel))
                .Concat(System.BitConverter.GetBytes (finishedTutorialPro))
                .Concat(System.BitConverter.GetBytes (finishedTutorialElite))
                .Concat(System.BitConverter.GetBytes (seenMonoAlerts))
                .Concat(System.BitConverter.GetBytes (seenAirAlerts))
                .Concat(System.BitConverter.GetBytes (passedTutorial1_Checkpoint3))
                .Concat(System.BitConverter.GetBytes (passedTutorial1_Checkpoint4))
                .Concat(System.BitConverter.GetBytes (passedTutorial1_Checkpoint5))
                .Concat(System.BitConverter.GetBytes (finishedTutorial1))
                .Concat(System.BitConverter.GetBytes (passedTutorialPro_Checkpoint1))
                .Concat(System.BitConverter.GetBytes (taughtJumpingWithoutWhiteLines))
                .Concat(System.BitConverter.GetBytes (showJumpSigns))
                .Concat(System.BitConverter.GetBytes (hidePreSongBrowserDialog))
                .Concat(System.BitConverter.GetBytes (watchedProVideo))
                .Concat(System.BitConverter.GetBytes (basicTrainingDone))
                .Concat(System.BitConverter.GetBytes (finishedFirstPlay))
                .Concat(System.BitConverter.GetBytes (unlockedAllTricks))
                .Concat(System.BitConverter.GetBytes (taughtProUnlock))
                .Concat(System.BitConverter.GetBytes (unlockedPro))
                .Concat(System.BitConverter.GetBytes (taughtGrid))
                .Concat(System.BitConverter.GetBytes (unlockedElite))
                .Concat(System.BitConverter.GetBytes (taughtMulticolorGrid))
                .Concat(System.BitConverter.GetBytes (taughtProPushCrash))
                .ToArray ();
        } 

        /// <summary>
        /// Reads the fields back in exactly the order serialize wrote them, advancing i by each
        /// field's byte size.
        /// </summary>
        public void unserialize (byte[] data) {
            int i = 0;
            // Appends 42 zero bytes so a shorter blob reads its missing trailing fields as 0 or
            // false instead of throwing. For example, a 17-byte blob ending after puzzleLevel
            // leaves every bool false; an empty array also gives volumes of 0, not the reset
            // defaults.
            data = data.Concat(new byte[42]).ToArray();
            musicVolume = System.BitConverter.ToSingle (data, i); i += 4;
            sfxVolume = System.BitConverter.ToSingle (data, i); i += 4;
            vibration = System.BitConverter.ToBoolean (data, i); i += 1;
            trainingLevel = System.BitConverter.ToInt32 (data, i); i += 4;
            puzzleLevel = System.BitConverter.ToInt32 (data, i); i += 4;
            finishedTutorialPro = System.BitConverter.ToBoolean (data,i);  i += 1;
            finishedTutorialElite = System.BitConverter.ToBoolean (data,i);  i += 1;
            seenMonoAlerts = System.BitConverter.ToBoolean (data,i);  i += 1;
            seenAirAlerts = System.BitConverter.ToBoolean (data,i);  i += 1;
            passedTutorial1_Checkpoint3 = System.BitConverter.ToBoolean (data,i);  i += 1;
            passedTutorial1_Checkpoint4 = System.BitConverter.ToBoolean (data,i);  i += 1;
            passedTutorial1_Checkpoint5 = System.BitConverter.ToBoolean (data,i);  i += 1;
            finishedTutorial1 = System.BitConverter.ToBoolean (data,i);  i += 1;
            passedTutorialPro_Checkpoint1 = System.BitConverter.ToBoolean (data,i);  i += 1;
            taughtJumpingWithoutWhiteLines = System.BitConverter.ToBoolean (data,i);  i += 1;
            showJumpSigns = System.BitConverter.ToBoolean (data,i);  i += 1;
            hidePreSongBrowserDialog = System.BitConverter.ToBoolean (data,i);  i += 1;
            watchedProVideo = System.BitConverter.ToBoolean (data,i);  i += 1;
            basicTrainingDone = System.BitConverter.ToBoolean (data,i);  i += 1;
            finishedFirstPlay = System.BitConverter.ToBoolean (data,i);  i += 1;
            unlockedAllTricks = System.BitConverter.ToBoolean (data,i);  i += 1;
            taughtProUnlock = System.BitConverter.ToBoolean (data,i);  i += 1;
            unlockedPro = System.BitConverter.ToBoolean (data,i);  i += 1;
            taughtGrid = System.BitConverter.ToBoolean (data,i);  i += 1;
            unlockedElite = System.BitConverter.ToBoolean (data,i);  i += 1;
            taughtMulticolorGrid = System.BitConverter.ToBoolean (data,i);  i += 1;
            taughtProPushCrash = System.BitConverter.ToBoolean (data,i);  i += 1;
            // Owning Pro implies every trick is unlocked; this goes through Game.Instance,
            // creating the singleton if needed, and broadcasts TricksUnlocked.
            if (unlockedPro) Game.Instance.UnlockAllTricks ();
        }

        /// <summary>
        /// Writes the current bytes as settings.bin under user content. Nothing in the struct saves
        /// automatically; OnSongEnded is the shown caller.
        /// </summary>
        public void save () {
            StorageManager.instance.save (StorageManager.Content.User, "settings.bin", serialize ());
        }

        /// <summary>
        /// Defaults are full music and effects volume, vibration on, and all progress and unlocks
        /// cleared; it does not save.
        /// </summary>
        public void reset () {
            musicVolume = 1f;
            sfxVolume = 1f;
            vibration = true;
            trainingLevel = 0;
            puzzleLevel = 0;
            finishedTutorialPro = false;
            finishedTutorialElite = false;
            seenMonoAlerts = false;
            seenAirAlerts = false;
            passedTutorial1_Checkpoint3 = false;
            passedTutorial1_Checkpoint4 = false;
            passedTutorial1_Checkpoint5 = false;
            finishedTutorial1 = false;
            passedTutorialPro_Checkpoint1 = false;
            taughtJumpingWithoutWhiteLines = false;
            showJumpSigns = false;
            hidePreSongBrowserDialog = false;
            watchedProVideo = false;
            basicTrainingDone = false;
            finishedFirstPlay = false;
            unlockedAllTricks = false;
            taughtProUnlock = false;
            unlockedPro = false;
            taughtGrid = false;
            unlockedElite = false;
            taughtMulticolorGrid = false;
            taughtProPushCrash = false;
        }
    }

    public bool HotloadAssets() {
        return true;
    }

    /// <summary>
    /// Clears only first-tutorial progress. It leaves checkpoint 5, Pro and Elite progress, and
    /// unlocks as they are, and nothing is saved until settings.save runs.
    /// </summary>
    public void ResetTutorial1State() {
        settings.trainingLevel = 0;
        settings.puzzleLevel = 0;
        settings.seenMonoAlerts = false;
        settings.seenAirAlerts = false;
        settings.passedTutorial1_Checkpoint3 = false;
        settings.passedTutorial1_Checkpoint4 = false;
        settings.finishedTutorial1 = false;
        settings.taughtJumpingWithoutWhiteLines = false;
    }

    /// <summary>
    /// Clears the same progress fields as Settings.reset but keeps the volume and vibration
    /// choices; nothing is saved here.
    /// </summary>
    public void ResetTutorialFully() {
        settings.trainingLevel = 0;
        settings.puzzleLevel = 0;
        settings.finishedTutorialPro = false;
        settings.finishedTutorialElite = false;
        settings.seenMonoAlerts = false;
        settings.seenAirAlerts = false;
        settings.passedTutorial1_Checkpoint3 = false;
        settings.passedTutorial1_Checkpoint4 = false;
        settings.passedTutorial1_Checkpoint5 = false;
        settings.finishedTutorial1 = false;
        settings.passedTutorialPro_Checkpoint1 = false;
        settings.taughtJumpingWithoutWhiteLines = false;
        settings.showJumpSigns = false;
        settings.hidePreSongBrowserDialog = false;
        settings.watchedProVideo = false;
        settings.basicTrainingDone = false;
        settings.finishedFirstPlay = false;
        settings.unlockedAllTricks = false;
        settings.taughtProUnlock = false;
        settings.unlockedPro = false;
        settings.taughtGrid = false;
        settings.unlockedElite = false;
        settings.taughtMulticolorGrid = false;
        settings.taughtProPushCrash = false;
    }

    /// <summary>
    /// Disconnects the game socket before shutting the database down.
    /// </summary>
    public void OnShutdown() {
        GameSocket.Instance.Disconnect();
        ASDatabase.instance.Shutdown();
    }

    /// <summary>
    /// The trick array must exist before Reset, because Reset calls UnlockTrick(1), which indexes
    /// it. Only the constructor calls this, so the Messenger listeners are added once per
    /// singleton.
    /// </summary>
    void OneTimeInit() {
        trickUnlockStates = new bool[5];
        settings.reset ();
        Reset();
        Messenger.AddListener("SongEnded", OnSongEnded);
        Messenger.AddListener ("GameplayModeSet", OnGameplayModeSet);
        mode = Modes.Tricky;
        league = Leagues.Pro;
    }

    public void Reset() {
        Debug.Log("Game.cs Reset called");
        Time.timeScale = 1;
        // Trick 1 is unlocked again after every reset, even after LockAllTricks.
        UnlockTrick(1);

        // With no joystick, mouse control goes through SetIsMouseControl, which broadcasts only on
        // a change. With a joystick, the mouse flag is cleared directly, so ControlMethodChanged
        // is not broadcast on that path. CurrentInputDeviceChanged is not broadcast on either
        // path.
        int joystickCount = UnityEngine.Input.GetJoystickNames().Length;
        currentControlMethod = ControlMethod.mouse;
        if (joystickCount < 1) {
            SetIsMouseControl(true);
        }
        else {
            currentControlMethod = ControlMethod.keyboard;
            isMouseControl = false;
        }

        gameIsRunning = false;
        // The list is created lazily, so it may still be null here; it is emptied rather than
        // dropped, so the getter returns an empty list after a reset.
        if (rivalEnvironmentCloneTargets != null) {
            rivalEnvironmentCloneTargets.Clear();
        }

        numGreysHit = 0;
        SongSync.Reset();
    }

    public void LockAllTricks() {
        // Clears every entry, including trick 1, and sends no broadcast, unlike UnlockAllTricks.
        for(int i = 0; i < trickUnlockStates.Length; i++) {
            trickUnlockStates[i] = false;
        }
    }

    /// <summary>
    /// Sets all five entries, then broadcasts TricksUnlocked, which may have no listeners.
    /// </summary>
    public void UnlockAllTricks() {
        for(int i = 0; i < trickUnlockStates.Length; i++) {
            trickUnlockStates[i] = true;
        }

        Messenger.Broadcast("TricksUnlocked", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// No range check: an ID outside 0 to 4 throws IndexOutOfRangeException.
    /// </summary>
    public void UnlockTrick(int trickID) {
        trickUnlockStates[trickID] = true;
    }

    /// <summary>
    /// IDs below 1 log an error and report locked; IDs above 4 throw IndexOutOfRangeException from
    /// the array access.
    /// </summary>
    public bool TrickUnlocked(int trickID) {
        if(trickID < 1) {
            Debug.LogError("trickIDs start at 1");
            return false;
        }
        return trickUnlockStates[trickID];
    }

    /// <summary>
    /// userChanges only counts real changes; setting the same slot again leaves it unchanged.
    /// </summary>
    public void SetUserIndex(uint cid) {
        if(cid != userIndex) userChanges++;
        userIndex = cid;
    }

    /// <summary>
    /// Mouse control maps A to the 1 key. Slots 1 to 3 map to that numbered joystick's button 0,
    /// while slot 0 and any other value use JoystickButton0, which Unity reads from any connected
    /// joystick. The X, Y, B, START and BACK getters follow the same pattern with their own keys
    /// and buttons.
    /// </summary>
    public KeyCode GetAkeycode() {
        if(isMouseControl) return KeyCode.Alpha1;
        switch(userIndex) {
            case 1:
                return KeyCode.Joystick1Button0;
            case 2:
                return KeyCode.Joystick2Button0;
            case 3:
                return KeyCode.Joystick3Button0;
            case 0:
            default:
                return KeyCode.JoystickButton0;
        }
    }

    public KeyCode GetSTARTkeycode() {
        if(isMouseControl) return KeyCode.Return;

        switch(userIndex) {
            case 1:
                return KeyCode.Joystick1Button7;
            case 2:
                return KeyCode.Joystick2Button7;
            case 3:
                return KeyCode.Joystick3Button7;
            case 0:
            default:
                return KeyCode.JoystickButton7;
        }

    }

    /// <summary>
    /// RB and LB have no mouse branch, so they return joystick codes even under mouse control.
    /// </summary>
    public KeyCode GetRBkeycode() {
        switch(userIndex) {
            case 1:
                return KeyCode.Joystick1Button5;
            case 2:
                return KeyCode.Joystick2Button5;
            case 3:
                return KeyCode.Joystick3Button5;
            case 0:
            default:
                return KeyCode.JoystickButton5;
        }

    }

    public KeyCode GetLBkeycode() {
        switch(userIndex) {
            case 1:
                return KeyCode.Joystick1Button4;
            case 2:
                return KeyCode.Joystick2Button4;
            case 3:
                return KeyCode.Joystick3Button4;
            case 0:
            default:
                return KeyCode.JoystickButton4;
        }

    }

    public KeyCode GetBkeycode() {
        if(isMouseControl) return KeyCode.Alpha3;

        switch(userIndex) {
            case 1:
                return KeyCode.Joystick1Button1;
            case 2:
                return KeyCode.Joystick2Button1;
            case 3:
                return KeyCode.Joystick3Button1;
            case 0:
            default:
                return KeyCode.JoystickButton1;
        }

    }

    public KeyCode GetBACKkeycode() {
        if(isMouseControl) return KeyCode.Escape;
        
        switch(userIndex) {
            case 1:
                return KeyCode.Joystick1Button6;
            case 2:
                return KeyCode.Joystick2Button6;
            case 3:
                return KeyCode.Joystick3Button6;
            case 0:
            default:
                return KeyCode.JoystickButton6;
        }

    }

    public KeyCode GetXkeycode() {
        if(isMouseControl) return KeyCode.Alpha2;

        switch(userIndex) {
            case 1:
                return KeyCode.Joystick1Button2;
            case 2:
                return KeyCode.Joystick2Button2;
            case 3:
                return KeyCode.Joystick3Button2;
            case 0:
            default:
                return KeyCode.JoystickButton2;
        }

    }

    public KeyCode GetYkeycode() {
        if(isMouseControl) return KeyCode.Alpha4;

        switch(userIndex) {
            case 1:
                return KeyCode.Joystick1Button3;
            case 2:
                return KeyCode.Joystick2Button3;
            case 3:
                return KeyCode.Joystick3Button3;
            case 0:
            default:
                return KeyCode.JoystickButton3;
        }

    }

    /// <summary>
    /// Axis names use the prefix userIndex+1 for slots 1 to 3 and no prefix for slot 0. Each name
    /// must exist in Unity's Input Manager, because Input.GetAxis throws ArgumentException for an
    /// unknown axis.
    /// </summary>
    public string GetLStickV() {
        switch(userIndex) {
            case 1:
                return "2Vertical";
            case 2:
                return "3Vertical";
            case 3:
                return "4Vertical";
            case 0:
            default:
                return "Vertical";
        }
    }

    public string GetLStickH() {
        switch(userIndex) {
            case 1:
                return "2Horizontal";
            case 2:
                return "3Horizontal";
            case 3:
                return "4Horizontal";
            case 0:
            default:
                return "Horizontal";
        }
    }

    /// <summary>
    /// The slot-0 right-stick names contain a space ("Vertical 2") while the prefixed ones do not;
    /// they must match the Input Manager entries exactly.
    /// </summary>
    public string GetRStickV() {
        switch(userIndex) {
            case 1:
                return "2Vertical2";
            case 2:
                return "3Vertical2";
            case 3:
                return "4Vertical2";
            case 0:
            default:
                return "Vertical 2";
        }
    }

    public string GetRStickH() {
        switch(userIndex) {
            case 1:
                return "2Horizontal2";
            case 2:
                return "3Horizontal2";
            case 3:
                return "4Horizontal2";
            case 0:
            default:
                return "Horizontal 2";
        }
    }

    public string GetDPADV() {
        switch(userIndex) {
            case 1:
                return "2DPAD_Vertical";
            case 2:
                return "3DPAD_Vertical";
            case 3:
                return "4DPAD_Vertical";
            case 0:
            default:
                return "DPAD_Vertical";
        }
    }

    public string GetDPADH() {
        switch(userIndex) {
            case 1:
                return "2DPAD_Horizontal";
            case 2:
                return "3DPAD_Horizontal";
            case 3:
                return "4DPAD_Horizontal";
            case 0:
            default:
                return "DPAD_Horizontal";
        }
    }

    void OnGameplayModeSet() {
    }

    /// <summary>
    /// Broadcasts on every call, even when the value is unchanged.
    /// </summary>
    public void SetIsCameraExternal(bool isExternal) {
        isCameraExternal = isExternal;
        Messenger<bool>.Broadcast("CameraIsNowExternal", isExternal);
    }

    public bool GetIsCameraExternal() {
        return isCameraExternal;
    }

    /// <summary>
    /// Air time up to 1.7 s scores x1; beyond that, each extra 0.65 s adds 1. For example, 2.35 s
    /// gives 2 and 3.0 s gives 1 + 1.3/0.65 = 3.
    /// </summary>
    public float GetScoreMultiplierFromAirTime(float seconds) {
        if(seconds <= 1.7f) return 1;

        return 1 + (seconds - 1.7f) / .65f;
    }

    /// <summary>
    /// Use this rather than the mode setter when listeners must react, since it broadcasts
    /// GameplayModeSet.
    /// </summary>
    public void SetMode(Modes newMode) {
        mode = newMode;
        Messenger.Broadcast("GameplayModeSet");
    }

    public void SetVisualizermode(VisualizerModes newMode) {
        visMode = newMode;
    }

    public void SetLeague(Leagues newLeague) {
        league = newLeague;
    }

    public Leagues GetLeague() {
        return league;
    }

    /// <summary>
    /// Casual, Pro and Elite map to 0, 1 and 2; MonoClassic and NA both return -1.
    /// </summary>
    public int GetLeagueInt() {
        switch(league) {
            case Leagues.Casual: return 0;
            case Leagues.Pro: return 1;
            case Leagues.Elite: return 2;
        }

        return -1;
    }

    /// <summary>
    /// Every branch returns true, so the result does not depend on mode or league.
    /// </summary>
    public bool ShouldUseAS_Steep () {
        if (mode == Modes.Visualizer) {
            return true;
        }

        switch(league) {
            case Leagues.Elite:
                return true;
            case Leagues.Pro:
                return true;
            case Leagues.Casual:
            default:
                return true;
        }
    } 

    /// <summary>
    /// Read live from the CharacterManager singleton on each call.
    /// </summary>
    public float GetWavingWaterCompression() {
        return CharacterManager.Instance.waterCompression;
    }

    public void SetPlayerName(string newusername) {
        username = newusername;
    }

    public ControlMethod GetControlMethod() {
        return currentControlMethod;
    }

    /// <summary>
    /// Does nothing when the method is unchanged. Otherwise it broadcasts
    /// CurrentInputDeviceChanged, then syncs the mouse flag, which may broadcast
    /// ControlMethodChanged as a second event.
    /// </summary>
    public void SetControlMethod(Game.ControlMethod cm) {
        if (cm != currentControlMethod)
        {
            currentControlMethod = cm;
            Messenger<ControlMethod>.Broadcast("CurrentInputDeviceChanged", currentControlMethod, MessengerMode.DONT_REQUIRE_LISTENER);
            if (currentControlMethod == ControlMethod.mouse)
            {
                SetIsMouseControl(true);
            }
            else
            {
                SetIsMouseControl(false);
            }
        }
    }

    /// <summary>
    /// Broadcasts ControlMethodChanged only when the flag actually flips.
    /// </summary>
    void SetIsMouseControl(bool ismouse) {
        if(ismouse != isMouseControl) {
            isMouseControl = ismouse;
            Messenger<bool>.Broadcast("ControlMethodChanged", ismouse, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    public bool GetIsMouseControl() {
        return isMouseControl;
    }

    public void SetTrickScoreMultiplier(float f) {
        trickScoreMultiplier = f;
    }

    public float GetTrickScoreMultiplier() {
        return trickScoreMultiplier;
    }

    /// <summary>
    /// Passing null clears the registration, so a new manager can register afterwards. A second
    /// non-null registration while one is held logs an error and is ignored.
    /// </summary>
    public void RegisterScoreManager(ScoreManager scoreManager) {
        if(theScoreManager != null && scoreManager != null) {
            Debug.LogError("Game.cs: tried to register scoreManager twice");
            return;
        }

        theScoreManager = scoreManager;
    }

    /// <summary>
    /// Subscribed to SongEnded in OneTimeInit. It ends the run, scores it, submits and saves, then
    /// picks the next scene.
    /// </summary>
    public void OnSongEnded() {
        gameIsRunning = false;
        Music.Instance.Stop();
        SongSync.Reset();

        // The scorecard fields are filled and the Lua flag is cleared before RequestFinalScoring,
        // so a listener can read them and mark the score as finalized.
        ScorecardFinal.username = username;
        Song theSong = Music.Instance.GetCurrentSong();
        ScorecardFinal.songName = theSong.Name;
        ScorecardFinal.artistName = theSong.artist.Name;
        ScorecardFinal.songSeconds = theSong.DurationSeconds;
        ScorecardFinal.scoreFinalizedByLua = false;
        Messenger.Broadcast("RequestFinalScoring");
        // If no listener set scoreFinalizedByLua during the broadcast, the built-in ScorecardFinal
        // scoring is applied instead.
        if(!ScorecardFinal.scoreFinalizedByLua) {
            ScorecardFinal.FinalizeScore();
        }

        Messenger.Broadcast("GameplayEnd");
        Messenger.Broadcast("EndCleanup");

        // Both values are truncated: for example, a density of 90.7 is sent as 90, and a 199.99 s
        // song as 199990 ms.
        int trafficDensityInt = (int) trafficDensity;
        int songLengthMS = (int) (theSong.DurationSeconds * 1000.0f);
        var runShape = ScorecardFinal.BuildRunShape256();
        LeaderboardData.instance.setScore(username, ScorecardFinal.songName, ScorecardFinal.artistName, (int) ScorecardFinal.finalScore, 0, CharacterManager.Instance.GetCharacterID(), songLengthMS, trafficDensityInt, runShape);

        // Saving here persists the unlock flags that LaunchGame set at the start of the run.
        settings.save ();

        Screen.lockCursor = false;
        KillControllerVibrations();

        // Loop mode reloads the RestartGameplay scene and skips the summary, the character unlock
        // and the playlist advance.
        if(instance.loopGameplay) {
            Application.LoadLevel("RestartGameplay");
            return;
        }

        // Switches the mode script to the just-unlocked character only when both the flag and the
        // name are set.
        if (!string.IsNullOrEmpty(justUnlockedCharacter) && justUnlockedCharacters) {
            ModeSelect.SetModeScript (Game.Instance.justUnlockedCharacter);
        }
        // A fresh unlock in the Casual league shows the summary without advancing the playlist;
        // every other case advances first. Both paths load RideSummary.
        if (justUnlockedCharacters && Game.Instance.GetLeague() == Leagues.Casual) {
            Application.LoadLevel("RideSummary");
        }
        else {
            Song nextSong = Playlist.AdvanceToNextSong();
            // When the playlist returns null, the current song and the leaderboard song are left
            // as they are.
            if(nextSong != null) {
                Music.Instance.SetCurrentSong(nextSong);
                float durationSeconds = Music.Instance.GetDuration(nextSong);
                LeaderboardData.instance.setSong(nextSong.artist.Name, nextSong.Name, (int) (durationSeconds * 1000.0f));
            }
            Application.LoadLevel("RideSummary");
        }
    }

    public void KillControllerVibrations() {
    }

    /// <summary>
    /// Lanes are split at half the spacing, and the comparisons are strict. With spacing 2 the
    /// limit is 1: a strafe of -1.5 gives -1, 0.9 gives 0, exactly 1.0 gives 0, and 1.2 gives 1.
    /// Only -1, 0 and 1 are returned.
    /// </summary>
    public int GetLaneFromStrafe(float playerStrafe) {
        float laneLimit = laneSpacing / 2.0f;
        if(playerStrafe < -laneLimit) {
            return -1;
        }
        else if(playerStrafe > laneLimit) {
            return 1;
        }
        else {
            return 0;
        }
    }

    /// <summary>
    /// Inverse of GetLaneFromStrafe for lane centres: lane -1 with spacing 2 gives -2. The float
    /// overload allows positions between lanes.
    /// </summary>
    public float GetStrafeFromLane(int lane) {
        return lane * laneSpacing;
    }

    public float GetStrafeFromLane(float lane) {
        return lane * laneSpacing;
    }

    /// <summary>
    /// The puzzle width's parity adds a half-lane shift, and the left edge comes from laneCount/2.
    /// For example, with spacing 2, laneCount 3 and an odd width, columns 0, 1 and 2 map to -2, 0
    /// and 2; with laneCount 4 and an even width, columns 0 to 3 map to -3, -1, 1 and 3.
    /// </summary>
    public float GetStrafeFromPuzzleColumn(int col) {
        bool evenColumns = (Puzzle.instance.width%2==0);
        return (evenColumns?laneSpacing*.5f:0) + -1*laneSpacing*(laneCount/2) + laneSpacing*col;
    }

    /// <summary>
    /// Fixed offset: column 1 is lane 0. It is the inverse of GetPuzzleColumnFromLane only when
    /// laneCount/2 is 1.
    /// </summary>
    public int GetLaneFromPuzzleColumn(int col) {
        return col - 1;
    }

    /// <summary>
    /// Adds laneCount/2, so with laneCount 3, lanes -1, 0 and 1 become columns 0, 1 and 2.
    /// </summary>
    public int GetPuzzleColumnFromLane(int lane) {
        int lane_index = laneCount/2;
        return lane + lane_index;
    }

    /// <summary>
    /// Assigned only after OneTimeInit finishes in the constructor.
    /// </summary>
    static Game instance;

    /// <summary>
    /// A second construction logs an error and returns early, so that object never runs OneTimeInit
    /// and never becomes the instance.
    /// </summary>
    public Game() {
        if(instance != null) {
            Debug.LogError("Game.cs DOH: tried to create a second singleton");
            return;
        }
        OneTimeInit();
        instance = this;
    }

    /// <summary>
    /// Lazily constructs the game on first access; the constructor assigns the instance field
    /// itself.
    /// </summary>
    public static Game Instance {
        get {
            if(instance == null) {
                new Game();
            }

            return instance;
        }
    }

    /// <summary>
    /// Set by BuildTrack from the prescanner's air-time statistics for the current song.
    /// </summary>
    public float airRating = 0;

    /// <summary>
    /// A null sums array logs an error and returns before anything is built, so sumsPerSecond,
    /// bestJumps and the highway keep their previous values.
    /// </summary>
    public void BuildTrack(Song theSong, float[] sums, FlightPathCalculator fp) {
        if(sums == null) {
            Debug.LogError("Failed to build track.  ScanResults came back null");
            return;
        }
        Logger.Log("C# sums count in BuildTrack is:" + sums.Length);
        Logger.Log("C# song durationSeconds: " + theSong.DurationSeconds);
        Logger.Log("C# sumsPerSecond: " + sums.Length / theSong.DurationSeconds);
        Logger.Log("Xbox hard driver precalculated sumsPerSecond: " + 43.066406f);

        // Derived from the scan itself: for example, 8613 sums over 200 s gives about 43.065 sums
        // per second.
        theSong.sumsPerSecond = sums.Length / theSong.DurationSeconds;

        Debug.Log("About to build highway...");
        // Only a whole-second duration from the Xbox drive triggers this. With the fixed rate,
        // 8613 sums give a duration of about 199.99 s, which is pushed back into Music so later
        // reads agree.
        if (Music.isCurrentSongFromXboxHDD && (theSong.DurationSeconds == Mathf.Floor(theSong.DurationSeconds))) {
            Logger.Log("XXXXXX using fixed sumsPerSecond on Xbox XXXXXXXX");
            // dangerous, but if it's .0 fraction of a second, likely from the xbox
            theSong.sumsPerSecond = 43.066406f;
            // calc new duration that is less whacked out
            theSong.DurationSeconds = sums.Length/theSong.sumsPerSecond;
            theSong.durationMilliseconds = (uint)(theSong.DurationSeconds * 1000.0f);
            Logger.Log("Recalculated DurationSeconds: " + theSong.DurationSeconds);
            Music.Instance.SetCurrentSongDuration(theSong.DurationSeconds);
            Music.Instance.SetCurrentSongSumsPerSecond(theSong.sumsPerSecond);
        }

        // Records the song path right after building the nodes, which lets LaunchGame skip
        // clearing the ash sums when the same song is launched again.
        var nodes = TrackServer.Instance.BuildAll(sums, theSong.DurationSeconds);
        songPathForLastBuiltTrack = theSong.Path;
        Highway.Instance.FinishTrackFromTrackServer(GlobalColors.trackColors, nodes);
        Messenger<TrackServer.Node[]>.Broadcast("HighwayBuilt_ModTime", Highway.Instance.rings, MessengerMode.DONT_REQUIRE_LISTENER);
        // The prescanner is given two flight-plan colours, black then white, for its jump search.
        Color[] whiteBlackFlightPlans;
        whiteBlackFlightPlans = new Color[2];
        whiteBlackFlightPlans[0] = Color.black;
        whiteBlackFlightPlans[1] = Color.white;

        // The flight path must be initialised with the new rings before the jump prescan reads it.
        fp.Init(Highway.Instance.rings);
        if(theSong.DurationSeconds <= 0) Debug.LogError("Game.cs error. theSong.DurationSeconds is zero or less");
        bestJumps = FlightPlanPrescanner.Instance.PrecalcPossibleJumps(fp, whiteBlackFlightPlans, theSong.DurationSeconds);
        float veryJumpy_avgTime = FlightPlanPrescanner.Instance.veryJumpy_AverageAirTime;
        float veryJumpy_totalTime = FlightPlanPrescanner.Instance.veryJumpy_TotalAirTime;

        // Fraction of the song spent airborne, scaled by 0.2 times the average air time. For
        // example, 40 s of air in a 200 s song with a 2.5 s average gives 0.2 × 0.5 = 0.1.
        airRating = veryJumpy_totalTime / theSong.DurationSeconds;
        airRating *= 0.2f*veryJumpy_avgTime;

        // Guardrail heights and jump markings run last, because they need both the finished rings
        // and bestJumps.
        Highway.Instance.CalcGuardrailHeights();
        Highway.Instance.MarkOptimalJumps(bestJumps);
    }

    /// <summary>
    /// Reuses the current mode and player count.
    /// </summary>
    public void LaunchGame(bool trackBuildNeeded) {
        LaunchGame(mode, playerCount, trackBuildNeeded);
    }

    /// <summary>
    /// Holds the traffic blocks only while LaunchGame runs its TrafficBuilt broadcasts; LaunchGame
    /// nulls it at the end.
    /// </summary>
    TrafficGenerator.Block[] blocks;

    public void SetBlocks(TrafficGenerator.Block[] bs) {
        blocks = bs;
    }

    public List<List<int>> freqBlocks = null;

    /// <summary>
    /// The order matters. Unlock flags and the mode come first, then the traffic frequency scan,
    /// the main prescan and BuildTrack. Traffic times are then mapped to ring indices, followed by
    /// the ghost, the highway broadcasts, traffic generation and the gameplay-start broadcasts.
    /// </summary>
    public void LaunchGame(Modes newMode, int newPlayerCount, bool trackBuildNeeded) {
        SkinManager.Reset ();
        justUnlockedCharacters = false;
        justUnlockedCharacter = "";
        // These flags change settings only in memory; they are persisted when OnSongEnded saves.
        if (!settings.finishedFirstPlay) {
            justUnlockedCharacters = true;
            settings.finishedFirstPlay = true;
        }
        // The mode folder name is compared in lower case, so any capitalisation of "2 color" or
        // "air" matches.
        if (ModeSelect.selectedModeScript.dir.Name.ToLower () == "2 color" && settings.puzzleLevel <= 0) {
            settings.puzzleLevel = 1;
            justUnlockedCharacters = true;
        }
        if (ModeSelect.selectedModeScript.dir.Name.ToLower () == "air" && !settings.seenAirAlerts) {
            settings.seenAirAlerts = true;
            justUnlockedCharacters = true;
        }

        playerCount = newPlayerCount;
        mode = newMode;
        Messenger.Broadcast("GameplayModeSet");

        Song song = Music.Instance.GetCurrentSong();
        // The duration is refreshed from Music before any scan, since every build step below
        // divides by or scales with it.
        song.DurationSeconds = Music.Instance.GetDuration(song);
        // A different song invalidates the cached ash sums.
        if(song.Path != songPathForLastBuiltTrack) {
            trackBuildNeeded = true;
            AshBank.Instance.SetAshSums(null);
        }

        Messenger.Broadcast("BeforeBuildHighway", MessengerMode.DONT_REQUIRE_LISTENER);

        // scan song for traffic
        freqBlocks = null;
        List<List<float>> freqNodeSeconds = null;
        int numBins = numSeperateFrequenncyBinsToCalculateTrafficFor;
        // Each bin is built into its own temporary ring set. For every ring with a block, the
        // seconds of every ring in its traffic chain, from trafficChainStart to trafficChainEnd
        // inclusive, are collected.
        if(numBins > 0) {
            List<List<float>> frequencyBins = SongLoader.instance.PrescanFrequencyBins(song, numBins);
            freqNodeSeconds = new List<List<float>>();
            for(int i = 0; i < numBins; i++) {
                freqNodeSeconds.Add(new List<float>());
            }
            for(int i = 0; i < numBins; i++) {
                TrackServer.Node[] rings = TrackServer.Instance.BuildAll(frequencyBins[i].ToArray(), song.DurationSeconds);
                for(int ring_index = 0; ring_index < rings.Length; ring_index++) {
                    if(rings[ring_index].hasBlock) {
                        for(int traffic_index = rings[ring_index].trafficChainStart;
                            traffic_index <= rings[ring_index].trafficChainEnd;
                            traffic_index++) {
                                freqNodeSeconds[i].Add(rings[traffic_index].seconds);
                        }
                    }
                }
            }
        }
        // scan song for track build
        float[] scanResults = SongLoader.instance.Prescan(song, false);
        // The full-song prescan and BuildTrack run on every launch; BuildTrack also sets
        // sumsPerSecond, which the ghost step below depends on.
        BuildTrack(song, scanResults, FlightPathCalculator.Instance);
        // convert freq node times into indices
        if(numBins > 0) {
            TrackServer.Node[] rings_ = Highway.Instance.rings;
            freqBlocks = new List<List<int>>();
            for(int i = 0; i < numBins; i++) {
                freqBlocks.Add(new List<int>());
            }
            for(int freq = 0; freq < numBins; freq++) {
                // Each search resumes from the previous match, which assumes each bin's times
                // ascend. Starting at ring 1 makes 0 the earliest index stored, and a time past
                // the last ring adds nothing.
                int start = 1;
                List<float> timesInSec = freqNodeSeconds[freq];
                for(int i = 0; i < timesInSec.Count; i++) {
                    for(int ring = start; ring < rings_.Length; ring++) {
                        if(rings_[ring].seconds > timesInSec[i]) {
                            start = ring -1;
                            freqBlocks[freq].Add(start);
                            break;
                        }


                    }
                }
            }
        }
        // create ghost from scan if needed
        song.secondsPerStrength = 1.0 / (double)song.sumsPerSecond;
        // Runs after BuildTrack, so the rings and secondsPerStrength are current: 1/sumsPerSecond,
        // for example about 0.0232 s at 43.066406.
        GhostDisplay.Instance.LoadGhostRide(song, Highway.Instance.rings);

        // The Lua skin stage is broadcast first and cleaned up by PostLuaCleanup before the three
        // highway stages fire in their fixed early, main and late order.
        Messenger<TrackServer.Node[]>.Broadcast("HighwayBuilt_ExtraEarlyLuaSkin", Highway.Instance.rings);

        SkinManager.PostLuaCleanup();

        Messenger<TrackServer.Node[]>.Broadcast("HighwayBuilt_EarlyOne", Highway.Instance.rings, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<TrackServer.Node[]>.Broadcast("HighwayBuilt", Highway.Instance.rings, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<TrackServer.Node[]>.Broadcast("HighwayBuilt_LateOne", Highway.Instance.rings, MessengerMode.DONT_REQUIRE_LISTENER);

        // Set only after every highway listener has run.
        highwayBuilt = true;

        // Traffic is generated from the final rings; the two broadcasts give listeners the blocks
        // early, then normally.
        blocks = TrafficGenerator.Build(Highway.Instance.rings);
        Messenger<TrafficGenerator.Block[]>.Broadcast("TrafficBuilt_EarlyOne", blocks, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<TrafficGenerator.Block[]>.Broadcast("TrafficBuilt", blocks, MessengerMode.DONT_REQUIRE_LISTENER);

        // Blocks per second times 60: for example, 300 blocks over 200 s gives 90 per minute.
        trafficDensity = (float) blocks.Length / song.DurationSeconds;
        trafficDensity *= 60.0f;

        gameIsRunning = true;
        // The run is marked running and counted before the three gameplay-start stages fire.
        ScorecardFinal.finalizedAndNew = false;
        songsStartedThisSession++;
        Messenger.Broadcast("GameplayStart_EarlyOne");
        Messenger.Broadcast("GameplayStart");
        Messenger.Broadcast("GameplayStart_LateOne");

        gameplayStarted = true;

        // The blocks are dropped once the listeners have them; later callers must keep their own
        // reference.
        blocks = null;
    }

    /// <summary>
    /// Created on the first registration and emptied, not discarded, by Reset.
    /// </summary>
    List<GameObject> rivalEnvironmentCloneTargets = null;
    public void RegisterRivalTrackPiece(GameObject go) {
        if(rivalEnvironmentCloneTargets == null) {
            rivalEnvironmentCloneTargets = new List<GameObject>();
        }

        rivalEnvironmentCloneTargets.Add(go);
    }

    /// <summary>
    /// Returns null before the first registration and the live list afterwards, so callers' changes
    /// affect the stored list.
    /// </summary>
    public List<GameObject> GetRegisteredRivalEnvironmentCloneTargets() {
        return rivalEnvironmentCloneTargets;
    }
}
