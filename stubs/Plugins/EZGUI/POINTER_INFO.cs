// Stand-in for the EZGUI widget kit's POINTER_INFO: one pointer event handed to a control's OnInput.
public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

	public int id;
	public INPUT_EVENT evt;

	public void Reset(int pointerID)
	{
		id = pointerID;
		evt = INPUT_EVENT.NO_CHANGE;
	}
}
