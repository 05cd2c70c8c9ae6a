/*
 * Draws one prefab mesh at many track rings every frame through Graphics.DrawMesh instead of
 * creating a GameObject per instance. Init starts a coroutine that waits for the prefab mesh to
 * have vertices and builds a hidden collider proxy. It then computes each instance's pose from the
 * Highway ring plus a rotated offset, and marks instances that overlap earlier ones in the same
 * collision layer or the track. The collision list lives in a static dictionary shared by every
 * component until an "EndCleanup" message clears it. LateUpdate walks forward from the playhead,
 * drawing up to maxRenderCount visible instances within maxRenderDist rings, from cached matrices
 * unless compression or waving water force per-frame recomputation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BatchRenderEveryFrame : MonoBehaviour
{
	public GameObject prefab;
	public int maxRenderCount = 100;
	public int maxRenderDist = 600;
	public bool rotateWithNodes = true;

	/// <summary>
	/// A negative value turns overlap testing off; any other value selects a list in the static
	/// layers dictionary, shared with every component using the same value.
	/// </summary>
	public int collisionLayer = -1;

	public MeshFilter prefabMF;
	bool useCompression = false;
	float compression = 1;
	public bool floatWavingWater = false;

	GameObject myColliderProxy;

	/// <summary>
	/// LateUpdate assumes these ring indices ascend, because it advances firstNode and stops at the
	/// first node past maxRenderDist.
	/// </summary>
	int[] renderNodes;
	Vector3[] offsets;

	bool useCachedMatrices = true;
	Matrix4x4[] cachedMatrices;
	Vector3[] cachedPositions;
	Quaternion[] cachedRotations;

	bool[] collides;
	bool[] shown;
	/// <summary>
	/// Only ever moves forward, so nodes passed behind the playhead are not scanned again.
	/// </summary>
	int firstNode = 0;

	// for different colors
	MaterialPropertyBlock[] mpbs = null;

	public bool castShadows;
	public bool receiveShadows;

	/// <summary>
	/// The spots hold the collider proxies of the components that registered them, so one
	/// component's placements can hide another's instances.
	/// </summary>
	static Dictionary<int, List<CollisionSpot>> layers = null;
	public static void ClearCollisionDataFromLastSong()
	{
		layers = null;
	}


	/// <summary>
	/// A static clear, so any one component receiving the message empties the shared data for all
	/// of them.
	/// </summary>
	void OnEndCleanup()
	{
		ClearCollisionDataFromLastSong();
	}

	void OnEnable()
	{
		Messenger.AddListener("EndCleanup", OnEndCleanup);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("EndCleanup", OnEndCleanup);
	}


	/// <summary>
	/// Whether this is called before or after InitCo runs, cached matrices end up unused: InitCo
	/// also switches them off while useCompression is set.
	/// </summary>
	public void SetCompression(float comp)
	{
		compression = comp;
		useCompression = true;
		useCachedMatrices = false;
	}

	public void Init(GameObject proto,
	                 int[] nodes,
	                 Vector3[] offs,
	                 Color[] colors = null,
	                 bool hideIfCollidesWithTrack = false)
	{
		StartCoroutine(InitCo(proto, nodes, offs, colors, hideIfCollidesWithTrack));
	}




	IEnumerator InitCo(GameObject proto,
	                 int[] nodes,
	                 Vector3[] offs,
	                 Color[] colors = null,
	                 bool hideIfCollidesWithTrack = false)
	{
		if (layers == null) {
			layers = new Dictionary<int, List<CollisionSpot>>();
		}

		prefab = proto;
		// The shadow flags are read once here and passed to every DrawMesh call.
		castShadows = prefab.renderer.castShadows;
		receiveShadows = prefab.renderer.receiveShadows;
		prefabMF = prefab.GetComponent<MeshFilter>();

		renderNodes = nodes;
		offsets = offs;
		// A null offsets array becomes all zeros; a shorter array has its first entry repeated, so
		// one offset given for 5 nodes becomes 5 copies of it.
		if (offsets == null) {
			offsets = new Vector3[renderNodes.Length];
			for (int i=0; i<renderNodes.Length; ++i) {
				offsets[i] = Vector3.zero;
			}
		}
		else if (offsets.Length < renderNodes.Length) {
			var staticOffset = offsets[0];
			offsets = new Vector3[renderNodes.Length];
			for (int i=0; i<renderNodes.Length; ++i) {
				offsets[i] = staticOffset;
			}
		}


		cachedMatrices = new Matrix4x4[nodes.Length];

		collides = new bool[nodes.Length];
		// shown stays all false until the placement loop runs, so LateUpdate draws nothing while
		// the coroutine waits for the mesh.
		shown = new bool[nodes.Length];

		cachedPositions = new Vector3[nodes.Length];
		cachedRotations = new Quaternion[nodes.Length];

		TrackServer.Node[] rings = Highway.Instance.rings;



		if (colors != null) {
			mpbs = new MaterialPropertyBlock[nodes.Length];
		}

		// Waits one frame at a time until the prefab mesh exists and has vertices, since the proxy
		// copies that mesh.
		while (prefabMF.mesh == null || prefabMF.mesh.vertexCount == 0) {
			yield return new WaitForEndOfFrame();
		}



		// create colliders
		myColliderProxy = (GameObject)Instantiate(prefab);
		myColliderProxy.transform.parent = this.transform;
		myColliderProxy.GetComponent<MeshFilter>().mesh = prefabMF.mesh;
		// The proxy's renderers are disabled below, so it only supplies a BoxCollider for bounds
		// and raycast tests; one is added if the prefab lacks it.
		myColliderProxy.name = "aaaCollisionTestGo";
		myColliderProxy.transform.localScale = prefab.transform.localScale;

		Renderer[] renderers = myColliderProxy.GetComponentsInChildren<Renderer>();
		for (int i=0; i<renderers.Length; ++i) {
			renderers[i].enabled = false;
		}

		BoxCollider bc = myColliderProxy.GetComponent<BoxCollider>();
		if (bc == null) {
			bc = myColliderProxy.AddComponent<BoxCollider>();
		}


		if (collisionLayer >= 0 && !layers.ContainsKey(collisionLayer)) {
			layers[collisionLayer] = new List<CollisionSpot>();
		}


		int _Color_NameID = Shader.PropertyToID("_Color");

		// The order gives earlier instances priority: an instance is tested against spots already
		// registered, then against the track, and only registered if neither hit, so hidden
		// instances never block later ones.
		for (int i=0; i<nodes.Length; ++i) {
			int ringID = nodes[i];

			Quaternion quat = rings[ringID].rot;
			Vector3 pos = rings[ringID].pos;
			if (offsets != null) {
				pos += quat * offsets[i];
			}

			Quaternion rot = rotateWithNodes ?
				rings[ringID].rot :
					Quaternion.identity;

			if (mpbs != null) {
				mpbs[i] = new MaterialPropertyBlock();
				mpbs[i].AddColor(_Color_NameID, colors[i]);
			}



			collides[i] = false;
			if (collisionLayer >= 0) {
				collides[i] = CollideAgainstOthers(layers[collisionLayer], pos, rot);
			}

			if (hideIfCollidesWithTrack && !collides[i]) {
				collides[i] = CollidesWithTrack(pos, rot, nodes[i], rings);
			}

			if (collisionLayer >= 0 && !collides[i]) {
				layers[collisionLayer].Add(new CollisionSpot(pos, rot, myColliderProxy));
			}


			cachedPositions[i] = pos;
			cachedRotations[i] = rot;

			shown[i] = true;

			// Set on every pass, so after the loop it is simply false when compression or waving
			// water is on and true otherwise.
			if (useCompression || floatWavingWater) {
				useCachedMatrices = false;
			}
			else {
				useCachedMatrices = true;
				cachedMatrices[i] =
					Matrix4x4.TRS(pos,
								   rotateWithNodes ?
				               		rings[ringID].rot :
					           			Quaternion.identity,
					           prefab.transform.localScale);
			}

		}


	}


	/// <summary>
	/// Stores a pose plus the owning proxy, because each proxy is shared by all of its component's
	/// spots and must be moved back to the pose before testing.
	/// </summary>
	struct CollisionSpot
	{
		public Vector3 pos;
		public Quaternion rot;
		public GameObject colliderProxy;

		public CollisionSpot(Vector3 p, Quaternion r, GameObject go)
		{
			pos = p;
			rot = r;
			colliderProxy = go;
		}
	}

	/// <summary>
	/// myBounds is copied before the loop, so when a spot belongs to this component and moves this
	/// same proxy, the bounds being compared do not change. Bounds.Intersects compares axis-aligned
	/// world boxes, not the rotated boxes.
	/// </summary>
	bool CollideAgainstOthers(List<CollisionSpot> spots, Vector3 pos, Quaternion rot)
	{
		myColliderProxy.transform.position = pos;
		myColliderProxy.transform.rotation = rot;

		Bounds myBounds = myColliderProxy.collider.bounds;

		for (int j=0; j<spots.Count; ++j) {
			CollisionSpot cs = spots[j];
			cs.colliderProxy.transform.position = cs.pos;
			cs.colliderProxy.transform.rotation = cs.rot;

			if (cs.colliderProxy.collider.bounds.Intersects(myBounds)) {
				return true;
			}
		}

		return false;
	}



	/// <summary>
	/// Casts rays along the track polyline in 50-ring steps against the proxy's box. Scanning
	/// starts 3000 rings before centerNode and stops after 200 segments. For centerNode 5000 the
	/// segments run from ring 1950 to ring 11950; for centerNode 100 the start is clamped to 50, so
	/// the first ray is ring 0 to 50.
	/// </summary>
	bool CollidesWithTrack(Vector3 pos, Quaternion rot, int centerNode, TrackServer.Node[] rings)
	{
		myColliderProxy.transform.position = pos;
		myColliderProxy.transform.rotation = rot;

		BoxCollider bc = (BoxCollider)myColliderProxy.collider;


		int numberOfRings = 50;
		int maxLoops = 200;
		int numLoops = 0;
		int startRingID = centerNode - 3000;
		startRingID = Mathf.Max(startRingID, numberOfRings); // need a few rings at the start
		RaycastHit hit; hit = new RaycastHit();

		for (int i=startRingID; i<rings.Length; i+=numberOfRings) {
			Vector3 firstPos = rings[i-numberOfRings].pos;
			Vector3 secondPos = rings[i].pos;
			Vector3 dir = secondPos - firstPos;

			float mag = Vector3.Magnitude(dir);
			Ray ray = new Ray(firstPos, Vector3.Normalize(dir));

			if (bc.Raycast(ray, out hit, mag)) {
				return true;
			}


			++numLoops;
			if (numLoops >= maxLoops) {
				break;
			}
		}

		return false;
	}



	/// <summary>
	/// Each value is used as an index into the instance arrays, that is, a position in the nodes
	/// array given to Init, not a ring ID; values at or past the instance count are ignored.
	/// </summary>
	public void FilterRenderList(int[] changedNodes, bool show)
	{
		for (int i=0; i<changedNodes.Length; ++i) {
			int node = changedNodes[i];
			if (node < shown.Length) {
				shown[node] = show;
			}
		}
	}



	void LateUpdate()
	{
		int centerNodeID = SongSync.Playhead.iCurrentRing;
		float centerNodeRingPos = SongSync.Playhead.ringPos;

		if (renderNodes == null) {
			return;
		}

		// firstNode ends on the last index still more than 20 rings behind. With nodes 10, 40, 90
		// and the playhead at 70, it becomes 1 (40 < 50), and drawing starts at 40.
		for (int i=firstNode; i<renderNodes.Length; ++i) {
			if (renderNodes[i] < (centerNodeID-20)) {
				firstNode = i;
				continue;
			}

			break;
		}

		Material mat = prefab.renderer.sharedMaterial;

		int countDrawn = 0;
		SongSync.HighwayPosition tempHP = new SongSync.HighwayPosition();

		for (int i=firstNode; i<renderNodes.Length; ++i) {
			int node = renderNodes[i];
			float nodeAsFloat = node;

			// A break rather than a continue: with ascending nodes, every later node is farther
			// still.
			if ((node-centerNodeID) > maxRenderDist) {
				break;
			}
			if (countDrawn >= maxRenderCount) {
				break;
			}

			// Skipped instances do not count toward maxRenderCount.
			if (collides[i] || !shown[i]) {
				continue;
			}


			Matrix4x4 mtx;

			if (useCachedMatrices) {
				mtx = cachedMatrices[i];
			}
			else {
				TrackServer.Node ringNode;

				if (useCompression) {
					// Pulls the node toward the playhead by the compression factor. For
					// compression 0.5, node 200 and playhead 100 the result is 150; 0 leaves the
					// node in place and 1 puts it on the playhead.
					float compressedRingPos = nodeAsFloat - (compression*(nodeAsFloat - centerNodeRingPos));
					tempHP.InitUnsafe(compressedRingPos);
					ringNode = Highway.Instance.GetInterpolatedNode(tempHP);
				}
				else {
					ringNode = Highway.Instance.rings[node];
				}

				Vector3 pos = ringNode.pos;
				if (floatWavingWater) {
					// The water height replaces y before the offset is added, so the rotated
					// offset still applies on top of the wave.
					pos.y = Highway.Instance.GetWavingWaterHeight(nodeAsFloat, 0);
				}
				if (offsets != null) {
					pos += ringNode.rot * offsets[i];
				}

				mtx = Matrix4x4.TRS(pos,
				                      rotateWithNodes ? ringNode.rot : Quaternion.identity,
				                      prefab.transform.localScale);
			}


			// Always draws on layer 11, whatever collisionLayer or the prefab's layer is; the
			// per-instance property block carries the color when colors were given.
			Graphics.DrawMesh(prefabMF.sharedMesh,
			                  mtx,
			                  mat,
			                  11,
			                  null,
			                  0,
			          (mpbs != null) ? mpbs[i] : null,
			          castShadows,
			          receiveShadows);

			++countDrawn;
		}

	}
}
