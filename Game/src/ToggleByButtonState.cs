/*
 * Each frame, shows or hides this object's renderer according to the button's state, with one
 * visibility flag per state. By default only the over and active states are shown.
 */
using UnityEngine;

public class ToggleByButtonState : MonoBehaviour
{
	public UIButton button;
	
	public bool visibleNormal;
	public bool visibleOver=true;
	public bool visibleActive=true;
	public bool visibleDisabled;
	
	void Start()
	{
		if( button == null )
		{
			button = gameObject.GetComponent<UIButton>();
			
			// When the button is found neither here nor on the parent, Update does nothing.
			if (button == null)
			{
				button = transform.parent.gameObject.GetComponent<UIButton>();
			}
		}
	}
	
	void Update()
	{
		if (button != null)
		{
			switch (button.controlState)
			{
				case UIButton.CONTROL_STATE.NORMAL:	renderer.enabled = visibleNormal;		break;	
				case UIButton.CONTROL_STATE.OVER:	renderer.enabled = visibleOver;			break;	
				case UIButton.CONTROL_STATE.ACTIVE:	renderer.enabled = visibleActive;		break;	
				case UIButton.CONTROL_STATE.DISABLED:	renderer.enabled = visibleDisabled;		break;
			}
		}
	}
}
