using System;
using UnityEngine;

/// <summary>
/// Exponential easing from start to end over t in 0..1, and a decaying punch.
/// </summary>
public static class Ease
{
	public static float easeOutExpo(float start, float end, float t)
	{
		if (t >= 1f)
		{
			return end;
		}
		return start + (end - start) * (1f - (float)Math.Pow(2.0, -10f * t));
	}

	static float easeInExpo(float start, float end, float t)
	{
		if (t <= 0f)
		{
			return start;
		}
		return start + (end - start) * (float)Math.Pow(2.0, 10f * (t - 1f));
	}

	public static Vector3 easeOutExpo_v3(Vector3 start, Vector3 end, float t)
	{
		return new Vector3(easeOutExpo(start.x, end.x, t), easeOutExpo(start.y, end.y, t), easeOutExpo(start.z, end.z, t));
	}

	public static Vector3 easeInExpo_v3(Vector3 start, Vector3 end, float t)
	{
		return new Vector3(easeInExpo(start.x, end.x, t), easeInExpo(start.y, end.y, t), easeInExpo(start.z, end.z, t));
	}

	/// <summary>
	/// An offset that jumps out by about amplitude and swings back to rest, fading out; 0 at t 0 and from t 1.
	/// </summary>
	public static float punch(float amplitude, float t)
	{
		if (t <= 0f || t >= 1f)
		{
			return 0f;
		}
		const float period = 0.3f;
		return amplitude * (float)Math.Pow(2.0, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / period);
	}
}
