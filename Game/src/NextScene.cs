/*
 * Loads the next or previous named scene on request, or loads the next scene automatically after a
 * delay.
 */
using UnityEngine;

public class NextScene : MonoBehaviour
{
	public bool autoLoadAfterDelay;
	public float delay;
	public string nextSceneName;
	public string previousSceneName;
	
	public void LoadNextScene()
	{
		Application.LoadLevel(nextSceneName);
	}
	
	public void LoadPreviousScene()
	{
		Application.LoadLevel(previousSceneName);
	}
	
	void Start()
	{
		if (autoLoadAfterDelay)
		{
			// Invoke calls the method by name, so renaming LoadNextScene breaks the automatic
			// load.
			Invoke("LoadNextScene", delay);
		}
	}
}
