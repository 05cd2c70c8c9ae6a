using UnityEngine;

public class tcpUser : MonoBehaviour {
	
	tcpClient client;
	
	// Use this for tcpinitialization
	void Start () {
		// Each tcpUser makes and starts its own tcpClient in Start.
		client = new tcpClient();
		client.Start();
	}
	
	
}
