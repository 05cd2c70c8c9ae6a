// Stand-in for Vectrosity's VectorManager: the scene's registry of lines whose visibility follows an object.
using System.Collections.Generic;
using UnityEngine;

public class VectorManager : MonoBehaviour
{
	public static VectorManager use;
	public static bool useDrawLine3D;

	public List<bool> isVisible2 = new List<bool>();
	public List<VectorLine> vectorLines2 = new List<VectorLine>();
	public List<Transform> transforms = new List<Transform>();

	void Awake()
	{
		use = this;
	}

	public void VisibilitySetup(Transform thisTransform, VectorLine line, out RefInt objectNumber)
	{
		objectNumber = new RefInt(vectorLines2.Count);
		isVisible2.Add(false);
		vectorLines2.Add(line);
		transforms.Add(thisTransform);
	}
}
