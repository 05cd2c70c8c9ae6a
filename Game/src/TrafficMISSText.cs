using UnityEngine;

public class TrafficMISSText : MonoBehaviour {
    public GUIText textMesh;
    public string missString;
    public float displayTime;
    public Camera cam;

    /// <summary>
    /// Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled object from
    /// receiving misses.
    /// </summary>
    void OnEnable() {
        Messenger<int, int, Vector3>.AddListener("TrafficMissed", OnTrafficMissed);
    }

    void OnDisable() {
        Messenger<int, int, Vector3>.RemoveListener("TrafficMissed", OnTrafficMissed);
    }

    void HideText() {
        textMesh.text = string.Empty;
    }

    void OnTrafficMissed(int type, int lane, Vector3 pos) {
        // Only the Casual league shows the miss text.
        if (Game.Instance.GetLeague() != Game.Leagues.Casual) return;

        // There seems to be a bug with how the position is sent to OnTrafficMissed
        // I get way off values sometimes, so I pass in position as viewport here...
        if (type == 5) return;
        // GUIText positions are in viewport space, so the world hit point is converted with this
        // camera.
        textMesh.transform.position = cam.WorldToViewportPoint(pos);
        // Cancelling the pending hide restarts the timer, so a fresh miss stays visible for the
        // full displayTime.
        CancelInvoke();
        textMesh.text = missString;
        Invoke("HideText", displayTime);


    }
}
