// Stand-in for the EZGUI widget kit's UIButton: a button whose state follows pointer events; a TAP (mouse click or the gamepad manager's SendTAP) runs its delegates, then its method.
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	public AudioSource soundOnClick;
	public bool repeat;
	public SpriteText spriteText;

	CONTROL_STATE state;
	bool forceHover;
	bool held;

	public CONTROL_STATE controlState
	{
		get { return forceHover && state == CONTROL_STATE.NORMAL ? CONTROL_STATE.OVER : state; }
	}

	public string Text
	{
		get { return TextSprite().Text; }
		set { TextSprite().Text = value; }
	}

	SpriteText TextSprite()
	{
		if (spriteText == null)
			spriteText = GetComponentInChildren<SpriteText>();
		if (spriteText == null)
			spriteText = gameObject.AddComponent<SpriteText>();
		return spriteText;
	}

	public void SetControlState(CONTROL_STATE s)
	{
		state = s;
	}

	public void SetControlState(CONTROL_STATE s, bool suppressTransitions)
	{
		state = s;
	}

	public void SetForceDisplayState_Hover(bool force)
	{
		forceHover = force;
	}

	public override void OnInput(POINTER_INFO ptr)
	{
		if (state == CONTROL_STATE.DISABLED)
			return;
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.MOVE:
				if (state == CONTROL_STATE.NORMAL)
					state = CONTROL_STATE.OVER;
				break;
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				held = false;
				state = CONTROL_STATE.NORMAL;
				break;
			case POINTER_INFO.INPUT_EVENT.PRESS:
				state = CONTROL_STATE.ACTIVE;
				if (repeat)
				{
					held = true;
					Click();
				}
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
				held = false;
				state = CONTROL_STATE.OVER;
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
				state = CONTROL_STATE.OVER;
				if (!repeat)
					Click();
				break;
		}
	}

	// A repeat button fires again every frame while it is held down.
	void Update()
	{
		if (held)
			Click();
	}

	void Click()
	{
		if (soundOnClick != null)
			soundOnClick.PlayOneShot(soundOnClick.clip);
		ValueChanged();
		InvokeMethod();
	}
}
