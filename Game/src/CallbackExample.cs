/*
 * Message handlers: one plays the attached AudioSource at a volume parsed from a string, the other
 * turns the material yellow.
 */
using UnityEngine;

public class CallbackExample : MonoBehaviour
{
	void PlaySound(string volume)
	{
		Debug.Log("called back");
		GetComponent<AudioSource>().volume = float.Parse(volume);
		GetComponent<AudioSource>().Play();
	}
	
	void ChangeToYellow()
	{
		renderer.material.color = Color.yellow;
	}
}
