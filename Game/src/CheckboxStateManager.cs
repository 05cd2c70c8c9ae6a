/*
 * Binds a UIStateToggleBtn to the stored setting chosen by stateVar. Start copies the setting into
 * the checkbox as state 0 or 1, and ToggleState writes the toggled state back.
 */
using UnityEngine;

public class CheckboxStateManager : MonoBehaviour {

	public enum StateVariable
	{
		GameTutorialState_hidePreSongBrowserDialog=0,
	};
	public UIStateToggleBtn checkbox;
	public StateVariable stateVar;

	void Start () {
		int currentState=0;
		switch(stateVar)
		{
		case StateVariable.GameTutorialState_hidePreSongBrowserDialog:
			currentState=(Game.Instance.settings.hidePreSongBrowserDialog ? 1 : 0);
			break;
		default:
			Debug.Log("checkbox not hooked up to a stored variable");
			break;
		}
		checkbox.SetState(currentState);
	}
	
	public void ToggleState()
	{
		int currentState=checkbox.ToggleState();
		switch(stateVar)
		{
		case StateVariable.GameTutorialState_hidePreSongBrowserDialog:
			// Any nonzero checkbox state counts as true.
			Game.Instance.settings.hidePreSongBrowserDialog=(currentState == 0 ? false : true);
			break;
		default:
			Debug.Log("checkbox not hooked up to a stored variable");
			break;
		}
	}
}
