/*
 * Declares a Unity component that has no fields and no behaviour.
 */
using UnityEngine;

public class Tutorial_JumpCountdown : MonoBehaviour {
}
