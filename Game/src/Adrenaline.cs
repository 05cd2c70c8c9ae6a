/*
 * Tracks a counter from traffic messages and shows it on a slider: each collection adds one, a
 * type 5 collection resets it, and a miss not of type 5 subtracts lostOnColorMiss, never going
 * below zero.
 */
using UnityEngine;

public class Adrenaline : MonoBehaviour
{
	public UISlider slider;

	private int adrenalineScore = 0;
	public int collectionCountForFullMeter = 50;
	public int lostOnColorMiss = 10;

	void Start()
	{
		slider.Value = 0;
	}

	void OnEnable()
	{
		Messenger<int, int, Vector3>.AddListener( "TrafficCollected", OnTrafficCollected );
		Messenger<int, int, Vector3>.AddListener( "TrafficMissed", OnTrafficMissed );
	}

	void OnDisable()
	{
		Messenger<int, int, Vector3>.RemoveListener( "TrafficCollected", OnTrafficCollected );
		Messenger<int, int, Vector3>.RemoveListener( "TrafficMissed", OnTrafficMissed );
	}

	private void UpdateSlider()
	{
		// The slider is full at collectionCountForFullMeter, so 25 of 50 gives 0.5. The score
		// itself is not capped, so after reaching 70 of 50 a miss of 10 still leaves the meter
		// full.
		slider.Value = Mathf.Min( 1f, adrenalineScore / (float)collectionCountForFullMeter ); 
	}

	void OnTrafficCollected( int type, int lane, Vector3 pos )
	{
		if ( type == 5 )
		{
			adrenalineScore = 0;
		}
		else
		{
			adrenalineScore++;
		}
		UpdateSlider();
	}

	void OnTrafficMissed( int type, int lane, Vector3 pos )
	{
		if ( type != 5 )
		{
			adrenalineScore -= lostOnColorMiss;
			adrenalineScore = Mathf.Max( 0, adrenalineScore );
			UpdateSlider();
		}
	}
}
