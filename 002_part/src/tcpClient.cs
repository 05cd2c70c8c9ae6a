using UnityEngine;

/// <summary>
/// Plain client of the channel server: Start() connects, logs the result and subscribes to a channel;
/// what arrives is queued in SocketMessages for the main thread.
/// </summary>
public class tcpClient
{
	public string host = "localhost";
	public int port = 8124;
	public string channel = "testChannel";

	private SocketConnector connector;

	public void Start()
	{
		connector = new SocketConnector();
		Debug.Log("tcpClient connection attempt result: " + connector.Connect(host, port));
		connector.Subscribe(channel);
	}
}
