// Stand-in for the EZGUI widget kit's EZAnimation: easing types and easing functions (time, start, delta, duration).
using System;

/// <summary>
/// Ease maps each of its three easing types to a curve of elapsed time, start value, change and
/// duration.
/// </summary>
public static class EZAnimation
{
	public enum EASING_TYPE { Linear, ExponentialIn, ExponentialOut }

	public static float linear(float time, float start, float delta, float duration)
	{
		return delta * time / duration + start;
	}

	public static float expIn(float time, float start, float delta, float duration)
	{
		return time <= 0f ? start : delta * (float)Math.Pow(2.0, 10f * (time / duration - 1f)) + start;
	}

	public static float expOut(float time, float start, float delta, float duration)
	{
		return time >= duration ? start + delta : delta * (1f - (float)Math.Pow(2.0, -10f * time / duration)) + start;
	}

	public static float Ease(EASING_TYPE type, float time, float start, float delta, float duration)
	{
		switch (type)
		{
			case EASING_TYPE.ExponentialIn: return expIn(time, start, delta, duration);
			case EASING_TYPE.ExponentialOut: return expOut(time, start, delta, duration);
			default: return linear(time, start, delta, duration);
		}
	}
}
