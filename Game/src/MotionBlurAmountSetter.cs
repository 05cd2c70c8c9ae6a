using UnityEngine;

public class MotionBlurAmountSetter : MonoBehaviour
{
    private MotionBlur motionBlur;

    TrackServer.Node[] rings;

    void Awake()
    {
        // Stays disabled until a game starts, because Update indexes rings.
        this.enabled = false;

        // watch for start / end of games
        Messenger.AddListener("GameplayStart", OnGameplayStart);
        // These listeners are registered in Awake and removed in OnDestroy, so they stay
        // subscribed while the component is disabled between games.
        Messenger.AddListener("GameplayEnd", OnGameplayEnd);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("GameplayStart", OnGameplayStart);
        Messenger.RemoveListener("GameplayEnd", OnGameplayEnd);
    }

    void OnGameplayStart()
    {
        rings = Highway.Instance.rings;
        motionBlur = gameObject.GetComponent<MotionBlur>();
        
        if (motionBlur != null)
        {
            this.enabled = true;
        }
        else
        {
            Debug.LogError("MotionBlurAmountSetter: failed to get needed references");
        }
    }

    void OnGameplayEnd()
    {
        this.enabled = false;
    }

    void Update()
    {
        int iCurrentRing = SongSync.Playhead.iCurrentRing;

        // Blur follows the current ring's intensity; intensity 0.5 gives blur 1.
        motionBlur.blurAmount = 2*rings[iCurrentRing].intensity;
    }

}
