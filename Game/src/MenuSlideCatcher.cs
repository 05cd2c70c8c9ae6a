/*
 * slide moves the linked slider by direction times UIGamepadManager's sliderSpeed.
 */
using UnityEngine;

internal class MenuSlideCatcher : MonoBehaviour
{
	public UISlider slider;

	private void slide(int direction)
	{
		if (slider == null)
		{
			return;
		}
		slider.Value += (float)direction * UIGamepadManager.instance.sliderSpeed;
	}
}
