// Stand-in for the sun shafts camera image effect: holds its colour and radius; nothing is rendered.
using UnityEngine;

public class SunShafts : MonoBehaviour
{
	public Color sunColor = Color.white;
	public float maxRadius = 0.75f;
}
