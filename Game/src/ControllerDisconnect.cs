/*
 * Turns pause on when a ControllerDisconnected message arrives, but only while this component is
 * enabled. It uses the assigned pauser first, or else a PauseScreenManager on the same GameObject.
 * It logs the message and the fallback lookup's result.
 */
using UnityEngine;

public class ControllerDisconnect : MonoBehaviour
{
    public PauseScreenManager pauser;

    void OnEnable()
    {
        Messenger.AddListener("ControllerDisconnected", OnControllerDisconnected);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("ControllerDisconnected", OnControllerDisconnected);
    }

    void OnControllerDisconnected()
    {
        Logger.Log("ControllerDisconnected message received by ControllerDisconnect.cs");
        if(pauser != null)
        {
            pauser.TogglePauseOn();
        }
        else
        {
            // The fallback is looked up on each message rather than cached, so a manager added
            // later is still found.
            PauseScreenManager localPauser = gameObject.GetComponent<PauseScreenManager>();
            if(localPauser != null)
            {
                Logger.Log("PauseScreenManager found");
                localPauser.TogglePauseOn();
            }
            else
            {
                Logger.Log("PauseScreenManager NOT found");
            }
        }
    }
}
