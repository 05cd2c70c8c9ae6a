// Part of the ride's menu driver: the Pause button (Escape) stands aside while a menu opened from the pause menu is up,
// so Escape goes back in that menu (its backdrop's Back) one menu at a time.
using UnityEngine;

namespace Player
{
	public class PauseKey : MonoBehaviour
	{
		public GameObject button;

		void Update()
		{
			button.SetActive(MenuBack.shown == 0);
		}
	}
}
