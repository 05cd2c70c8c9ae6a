/*
 * Places a pool of num yardstick posts every ringSpacing rings along the highway and moves posts
 * that fall behind the playhead to the next free spot ahead. OnGameplayStart builds the pool from
 * plain prefab copies or, with colorByTrackPosition, from new objects filled from a copied mesh
 * whose vertex colors later take each ring's color. It then starts a repeating TimedUpdate. The
 * ring array comes from the HighwayBuilt_LateOne message and must arrive before the first
 * reposition. Once currRing runs past the end, pastEnd freezes the posts until the next gameplay
 * start.
 */
using UnityEngine;

public class YardstickManager : MonoBehaviour {

	
	public int num = 40;
	public int ringSpacing = 20;
	public float updateCheckInterval_Seconds = 4.4f;
	public bool usePreVerifiedPositionsOnly = true;
	
	public Object prefab;
	
	public Vector3[] offsets;

	public bool colorByTrackPosition;
	public bool alignTopWithAurora;
	
	TrackServer.Node[] rings;
	
	int updateThresholdRing;
	
	Transform[] transforms;
	MeshFilter[] meshFilters;
	
	int[] objectRings;
	
	int currRing;
	
	bool pastEnd;
	
	/// <summary>
	/// Cached in Awake and used as the parent of every post.
	/// </summary>
	Transform transform;
	
	float yardstickHeight;
	
	/// <summary>
	/// Height above a ring, along the ring's rotation, at which alignTopWithAurora places each
	/// post.
	/// </summary>
	float auroraHeight = 33f;

	Mesh motherMesh;

	Color[] colors;
	
	void Awake () {
		transform = gameObject.transform;
	
		if(offsets == null)
		{
			offsets = new Vector3[1];
			offsets[0] = new Vector3(0f, 0f, 0f);
		}
	}

	void OnEnable()
	{
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
	}
	void OnDisable()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
		
