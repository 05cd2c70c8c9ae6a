/*
 * Shakes the object it sits on when the player lands or crash-lands, and otherwise keeps it at the
 * local position it had when enabled. OnEnable records that rest position and subscribes to the
 * two landing messages. Each message starts a PunchPos coroutine that sets localPosition every
 * frame from Ease.punch and then puts the rest position back. OnDisable unsubscribes and restores
 * the rest position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleCloneOffsetter : MonoBehaviour
{
    public float landPunchAmount = 2f;
    public float landPunchTime = 0.5f;
    public float crashPunchAmount = 3f;
    public float crashPunchTime = 1f;

    /// <summary>
    /// OnEnable replaces this value before either listener is added, so the handlers only ever see
    /// the recorded rest position.
    /// </summary>
    private Vector3 normalOffset = new Vector3(-0.04f, -0.03f, 0f);

	void OnEnable()
    {
        // assume that there may be an offset already, just in case
        normalOffset = transform.localPosition;

        Messenger<int, float>.AddListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
        Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
    }
	
    void OnDisable()
    {
        Messenger<int, float>.RemoveListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
        Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
        transform.localPosition = normalOffset;
    }


    Vector3 TweenVectorPhase1(Vector3 from, Vector3 to, float age)
    {
        return Ease.easeOutExpo_v3(from, to, age);
    }
    Vector3 TweenVectorPhase2(Vector3 from, Vector3 to, float age)
    {
        return Ease.easeInExpo_v3(from, to, age);
    }
    /// <summary>
    /// Eases from `from` toward `to` over duration seconds, then back over another duration, so the
    /// round trip takes twice duration. Age is advanced before sampling, so the last sample of each
    /// phase can pass a fraction slightly above 1.
    /// </summary>
    IEnumerator TweenToAndBack(Vector3 from, Vector3 to, float duration)
    {
        // move to one
        float age = 0f;
        while (age < duration)
        {
            age += Time.deltaTime;
            transform.localPosition = TweenVectorPhase1(from, to, age / duration);
            yield return null;
        }
        // move back to first
        age = 0f;
        while (age < duration)
        {
            age += Time.deltaTime;
            transform.localPosition = TweenVectorPhase2(to, from, age / duration);
            yield return null;
        }
    }

    IEnumerator PunchPos(float punchAmount, float duration)
    {
        float age = 0f;
        while (age < duration)
        {
            age += Time.deltaTime;
            float punchOffset = Ease.punch(punchAmount, age / duration);
            // The punch value goes into x, y and negative z equally and replaces the rest offset
            // rather than adding to it. The rest position comes back only after the loop ends.
            transform.localPosition = new Vector3(punchOffset, punchOffset, -punchOffset);
            yield return null;
        }
        transform.localPosition = normalOffset;
    }


    void OnPlayerLandedFromDistance(int dist, float airTime)
    {
        // Each event starts its own coroutine, so a crash during a landing punch leaves two
        // coroutines writing localPosition each frame until both finish.
        StartCoroutine(PunchPos(landPunchAmount, landPunchTime));
    }
    void OnPlayerCrashLanded()
    {
        StartCoroutine(PunchPos(crashPunchAmount, crashPunchTime));
    }

}
