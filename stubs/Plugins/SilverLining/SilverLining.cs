// Stand-in for the SilverLining sky renderer: the sky component the day/night manager points at; nothing is rendered.
using UnityEngine;

public class SilverLining : MonoBehaviour
{
}
