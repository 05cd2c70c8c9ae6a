/*
 * Keeps a fixed pool of randomly chosen prefab instances and moves them along the track nodes near
 * the playhead. Init builds the pool hidden, on the first Update, and starts a loop that calls
 * PositionAll every 1.5 seconds once gameplay has started. Each pass reuses trees that are off
 * screen or far behind the playhead. It places each one ahead at a spaced node, with a side offset
 * rotated to the node's heading, and undoes the placement when a collision check or visibility
 * check fails. currRing and currOffset carry over between passes, and pastEnd stops all placement
 * once the end of the track is reached.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;
using static SceneManager;

public class Forest : MonoBehaviour
{
	public List<GameObject> treePrefabs;
	private struct Tree
	{
		public GameObject go;
		/// <summary>
		/// Node index the tree is placed at; -99999 marks it as free, so it always passes the
		/// distance-behind check.
		/// </summary>
		public int ring;
	}
	private enum PlacementOrder {random, sequential};

	public int minspacing=1000;
	public int maxspacing=3000;
	public List<V3Pair> offsetPairs;
	public string trackpositioncolorproperty;
	public bool collisiontest=true;
	public int maxnodedistancebehind=200;
	public int numrendered=50;
	public string objectorder;
	public string offsetorder;
	PlacementOrder order=PlacementOrder.sequential;
	PlacementOrder offsetOrder=PlacementOrder.sequential;
	Tree[] trees;
	int currRing;
	int currOffset;
	bool pastEnd;
	bool initialized;

	void Init () {
		switch(objectorder) {
		case "random":
			order=PlacementOrder.random;
			break;
		case "sequential":
		default:
			order=PlacementOrder.sequential;
			break;
		}
		switch(offsetorder) {
		case "random":
			offsetOrder=PlacementOrder.random;
			break;
		case "sequential":
		default:
			offsetOrder=PlacementOrder.sequential;
			break;
		}
		// Colliders are added only when collisiontest is set, and both collision checks run only
		// then.
		trees=new Tree[numrendered];
		for(int i=0;i<numrendered;i++) {
			trees[i].go=(GameObject)Instantiate(treePrefabs[UnityEngine.Random.Range(0,treePrefabs.Count)]);
			if(collisiontest) {
				trees[i].go.AddComponent<BoxCollider>();
			}
			trees[i].go.transform.parent=this.transform;
			trees[i].ring=-99999;
			trees[i].go.renderer.enabled=false;
		}
		initialized=true;
		StartCoroutine(CoroutineLooper());
	}

	void Update () {
		if(!initialized) {
			Init();
		}
	}

	IEnumerator CoroutineLooper() {
		while(true) {
			yield return new WaitForSeconds(1.5f);
			PositionAll();
		}
	}

	void PositionAll() {
		if(!Game.Instance.gameplayStarted) {
			return;
		}

		TrackServer.Node[] rings=Highway.Instance.rings;
		int currentRing=SongSync.Playhead.iCurrentRing;
		if(pastEnd) {
			return;
		}
		if(currRing>=rings.Length) {
			return;
		}

		for(int i=0;i<numrendered;i++) {
			// Trees that are shown and currently on screen are never moved.
			if(trees[i].go.renderer.enabled&&trees[i].go.renderer.isVisible) {
				continue;
			}
			// For example, with currentRing 1000 and maxnodedistancebehind 200, a tree at ring 850
			// is kept and one at ring 700 is reused.
			if(trees[i].ring>=currentRing-maxnodedistancebehind) {
				continue;
			}
			trees[i].go.renderer.enabled=true;
			if(order==PlacementOrder.random) {
				// Random order spaces from the playhead; the integer Range excludes maxspacing.
				currRing=currentRing+UnityEngine.Random.Range(minspacing,maxspacing);
			}
			else {
				// Sequential order advances from the last placement, so with spacings 1000 and
				// 3000 and a draw of 0.25 it moves 1500 nodes.
				currRing+=(int)Mathf.Lerp(minspacing,maxspacing,UnityEngine.Random.Range(0.0f,1.0f));
			}
			// This last placement still happens near the playhead; later passes return early.
			if(currRing>=rings.Length) {
				currRing=currentRing-500;
				pastEnd=true;
			}
			// With currentRing 200 the value -300 becomes 0.
			currRing=Mathf.Max(0,currRing);

			// The offset is drawn from the current pair before the index moves on.
			Vector3 offsettuple=Vector3.Lerp(offsetPairs[currOffset].v1,offsetPairs[currOffset].v2,UnityEngine.Random.Range(0.0f,1.0f));
			if(offsetOrder==PlacementOrder.sequential) {
				currOffset++;
				if(currOffset>=offsetPairs.Count) {
					currOffset=0;
				}
			}
			else if(offsetOrder==PlacementOrder.random) {
				currOffset=UnityEngine.Random.Range(0,offsetPairs.Count);
			}
			Vector3 rotatedOffset=Quaternion.AngleAxis(rings[currRing].rotVector.x,Vector3.up)*offsettuple;
			trees[i].go.transform.position=rings[currRing].pos+rotatedOffset;
			trees[i].go.renderer.enabled=true;
			trees[i].ring=currRing;
			if(trackpositioncolorproperty!=null) {
				trees[i].go.renderer.material.SetColor(trackpositioncolorproperty,rings[currRing].color);
			}
			// A rejected tree is freed again, but currRing keeps its advance, so the next tree is
			// spaced from this node.
			if(collisiontest&&CollidesWithAnotherTree(i)) {
				trees[i].go.renderer.enabled=false;
				trees[i].ring=-99999;
				continue;
			}
			if(collisiontest&&CollidesWithTrack(trees[i].go,currentRing)) {
				trees[i].go.renderer.enabled=false;
				trees[i].ring=-99999;
				continue;
			}
			// A tree that is visible right after being placed is hidden and freed again.
			if(trees[i].go.renderer.isVisible) {
				trees[i].go.renderer.enabled=false;
				trees[i].ring=-99999;
				continue;
			}
		}
	}

	/// <summary>
	/// Checks bounds against every other pool member, including hidden ones, whose colliders stay
	/// at their last position.
	/// </summary>
	bool CollidesWithAnotherTree(int k) {
		BoxCollider c1=trees[k].go.GetComponent<BoxCollider>();
		for(int i=0;i<trees.Length;i++) {
			if(i==k) {
				continue;
			}
			BoxCollider c2=trees[i].go.GetComponent<BoxCollider>();
			if(c1.collider.bounds.Intersects(c2.collider.bounds)) {
				return true;
			}
		}
		return false;
	}

	bool CollidesWithTrack(GameObject go,int startRing) {
		TrackServer.Node[] nodes=Highway.Instance.rings;
		BoxCollider c=go.GetComponent<BoxCollider>();
		int checkEvery=50;
		// With maxspacing 3000 this allows 120 segments, covering 6000 nodes.
		int max=2*(maxspacing/checkEvery);
		int count=0;
		// The minimum of checkEvery keeps i-checkEvery from going below zero.
		startRing=Mathf.Max(startRing,checkEvery);
		RaycastHit info=new RaycastHit();
		for(int i=startRing;i<nodes.Length;i+=checkEvery) {
			Vector3 v1=nodes[i-checkEvery].pos;
			Vector3 v2=nodes[i].pos;
			Vector3 dir=v2-v1;
			float mag=Vector3.Magnitude(dir);
			Ray r=new Ray(nodes[i-checkEvery].pos,Vector3.Normalize(dir));
			if(c.Raycast(r,out info,mag)) {
				return true;
			}
			// The side rays run 11 units to each side along each node's local x axis, so a hit
			// anywhere along those three lines counts.
			Vector3 left1=v1+nodes[i-checkEvery].rot*new Vector3(11,0,0);
			Vector3 left2=v2+nodes[i].rot*new Vector3(11,0,0);
			dir=left2-left1;
			mag=Vector3.Magnitude(dir);
			r=new Ray(left1,Vector3.Normalize(dir));
			if(c.Raycast(r,out info,mag)) {
				return true;
			}
			Vector3 right1=v1+nodes[i-checkEvery].rot*new Vector3(-11,0,0);
			Vector3 right2=v2+nodes[i].rot*new Vector3(-11,0,0);
			dir=right2-right1;
			mag=Vector3.Magnitude(dir);
			r=new Ray(right1,Vector3.Normalize(dir));
			if(c.Raycast(r,out info,mag)) {
				return true;
			}
			count++;
			if(count>=max) {
				break;
			}
		}
		return false;
	}
}
