/*
 * When disabled, resets time scale to normal and stops the shared music player.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SongStopper : MonoBehaviour 
{
	[DllImport("DLLProject")]
	private static extern void cpp_RebootConsole();
	
	void OnDisable()
	{
		Time.timeScale = 1;
		Music.Instance.Stop();
	}
}
