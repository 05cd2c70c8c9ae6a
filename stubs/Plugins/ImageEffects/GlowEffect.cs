// Stand-in for the glow camera image effect: a component on the camera; nothing is rendered.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
}
