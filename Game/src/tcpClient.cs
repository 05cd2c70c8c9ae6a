using UnityEngine;

/// <summary>
/// Plain client of the channel server: Start() connects (where Data/addresses.txt maps it), logs the result and subscribes to a channel;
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
		System.Net.DnsEndPoint to = ServiceAddresses.MapHost(host, port);
		Debug.Log("tcpClient connection attempt result: " + connector.Connect(to.Host, to.Port));
		connector.Subscribe(channel);
	}
}
