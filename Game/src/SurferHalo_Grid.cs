/*
 * Builds one VectorLine of grid segments in this transform's local XZ plane and redraws it in
 * LateUpdate, so the grid follows the transform as it moves.
 */
using UnityEngine;

public class SurferHalo_Grid : MonoBehaviour {
	
	public Material lineMaterial;
	public Camera cam;
	public float cellSize = 1;
	public int widthCellCount = 100;
	public int heightCellCount = 100;

	VectorLine gridLine;

	void Start()
	{
		Vector.SetCamera3D(cam);
		MakeGrid();
	}
	
	void MakeGrid()
	{
		Vector.DestroyLine(gridLine);
		// Two endpoints per line and one line per width and height cell, so 100 and 100 give 400
		// points.
		Vector3[] points = new Vector3[(widthCellCount+heightCellCount)*2];
		gridLine = new VectorLine("Grid",points,lineMaterial,1);
		int j=0;
		float currX=0;
		for (int i=0; i<widthCellCount;i++)
		{
			currX = i*cellSize;
			points[j++] = new Vector3(currX,0,0);
			points[j++] = new Vector3(currX,0,widthCellCount*cellSize);
		}
		
		float currZ=0;
		for (int i=0; i<heightCellCount;i++)
		{
			currZ = cellSize*i;
			points[j++] = new Vector3(0,0,currZ);
			points[j++] = new Vector3(heightCellCount*cellSize,0,currZ);
		}

		Vector.DrawLine3D(gridLine,transform);
	}

	
	void LateUpdate()
	{
		Vector.DrawLine3D(gridLine,transform);
	}

	
}
