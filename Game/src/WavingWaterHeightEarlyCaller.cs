using UnityEngine;

public class WavingWaterHeightEarlyCaller : MonoBehaviour {

	// Update is called once per frame
	void Update () 
	{	
		// The query is skipped before gameplay starts, when the playhead has no meaningful
		// position.
		if(!Game.Instance.gameplayStarted)
		{
			return;
		}
		
		float ringPos = SongSync.Playhead.ringPos;
		
		Highway.Instance.GetWavingWaterHeight(ringPos, 0f);
	}
}
