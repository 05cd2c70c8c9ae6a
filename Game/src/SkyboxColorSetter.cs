/*
 * At startup, tints this object's Skybox material with the chosen color.
 */
using UnityEngine;

public class SkyboxColorSetter : MonoBehaviour
{
	public Color color;
	
	Skybox sb;
	
	void Start()
	{
		sb = gameObject.GetComponent<Skybox>();
		sb.material.SetColor("_Tint", color);
	}
}
