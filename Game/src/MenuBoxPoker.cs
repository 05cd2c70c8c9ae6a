/*
 * Toggles its linked checkbox on poke, if one is linked.
 */
using UnityEngine;

internal class MenuBoxPoker : MonoBehaviour
{
	public UIStateToggleBtn box;

	private void poke()
	{
		if (box == null)
		{
			return;
		}
		box.ToggleState();
	}
}
