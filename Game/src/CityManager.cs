/*
 * Spawns a pool of num building or tree objects when gameplay starts, picking the prefab set from
 * Game.Instance.environment. Each object is hidden and scaled to zero until the intro fly-in
 * finishes. After that, RepositionAll runs immediately and then on a repeating timer. It moves
 * each object that is off screen and more than 200 rings behind the playhead to a random ring
 * ahead, beside the track. A placement is hidden again when it lands near another building,
 * crosses the track path or is already visible. RepositionAll reads the rings received from
 * HighwayBuilt_LateOne, so that message has to arrive before the fly-in completes.
 */
using UnityEngine;
using System;
using static SongSync;
using System.Collections.Generic;
using System.Linq;
using static TrackServer;


public class CityManager : MonoBehaviour
{
	public UnityEngine.Object[] prefabs;
	public UnityEngine.Object[] prefabsTrees;
	/// <summary>
	/// Pool size. The same num objects are recycled for the whole run.
	/// </summary>
	public int num = 40;
	public int ringSpacing = 20;
	public Vector3 minOffset;
	public Vector3 maxOffset;
	public float updateCheckInterval_Seconds = 4.4f;
	public bool usePreVerifiedPositionsOnly = true;
	/// <summary>
	/// A placement lands between min and max rings ahead of the playhead.
	/// </summary>
	public int minRingsPlacedAhead = 1000;
	public int maxRingsPlacedAhead = 4000;
	public bool colorByTrackLocation = false;
	public int buildingLayer = 11;
	public int pedestanLayer = 11;
	public Vector3 buildingScale;
	
	private TrackServer.Node[] rings;
	private Transform[] transforms;
	private GameObject[] buildingGOs;

	private Renderer[] buildingRenderers;
	private Renderer[] pedestalRenderers;

	private Vector3[] prefabScales;

	/// <summary>
	/// The ring each object was last placed at. It starts at -10000 so every object qualifies on
	/// the first pass, and it is set to 0 after a rejected placement so the object qualifies again
	/// once the playhead passes ring 200.
	/// </summary>
	private int[] objectRings;
	private int currRing;
	private bool pastEnd;

	/// <summary>
	/// Hides the inherited transform property. It is cached in Awake.
	/// </summary>
	private Transform transform;

	static Dictionary<string, int> jp;

	void Awake()
	{
		transform = gameObject.transform;
	}

