// Stand-in for the RageSpline spline tool: holds its points with in and out control handles (relative to each point).
using UnityEngine;

public class RageSpline : MonoBehaviour
{
	public Vector3[] points = new Vector3[0];
	public Vector3[] inControls = new Vector3[0];
	public Vector3[] outControls = new Vector3[0];

	public int GetPointCount()
	{
		return points.Length;
	}

	public Vector3 GetPosition(int index)
	{
		return points[index];
	}

	public Vector3 GetInControlPosition(int index)
	{
		return points[index] + inControls[index];
	}

	public Vector3 GetOutControlPosition(int index)
	{
		return points[index] + outControls[index];
	}
}
