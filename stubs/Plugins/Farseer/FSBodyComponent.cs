// Stand-in for the Farseer physics port's FSBodyComponent: the component that owns an object's 2-D body, placed where the object is.
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using UnityEngine;

public class FSBodyComponent : MonoBehaviour
{
	FSBody body;

	public FSBody PhysicsBody
	{
		get
		{
			if (body == null)
				body = new FSBody { Position = FSHelper.Vector3ToFVector2(transform.position) };
			return body;
		}
	}
}
