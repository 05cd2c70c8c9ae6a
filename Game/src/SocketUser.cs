/*
 * Connects a SocketConnector on start and subscribes to "testChannel", then runs two endless
 * coroutines. One logs every queued incoming message every 60 frames. The other publishes a fixed
 * status message every 480 frames. The connection closes when the component is disabled.
 */
using UnityEngine;
using System.Collections;

public class SocketUser : MonoBehaviour {

    private SocketConnector socket;

	public static void PrintString(string msg){
		Debug.Log (msg);	
	}

    // Use this for initialization
    void Start()
    {
        socket = new SocketConnector();
        System.Net.DnsEndPoint to = ServiceAddresses.MapHost("203.0.113.8", 8124);
        string con = socket.Connect(to.Host, to.Port);
        Debug.Log("Socket connection attempt result: " + con);
        
        // Runs even if Connect failed; the send then only logs a warning.
        socket.Subscribe("testChannel");

        StartCoroutine(ReadMessages());
        StartCoroutine(TestPublicUpdate());

    }

    IEnumerator TestPublicUpdate()
	{
        
        while (true)
        {
            for (int i = 0; i < 480; i++)
            {
                // Yielding 0 waits one frame, so this loop waits 480 frames between sends.
                yield return 0;
            }

            // send out a socket message
            socket.PublicStatusUpdate("We jumped out of a building!");
            
        }
    }

    void OnDisable()
    {
        socket.Disconnect();
    }

    IEnumerator ReadMessages()
    {
        while (true)
        {
            for (int i = 0; i < 60; i++)
            {
                yield return 0;
            }

            string msg = SocketMessages.Dequeue();
            
            // Drains all messages queued so far, not just one per pass.
            while (msg != null)
            {
                Debug.Log("SOCKET--Receive: " + msg); 
                msg = SocketMessages.Dequeue();
            }
            
        }
    }
}
