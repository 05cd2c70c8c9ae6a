/*
 * Drives the SunShafts effect as a flash for long jumps. Jump and landing messages with more than
 * three seconds of air time enable it and set its radius, and Update shrinks the radius until it
 * reaches zero and then turns the effect off.
 */
using UnityEngine;

public class SplashManager : MonoBehaviour
{
	private const float minimumAirSecondsForSplash = 3.0f;
	
	public SunShafts sunShafts;
	
	bool	bJumping;
	
	public float	shrinkRateJump = 1.0f;
	public float	shrinkRateLand = 0.3f;
		
	void OnEnable()
	{
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger<int,float>.AddListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistanceTime);
		Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);		
	}
	
	void OnDisable()
	{
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger<int,float>.RemoveListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistanceTime);
		Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
	}
	
	void OnPlayerJumped(float airSeconds)
	{
		if ( airSeconds > minimumAirSecondsForSplash ) {
			// The radius grows with air time up to 11 seconds: 5.5 seconds gives a portion of 0.5
			// and a radius of 0.575.
			float portion = Mathf.Clamp01(airSeconds / 11.0f);
			sunShafts.enabled = true;
			sunShafts.maxRadius = 0.4f + 0.35f * portion;
			bJumping = true;
		}
	}
	
	void OnPlayerLandedFromDistanceTime(int jumpDist, float airSeconds)
	{
		if ( airSeconds > minimumAirSecondsForSplash ) {
			float portion = Mathf.Clamp01(airSeconds / 11.0f);
			sunShafts.enabled = true;
			// Landing uses a larger scale, so 11 or more seconds gives 0.9, which fades out in 3
			// seconds at the default shrinkRateLand of 0.3 per second.
			sunShafts.maxRadius = 0.4f + 0.5f * portion;
			bJumping = false;
		}
	}
	
	void OnPlayerCrashLanded()
	{
	}
	
	void Update()
	{
		if ( sunShafts.enabled ) {
			// bJumping selects the faster jump rate until a long landing clears it; a crash
			// landing leaves it unchanged.
			sunShafts.maxRadius -= Time.deltaTime * (bJumping ? shrinkRateJump : shrinkRateLand);
			if ( sunShafts.maxRadius <= 0 ) {
				sunShafts.maxRadius = 0;
				sunShafts.enabled = false;
			}
		}
	}
}
