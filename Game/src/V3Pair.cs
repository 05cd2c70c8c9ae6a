using System;
using UnityEngine;

/// <summary>
/// Two points set in the inspector; a user picks a point between them.
/// </summary>
[Serializable]
public class V3Pair
{
	public Vector3 v1;
	public Vector3 v2;
}
