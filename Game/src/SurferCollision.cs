/*
 * Makes the surfer jump, timed to the song playhead, when it enters a trigger tagged jump and
 * isn't already jumping.
 */
using UnityEngine;

public class SurferCollision : MonoBehaviour {
	Surfer surfer;
	
	void Start()
	{
		surfer = gameObject.GetComponent<Surfer>();
	}
	
	void OnTriggerEnter (Collider other)
	{
		Debug.LogWarning("collision with:" + other);
		if(other.gameObject.tag == "jump")
		{
			if(surfer==null)
			{
				surfer = gameObject.GetComponent<Surfer>();
			}
			if(surfer.isJumping == false)
			{
				surfer.Jump(SongSync.Playhead,false);
			}
			
		}
	}
	
}
