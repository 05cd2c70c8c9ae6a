/*
 * On start, restores time scale 1 and plays the thumbsup animation.
 */
using UnityEngine;

public class AnimationTester : MonoBehaviour
{
	void Start()
	{
		Time.timeScale = 1;

		animation.Stop();
		animation.Play( "thumbsup" );
	}

	void Update()
	{

	}
}
