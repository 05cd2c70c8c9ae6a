/*
 * Each frame, this places the boat on the highway and on the waving water, then updates its wake,
 * thruster, two ropes and two legs. LateUpdate runs the camera's update first, then drives
 * AttachToHighway_ManualUpdate by hand and reads back its rotation and playhead. Start must
 * already have cached that component, the leg scale and the thruster's ring separation, which
 * LateUpdate restores whenever the boat sits on the water.
 */
using UnityEngine;

public class Boat : MonoBehaviour 
{
	public Surfer surfer;
	public WakeWaves myWake;
	public Rope_SpheresSlack rope, rope2;
	public Thruster myThruster;
	
	public float ringOffsetNormal = 5.0f;
	public float ringOffsetJumping = 8.0f;
	public float ringOffsetChangeSpeed = 1.0f;
	public float ringOffsetChangeSpeedForward = 3.0f;
	public Transform myLeg, myLeg2;
	
	public float strafeSpeed = 1.0f;
	
	public CameraTricky cam;
	
	public float extraConstantRingDistanceAheadOfPlayer = 1.0f;
	
	public Transform guide1, guide2;
	
	public Rail_WavingWater railWaterSurface;
	public TextMesh altitudeDisplay;
	
	[HideInInspector]
	public float strafe = 5.0f;
	
	private float prevTilt;
	private AttachToHighway_ManualUpdate att;
	private float ringOffset = 7.0f;
	
	private float timer = 0.0f;
	private Vector3 legScale;
	private Vector3 legPos;
	
	private float thrusterOriginalRingSeparation;
	
	private bool bHaveAwardedJumpHeightAchievementThisSession;
	
	private float waveCompression;
	
	private void Start()
	{
		waveCompression = Game.Instance.GetWavingWaterCompression();
		att = gameObject.GetComponent<AttachToHighway_ManualUpdate>();
		legScale = new Vector3(myLeg.localScale.x, myLeg.localScale.y, myLeg.localScale.z);
		legPos = new Vector3(0, 0, 0);
		thrusterOriginalRingSeparation = myThruster.ringSeparation;
	}
	
	public void LateUpdate()
	{
		cam.ManualLateUpdateCalledFromBoatCS();
		
		att.ringOffset = ringOffsetNormal;
		
		ringOffset = ringOffsetNormal;
		
		timer += Time.deltaTime;
		
		strafe = 0.0f;
		
		att.positionOffset.x = strafe;
		myWake.strafeOffset = strafe;
		
		att.Update_Manual();
		
		// Based on the AttachToHighway object's calculations, get an angle change rate limit.
		Vector3 desiredRot = att.rotVector;
		// Tilt can rise by at most 44 degrees per second, but it drops straight to a lower target:
		// prevTilt 10, dt 0.02 and target 20 give 10.88, while target 5 gives 5.
		float thisTilt = Mathf.Min(prevTilt + 44.0f * Time.deltaTime, desiredRot.y);
		prevTilt = thisTilt;
		transform.localRotation = Quaternion.Euler(thisTilt, desiredRot.x, desiredRot.z);
		
		float newY = 0;
			
		// rail offset
		Vector3 pos = transform.position;
		// The boat's height is the water surface at the playhead's ring position, using the
		// compression cached in Start, plus newY.
		float waterY = Highway.Instance.GetWavingWaterHeight(att.playhead.ringPos, waveCompression);
		transform.position = new Vector3(pos.x, waterY + newY, pos.z);
		
		myWake.SetRingOffset(ringOffset);
		
		legScale.y = newY;
		
		if ( newY > 0 )
		{
			// While the boat is raised above the water, the thruster rings spread to three times
			// their original spacing and the wake stops spawning new waves.
			myThruster.ringSeparation = 3.0f * thrusterOriginalRingSeparation;
			myThruster.xscaler = 3.5f;
			myThruster.yscaler = 1.0f;
			myWake.shouldEmitNewWaves = false;
		}
		else
		{
			myThruster.ringSeparation = thrusterOriginalRingSeparation;
			myThruster.xscaler = 1.0f;
			myThruster.yscaler = 1.0f;
			myWake.shouldEmitNewWaves = true;
		}
		
		myWake.UpdateManual();
		
		rope.UpdateManual();
		rope2.UpdateManual();
		
		legPos.x = guide1.position.x;
		// Each leg is lowered by half of newY, the same value written into its y scale.
		legPos.y = guide1.position.y - newY / 2.0f;
		legPos.z = guide1.position.z;
		
		myLeg.localScale = legScale;
		myLeg.localPosition = legPos;
		
		legPos.x = guide2.position.x;
		legPos.y = guide2.position.y - newY / 2.0f;
		legPos.z = guide2.position.z;
		
		myLeg2.localScale = legScale;
		myLeg2.localPosition = legPos;
		
		// The flag limits Unlock to one call per Boat instance, and the jump height must be
		// strictly above 100.
		if ( !bHaveAwardedJumpHeightAchievementThisSession && surfer.jumpHeight > 100 )
		{
			bHaveAwardedJumpHeightAchievementThisSession = true;
			AchievementManager.Instance.Unlock(AchievementManager.ACHNAME.Altitude);
		}
		
	}

}
