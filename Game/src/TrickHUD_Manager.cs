/*
 * Drives the on-screen trick score panels for each jump, in response to jump, landing and crash
 * messages. A jump resets and shows the current panel and zeroes the banked score. While airborne,
 * LateUpdate writes the air time, the current pose's progress, the banked plus in-progress score
 * and the puzzle's multiplier. Finished tricks are banked through ReportTrickFinish. On a clean
 * landing the banked points are scaled, broadcast and delivered, and the next panel in the array
 * becomes active; a crash broadcasts zero awarded points and fails the current panel instead.
 */
using UnityEngine;
using static SongSync;

public class TrickHUD_Manager : MonoBehaviour
{
    /// <summary>
    /// Panels are used in rotation, and Start reads index 0, so the array needs at least one entry.
    /// </summary>
    public TrickHUD[] trickHUDs;

    public SurferTricks surferTricks;
    public BlockStash blockStash;
    public Puzzle puzzle;

    private int activeTrickHUDID;
    private TrickHUD activeTrickHUD;

    /// <summary>
    /// Points of the tricks finished during the current jump, before the multiplier; zeroed on each
    /// jump and on a crash.
    /// </summary>
    private int cumulativePendingScore;
    private bool isJumping;
    bool usePuzzleGrid;

    /// <summary>
    /// Seconds since the last jump, shown with one decimal, e.g. 1.26 shows as "1.3s".
    /// </summary>
    float airTimeTicker;
    /// <summary>
    /// When set, a jump shows air time only, and landing delivers zero without broadcasting any
    /// points.
    /// </summary>
    bool airTimeOnly;

    bool isCasual;

    int prevShownScore = -1;

    bool showMultiplier = true;

    void Start()
    {
        isCasual = Game.Instance.GetLeague() == Game.Leagues.Casual;
        airTimeOnly = false;
        activeTrickHUDID = 0;
        activeTrickHUD = trickHUDs[activeTrickHUDID];
        
        HideTrickHUDs();

        if (Game.Instance.GetLeague() != Game.Leagues.Casual)
        {
            usePuzzleGrid = true;
        }
    }

    void OnEnable()
    {
        Messenger.AddListener("TricksUnlocked", OnTricksUnlocked);
        Messenger.AddListener("PlayerLanded", OnPlayerLanded);
        Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
        Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("TricksUnlocked", OnTricksUnlocked);
        Messenger.RemoveListener("PlayerLanded", OnPlayerLanded);
        Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
        Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
    }

    public void ShowMultiplier(bool bShow)
    {
        showMultiplier = bShow;
    }

    void OnTricksUnlocked()
    {
        airTimeOnly = false;
    }

    float GetTrickMultiplier()
    {
        return puzzle.GetTrickMultiplier();
    }

    void LateUpdate()
    {
        if (isJumping)
        {
            airTimeTicker += Time.deltaTime;
            // Pose display is hidden first; the trick block below shows it again when a trick is
            // in progress.
            activeTrickHUD.ShowPoseDisplay(false);
            activeTrickHUD.ShowAirTime(airTimeTicker.ToString("0.0") + "s");
        }

        if (airTimeOnly)
            return;

        if (isJumping)
        {
            // A negative trickID means no trick is running, so only the banked points are shown.
            int currentTrickPendingScore = 0;
            if (surferTricks.trickID >= 0)
            {
                currentTrickPendingScore = surferTricks.GetCurrentTrickPendingScore();
                activeTrickHUD.ShowPoseDisplay(true);
                activeTrickHUD.ShowPoseCompletionPercentage(surferTricks.trickTimer / surferTricks.trickDuration);
            }
            else
            {
                activeTrickHUD.ShowPoseDisplay(false);
            }

            activeTrickHUD.ShowPendingScore(cumulativePendingScore + currentTrickPendingScore);

            if (showMultiplier)
            {
                activeTrickHUD.ShowMultiplier("x" + GetTrickMultiplier().ToString("0.0"));
            }
            else
            {
                activeTrickHUD.ShowMultiplier(string.Empty);
            }

            prevShownScore = currentTrickPendingScore;
        }

    }

    public void HideTrickHUDs()
    {
        for (int i = 0; i < trickHUDs.Length; i++)
            trickHUDs[i].Show(false);
    }

    /// <summary>
    /// Advances round-robin, e.g. with three panels the index goes 0, 1, 2, 0, leaving the panel
    /// that just delivered its score untouched while the next one is reset.
    /// </summary>
    void ActivateNextTrickHUD()
    {
        activeTrickHUDID++;
        if (activeTrickHUDID >= trickHUDs.Length)
            activeTrickHUDID = 0;

        activeTrickHUD = trickHUDs[activeTrickHUDID];
        activeTrickHUD.Reset();
    }

    public void ReportTrickFinish(int points)
    {
        activeTrickHUD.ShowPoseDisplay(false);
        activeTrickHUD.PunchScoreDisplay();

        cumulativePendingScore += points;

    }

    void OnPlayerJumped(float f)
    {
        activeTrickHUD.Reset();
        activeTrickHUD.Show(true);
        isJumping = true;
        cumulativePendingScore = 0;

        airTimeTicker = 0.0f;

        // Passes the multiplier in effect at takeoff to any listeners; none is required.
        Messenger<float>.Broadcast("PlayerJumpedWithMultiplier", GetTrickMultiplier(), MessengerMode.DONT_REQUIRE_LISTENER);

    }

    void OnPlayerFinishedJumping(bool isCrash)
    {
        isJumping = false;
        if (airTimeOnly)
        {
            activeTrickHUD.DeliverScore(0);
            ActivateNextTrickHUD();
            return;
        }


        // The cast truncates toward zero, e.g. 1250 banked points at x1.5 give 1875, and 333 at
        // x1.5 give 499.
        int totalScore = (int)(cumulativePendingScore * puzzle.GetTrickMultiplier());
        // The first argument is the awarded score, zero on a crash; the second is what the jump
        // would have earned.
        Messenger<int, int>.Broadcast("PlayerLandedWithPoints", isCrash ? 0 : totalScore, totalScore);
      

        if (!isCrash)
        {
            activeTrickHUD.DeliverScore(totalScore);
            ActivateNextTrickHUD();
        }
        else
        {
            // On a crash the panel is not rotated, so the same panel is reused for the next jump.
            cumulativePendingScore = 0;
            activeTrickHUD.Fail();
        }

        // Sent after the points broadcast in both the clean and the crash case, but not on the
        // air-time-only path.
        Messenger.Broadcast("FinishedScoringLandingPoints");
    }

    void OnPlayerLanded()
    {
        OnPlayerFinishedJumping(false);
    }

    void OnPlayerCrashLanded()
    {
        OnPlayerFinishedJumping(true);
    }
}
