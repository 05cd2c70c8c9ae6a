using UnityEngine;

using System.Security.Cryptography.X509Certificates;

public class tcpClientAsync : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
