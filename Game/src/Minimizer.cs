/*
 * Persists across scenes; on losing focus in fullscreen, switches to windowed mode at the same
 * size.
 */
using UnityEngine;

public class Minimizer : MonoBehaviour
{
	private void Start()
	{
		DontDestroyOnLoad(this);
	}

	private void OnApplicationFocus(bool focus)
	{
		if (!focus && Screen.fullScreen)
		{
			Screen.SetResolution(Screen.width, Screen.height, false);
		}
	}
}
