/*
 * Declares an empty Unity component with no fields or behaviour.
 */
using UnityEngine;

public class Poses_360 : MonoBehaviour
{
}
