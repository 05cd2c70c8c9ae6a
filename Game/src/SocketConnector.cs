/*
 * Connects to a TCP server, sends tagged text commands and collects incoming text messages
 * separated by "|*|". Connect starts an asynchronous read loop. In it, DoRead appends each chunk
 * to a cumulative buffer and passes every complete message to the static SocketMessages queue. It
 * then moves the unfinished remainder to the front and asks for the next read. Subscribe and
 * PublicStatusUpdate add a "SUB::" or "MSG::" prefix and send the text with the same delimiter.
 * The read callback may run on another thread, so game code receives messages only through that
 * locked queue.
 */
using UnityEngine;
using System.Collections;
using System.Net.Sockets;
using System.IO;
using System;

public class SocketConnector
{
	private const int READ_BUFFER_SIZE = 1024;
	private const int CUMULATIVE_READ_BUFFER_SIZE = 8192;
	
	private TcpClient client;
	private byte[] readBuffer = new byte[READ_BUFFER_SIZE];
	/// <summary>
	/// Holds received bytes not yet split into messages; crIndex is how many of them are valid.
	/// </summary>
	private byte[] crBuffer = new byte[CUMULATIVE_READ_BUFFER_SIZE];
	private int crIndex = 0;
	
	public ArrayList lstUsers = new ArrayList();
	public string strMessage = string.Empty;
	public string res = string.Empty;
	
	private string delim = "|*|";

#region public methods    	
	public SocketConnector()
    {
	 
    }
    
	/// <summary>
	/// Closes any earlier connection first and reports the outcome as text rather than throwing, so
	/// callers must read the returned string.
	/// </summary>
	public string Connect(String sNetIP, Int32 iPORT_NUM)
	{
		Disconnect();
		try {
			this.client = new TcpClient(sNetIP, iPORT_NUM);
			this.client.GetStream().BeginRead(this.readBuffer, 0, READ_BUFFER_SIZE, this.DoRead, null);
			return "Connection Succeeded";
		} catch (Exception e) {
			return "Server is not active.  Please start server and try again.      " + e.ToString();
		}
	}

    public void Subscribe(string channel)
    {
        Debug.Log("SOCKET--subscribe to: " + channel);
        SendData("SUB::" + channel);
    }

    public void PublicStatusUpdate(string message)
    {
        Debug.Log("SOCKET--send: " + message);
        SendData("MSG::" + message);
    }

	public void Disconnect()
	{
		if(this.client != null) {
			this.client.Close ();
			this.client = null;
		}
	}
		
#endregion
		

#region socket read/write


	private void DoRead(IAsyncResult ar)
	{
		try {
						
			int BytesRead = this.client.GetStream().EndRead(ar);
			if(BytesRead < 1) {
				res = "Disconnected";
				return;
			}
			
			for (int i = 0; i < BytesRead; i++) {
				crBuffer[crIndex + i] = readBuffer[i];
			}
			
			crIndex += BytesRead;
			
			// Decodes all pending bytes each time, so a message split across reads is found once
			// its delimiter arrives.
			string msg = System.Text.Encoding.UTF8.GetString(crBuffer, 0, crIndex);
			
			int nextDelimIndex = 0, currDelimIndex = 0, currCharIndex = 0;
			
			while((nextDelimIndex = msg.IndexOf(this.delim, currCharIndex)) != -1) {
				
				string tmp = msg.Substring(currCharIndex, nextDelimIndex - currCharIndex);
				StoreMessage (tmp);
				
				currCharIndex = nextDelimIndex + this.delim.Length;
				
				// Counts consumed bytes rather than chars because they differ for multibyte UTF-8,
				// e.g. "é|*|" is 4 chars but 5 bytes.
				currDelimIndex += System.Text.Encoding.UTF8.GetByteCount(tmp) + System.Text.Encoding.UTF8.GetByteCount(this.delim);
				
				nextDelimIndex += this.delim.Length;
				
			}
			
			int leftOver = crIndex - currDelimIndex;
			
			// Shifts the leftover bytes to the start and zeroes the rest, e.g. crIndex 10 with 7
			// consumed leaves 3 bytes at 0..2.
			for (int i=0; i < CUMULATIVE_READ_BUFFER_SIZE; i++) {
				if(i < leftOver) {
					this.crBuffer[i] = this.crBuffer[i + currDelimIndex];
				} else {
					this.crBuffer[i] = 0;
				}
			}
			
			crIndex = leftOver;
			
			// Issuing the next read here keeps the loop alive; any exception ends it and sets res
			// to "Disconnected".
			this.client.GetStream().BeginRead(this.readBuffer, 0, READ_BUFFER_SIZE, this.DoRead, null);
		}  catch {
			res = "Disconnected";
			return;
		}
	}
	
	private void StoreMessage(string message)
	{
		SocketMessages.Enqueue(message);
	}
	
		
	/// <summary>
	/// Send failures, including a null client, are only logged.
	/// </summary>
	private void SendData(string data)
	{
		try
		{
			StreamWriter writer = new StreamWriter(this.client.GetStream());
            writer.Write(data + delim);
			writer.Flush();
		}
		catch
		{
			Debug.LogWarning("sending on socket failed");
		}
    }    

#endregion


}
