/*
 * Spawns num marker objects at gameplay start, only while basic training is not done, and places
 * them at the starts of jump sections ahead of the playhead. The ring array arrives through the
 * HighwayBuilt_LateOne message. A repeating TimedUpdate is scheduled at gameplay start and
 * cancelled on disable.
 */
using UnityEngine;

public class WavetopMarkers : MonoBehaviour {

	
	public int num = 40;
	public float updateCheckInterval_Seconds = 4.4f;
	public Object prefab;
	
	public Vector3[] offsets;
	
	TrackServer.Node[] rings;
	
	int updateThresholdRing;
	
	Transform[] transforms;
	
	int[] objectRings;
	
	int currRing;
	
	bool pastEnd;
	
	void Awake () {
	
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
		// Once basic training is done, no markers are created and no timer is started.
		if (Game.Instance.settings.basicTrainingDone) 
		{
			return;
		}

		transforms = new Transform[num];
		objectRings = new int[num];
		currRing = 0;
		
		  
		for (int n = 0; n < num; n++)
		{
			// instantiate the cube			
			GameObject go =  (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
			
			transforms[n] = go.transform;
			transforms[n].parent = transform;
			
			objectRings[n] = -100;
		}
		updateThresholdRing = -1;
		
		CancelInvoke();
		InvokeRepeating("TimedUpdate", 0f, updateCheckInterval_Seconds);
	}
	
	void OnHighwayBuilt_LateOne(TrackServer.Node[] rings)
	{
		this.rings = rings;
	}
	
	void TimedUpdate()
	{
	}
	
	void RepositionAll()
	{
		int currRingPosition = SongSync.Playhead.iCurrentRing;
		int j = 0;
		Vector3 shift;
		
		// A ring starts a jump section when its jumpSeconds reaches 1.5 while the previous ring's
		// is below 1.5, so a run of long jumps gets one marker at its first ring; at most num
		// markers are placed, in track order.
		for (int i = currRingPosition; i < rings.Length; i++)
		{
			if (rings[i].jumpSeconds >= 1.5f && rings[i-1].jumpSeconds < 1.5f)
			{
				// Yaw comes from rotVector.x in degrees; the offset, chosen by ring index, is
				// turned by that yaw before being added to the ring position.
				transforms[j].rotation = Quaternion.AngleAxis(rings[i].rotVector.x, Vector3.up);
				shift = transforms[j].rotation * offsets[i % offsets.Length];
				
				transforms[j].position = rings[i].pos + shift;
				
				objectRings[j] = i;
				
				j++;
				
				if (j >= num) {break;}
			}
		}
	}
	
	
}
