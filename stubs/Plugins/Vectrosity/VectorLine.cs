// Stand-in for Vectrosity's VectorLine: holds a line's points, colours and settings, with its (never drawn) line object.
using UnityEngine;

public class VectorLine
{
	public string name;
	public Vector2[] points2;
	public Vector3[] points3;
	public Color[] lineColors;
	public Material lineMaterial;
	public float lineWidth;
	public float capLength;
	public int depth;
	public LineType lineType;
	public Joins joins;
	public float textureScale;
	public GameObject vectorObject;

	public VectorLine(string lineName, Vector2[] linePoints, Color[] colors, Material material, float width, float capLength, int depth, LineType lineType, Joins joins)
	{
		points2 = linePoints;
		lineColors = colors;
		this.capLength = capLength;
		this.depth = depth;
		this.lineType = lineType;
		this.joins = joins;
		Init(lineName, material, width);
	}

	public VectorLine(string lineName, Vector3[] linePoints, Material material, float width)
	{
		points3 = linePoints;
		lineType = LineType.Discrete;
		Init(lineName, material, width);
	}

	void Init(string lineName, Material material, float width)
	{
		name = lineName;
		lineMaterial = material;
		lineWidth = width;
		vectorObject = new GameObject("Vector " + lineName);
		vectorObject.AddComponent<MeshFilter>();
		vectorObject.AddComponent<MeshRenderer>();
	}
}
