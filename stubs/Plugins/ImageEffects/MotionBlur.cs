// Stand-in for the motion blur camera image effect: holds its blur amount; nothing is rendered.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
	public float blurAmount = 0.8f;
}
