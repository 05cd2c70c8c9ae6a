/*
 * Instantiates nm copies of the client prefab at scene start and keeps them in a list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocketLoadTester : MonoBehaviour {

    public GameObject client;
    private List<GameObject> clients;
    public int nm = 1;

	// Use this for initialization
	void Start () {

        clients = new List<GameObject>();
        for (int i = 0; i < nm; i++)
        {
            clients.Add((GameObject)GameObject.Instantiate(client));
        }
	
	}
}
