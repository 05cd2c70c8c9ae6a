using UnityEngine;

public class AudioPlayer_CrossScene : MonoBehaviour {
	public static AudioPlayer_CrossScene instance;
	
	// Use this for initialization
	void Start () {
		// Keeps this object alive across scene loads.
		DontDestroyOnLoad(this);
	}
}