	void OnEnable()
	{
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
		Messenger.AddListener("PlayerLanded", OnPlayerLanded);
		Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);	
		Messenger.AddListener("IntroFlyinComplete", OnIntroFlyinComplete);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
		Messenger.RemoveListener("PlayerLanded", OnPlayerLanded);
		Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);	
		Messenger.RemoveListener("IntroFlyinComplete", OnIntroFlyinComplete);
		CancelInvoke();
	}
	
	private void OnPlayerLanded()
	{
		MoveSpawnPointUp();
	}

	private void OnPlayerCrashLanded()
	{
		MoveSpawnPointUp();
	}

	private void OnGameplayStart()
	{
		UnityEngine.Object[] prefabsToUse = null;
		switch(Game.Instance.environment)
		{
			case "none":
				prefabsToUse = null;
				break;
			case "city":
				prefabsToUse = prefabs;
				break;
			case "palms":
				prefabsToUse = prefabsTrees;
				break;
			default:
				prefabsToUse = null;
				break;
		}
		if(prefabsToUse == null)
        {
            // Disabling the component runs OnDisable, which unregisters every listener, so later
            // messages no longer reach this component.
            enabled = false;
            return;
        }

		transforms = new Transform[num];
		objectRings = new int[num];
		buildingGOs = new GameObject[num];
		buildingRenderers = new Renderer[num];
		pedestalRenderers = new Renderer[num];
		prefabScales = new Vector3[num];
		
		currRing = 0;
		for(int i=0; i<num; ++i)
		{
			// Each slot gets an independently random prefab from the chosen set.
			buildingGOs[i] = (GameObject)Instantiate(prefabsToUse[UnityEngine.Random.Range(0, prefabsToUse.Length)], Vector3.zero, Quaternion.identity);
			buildingGOs[i].layer = buildingLayer;
			transforms[i] = buildingGOs[i].transform;
			transforms[i].parent = transform;
			prefabScales[i] = Vector3.Scale(transforms[i].localScale, buildingScale);
			// Zero scale keeps objects invisible until OnIntroFlyinComplete restores prefabScales.
			transforms[i].localScale = Vector3.zero;
			buildingRenderers[i] = buildingGOs[i].renderer;
			buildingRenderers[i].enabled = false;
			GameObject pedestalGO = transforms[i].GetChild(0).gameObject;
            pedestalGO.layer = pedestanLayer;
			pedestalRenderers[i] = pedestalGO.renderer;
			pedestalRenderers[i].enabled = false;

			// Keeps each vertex's u and sets v to 1 for vertices above local y 0, or 0 otherwise,
			// so the pedestal texture spans its height once. Reading MeshFilter.mesh works on a
			// per-object mesh instance.
			MeshFilter meshFilter = pedestalGO.GetComponent<MeshFilter>();
			Vector2[] newUV = new Vector2[meshFilter.mesh.vertices.Length];
			for(int j=0; j<meshFilter.mesh.vertices.Length; ++j)
			{
				newUV[j] = meshFilter.mesh.uv[j];
				if(meshFilter.mesh.vertices[j].y > 0)
				{
					newUV[j].y = 1f;
				}
				else
				{
					newUV[j].y = 0f;
				}
			}
			meshFilter.mesh.uv = newUV;
			objectRings[i] = -10000;
		}
    }

	private void OnIntroFlyinComplete()
    {
        if (enabled == false)
            return;

        for (int i = 0; i < num; ++i)
        {
            transforms[i].localScale = prefabScales[i];
        }
        RepositionAll();

        // Clearing earlier invokes first prevents a second fly-in message from starting a
        // duplicate timer.
        CancelInvoke();
        InvokeRepeating("TimedUpdate", 0f, updateCheckInterval_Seconds);
    }

	private void OnHighwayBuilt_LateOne(TrackServer.Node[] rings)
	{
		this.rings = rings;
	}

	private void MoveSpawnPointUp()
	{

	}

	private void TimedUpdate()
	{
        if (enabled == false)
        {
            return;
        }

		RepositionAll();
	}

	private bool CollidesWithAnotherBuilding(int k)
	{
		Vector3 posA = transforms[k].position;
		posA.y = 0;
		
		for(int i=0; i<transforms.Length; ++i)
		{
			if(i == k) continue;
			Vector3 posB = transforms[i].position;
			posB.y = 0;
			Vector3 toTarget = posB - posA;
			// The check uses horizontal distance only: 400² = 160000, so bases closer than 400
			// units collide. Hidden objects still count at their last position.
			if(toTarget.sqrMagnitude < 160000)
			{
				return true;
			}
		}
		return false;
	}

	private bool CollidesWithTrack(GameObject go, int startRing)
	{
		BoxCollider bc = go.GetComponent<BoxCollider>();
		int increment = 50;
		// With the default maxRingsPlacedAhead of 4000 this is 160 segments, covering 8000 rings
		// from startRing.
		int maxIncrements = 2 * (maxRingsPlacedAhead / increment);
		int currIncrement = 0;
		// Raising startRing to at least increment keeps rings[i-increment] at index 0 or higher.
		startRing = Mathf.Max(startRing, increment);
		
		RaycastHit hit;
		hit = new RaycastHit();
		// Each 50-ring chord is raycast against the box collider. The first hit ends the search.
		for(int i=startRing; i<rings.Length; i+= increment)
		{
			Vector3 posA = rings[i-increment].pos;
			Vector3 posB = rings[i].pos;
			Vector3 toTarget = (posB - posA);
			float dist = toTarget.magnitude;
			Ray ray = new Ray(rings[i-increment].pos, toTarget.normalized);
			if(bc.Raycast(ray, out hit, dist))
			{
				return true;		
			}
			++currIncrement;
			if(currIncrement >= maxIncrements)
			{
				break;
			}
		}

		return false;
	}

	private bool IsInView(int i)
	{
		return buildingRenderers[i].isVisible || pedestalRenderers[i].isVisible;
	}

	private void RepositionAll()
	{
		int playheadRing = SongSync.Playhead.iCurrentRing;
		Vector3 offset;
		Vector3 currPos = new Vector3(0, 0, 0);
		if(!pastEnd && currRing < rings.Length)
		{
			for(int i=0; i<num; ++i)
			{
				// Recycles only objects that are off screen and well behind the playhead, so
				// nothing visibly pops.
				if(!IsInView(i) && objectRings[i] < playheadRing - 200)
				{
					buildingRenderers[i].enabled = true;
					pedestalRenderers[i].enabled = true;
					// For example, with the playhead at 3000, a roll of 2500 and 5000 rings, 5500
					// overflows, so the object is placed at 2500 instead.
					currRing = playheadRing + UnityEngine.Random.Range(minRingsPlacedAhead, maxRingsPlacedAhead);
					if(currRing >= rings.Length)
					{
						currRing = playheadRing - 500;
					}
					if(currRing < 0)
					{
						currRing = 0;
					}

					// Random side and random lateral distance. Height and forward offset are fixed
					// at minOffset.
					offset.x = ((UnityEngine.Random.Range(0f, 1f) > 0.5f)?1f:-1f) * UnityEngine.Random.Range(minOffset.x, maxOffset.x);
					offset.y = minOffset.y;
					offset.z = minOffset.z;
					// Rotating by the ring's rotVector.x in degrees about world up turns the
					// lateral offset to follow the track's heading.
					offset = (Quaternion.AngleAxis(rings[currRing].rotVector.x, Vector3.up) * offset);
					transforms[i].position = (rings[currRing].pos + offset);
					objectRings[i] = currRing;
					if(colorByTrackLocation)
					{
						buildingGOs[i].renderer.material.SetColor("_Color", rings[currRing].color);
					}
					// Every rejected placement disables both renderers and sets the ring to 0,
					// then moves on to the next object.
					if(CollidesWithAnotherBuilding(i))
					{
						buildingRenderers[i].enabled = false;
						pedestalRenderers[i].enabled = false;
						objectRings[i] = 0;
						continue;
					}
					if(CollidesWithTrack(buildingGOs[i], playheadRing))
					{
						buildingRenderers[i].enabled = false;
						pedestalRenderers[i].enabled = false;
						objectRings[i] = 0;
						continue;
					}
                    if(IsInView(i))
                    {
						buildingRenderers[i].enabled = false;
						pedestalRenderers[i].enabled = false;
						objectRings[i] = 0;
                        continue;
                    }
				}
			}
		}
	}
}
