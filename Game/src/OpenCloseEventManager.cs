/*
 * Turns hover changes into open and close reactions on a GameObject: it plays named iTweenEvents
 * found under it, can reset its transform, and switches up to nine other objects on or off after
 * per-slot delays. Start must run first, because it captures the original transform, gathers the
 * tween events and folds the nine inspector slots into an array of change records; until then the
 * tween and change steps only log warnings. OnHoverChanged(true) calls Open and false calls Close.
 * Each of these first stops this component's coroutines, so delayed switches still pending from
 * the other phase are dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OpenCloseEventManager : MonoBehaviour {

	/// <summary>
	/// Slot 0 of nine: the object to switch, which phase switches it and in which direction, and
	/// the seconds to wait first. An unassigned object leaves the slot inert.
	/// </summary>
	public GameObject object0;
	public ocad ocad0;
	public float delay0;

	public GameObject object1;
	public ocad ocad1;
	public float delay1;
	
	public GameObject object2;
	public ocad ocad2;
	public float delay2;

	public GameObject object3;
	public ocad ocad3;
	public float delay3;

	public GameObject object4;
	public ocad ocad4;
	public float delay4;

	public GameObject object5;
	public ocad ocad5;
	public float delay5;

	public GameObject object6;
	public ocad ocad6;
	public float delay6;

	public GameObject object7;
	public ocad ocad7;
	public float delay7;

	public GameObject object8;
	public ocad ocad8;
	public float delay8;

	/// <summary>
	/// When true, Open and Close call iTween.Stop() before resetting the transform and starting
	/// their own tweens.
	/// </summary>
	public bool stopTweensOnEvent;
	/// <summary>
	/// Chooses whether Open, Close or neither snaps the transform back to the values captured in
	/// Start.
	/// </summary>
	public TRANSFORMRESETTYPE transformReset;
	/// <summary>
	/// Built once in Start with exactly nine entries, one per slot, and read by DoEventChanges.
	/// </summary>
	private EventChangeDetails[] eventChanges;

	// vars for tween reversing (so we don't need to be as concerned about frequency of PlayTweens calls)
	private iTweenEvent[] tweenEvents;
	private Vector3 originalPos;
	private Quaternion originalRot;
	private Vector3 originalScale;
	/// <summary>
	/// When true, Start takes position and scale from the forced fields below instead of the
	/// transform; rotation is always read from the transform.
	/// </summary>
	public bool useForcedOriginalPosScale;
	public Vector3 forcedOriginalPos; // in case the transform positions can't be applied, so we can still close this
	public Vector3 forcedOriginalScale; // in case the transform positions can't be applied, so we can still close this
	/// <summary>
	/// One slot reduced to two flags: the phase that triggers it and the value SetActiveRecursively
	/// receives.
	/// </summary>
	private struct EventChangeDetails
	{
		public GameObject go; public bool onOpen_ElseOnClose; public bool shouldActivate; public float delay;
	}
	/// <summary>
	/// Seconds after Open at which Close is invoked automatically; zero or a negative value turns
	/// this off.
	/// </summary>
	public float onOpen_closeAfterTime = -1;
	/// <summary>
	/// Each value packs a phase and a direction, which Start splits into the two flags of
	/// EventChangeDetails.
	/// </summary>
	public enum ocad  // OpenCloseActionDetails
	{
		Activate_OnOpen,
		Activate_OnClose,
		Deactivate_OnOpen,
		Deactivate_OnClose
	}
	public enum TRANSFORMRESETTYPE
	{
		NONE,
		ONOPEN_ORIGINALTRANSFORM,
		ONCLOSE_ORIGINALTRANSFORM
	}

	/// <summary>
	/// Captures the reset transform and the tween events, then decodes the slots.
	/// GetComponentsInChildren includes an iTweenEvent on this object itself but, by default, skips
	/// inactive children, and events added after Start are never picked up.
	/// </summary>
	void Start() 
	{
		originalRot = this.transform.localRotation;
		if(this.useForcedOriginalPosScale)
		{
			originalPos = this.forcedOriginalPos;
			originalScale = this.forcedOriginalScale;
		}
		else
		{
			originalPos = this.transform.localPosition;
			originalScale = this.transform.localScale;
		}
		
		tweenEvents = this.gameObject.GetComponentsInChildren<iTweenEvent>();

		eventChanges = new EventChangeDetails[9];
		// Example: ocad0 = Deactivate_OnClose gives onOpen_ElseOnClose false and shouldActivate
		// false, so object0 is switched off delay0 seconds after Close runs.
		eventChanges[0].go = this.object0;
		eventChanges[0].delay = this.delay0;
		if(this.ocad0 == ocad.Activate_OnOpen || this.ocad0 ==ocad.Deactivate_OnOpen)
			eventChanges[0].onOpen_ElseOnClose = true;
		else
			eventChanges[0].onOpen_ElseOnClose = false;
		if(this.ocad0 == ocad.Activate_OnClose || this.ocad0 == ocad.Activate_OnOpen)
			eventChanges[0].shouldActivate = true;
		else
			eventChanges[0].shouldActivate = false;
		
		eventChanges[1].go = this.object1;
		eventChanges[1].delay = this.delay1;
		if(this.ocad1 == ocad.Activate_OnOpen || this.ocad1 ==ocad.Deactivate_OnOpen)
			eventChanges[1].onOpen_ElseOnClose = true;
		else
			eventChanges[1].onOpen_ElseOnClose = false;
		if(this.ocad1 == ocad.Activate_OnClose || this.ocad1 == ocad.Activate_OnOpen)
			eventChanges[1].shouldActivate = true;
		else
			eventChanges[1].shouldActivate = false;
		
		eventChanges[2].go = this.object2;
		eventChanges[2].delay = this.delay2;
		if(this.ocad2 == ocad.Activate_OnOpen || this.ocad2 ==ocad.Deactivate_OnOpen)
			eventChanges[2].onOpen_ElseOnClose = true;
		else
			eventChanges[2].onOpen_ElseOnClose = false;
		if(this.ocad2 == ocad.Activate_OnClose || this.ocad2 == ocad.Activate_OnOpen)
			eventChanges[2].shouldActivate = true;
		else
			eventChanges[2].shouldActivate = false;
		
		eventChanges[3].go = this.object3;
		eventChanges[3].delay = this.delay3;
		if(this.ocad3 == ocad.Activate_OnOpen || this.ocad3 ==ocad.Deactivate_OnOpen)
			eventChanges[3].onOpen_ElseOnClose = true;
		else
			eventChanges[3].onOpen_ElseOnClose = false;
		if(this.ocad3 == ocad.Activate_OnClose || this.ocad3 == ocad.Activate_OnOpen)
			eventChanges[3].shouldActivate = true;
		else
			eventChanges[3].shouldActivate = false;
		
		eventChanges[4].go = this.object4;
		eventChanges[4].delay = this.delay4;
		if(this.ocad4 == ocad.Activate_OnOpen || this.ocad4 ==ocad.Deactivate_OnOpen)
			eventChanges[4].onOpen_ElseOnClose = true;
		else
			eventChanges[4].onOpen_ElseOnClose = false;
		if(this.ocad4 == ocad.Activate_OnClose || this.ocad4 == ocad.Activate_OnOpen)
			eventChanges[4].shouldActivate = true;
		else
			eventChanges[4].shouldActivate = false;
		
		eventChanges[5].go = this.object5;
		eventChanges[5].delay = this.delay5;
		if(this.ocad5 == ocad.Activate_OnOpen || this.ocad5 ==ocad.Deactivate_OnOpen)
			eventChanges[5].onOpen_ElseOnClose = true;
		else
			eventChanges[5].onOpen_ElseOnClose = false;
		if(this.ocad5 == ocad.Activate_OnClose || this.ocad5 == ocad.Activate_OnOpen)
			eventChanges[5].shouldActivate = true;
		else
			eventChanges[5].shouldActivate = false;
		
		eventChanges[6].go = this.object6;
		eventChanges[6].delay = this.delay6;
		if(this.ocad6 == ocad.Activate_OnOpen || this.ocad6 ==ocad.Deactivate_OnOpen)
			eventChanges[6].onOpen_ElseOnClose = true;
		else
			eventChanges[6].onOpen_ElseOnClose = false;
		if(this.ocad6 == ocad.Activate_OnClose || this.ocad6 == ocad.Activate_OnOpen)
			eventChanges[6].shouldActivate = true;
		else
			eventChanges[6].shouldActivate = false;
		
		eventChanges[7].go = this.object7;
		eventChanges[7].delay = this.delay7;
		if(this.ocad7 == ocad.Activate_OnOpen || this.ocad7 ==ocad.Deactivate_OnOpen)
			eventChanges[7].onOpen_ElseOnClose = true;
		else
			eventChanges[7].onOpen_ElseOnClose = false;
		if(this.ocad7 == ocad.Activate_OnClose || this.ocad7 == ocad.Activate_OnOpen)
			eventChanges[7].shouldActivate = true;
		else
			eventChanges[7].shouldActivate = false;
		
		eventChanges[8].go = this.object8;
		eventChanges[8].delay = this.delay8;
		if(this.ocad8 == ocad.Activate_OnOpen || this.ocad8 ==ocad.Deactivate_OnOpen)
			eventChanges[8].onOpen_ElseOnClose = true;
		else
			eventChanges[8].onOpen_ElseOnClose = false;
		if(this.ocad8 == ocad.Activate_OnClose || this.ocad8 == ocad.Activate_OnOpen)
			eventChanges[8].shouldActivate = true;
		else
			eventChanges[8].shouldActivate = false;
	

	}

	/// <summary>
	/// Plays every gathered iTweenEvent whose tweenName equals eventName exactly; if nothing
	/// matches, nothing happens.
	/// </summary>
	void PlayTweenEvents(string eventName)
	{
		if (tweenEvents != null)
		{
			foreach(iTweenEvent evnt in tweenEvents)
			{
				if (evnt.tweenName == eventName)
				{
					evnt.Play ();
				}
			}
		}
		else
		{
			Debug.LogWarning ("tweenEvents not registered yet!");
		}
	}
	
	/// <summary>
	/// WaitForSeconds counts scaled game time, so the delay stretches when Time.timeScale drops. If
	/// StopAllCoroutines runs before the wait ends, the coroutine dies and the object is left
	/// unchanged.
	/// </summary>
	IEnumerator ActivateGORecursively(GameObject go, bool shouldActivate, float delay)
	{
		yield return new WaitForSeconds( delay );
		go.SetActiveRecursively(shouldActivate);
		yield return null;
	}

	/// <summary>
	/// Starts one delayed switch per slot whose phase matches. Slots with an unassigned or
	/// destroyed object fail Unity's object truth test and are skipped.
	/// </summary>
	void DoEventChanges(bool onOpen)
	{
		if(eventChanges!=null)
		{
			foreach(EventChangeDetails ecd in eventChanges)
			{
				if(ecd.go && ecd.onOpen_ElseOnClose==onOpen)
				{
					StartCoroutine(ActivateGORecursively(ecd.go, ecd.shouldActivate, ecd.delay));
				}
			}
		}
		else
		{
			Debug.LogWarning ("event changes not registered yet!");
		}
	}

	void ResetToOriginalTransform()
	{
		this.transform.localPosition = originalPos;
		this.transform.localRotation = originalRot;
		this.transform.localScale = originalScale;
	}

	public void OnHoverChanged(bool isHovered)
	{
		if (isHovered)
		{
			Open();
		}
		else
		{
			Close();
		}
	}
	
	/// <summary>
	/// Order matters: pending delayed switches and any scheduled auto-close are cancelled first, so
	/// an earlier Close timer cannot undo a quick re-hover.
	/// </summary>
	private void Open()
	{
		this.StopAllCoroutines();
		CancelInvoke("Close");
		if(this.stopTweensOnEvent)
			iTween.Stop();
		if(this.transformReset==TRANSFORMRESETTYPE.ONOPEN_ORIGINALTRANSFORM)
		{
			ResetToOriginalTransform();
		}
		PlayTweenEvents("Open");
		DoEventChanges(true);
		// Example: onOpen_closeAfterTime = 2 runs Close two seconds later unless another Open
		// cancels it first.
		if(onOpen_closeAfterTime > 0)
		{
			Invoke ("Close", onOpen_closeAfterTime);
		}

	}
	
	/// <summary>
	/// Close does not cancel a pending Invoke of Close. It does stop coroutines, so switches that
	/// Open scheduled but has not yet applied never happen.
	/// </summary>
	private void Close()
	{
		this.StopAllCoroutines();
		if(this.stopTweensOnEvent)
			iTween.Stop();
		if(this.transformReset==TRANSFORMRESETTYPE.ONCLOSE_ORIGINALTRANSFORM)
		{
			ResetToOriginalTransform();
		}
		PlayTweenEvents("Close");
		DoEventChanges(false);
	}
	
	/// <summary>
	/// Plays events named "Punch". RingDesignManager broadcasts this message to locked tiles.
	/// </summary>
	public void Punch()
	{
		PlayTweens("Punch");
	}
	
	public void PlayTweens(string tweenName)
	{
		PlayTweenEvents(tweenName);
	}

	
	
}
