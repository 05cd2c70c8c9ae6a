/*
 * Destroys target from a button handler, and can then return gamepad focus to the previously
 * focused control.
 */
using UnityEngine;

public class DestroyTargetGameObject : MonoBehaviour
{
	public GameObject target;
	public bool afterDestruction_RevertToPreviousActiveControl;

	public void DestroyTarget()
	{
		if (afterDestruction_RevertToPreviousActiveControl)
		{
			UIGamepadCompass myCompass=base.gameObject.GetComponent<UIGamepadCompass>();
			if (myCompass != null)
			{
				myCompass.enabled=false;
			}
		}
		// Unity's Destroy takes effect at the end of the frame, so target still exists when focus
		// is reverted below.
		GameObject.Destroy(target);

		if (afterDestruction_RevertToPreviousActiveControl)
		{
			UIGamepadManager.instance.RevertFocusToPreviousControl();
		}
	}
}
