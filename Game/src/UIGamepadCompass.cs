/*
 * Links a UI item to its gamepad neighbours in four directions, with optional child compasses, a
 * parent fallback and hotkeys. GetNext picks the neighbour for a direction, falls back to the
 * parent compass when none is set, and descends into child compasses through PassFocusIfWanted. It
 * then has the target point its opposite link back at the sender. Hotkeys are registered with
 * UIGamepadManager on enable and at Start, and retried every 0.02 seconds until the manager
 * instance exists. Hover changes are broadcast as OnHoverChanged to this object and its children.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIGamepadCompass : MonoBehaviour
{
	public enum ChildrenOrientation
	{
		VERTICAL,
		HORIZONTAL
	}

	public UIGamepadCompass nextUp;
	public UIGamepadCompass nextLeft;
	public UIGamepadCompass nextRight;
	public UIGamepadCompass nextDown;
	public bool startHovered = false;
	public string[] hotkeys;
	public bool modal;
	public bool hotkeysOnly;
	public bool allowMirrorChanges = true;
	public UIGamepadCompass parentCompass = null;
	/// <summary>
	/// Keyed by index, so after keys 0 and 1 a default AddChild uses key 2, and an index already
	/// present makes Dictionary.Add throw.
	/// </summary>
	public Dictionary<int, UIGamepadCompass> children;

	private bool hotkeysHaveBeenInitialized = false;
	private bool _isHovered;
	bool hasRegisteredHotkeys = false;

	public bool isHovered
	{
		set
		{
			_isHovered = value;
			BroadcastMessage("OnHoverChanged", _isHovered, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void ClearChildren() {
		if(children != null) {
			children.Clear();
		}
	}

	public void AddChild(UIGamepadCompass compass, int index = -1)
	{
		if(children == null) {
			children = new Dictionary<int, UIGamepadCompass>();
		}
		if(index < 0) {
			index = children.Count;
		}
		children.Add(index, compass);
	}

	public UIGamepadCompass PassFocusIfWanted()
	{
		if(children!=null && children.Count > 0)
		{
			// Recurses through the child stored under key 0 until it reaches a compass with no
			// children, which takes the focus.
			return children[0].gameObject.GetComponent<UIGamepadCompass>().PassFocusIfWanted();
		}
		return this;
	}
	
	public virtual void MirrorSender(UIGamepadCompass sendingObject, UIGamepadManager.GAMEPAD_DIRECTION sendingDirection)
	{
		if(allowMirrorChanges && UIGamepadManager.instance.mirrorCompasses)
		{
			//if allowMirrorChanges is false, it means that the sender is visited or an intermediary between us and our target is visited
			//we can't update our direction because we need to be able to navigate back around
			
			//otherwise, let's change
			switch(sendingDirection)
			{
				case UIGamepadManager.GAMEPAD_DIRECTION.DOWN:
					// Moving DOWN into this compass means going UP returns to the sender, so the
					// opposite link is set.
					nextUp = sendingObject;
					break;
				case UIGamepadManager.GAMEPAD_DIRECTION.UP:
					nextDown = sendingObject;
					break;  
				case UIGamepadManager.GAMEPAD_DIRECTION.LEFT:
					nextRight = sendingObject;
					break;  
				case UIGamepadManager.GAMEPAD_DIRECTION.RIGHT:
					nextLeft = sendingObject;
					break;  
			}
		}
	}

	public UIGamepadCompass GetNext(UIGamepadManager.GAMEPAD_DIRECTION dir)
	{
		UIGamepadCompass retObj = null;
		
		if( retObj == null )
		{
			switch(dir)
			{
				case UIGamepadManager.GAMEPAD_DIRECTION.UP:
					retObj = nextUp;
					break;
				case UIGamepadManager.GAMEPAD_DIRECTION.DOWN:
					retObj = nextDown;
					break;
				case UIGamepadManager.GAMEPAD_DIRECTION.LEFT:
					retObj = nextLeft;
					break;
				case UIGamepadManager.GAMEPAD_DIRECTION.RIGHT:
					retObj = nextRight;
					break;
			}
		}
		
		
		if( retObj == null && parentCompass != null )
		{
			// The parent's result is returned as is, so the parent does its own descent and
			// mirroring, with itself recorded as the sender.
			return parentCompass.GetNext(dir);
		}
		
		if( retObj != null )
		{
			// The focus target may be a deeper child, so mirroring is applied to that child and
			// not to the direct neighbour.
			retObj = retObj.PassFocusIfWanted();
		}
		
		if( retObj != null )
		{
			retObj.MirrorSender(this, dir);
		}
		
		return retObj;
	}
	
	/// <summary>
	/// Driven by InvokeRepeating from Start, it stops once registration has succeeded or when there
	/// are no hotkeys.
	/// </summary>
	void InvokedRepeating_TryRegisterHotkeys() {
		if( hotkeys.Length > 0 ) {
			RegisterHotkeys();
			
			if( hotkeysHaveBeenInitialized ) {
				CancelInvoke();
			}
		} else {
			CancelInvoke();	
		}
	}

	void RegisterHotkeys() {
		if(UIGamepadManager.instance != null)
		{
			// Set once the manager exists, which is what ends the retry loop.
			hotkeysHaveBeenInitialized = true;
			
			// Clears this object's earlier registration before registering again.
			DeRegisterHotkeys();
			
			//it is possible for there to be no hotkeys if there are two buttons for the same action
			if(hotkeys.Length > 0)
			{
				UIGamepadManager.instance.RegisterHotkeys(hotkeys, gameObject.GetComponent<AutoSpriteControlBase>());
				hasRegisteredHotkeys = true;
			}
		}
	}
	
	
	void DeRegisterHotkeys()
	{
		if(hasRegisteredHotkeys && UIGamepadManager.instance != null) {
			UIGamepadManager.instance.DeRegisterHotkeys(gameObject.GetComponent<AutoSpriteControlBase>());
			
			hasRegisteredHotkeys = false;
		}
	}
	
	void OnEnable() {
		RegisterHotkeys();
	}
	
	void OnDisable() {
		DeRegisterHotkeys();
	}

	// Use this for initialization
	void Start()
	{
		// OnEnable runs before Start and may already have registered, so Start schedules retries
		// only when the manager was missing.
		if( hotkeys.Length > 0 ) {
			if( !hotkeysHaveBeenInitialized ) {
				RegisterHotkeys();
			}
			
			// keep trying to find them until we have been initialized
			if( !hotkeysHaveBeenInitialized ) {
				InvokeRepeating("InvokedRepeating_TryRegisterHotkeys", 0.02f, 0.02f);
			}
		}
		
		if(startHovered)
		{
			Game.Instance.startingHover = gameObject;
		}
	}
	
	public void OnHoverChange(bool hasFocus)
	{
		isHovered = hasFocus;
	}
}
