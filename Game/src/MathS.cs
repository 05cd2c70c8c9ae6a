using UnityEngine;

public static class MathS
{
	/// <summary>
	/// Linear blend from a to b, t not clamped.
	/// </summary>
	public static Vector3 Vector3Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}
}
