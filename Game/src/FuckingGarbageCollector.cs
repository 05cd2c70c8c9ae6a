/*
 * Optionally allocates 4096 one-kilobyte arrays on Awake and drops them, and forces a garbage
 * collection every 30th frame.
 */
using UnityEngine;
using System;
using SimpleJSON;
using static SceneManager;

public class FuckingGarbageCollector : MonoBehaviour
{
	public bool useExtraLargeHeap;
	public bool useFrequentCollections=true;
	void Awake () {
		if(useExtraLargeHeap) {
			object[] o=new object[4096];
			for(int i=0;i<4096;i++) {
				o[i]=new byte[1024];
			}
			o=null;
		}
	}

	void Update () {
		if(useFrequentCollections) {
			if(Time.frameCount%30==0) {
				GC.Collect();
			}
		}
	}
}
