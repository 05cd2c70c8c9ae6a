// Stand-in for the EZGUI widget kit's UIStateToggleBtn: a button cycling through numbered states; a change runs its delegates, a TAP also its method.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	public int stateCount = 2;

	int state;

	public int StateNum
	{
		get { return state; }
	}

	public void SetState(int s)
	{
		if (s == state)
			return;
		state = s;
		ValueChanged();
	}

	public void SetToggleState(int s)
	{
		SetState(s);
	}

	public int ToggleState()
	{
		SetState((state + 1) % stateCount);
		return state;
	}

	public override void OnInput(POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		ToggleState();
		InvokeMethod();
	}
}
