using UnityEngine;

/// <summary>
/// Named only as the type of PauseScreenManager's temporaryOnly field; no code reads or records
/// through it, so it has no members.
/// </summary>
public class RideStatsRecorder : MonoBehaviour {
}
