// Stand-in for Vectrosity's Vector: sets up the line cameras and takes the line calls; lines are held, not drawn.
using UnityEngine;

public static class Vector
{
	static Camera vectorCam;
	static Camera cam3D;

	// Makes the 2-D line camera, an object named "VectorCam", once per scene.
	public static Camera SetCamera()
	{
		if (vectorCam == null)
		{
			GameObject go = new GameObject("VectorCam");
			vectorCam = go.AddComponent<Camera>();
			vectorCam.orthographic = true;
		}
		return vectorCam;
	}

	public static void SetCamera3D(Camera camera)
	{
		cam3D = camera;
	}

	public static void DrawLine(VectorLine line)
	{
	}

	public static void DrawLine(VectorLine line, Transform thisTransform)
	{
	}

	public static void DrawLine3D(VectorLine line, Transform thisTransform)
	{
	}

	public static void SetColors(VectorLine line, Color[] colors)
	{
		line.lineColors = colors;
	}

	public static void SetTextureScale(VectorLine line, float textureScale)
	{
		line.textureScale = textureScale;
	}

	public static void DestroyLine(VectorLine line)
	{
		if (line != null && line.vectorObject != null)
			Object.Destroy(line.vectorObject);
	}
}
