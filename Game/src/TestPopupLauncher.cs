/*
 * Loads the ModalDialog prefab, spawns a copy and broadcasts SetText with a fixed message to it
 * and its children.
 */
using UnityEngine;

public class TestPopupLauncher : MonoBehaviour
{
    private string message = "This is the text in the test dialog launched from TestPopupLauncher.cs";

    public void LaunchPopup() {
        GameObject go = (GameObject)Instantiate(Resources.Load("ModalDialog"));
        go.BroadcastMessage("SetText", message);
    }
}
