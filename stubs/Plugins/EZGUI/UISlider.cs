// Stand-in for the EZGUI widget kit's UISlider: a value from 0 to 1 starting at defaultValue; each change runs its delegates.
using UnityEngine;

public class UISlider : AutoSpriteControlBase
{
	public float defaultValue;

	float value;

	public float Value
	{
		get { return value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == this.value)
				return;
			this.value = v;
			ValueChanged();
		}
	}

	void Start()
	{
		value = Mathf.Clamp01(defaultValue);
	}
}
