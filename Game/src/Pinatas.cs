using UnityEngine;

/// <summary>
/// Places one reward target per optimal-jump ring on gameplay start and plays a reward sound when
/// the surfer crosses one mid-jump at close to its height.
/// </summary>
public class Pinatas : MonoBehaviour {

	public GameObject pinata;
	
	public Surfer surfer;
	
	private struct Pina{
		public float ring;
		public float height;
		public GameObject go;
	}
	
	/// <summary>
	/// Stays null when pinatas are not used, which makes Update return early.
	/// </summary>
	private Pina[] pinas;

	private float prevPlayerPos;
	
	void OnEnable() {
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}

	void OnDisable() {
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}

	void OnGameplayStart() {
		if (CharacterManager.Instance.usePinatas){

			//determine how many pinatas to create
			TrackServer.Node[] allNodes = Highway.Instance.rings;
			// Counted first so the array is sized exactly to the number of optimal jumps.
			int cnt =0;
			for (int i = 0; i < allNodes.Length ; ++i){
				if (allNodes[i].isOptimalJump)
					++cnt;
			}
	
			pinas =new Pina[cnt];
			
			int index = 0;
			for (int i = 0; i < allNodes.Length ; ++i){
				if (allNodes[i].isOptimalJump){
				var node = allNodes[i];
					//find the distance of the jump
					int end = Highway.Instance.GetRingFromElapsedTime(node.seconds + node.jumpSeconds);
					// Ring one third of the way from the jump's ring to its landing ring; a jump
					// from ring 10 landing at ring 40 spawns at ring 20.
					int start = i + (end - i) / 3;	//spawn one third the way into the jump
					
					//find the jump height at that location
					float height = allNodes[start].veryBestJumps_JumpHeight;
					Quaternion rot = allNodes[start].rot;
					Vector3 pos = allNodes[start].pos;
					pos.y += height;
					
					var reorientToBoat = true;
					var finalRot = (reorientToBoat)? allNodes[start].rot : Quaternion.identity;

					//instanciate willie wonka's golden pinata
					GameObject go = (GameObject) Instantiate(pinata, pos, finalRot);
					
					//keep the pinata under this object
					go.transform.parent = this.transform;
					
					Pina p ;
					p.go = go;
					p.height = height;
					// Stores the spawn ring, so the hit test fires where the pinata sits.
					p.ring = start;
					
					pinas[index] = p;
					
					++index;
				}
			}
		}
		else{
			// With pinatas off the whole object is deactivated, so its Update never runs.
			this.gameObject.SetActive(false);
		}
	}
    // Update is called once per frame
    void Update()
    {
        if (pinas == null)
            return;

        //use a floating ring number for precision
        float position = SongSync.Playhead.ringPos;

        for (int i = 0; i < pinas.Length; ++i)
        {
            // Crossing test between last frame and this one, so each ring fires once per pass even
            // when a frame skips over it.
            if (position >= pinas[i].ring && prevPlayerPos < pinas[i].ring && surfer.isJumping)
            {
                //for now just use a sound feedback when intersecting a pinata
                float deltaheight = Mathf.Abs(surfer.jumpHeight - pinas[i].height);
                // Reward only when the jump height is within 3 units of the stored height.
                float maxHeightDifference = 3.0f;

                if (deltaheight <= maxHeightDifference)
                {
                    Debug.Log("Hit pinata!");
                    SoundEffectManager.instance.PlayPinataHitReward();
                }
            }
        }

        // Must be saved after the loop so the next frame's crossing test compares against this
        // frame.
        prevPlayerPos = position;
    }
}
