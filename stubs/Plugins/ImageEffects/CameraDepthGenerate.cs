// Stand-in for the camera effect that makes the camera generate a depth texture: a component on the camera; nothing is rendered.
using UnityEngine;

public class CameraDepthGenerate : MonoBehaviour
{
}
