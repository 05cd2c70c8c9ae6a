/*
 * Tracks streaks of collected blocks from the TrafficCollected and TrafficMissed broadcasts, shows
 * a timed text when a streak crosses one of displayThresholds, and broadcasts the multiplier count
 * on each collection. Collecting a grey (type 5) resets every count; missing a grey changes
 * nothing; missing any other type resets the streak counts but not multiplierCount, which resets
 * only when landing points finish scoring.
 */
using System;
using UnityEngine;

public class TrafficXInARow : MonoBehaviour
{
    public GUIText textMesh;
    public String textSuffix;

    public int[] displayThresholds;

    public float displayTime;

    public GUIText missText;

    public string missString;

    int consecutiveHits;
    int perfectionCount;
    int multiplierCount;

    void Start()
    {

    }

    void OnEnable()
    {
        Messenger.AddListener("GameplayStart", OnGameplayStart);

        Messenger<int, int, Vector3>.AddListener("TrafficCollected", OnTrafficCollected);
        Messenger<int, int, Vector3>.AddListener("TrafficMissed", OnTrafficMissed);
        Messenger.AddListener("FinishedScoringLandingPoints", OnFinishedScoringLandingPoints);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("GameplayStart", OnGameplayStart);

        Messenger<int, int, Vector3>.RemoveListener("TrafficCollected", OnTrafficCollected);
        Messenger<int, int, Vector3>.RemoveListener("TrafficMissed", OnTrafficMissed);
        Messenger.RemoveListener("FinishedScoringLandingPoints", OnFinishedScoringLandingPoints);
    }

    void OnGameplayStart()
    {
        // Disabling the object also runs OnDisable, so this component then gets no traffic
        // messages for the run.
        if(!CharacterManager.Instance.useXInARowText)
        {
            gameObject.SetActive(false);
        }
    }

    void HideText()
    {
        textMesh.text = String.Empty;
    }

    void ShowText(int count)
    {
        // Cancels any pending HideText so each new text gets the full displayTime.
        this.CancelInvoke();

        textMesh.text = count + textSuffix;
        Invoke("HideText", displayTime);
    }

    void OnFinishedScoringLandingPoints()
    {
        multiplierCount = 0;
    }

    void OnTrafficCollected(int type, int lane, Vector3 pos)
    {
        int prevCount = consecutiveHits;
        int prevPerfectCount = perfectionCount;

        if(type == 5)
        {
            HideText();
            consecutiveHits = 0;
            perfectionCount = 0;
            multiplierCount = 0;
        }
        else
        {
            consecutiveHits += 1;
            perfectionCount += 1;
            multiplierCount += 1;
        }

        for(int i=0; i<displayThresholds.Length; ++i)
        {
            // A threshold shows when this hit crosses it. Example: thresholds {10, 25}, streak
            // going 9 to 10 shows "10" plus the suffix; once the streak passes 111, every hit
            // shows the first threshold.
            if( (prevCount < displayThresholds[i] && consecutiveHits >= displayThresholds[i]) ||
                (consecutiveHits > 111))
            {
                ShowText(displayThresholds[i]);
                break;
            }
        }

        Messenger<int>.Broadcast("BlocksInARowUpdate", multiplierCount);
    }

    void OnTrafficMissed(int type, int lane, Vector3 pos)
    {
        if (type == 5)
        {
        }
        else
        {
            HideText();
            consecutiveHits = 0;
            perfectionCount = 0;
        }
    }

}
