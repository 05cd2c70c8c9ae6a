/*
 * Resets this object's rotation to identity just before rendering, keeping it aligned with world
 * axes.
 */
using UnityEngine;

public class ForceWorldRotation : MonoBehaviour {

	void OnPreRender() 
	{
		transform.rotation = Quaternion.identity;
	}
}
