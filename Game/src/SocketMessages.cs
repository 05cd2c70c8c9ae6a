/*
 * Queue shared by the socket read callback and game code; both methods lock it, and Dequeue
 * returns null when empty.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SocketMessages
{
	
	static readonly Queue<string> queue = new Queue<string>();
	
	public static void Enqueue(string item){
		lock (queue) {
			queue.Enqueue(item);
		}
	}
	
	public static string Dequeue(){
		lock (queue) {
			if(queue.Count > 0) {
				return queue.Dequeue();
			}
			return null;
		}
	}
	
}
