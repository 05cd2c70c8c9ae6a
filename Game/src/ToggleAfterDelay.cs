/*
 * Switches the whole object on or off once, delayTime seconds after Start. With
 * onStart_ReverseToggleEffect set, Start first forces the opposite state so that the later change
 * can be seen.
 */
using UnityEngine;

public class ToggleAfterDelay : MonoBehaviour
{
	public enum DELAYTOGGLETRIGGER { ONENABLE, START, LaunchDelayToggle}
	public enum DELAYTOGGLETYPE {ACTIVATE_AFTERTIME, DEACTIVATE_AFTERTIME}

	public DELAYTOGGLETYPE toggleType;
	public float delayTime;
	public bool onStart_ReverseToggleEffect;
		
	// Use this for initialization
	void Start()
	{
		if( onStart_ReverseToggleEffect )
		{
			switch (toggleType)
			{
				case (DELAYTOGGLETYPE.ACTIVATE_AFTERTIME):
					gameObject.SetActiveRecursively( false );
					break;
				
				case (DELAYTOGGLETYPE.DEACTIVATE_AFTERTIME):
					gameObject.SetActiveRecursively( true );
					break;	
			}
		}
		// Invoke finds the method by its name as a string, so this must match Toggle exactly.
		Invoke( "Toggle", delayTime );
	}
	
	void Toggle()
	{
		switch (toggleType)
		{
			case (DELAYTOGGLETYPE.ACTIVATE_AFTERTIME):
				gameObject.SetActiveRecursively( true );
				break;
			
			case (DELAYTOGGLETYPE.DEACTIVATE_AFTERTIME):
				gameObject.SetActiveRecursively( false );
				break;	
		}
	}
}
