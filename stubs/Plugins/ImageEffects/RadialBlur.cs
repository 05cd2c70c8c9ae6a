// Stand-in for the radial blur camera image effect: holds its strength and width; nothing is rendered.
using UnityEngine;

public class RadialBlur : MonoBehaviour
{
	public float blurStrength = 1f;
	public float blurWidth = 0.5f;
}