		CancelInvoke();
	}

	void OnGameplayStart()
	{
		transforms = new Transform[num];
		objectRings = new int[num];
		meshFilters = new MeshFilter[num];
		currRing = 0;
		// Clearing pastEnd lets a new run place posts again after an earlier run reached the end.
		pastEnd = false;
		if(colorByTrackPosition)
		{
			// instantiate the base yardstick
			GameObject motherYardstick =  (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			
			MeshFilter mf = (MeshFilter)motherYardstick.GetComponent(typeof(MeshFilter));
			motherMesh = new Mesh();
			motherMesh.vertices = mf.mesh.vertices;
			
			Vector2[] newUVs = new Vector2[mf.mesh.vertices.Length];
			for(int i = 0; i< newUVs.Length; i++)
			{
				// UV y becomes 1 on vertices above y = 0 and 0 on the rest, giving the mesh a
				// bottom-to-top 0..1 gradient.
				newUVs[i] = mf.mesh.uv[i];
				if(mf.mesh.vertices[i].y > 0)
				{
					newUVs[i].y = 1f;
				}
				else
				{
					newUVs[i].y = 0;
				}
			}
			
			motherMesh.uv = newUVs;
			
			colors = new Color[motherMesh.vertices.Length];
			
			// Starting colors are random per vertex, seeded from real time; RepositionAll
			// overwrites them with the ring color when a post is placed.
			Random.seed = (int)(Time.realtimeSinceStartup);
			for(int i = 0; i< colors.Length; i++)
			{
				colors[i] = new Color(Random.Range(0f,1f),Random.Range(0f,1f),Random.Range(0f,1f));
			}
			
			motherMesh.colors = colors;
			motherMesh.normals = mf.mesh.normals;
			motherMesh.triangles = mf.mesh.triangles;
			
			// Template scale y, used by the aurora alignment to set a post's center half this
			// height below the aurora point.
			yardstickHeight = motherYardstick.transform.localScale.y;
			
			for (int n = 0; n < num; n++)
			{
				// instantiate the cube	
				GameObject go = new GameObject();
				
				go.transform.parent = transform;
				go.transform.localScale = motherYardstick.transform.localScale;
				go.transform.localRotation = motherYardstick.transform.localRotation;
				go.transform.localPosition = motherYardstick.transform.localPosition;
				
				
				// Add the renderer
				MeshRenderer renderer = go.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
				renderer.material = motherYardstick.renderer.material;
				renderer.castShadows = false;
				renderer.receiveShadows = false;
				
				// Add the filter
				mf = go.AddComponent(typeof(MeshFilter)) as MeshFilter;
				mf.mesh.Clear();
				mf.mesh.vertices = motherMesh.vertices;
				mf.mesh.uv = motherMesh.uv;
				mf.mesh.normals = motherMesh.normals;
				mf.mesh.colors = motherMesh.colors;
				mf.mesh.triangles = motherMesh.triangles;
				
				// Bounds are recomputed after the vertices are set, so visibility culling uses the
				// copied shape.
				mf.mesh.RecalculateBounds();
				
				transforms[n] = go.transform;
				meshFilters[n] = mf;
				// -100 makes each post count as free on the first reposition whenever the playhead
				// ring is -89 or more.
				objectRings[n] = -100;
			}
		}
		else
		{
			for (int n = 0; n < num; n++)
			{
				// instantiate the cube			
				GameObject go =  (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
				
				transforms[n] = go.transform;
				transforms[n].parent = transform;
				
				meshFilters[n] = ((MeshFilter)(go.GetComponent(typeof(MeshFilter))));
				
				objectRings[n] = -100;
			}
		}
		
		// At -1, any playhead ring of -1 or more triggers RepositionAll on every tick.
		updateThresholdRing = -1;
		
		CancelInvoke();
		// CancelInvoke first, so a second gameplay start does not stack another repeating call;
		// the first tick runs immediately.
		InvokeRepeating("TimedUpdate", 0f, updateCheckInterval_Seconds);
	}
	
	void OnHighwayBuilt_LateOne(TrackServer.Node[] rings)
	{
		this.rings = rings;
	}
	
	void TimedUpdate()
	{
		if (SongSync.Playhead.iCurrentRing >= updateThresholdRing)
		{
			RepositionAll();
		}
	}
	
	void RepositionAll()
	{
		int currRingPosition = SongSync.Playhead.iCurrentRing;
		Vector3 shift;

		// this is specialized for the Preverify running, many Yardsticks sprinting close to each other
		Vector3 newPos = new Vector3();
		// Once pastEnd is set the posts stay put until the next gameplay start.
		if (!pastEnd && currRing < rings.Length)
		{
			
			for (int n = 0; n <num; n++)
			{
				// A post is moved once its ring is more than 10 rings behind the playhead. With
				// ringSpacing 20 and 40 posts, the first tick sets posts on rings 0, 20, ... 780;
				// with the playhead at 35, the posts on 0 and 20 move to 800 and 820.
				if (objectRings[n] < currRingPosition - 10)
				{
					transforms[n].rotation = Quaternion.AngleAxis(rings[currRing].rotVector.x, Vector3.up);
					// The offset is picked by currRing modulo the offsets count, so consecutive
					// posts can use different offsets.
					int offsetIndex = currRing % offsets.Length;
					
					shift = transforms[n].rotation * offsets[offsetIndex];
					
					transforms[n].position = rings[currRing].pos + shift;
					
					if(alignTopWithAurora)
					{
						// This point lies auroraHeight units up along the ring's rotation, at the
						// offset's x and z. The post takes its x and z from it, with its center
						// half its height below it.
						Vector3 auroraPos = rings[currRing].pos + (rings[currRing].rot * new Vector3(offsets[offsetIndex].x, auroraHeight, offsets[offsetIndex].z));
					
						Vector3 movedPos = transforms[n].position;
						movedPos.y = auroraPos.y - (yardstickHeight / 2f);
						movedPos.x = auroraPos.x; // shift in x as well to account for acute angle turns at high speed (the only time it matters) look worse (floating too high) if we don't do this
						movedPos.z = auroraPos.z;

						transforms[n].position = movedPos; 
					}
				
					objectRings[n] = currRing;
					
					
					if(colorByTrackPosition)
					{

						// Every vertex takes the ring color, so a recolored post is one flat
						// color; the shared colors array is refilled for each post.
						for(int i = 0; i < colors.Length; i++)
						{
							colors[i] = rings[currRing].color;
						}
						meshFilters[n].mesh.colors = colors;
					}
					
					currRing += ringSpacing;
					
					// Stops once the next slot would lie past the last ring; with pastEnd set,
					// later calls skip placement entirely.
					if (currRing >= rings.Length) 
					{
						pastEnd = true;
						break;
					}
				}
			}

		} 
	}



}
