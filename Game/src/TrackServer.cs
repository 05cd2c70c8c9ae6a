/*
 * Turns an array of float sums into the track. BuildAll pins the sums and has the native compost
 * library build the rings from them, using tuning values read from CharacterManager.Instance. It
 * then copies the native per-ring records into a pinned array and converts each one into a Node.
 * The result is kept in rings, which GetTrack returns until the next build replaces it. Instance
 * creates the single object on first use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;


public class TrackServer {

	private void OneTimeInit() {
	}

	/// <summary>
	/// BuildTrackNatively leaves color, origOrder, guardrailHeight, isOptimalJump, showAsJumpHint,
	/// veryBestJumps_JumpHeight, straightPos and straightRot at their defaults.
	/// </summary>
	public struct Node {
		public Vector3 pos;
		public float physicalY;
		public Vector3 rotVector;
		public Quaternion rot;
		public float intensity;
		public float intensityNormalized;
		public float seconds;
		public Color color;
		public int origOrder;		// used for sort orders, as an index back into Track
		public float guardrailHeight;
		public bool hasBlock;
		public float trafficStrength;
		public int trafficChainStart;
		public int trafficChainEnd;
		public float jumpSeconds;
		public bool isOptimalJump;
		public bool showAsJumpHint; // jump hint is set over a range of data, which gets narrowed
									// down to the ring including the healthlabel at the
									// center of the built-air region
		public int index;

		public float veryBestJumps_JumpHeight;
		public Vector3 straightPos;
		public Quaternion straightRot;
		public float maxAir;
	}


	/// <summary>
	/// A second construction logs an error and returns without replacing instance, so Instance
	/// keeps returning the first object.
	/// </summary>
	public TrackServer () {
		if ( instance != null ) {
			Debug.LogError("TrackServer.cs DOH: tried to create a second singleton");
			return;
		}
		OneTimeInit();
		instance = this;
	}
	
	public Node[] GetTrack() { return rings; }
	
	Node[] rings;

	struct remoteVector3 {
		public float xX;
		public float yY;
		public float zZ;
	}

	/// <summary>
	/// The native side writes these records straight into pinned memory, so the field order and
	/// types here have to match its layout.
	/// </summary>
	struct remoteNode {
		public remoteVector3 pos;
		public remoteVector3 rotVector;
		public float intensity;
		public float seconds;
		public float jumpSeconds;
		public float maxAir;
		public bool hasBlock;
		public float trafficStrength;
		public int trafficChainStart;
		public int trafficChainEnd;
	}

	[DllImport("compost", CharSet = CharSet.Unicode)] static extern float cppGetBestJumpTime();
	
	// C++ tracksumming without console tester headache
	[DllImport("compost", CharSet = CharSet.Unicode)] static extern int cppBuildAll(
		System.IntPtr sums, int sumsCount, double durationSeconds,
		float playerminspeed, float playerspeed, float minimumBestJumpTime,
		bool bDownhillOnly,
		float exsteepUphillScaler,
		float exsteepDownhillScaler,
		bool useAveragedFlatSlopes,
		float fTiltSmootherUphill,
		float fTiltSmootherDownhill,
		float gravity);
		
	[DllImport("compost", CharSet = CharSet.Unicode)] static extern bool cppGetBuiltData(
		System.IntPtr ringsData, int count);
		
	private GCHandle sumsHandle;
	private GCHandle ringsHandle;
		
	public Node[] BuildAll(float[] sums, double durationSeconds) {
		return BuildTrackNatively(sums, durationSeconds);
	}

	private Node[] BuildTrackNatively(float[] sums, double durationSeconds) {
		// C++ code has a nice return magic value but we want pre-aligned data
		// in a C# we can use, so allocate
		sumsHandle = GCHandle.Alloc(sums, GCHandleType.Pinned);
		int numRings = cppBuildAll(sumsHandle.AddrOfPinnedObject(), sums.Length, durationSeconds,
			CharacterManager.Instance.playerminspeed, CharacterManager.Instance.playerspeed,
			CharacterManager.Instance.minimumBestJumpTime,
			CharacterManager.Instance.bDownhillOnly,
			CharacterManager.Instance.exsteepUphillScaler,
			CharacterManager.Instance.exsteepDownhillScaler,
			CharacterManager.Instance.useAveragedFlatSlopes,
			CharacterManager.Instance.fTiltSmootherUphill,
			CharacterManager.Instance.fTiltSmootherDownhill,
			CharacterManager.Instance.gravity);

		// The count returned by cppBuildAll sizes this array, so the build call has to come before
		// the fetch.
		remoteNode[] ringsData = new remoteNode[numRings];
		ringsHandle = GCHandle.Alloc(ringsData, GCHandleType.Pinned);
		bool gotData = cppGetBuiltData(ringsHandle.AddrOfPinnedObject(), numRings);
		
		// A failed fetch is only logged, and the loop below still converts the zero-initialized
		// records.
		if ( ! gotData ) {
			Debug.LogError("cppTrack data not retrieved");
		}
		// Both handles are released only after both native calls, so the sums and rings arrays
		// stay pinned across both.
		sumsHandle.Free();
		ringsHandle.Free();

		// The maximum starts at 0, so if no intensity is above 0 every intensityNormalized is set
		// to 0 rather than divided by zero. Otherwise a max of 8 and an intensity of 2 give 0.25.
		float maxIntense = 0;
		for ( int i = 0; i < numRings; ++i ) {
			maxIntense = Mathf.Max(maxIntense, ringsData[i].intensity);
		}		
				
		List<TrackServer.Node> resultRings = new List<TrackServer.Node>();

		// curNode is a reused struct: Add stores a copy, and every field the loop sets is
		// overwritten on each pass.
		TrackServer.Node curNode = new TrackServer.Node();

		Vector3 prevEndPos = Vector3.zero;
		Vector3 absoluteBeginRingPos = new Vector3(0,0,3);

		float totalJumpSeconds = 0;
		for ( int i = 0; i < numRings; ++i ) {
			curNode.pos = new Vector3(ringsData[i].pos.xX,
						ringsData[i].pos.yY,
						ringsData[i].pos.zZ);
			curNode.physicalY = curNode.pos.y;
			curNode.rotVector = new Vector3(ringsData[i].rotVector.xX,
						ringsData[i].rotVector.yY,
						0 );
			// The remote y becomes the rotation about the x axis and the remote x the rotation
			// about the y axis, while roll is always 0.
			curNode.rot = Quaternion.Euler(curNode.rotVector.y, curNode.rotVector.x, 0);
			curNode.maxAir = ringsData[i].maxAir;
			curNode.intensity = ringsData[i].intensity;
			curNode.intensityNormalized = maxIntense > 0 ? curNode.intensity / maxIntense : 0;
			curNode.seconds = ringsData[i].seconds;
			curNode.jumpSeconds = ringsData[i].jumpSeconds;
			totalJumpSeconds += curNode.jumpSeconds;
			curNode.hasBlock = ringsData[i].hasBlock;
			curNode.trafficStrength = ringsData[i].trafficStrength;
			curNode.trafficChainStart = ringsData[i].trafficChainStart;
			curNode.trafficChainEnd = ringsData[i].trafficChainEnd;
			curNode.index = i;

			resultRings.Add(curNode);
		}

		rings = resultRings.ToArray();
		resultRings.Clear();
		return rings;
	}
	
	static TrackServer instance;
	/// <summary>
	/// Creates the singleton lazily, because the constructor assigns instance itself.
	/// </summary>
	public static TrackServer Instance {
		get {
			if (instance == null) new TrackServer();
			return instance;
		}
	}
}
