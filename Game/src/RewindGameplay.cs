/*
 * Shows a progress slider that fills over loadTime seconds of real time, then hides it, labels the
 * rewind complete and shows the next-scene button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RewindGameplay : MonoBehaviour {

	public GameObject nextSceneButton;

	public float loadTime = 10.0f;
	public UISlider progressSlider;
	public SpriteText progressSliderLabel;
	
	IEnumerator Start()
	{
		Debug.Log("Entered RewindGameplay");
		Music.Instance.Stop();
		progressSlider.gameObject.SetActiveRecursively(true);
		progressSlider.Value = 0;
		progressSliderLabel.gameObject.SetActiveRecursively(true);
		nextSceneButton.SetActiveRecursively(false);
		
		yield return new WaitForEndOfFrame();
		
		// realtimeSinceStartup ignores Time.timeScale. Example: with loadTime 10, after 2.5 s the
		// slider reads 0.25; it is hidden before reaching exactly 1.
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < loadTime)
		{
			progressSlider.Value = (Time.realtimeSinceStartup - startTime) / loadTime;
			yield return new WaitForEndOfFrame();
		}
		
		progressSlider.gameObject.SetActiveRecursively(false);
		progressSliderLabel.Text = "Rewind Complete";
		nextSceneButton.SetActiveRecursively(true);
	}
			
}
