/*
 * Keeps a camera enabled outside gameplay. It turns the camera off when GameplayStart is broadcast
 * and back on at EndCleanup.
 */
using UnityEngine;

public class Curtain : MonoBehaviour {

	public Camera cam;


	void Start(){
		cam.enabled = true;
	}


	void OnEnable(){
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		Messenger.AddListener("EndCleanup", OnEndCleanup);
	}

	/// <summary>
	/// Removing the listeners here stops broadcasts from reaching a disabled curtain.
	/// </summary>
	void OnDisable(){
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger.RemoveListener("EndCleanup", OnEndCleanup);
	}

	void OnGameplayStart(){
		cam.enabled = false;
	}

	void OnEndCleanup(){
		cam.enabled = true;
	}

}
