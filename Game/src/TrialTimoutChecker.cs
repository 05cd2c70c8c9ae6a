/*
 * In trial mode, asks TrialManager to check for timeout after delayBeforeFirstCheck seconds, then
 * every repatingCheckDelay seconds.
 */
using UnityEngine;

public class TrialTimoutChecker : MonoBehaviour
{

	public float delayBeforeFirstCheck = 30f;
	public float repatingCheckDelay = 30f;

	void Start ()
    {
		if(TrialManager.Instance.isTrial)
        {
			InvokeRepeating("CheckForTrialTimout", delayBeforeFirstCheck, repatingCheckDelay);
		}
	}

    void CheckForTrialTimout()
    {
        TrialManager.Instance.CheckForTimeout();
	}
}
