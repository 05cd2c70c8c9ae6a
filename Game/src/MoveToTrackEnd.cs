/*
 * When gameplay starts, puts this object at the last ring's position plus an offset rotated by
 * that ring's rotation, so the offset follows the track's direction at its end.
 */
using UnityEngine;

public class MoveToTrackEnd : MonoBehaviour
{
    public Vector3 offset_RespectsTrackRotation;

    Transform transform;

    void Awake()
    {
        transform = gameObject.transform;
    }

    void OnEnable()
    {
        Messenger.AddListener("GameplayStart", OnGameplayStart);
        Messenger.AddListener("GameplayEnd", OnGameplayEnd);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("GameplayStart", OnGameplayStart);
        Messenger.RemoveListener("GameplayEnd", OnGameplayEnd);
    }

    void OnGameplayStart()
    {
        TrackServer.Node[] rings = Highway.Instance.rings;
        Vector3 adjustedOffset = rings[rings.Length-1].rot*offset_RespectsTrackRotation;
        transform.position = rings[rings.Length-1].pos + adjustedOffset;
    }

    void OnGameplayEnd()
    {
        // Disabling also runs OnDisable, which removes both listeners until the component is
        // enabled again.
        this.enabled = false;
    }
}
