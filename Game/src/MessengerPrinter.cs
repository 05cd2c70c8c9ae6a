using UnityEngine;


/// <summary>
/// Holds no behaviour; it only exists as a component.
/// </summary>
public class MessengerPrinter : MonoBehaviour {


	// Use this for initialization
	void Start () 
	{
	}
}
