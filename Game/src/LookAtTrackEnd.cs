/*
 * Points this object at the final highway ring for the duration of gameplay. The target is cached
 * when gameplay starts, and the component disables itself when gameplay ends.
 */
using UnityEngine;

public class LookAtTrackEnd : MonoBehaviour {
    private Vector3 lookAtPos;
    /// <summary>
    /// Hides the inherited transform property and is filled once in Awake.
    /// </summary>
    private Transform transform;
    void Awake() {
        transform = gameObject.transform;
    }
    void OnEnable() {
        Messenger.AddListener(GameMsg.GameplayStart, OnGameplayStart);
        Messenger.AddListener(GameMsg.GameplayEnd, OnGameplayEnd);
    }
    void OnDisable() {
        Messenger.RemoveListener(GameMsg.GameplayStart, OnGameplayStart);
        Messenger.RemoveListener(GameMsg.GameplayEnd, OnGameplayEnd);
    }
    void OnGameplayStart() {
        TrackServer.Node[] rings = Highway.Instance.rings;
        // The last ring is the track's end; until this runs, lookAtPos is the zero vector and the
        // object faces the world origin.
        lookAtPos = rings[rings.Length - 1].pos;
    }

    void OnGameplayEnd() {
        // Disabling stops Update, so the object keeps its last facing.
        enabled = false;
    }

    // Update is called once per frame
    void Update() {
        transform.LookAt(lookAtPos, Vector3.up);
    }
}
