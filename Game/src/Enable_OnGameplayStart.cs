/*
 * Holds the other behaviours on its GameObject disabled from Start until the GameplayStart message
 * arrives. It skips any behaviour marked INeverDisable, including itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enable_OnGameplayStart : MonoBehaviour, INeverDisable {

	Behaviour[] toggledBehaviours;

	void Awake(){
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}

	void Start () {
		toggledBehaviours = gameObject.GetComponents<Behaviour>();

		List<Behaviour> safeToggledBehaviours = new List<Behaviour>();
		foreach(Behaviour b in toggledBehaviours){
			// Skipping itself matters: disabling this component would run OnDisable and remove the
			// GameplayStart listener.
			if(!(b is INeverDisable)){
				safeToggledBehaviours.Add(b);
			}
		}
		toggledBehaviours = safeToggledBehaviours.ToArray();



		for(int i = 0; i < toggledBehaviours.Length; i++){
			toggledBehaviours[i].enabled = false;
		}
	}


	void OnDisable(){
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}

	void OnGameplayStart(){
		for(int i = 0; i < toggledBehaviours.Length; i++){
			toggledBehaviours[i].enabled = true;
		}
	}
}
