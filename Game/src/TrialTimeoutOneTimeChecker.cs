/*
 * Triggers the TrialManager timeout check once, when this object starts.
 */
using UnityEngine;

public class TrialTimeoutOneTimeChecker : MonoBehaviour {

    void Start () {
        TrialManager.Instance.CheckForTimeout();
    }

}
