/*
 * Turns a "TrafficBuilt" message into a batch render. It marks every ring covered by a traffic
 * block chain and lists those rings in ascending order. It then attaches a BatchRenderEveryFrame
 * that draws this GameObject at each ring, shifted 3 units along the ring's local -x.
 */
using UnityEngine;
using System.Collections.Generic;

public class BatchRenderTester : MonoBehaviour
{
	void OnEnable()
	{
		Messenger<TrafficGenerator.Block[]>.AddListener("TrafficBuilt", OnTrafficBuilt);
	}

	void OnDisable()
	{
		Messenger<TrafficGenerator.Block[]>.RemoveListener("TrafficBuilt", OnTrafficBuilt);
	}

	void OnTrafficBuilt(TrafficGenerator.Block[] traffic)
	{
		TrackServer.Node[] rings = Highway.Instance.rings;
		bool[] isTraffic = new bool[rings.Length];
		for (int centerNodeID = 0; centerNodeID < traffic.Length; ++centerNodeID) {
			// A chain whose start equals its end marks that one ring; otherwise chainEnd is
			// exclusive, so a chain 10..13 marks 10, 11 and 12.
			if (traffic[centerNodeID].chainStart == traffic[centerNodeID].chainEnd) {
				isTraffic[traffic[centerNodeID].chainStart] = true;
			}
			else {
				for (int i=traffic[centerNodeID].chainStart; i<traffic[centerNodeID].chainEnd; ++i) {
					isTraffic[i] = true;
				}
			}
		}

		// Scanning the flag array yields each ring once and in ascending order, which
		// BatchRenderEveryFrame's LateUpdate relies on.
		List<int> trafficNodes = new List<int>();
		for (int i=0; i<isTraffic.Length; ++i) {
			if (isTraffic[i]) trafficNodes.Add(i);
		}

		Vector3[] offs = new Vector3[trafficNodes.Count];
		for (int j=0; j<offs.Length; ++j) {
			offs[j] = new Vector3(-3,0,0);
		}

		BatchRenderEveryFrame brf = gameObject.AddComponent<BatchRenderEveryFrame>();
		brf.Init(gameObject, trafficNodes.ToArray(), offs, null, false);
	}
}
