/*
 * Plays the movie at moviePath while hovered, and stops and hides it when the hover ends. A
 * coroutine loads the movie and waits each frame until it is ready. It then shows the movie on a
 * screen-centred GUITexture or as the material texture, looping, with its sound on the
 * AudioSource.
 */
using UnityEngine;
using System.Collections;

public class VideoSurface : MonoBehaviour {

	public string moviePath = string.Empty;
	
	private MovieTexture movieTexture;
	
	public void OnDisable()
	{
		RageToolsProExtensions.SmartDestroy( (Object)movieTexture );
	}
	
    public void OnHoverChanged(bool isHovered)
    {
        if (isHovered)
        {
			PlayMovie();
        }
        else
        {
			StopMovie();
        }
    }
    
	public void PlayMovie()
	{
		if (!string.IsNullOrEmpty(moviePath))
		{
			StartCoroutine( PlayCO() );
		}
	}
	
	IEnumerator PlayCO()
	{
		// The texture is loaded once and reused on later hovers.
		if (movieTexture == null)
		{
			WWW loadMovie = new WWW( moviePath );
			movieTexture = loadMovie.movie;
		}
		
		while ( !movieTexture.isReadyToPlay )
		{
			yield return new WaitForEndOfFrame();
		}
		
		renderer.enabled = true;
		
		if (guiTexture != null)
		{
			guiTexture.texture = movieTexture;
			
			transform.localScale = new Vector3(0, 0,0);
			transform.position = new Vector3(0.5f, 0.5f, 0);
			// The inset centres the pixel rectangle; for example, a 640x360 movie gets Rect(-320,
			// -180, 640, 360).
			guiTexture.pixelInset = new Rect(-movieTexture.width/2.0f, -movieTexture.height/2.0f, (float)movieTexture.width, (float)movieTexture.height);
		}
		else
		{
			renderer.material.mainTexture = movieTexture;
		}
		
		if (audio != null)
		{
			audio.clip = movieTexture.audioClip;
		}
		
		movieTexture.loop = true;
		movieTexture.Play();
		
		if (audio != null)
		{
			audio.Play();
		}
	}
	
	public void StopMovie()
	{
		// Stopping the coroutine first keeps a play that is still loading from starting after the
		// hover ends.
		StopAllCoroutines();
		
		if (movieTexture != null)
		{
			movieTexture.Stop();
		}
		
		if (audio != null)
		{
			audio.Stop();
		}
		
		renderer.enabled = false;
	}	
}
