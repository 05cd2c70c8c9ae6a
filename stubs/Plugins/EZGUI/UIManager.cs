// Stand-in for the EZGUI widget kit's UIManager: holds whether pointer input to the controls is blocked.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public bool blockInput;
}
