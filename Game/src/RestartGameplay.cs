/*
 * Transit scene: stops the music, waits two frame ends and half a second of scaled time, then
 * loads GameplayTricky.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RestartGameplay : MonoBehaviour {
	IEnumerator Start()
	{
		Debug.Log("Entered RestartGameplay");
		Music.Instance.Stop();
		
		yield return new WaitForEndOfFrame();
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.5f);
		
		Debug.Log("Now returning to gameplay scene");
		Application.LoadLevel("GameplayTricky");
	}
}
