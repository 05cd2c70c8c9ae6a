/*
 * Builds one mesh each frame from the traffic chains near the playhead, extruding a square
 * cross-section along the highway for each chain as a rail, and decides whether the surfer is
 * grinding one. OnGameplayStart fetches the traffic list. When the character uses traffic, Build
 * allocates fixed vertex, index and UV buffers sized for maxRings rings, and LateUpdate then calls
 * Rebuild every frame. Rebuild picks the chains in range, compresses their span toward the
 * playhead and hands each to AddOne. AddOne writes rings of vertices and the quads joining them at
 * the shared cursors currentVertex and currentIndex, and FillExtraIndices pads the unused index
 * slots before the buffers go into the mesh.
 */
using UnityEngine;
using static SongSync;
using AssemblyCSharp;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
	public class Chainspans:MonoBehaviour
	{

		
		
		private Mesh mesh;
		
		private Vector3[] vertices;
		
		private int[] triangles;
		
		private Vector2[] uvs;
				
		/// <summary>
		/// Cross-section traced around each ring, in ring space before the chain's offset is added;
		/// AddOne emits one vertex per point per ring.
		/// </summary>
		public Vector3[] extrusionPoints = new Vector3[]
								{
									new Vector3(-0.5f, 0.5f, 0.0f),
									new Vector3(0.5f, 0.5f,  0.0f),
									new Vector3(0.5f, -0.5f, 0.0f),
								 	new Vector3(-0.5f, -0.5f, 0.0f)
								};
		
		
		public bool shouldCloseExtrusionLoop = true;
		

		public float grindHeight = 0.1f;
		
		public bool useNormals;
		
		/// <summary>
		/// Capacity of the shared buffers in rings; Rebuild stops adding chains once the running
		/// ring total would reach it.
		/// </summary>
		public int maxRings = 1000;

		public TrafficManager trafficManager;
		
		public Surfer surfer1;

		private TrafficGenerator.Block[] allTraffic;
		/// <summary>
		/// Index of the first chain found in range on the last rebuild; Rebuild starts its scan
		/// here, so entries before it are skipped.
		/// </summary>
		private int currentFirstUsedTraffic;
		
		private int currentVertex;
		
		private int currentIndex;
		
		private HighwayPosition playhead;
		
		private TrackServer.Node ring;

		private int ringsUsed;

		private int numVertices;
		private int maxIndices;

		public BeatFlashes beatflashes;
		private float beatflashThreshold = 0.05f;
		private float beatflashCounter;

		private float trafficCompression;

		private bool shouldUpdate;

		public Puzzle puzzle;

		[HideInInspector]
		public bool hide;
		
		private float waveCompression;

		void Awake()
		{
		    // Keeps LateUpdate from calling Rebuild before Build has created the mesh and buffers.
		    shouldUpdate = false;
		}

		void OnEnable()
		{
			Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
			Messenger.AddListener("GameplayStart", OnGameplayStart);
		}

		void Start()
		{
			waveCompression = Game.Instance.GetWavingWaterCompression();
		}

		void OnDisable()
		{
			Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
			Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		}

		void OnHighwayBuilt_LateOne(TrackServer.Node[] rings)
		{
		}

		void OnGameplayStart()
		{
			trafficCompression = CharacterManager.Instance.trafficCompression;

			playhead = new SongSync.HighwayPosition();

			allTraffic = trafficManager.GetAllTraffic();
			currentFirstUsedTraffic = 0;

			if(CharacterManager.Instance.useTraffic)
			{
		    	Build();
		    	shouldUpdate = true;
			}
			else
			{
			    shouldUpdate = false;
			}
		}
		
		
		void Build()
		{
			mesh = new Mesh();
		
			
			// With the default four points and 1000 rings this gives 4000 vertices and 999*4
			// quads, so 23976 indices; an open loop drops one quad per ring pair.
			numVertices = extrusionPoints.Length * maxRings;
			
			int sectionCount = (maxRings - 1) * (extrusionPoints.Length - (shouldCloseExtrusionLoop ? 0 : 1));
			maxIndices = sectionCount * 6;
			
			vertices = new Vector3[numVertices];
			for(int ii = 0; ii < numVertices; ++ii)
			{
				vertices[ii] = new Vector3(0.0f, 0.0f, 0.0f);
			}		
					
			triangles = new int[maxIndices];
			
			GetComponent<MeshFilter>().mesh = mesh;
			
			uvs = new Vector2[numVertices];
			for (int ii = 0; ii < numVertices; ++ii)
			{
				uvs[ii] = new Vector2(0, 0);
			}
		
			Rebuild();
		}


		void LateUpdate()
		{
		    if (!shouldUpdate) return;

		    Rebuild();
		}

		
		// This fills the left over indices we didn't have room to build
		void FillExtraIndices()
		{
			int lastLegalVertex = numVertices - 1;
			// Every unused slot points at the same vertex, so the leftover triangles are
			// degenerate and draw nothing, while the index array keeps its fixed length.
			while(currentIndex < maxIndices)
			{
				triangles[currentIndex++] = lastLegalVertex;
			}
		}

		void AddOne(float startRingPos, int sectionCount, float sectionSpan, Vector3 offset)
		{

			float uvV = 0;
		float uvU = 1.0f;
		int jjVert;
		Vector3 shiftedVert, startVert;
		startVert = new Vector3();
		Vector3 playheadPosV = new Vector3(0,0,0);
		
	// Generate the vertices
			for (int currentSection = 0; currentSection < sectionCount; ++currentSection)
			{
				
				// Rings are spaced sectionSpan apart from startRingPos; x and z come from the
				// interpolated node, and y comes from the waving water height instead of the node.
				playhead.InitUnsafe(startRingPos + currentSection*sectionSpan);

				ring = Highway.Instance.GetInterpolatedNode(playhead);

				playheadPosV.x = ring.pos.x;
				playheadPosV.y = Highway.Instance.GetWavingWaterHeight(playhead.ringPos, waveCompression);
				playheadPosV.z = ring.pos.z;


				for (jjVert = 0; jjVert < extrusionPoints.Length; ++jjVert,++currentVertex)
				{
						// uv's
						uvU = uvU < 0.5 ? 1.0f : 0;
						// uvU flips before each vertex, so around a ring U runs 0,1,0,1; uvV flips
						// after each ring, so V alternates 0,1 along the chain.
						uvs[currentVertex].x = uvU;
						uvs[currentVertex].y = uvV;
						
						// Verts
						if (currentSection == 0 && (jjVert == 0 || jjVert == 1)) // first ring, make it flat
						{
							// On the first ring the two top points (y 0.5) drop to y 0, so the
							// chain's first ring is flat and the rail rises to full height at the
							// next ring.
							startVert = extrusionPoints[jjVert];
							startVert.y = 0f;
							vertices[currentVertex]=playheadPosV + ring.rot * (startVert + offset);
						}
						else
							vertices[currentVertex]=playheadPosV + ring.rot * (extrusionPoints[jjVert] + offset);
				
				}
				uvV = uvV < 0.5 ? 1.0f : 0;

			}
			
		
	// Generate the indexes

			int segmentsPerLoop = extrusionPoints.Length;
			int segmentsPerSectionMinusOne = segmentsPerLoop - 1;
			int loopOffset = segmentsPerLoop + segmentsPerLoop - 1 ;
			int thisSectionLoopOffset;
			int k;
			int segmentsPerLoopPlusOne = segmentsPerLoop+1;
		
			for (int currentSection = 0; currentSection < sectionCount-1; ++currentSection)
			{
				// Rebuild has already added this chain's sectionCount to ringsUsed, so ringsUsed -
				// sectionCount is the chain's first ring and matches the vertices just written; a
				// 9-ring chain after a 5-ring one gives ringsUsed 14 and a base of 4*5 = 20.
				thisSectionLoopOffset = extrusionPoints.Length * (currentSection+ ringsUsed - sectionCount);
				for (k = 0; k < segmentsPerSectionMinusOne; ++k)
				{
					// Each quad between ring r and r+1 becomes two triangles, (k, k+4, k+5) and
					// (k, k+5, k+1), with four points per ring.
					triangles[currentIndex++] = k+thisSectionLoopOffset;
					triangles[currentIndex++] = k+thisSectionLoopOffset+segmentsPerLoop;
					triangles[currentIndex++] = k+thisSectionLoopOffset+segmentsPerLoopPlusOne;

					triangles[currentIndex++] = k+thisSectionLoopOffset;
					triangles[currentIndex++] = k+thisSectionLoopOffset+segmentsPerLoopPlusOne;
					triangles[currentIndex++] = k+1+thisSectionLoopOffset;
				}
				
				if(shouldCloseExtrusionLoop)
				{
					// Closing quad joins the last point back to the first: with four points it
					// uses 3, 7, 4 and 3, 4, 0.
					triangles[currentIndex++] = thisSectionLoopOffset+segmentsPerSectionMinusOne;
					triangles[currentIndex++] = thisSectionLoopOffset+(loopOffset);
					triangles[currentIndex++] = thisSectionLoopOffset+segmentsPerLoop;

					triangles[currentIndex++] = thisSectionLoopOffset+segmentsPerSectionMinusOne;
					triangles[currentIndex++] = thisSectionLoopOffset+segmentsPerLoop;
					triangles[currentIndex++] = thisSectionLoopOffset;
				}
				
				
			}	
		}
		
		void Rebuild()
		{
			mesh.Clear();
			// Grinding is cleared each frame and set again below only if a chain under the surfer
			// qualifies.
			surfer1.SetGrindHeight(0);
			puzzle.SetIsOnRail(false);

			currentVertex = 0;
			currentIndex = 0;
		
			float playback_dist = SongSync.Playhead.ringPos;

			// NOTE: All traffic should be in here
			float playbackPosForTraffic = playback_dist - 5f;
			
			// For the beat flashes- they're more subdued
			bool beatNow = false;
			// Flashes are allowed at most on one frame per 0.05 s of accumulated frame time.
			beatflashCounter += Time.deltaTime;
			if (beatflashCounter >= beatflashThreshold)
			{
				beatflashCounter = 0f;
				beatNow = true;
			}
			bool foundFirst = false;
			
			ringsUsed = 0;
			Vector3 spanOffset = new Vector3(7f, 0f, 0f);
			int sectionCount;
			for (int ii = currentFirstUsedTraffic; ii < allTraffic.Length; ++ii)
			{
				// A chain is kept if it ends no more than five rings behind the playhead and spans
				// more than two rings.
				if (allTraffic[ii].chainEnd >= playbackPosForTraffic && allTraffic[ii].chainEnd - allTraffic[ii].chainStart > 2)
				{
					if (!foundFirst)
					{
						currentFirstUsedTraffic = ii;
						foundFirst = true;
					}
									
					// apply compression
					float start = allTraffic[ii].chainStart;
					// Moves each endpoint toward the playhead by trafficCompression: with 0.65, a
					// start 20 rings ahead lands 7 ahead.
					start -= trafficCompression * (start - playback_dist);
					float end = allTraffic[ii].chainEnd;     
					end -= trafficCompression * (end - playback_dist);
					// Example: start 10.3 and end 17.8 give 17 - 10 + 2 = 9 rings, spaced 7.5 / 9
					// apart.
					sectionCount = ((int)end - (int)start) + 2;

					ringsUsed += sectionCount;
					
					// The first chain that would bring the total to maxRings ends the scan, and no
					// later chain is drawn this frame.
					if(ringsUsed < maxRings)
					{
						spanOffset.x = allTraffic[ii].strafe;

						// Grinding needs the surfer not jumping, the compressed chain spanning the
						// playhead, and the surfer's strafe within 0.2 of the chain's strafe.
						if(!surfer1.isJumping && start <= playback_dist && end >= playback_dist && surfer1.strafe < spanOffset.x + 0.2f && surfer1.strafe > spanOffset.x - 0.2f)
						{
							surfer1.SetGrindHeight(grindHeight);
							puzzle.SetIsOnRail(true);
						}
							
						AddOne(start, sectionCount, (end - start)/sectionCount, spanOffset);
						
						if(!hide && beatNow && start <= playback_dist && end >= playback_dist)
						{
							beatflashes.FireSmallFlash(spanOffset.x, GlobalColors.GetBlockColorFromColorID(allTraffic[ii].iType));
						}
					}
					else
						break;
				}
			}	
					
			FillExtraIndices();
							
			// When hidden the mesh stays cleared, but the grind and rail state set above still
			// applies.
			if (!hide)
			{
				// Vertices are assigned before triangles because Unity rejects triangle indices
				// past the current vertex count.
				mesh.vertices = vertices;
				mesh.triangles = triangles;
				mesh.uv = uvs;

				if (useNormals)
				{
					mesh.RecalculateNormals();
				}		
			}
				
		}
			
	}
