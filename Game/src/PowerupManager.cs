using UnityEngine;

/// <summary>
/// Start and Update hold no code.
/// </summary>
public class PowerupManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


}
