/*
 * After autoPlayDelay seconds, plays the material's MovieTexture along with the AudioSource. If
 * requested, it loads the next scene once the movie's duration has passed.
 */
using UnityEngine;

public class VideoPlayer : MonoBehaviour {
	
	public bool autoPlayOnStart = true;
	public float autoPlayDelay;
	
	public bool nextSceneOnVideoEnd;
	public NextScene nextScene;
	
	MovieTexture mov;
		
	// Use this for initialization
	void Start () {
	if( autoPlayOnStart )
		Invoke( "PlayMovie", autoPlayDelay );
	}
		
	void PlayMovie()
	{
		// The cast requires the material's main texture to be a MovieTexture.
		mov = (MovieTexture)renderer.material.mainTexture;
		mov.Play();
		
		audio.Play();
		
		if ( nextSceneOnVideoEnd && nextScene != null )
		{
			Invoke( "GoNextScene", mov.duration );
		}
	}
	
	void GoNextScene()
	{
		if (nextScene != null)
		{
			nextScene.LoadNextScene();
		}
	}
}
