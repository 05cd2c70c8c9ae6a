/*
 * When a hover message arrives, shows or hides every direct child, either at once or after a delay
 * set for each direction.
 */
using UnityEngine;

public class ToggleByHoverState : MonoBehaviour {
	
	public float enableDelay;
	public float disableDelay;

	private bool isHovered;
	
	public void OnHoverChanged(bool sentIsHovered)
	{
		isHovered = sentIsHovered;
		
		// Cancels any pending delayed show or hide, so a quick hover in and out cannot end in the
		// wrong state.
		CancelInvoke();
		
		if (isHovered)
		{
			if (enableDelay > 0)
			{
				Invoke("EnableChildrenTrue", enableDelay);
			}
			else
			{
				EnableChildren( true );
			}
		}
		else
		{
			if (disableDelay > 0)
			{
				Invoke("EnableChildrenFalse", disableDelay);
			}
			else
			{
				EnableChildren( false );
			}
		}
	}
	
	void EnableChildrenTrue()
	{
		EnableChildren(true);
	}
	
	void EnableChildrenFalse()
	{
		EnableChildren(false);
	}
	
			
	void EnableChildren(bool b)
	{
		for (int i=0; i<transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive( b );
		}
	}

}
