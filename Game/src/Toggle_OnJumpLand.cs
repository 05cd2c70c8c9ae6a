/*
 * Switches the renderers and behaviours on its own GameObject between a grounded state and an
 * airborne state on jump and landing messages. Which state has them on is chosen by
 * onWhenGrounded. Start collects the targets once, so components added later are not toggled.
 */
using UnityEngine;
using System.Collections.Generic;

// added for TranceGlass script, better elsewhere too

interface INeverDisable {
}

public class Toggle_OnJumpLand : MonoBehaviour,INeverDisable
{
	public bool onWhenGrounded = true;
	/// <summary>
	/// Only when true are the jump and landing listeners added.
	/// </summary>
	public bool useGameWideMessaging;	// do jump/land automatically w/out messages
	/// <summary>
	/// Jumps with a shorter reported air time leave the state unchanged; landings always apply the
	/// grounded state.
	/// </summary>
	public float minAirSecondsToTrigger;
	public bool toggleRenderersOnly;
	Renderer[] toggledRenderers;
	Behaviour[] toggledBehaviours;

	void Start ()
	{
		toggledRenderers = gameObject.GetComponents<Renderer> ();
		toggledBehaviours = gameObject.GetComponents<Behaviour> ();

        List<Behaviour> newBList = new List<Behaviour>();
        foreach(Behaviour b in toggledBehaviours) {
            // Leaves out INeverDisable behaviours, this one included. Disabling this component
            // would run OnDisable and drop its listeners.
            if(!(b is INeverDisable)) {
                newBList.Add(b);
            }
        }
        toggledBehaviours = newBList.ToArray();

		// Starts in the airborne state when onWhenGrounded is false.
		if(!onWhenGrounded) {		
			for (int i = 0; i < toggledRenderers.Length; i++) {
				toggledRenderers [i].enabled = false;
			}
			for (int i = 0; i < toggledBehaviours.Length; i++) {
				toggledBehaviours [i].enabled = false;
			}
		}

		if(toggledBehaviours == null || toggledRenderers == null) {
			Debug.LogError("This Toggle will do nothing");
		}

		// Listeners are added in OnEnable and removed in OnDisable.
	}
	void OnEnable ()
	{
		if (useGameWideMessaging == true) {
			Messenger<float>.AddListener ("PlayerJumped", OnPlayerJumped);
			Messenger.AddListener ("PlayerLanded", OnPlayerLanded);
			Messenger.AddListener ("PlayerCrashLanded", OnPlayerCrashLanded);
		}
	}
	void OnDisable ()
	{
		if (useGameWideMessaging == true) {
			Messenger<float>.RemoveListener ("PlayerJumped", OnPlayerJumped);
			Messenger.RemoveListener ("PlayerLanded", OnPlayerLanded);
			Messenger.RemoveListener ("PlayerCrashLanded", OnPlayerCrashLanded);
		}
	}

	void OnPlayerJumped (float airSeconds)
	{
		if (airSeconds >= minAirSecondsToTrigger) {
			MsgJumped (true);
		}
	}

	void OnPlayerLanded ()
	{
		MsgLanded (true);
	}

	void OnPlayerCrashLanded ()
	{
		MsgCrashLanded (true);
	}

	void MsgJumped (bool b)
	{
		bool bDidSomething = false;

		if (toggledRenderers != null) {
			bDidSomething = true;
			for(int i = 0; i < toggledRenderers.Length; i++ ) {
				// The airborne state is the opposite of onWhenGrounded.
				toggledRenderers[i].enabled = !onWhenGrounded;
			}			
		}
		if (toggleRenderersOnly == false && toggledBehaviours != null) {
			bDidSomething = true;
			for(int i = 0; i < toggledBehaviours.Length; i++ ) {
				toggledBehaviours[i].enabled = !onWhenGrounded;
			}
		}

		if (!bDidSomething) {
			Debug.LogError ("Toggle_OnJumpLand is not doing anything but wasting cpu time");
		}
	}

	void MsgLanded (bool b)
	{
		if (toggledRenderers != null) {
			for(int i = 0; i < toggledRenderers.Length; i++ ) {
				toggledRenderers[i].enabled = onWhenGrounded;
			}			
		}
		if (!toggleRenderersOnly && toggledBehaviours != null) {
			for(int i = 0; i < toggledBehaviours.Length; i++ ) {
				toggledBehaviours[i].enabled = onWhenGrounded;
			}
		}
	}
	
	void MsgCrashLanded (bool b)
	{
		if (toggledRenderers != null) {
			for(int i = 0; i < toggledRenderers.Length; i++ ) {
				toggledRenderers[i].enabled = onWhenGrounded;
			}			
		}
		if (toggledBehaviours != null) {
			for(int i = 0; i < toggledBehaviours.Length; i++ ) {
				toggledBehaviours[i].enabled = onWhenGrounded;
			}
		}
	}
}
