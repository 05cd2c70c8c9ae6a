/*
 * Hides the NavFrame in Awake, then shows a failure message with a countdown and quits the
 * application after ten seconds.
 */
using UnityEngine;

public class alphadump : MonoBehaviour {

	public GUIText guiText;
	float startTime;
	float ticker;
	float prevFrameTime;

	// Use this for initialization
	void Awake () {
	
		if (NavFrame.instance != null)
		NavFrame.instance.gameObject.SetActive(false);
	
	}

	void Start(){
		startTime= Time.realtimeSinceStartup;
		prevFrameTime = Time.realtimeSinceStartup;
	}

	void Update () {
		
		
		float dt = Time.realtimeSinceStartup - prevFrameTime;
		
		ticker += dt;
		
		prevFrameTime = Time.realtimeSinceStartup;
		
		// The text is refreshed about every 0.1 s of real time, independent of time scale. For
		// example, 3.46 s after Start, the time left is 6.54 and "#.#" shows 6.5.
		if (ticker > .1f)
		{
			ticker = 0;
			
			float delta = Time.realtimeSinceStartup - startTime;
			
			string s = "This alpha release requires:\r\nan online connection and\r\nsteam.\r\n\r\nSorry, but something isn't working.\r\n\r\nexiting...\r\n\r\n";

		
			float timeLeft = (10f - delta);
			
			if (timeLeft < 0)
			{
				Application.Quit();
			}
			else
			{
				s += timeLeft.ToString("#.#");
			}
			
			guiText.text = s;
		}
	}

}
