/*
 * Draws the local player's predicted flight path as a row of meshes while the player is airborne.
 * Jump and landing messages toggle isJumping, and each Update reads the start ring, distance and
 * heights left by FlightPathCalculator's latest local-player calculation, placing a mesh on every
 * fifth ring ahead of the playhead.
 */
using UnityEngine;

public class FlightPlan : MonoBehaviour {
	
	public Mesh mesh;
	public Material material;
	public Vector3 size;
	
	private bool isJumping;

	void OnEnable()
	{
		// Subscribing here and removing in OnDisable keeps handlers paired with the component's
		// enabled state.
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger<int, float>.AddListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
	}
	
	void OnDisable()
	{
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger<int, float>.RemoveListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
		Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
	}

	private void OnPlayerJumped(float airTime)
	{
		isJumping = true;
	}

	private void OnPlayerLanded()
	{
		isJumping = false;
	}

	private void OnPlayerLandedFromDistance(int i, float f)
	{
		OnPlayerLanded();
	}
	
	private void OnPlayerCrashLanded()
	{
		OnPlayerLanded();
	}
	
	void Update()
	{
		if (!Game.Instance.gameplayStarted)
		{
			return;
		}

		if (!isJumping)
		{
			return;
		}
		
		float playheadRingPos = SongSync.Playhead.ringPos;
		int iCurrentRing = (int)playheadRingPos;

		TrackServer.Node[] rings = Highway.Instance.rings;
		Vector3 pos = new Vector3(0f, 0f, 0f);
		float strafe = 0f;
		int jumpDistance = FlightPathCalculator.Instance.jumpDistanceLocalPlayer;
		int jumpRingStart = FlightPathCalculator.Instance.jumpRingStartLocalPlayer;
		float[] jumpHeights = FlightPathCalculator.Instance.jumpHeightsLocalPlayer;

		// Steps five entries at a time, so only every fifth ring of the path gets a marker.
		for (int i = 0; i < jumpDistance; i += 5)
		{
			int renderIndex = jumpRingStart + i;
			if (renderIndex > iCurrentRing)
			{
				float scale = 1f;
				// Markers within 7 rings of the playhead get scale 0 and are skipped, growing to
				// full size over the next 18; a marker 16 rings ahead is drawn at (16 - 7) / 18 =
				// 0.5.
				float dist = (float)renderIndex - playheadRingPos - 7f;  // padding
				float t = dist / 18f;  // range for scaling out sprites
				scale = Mathf.Clamp01(t);

				if (scale > 0f)
				{
					pos = new Vector3(strafe, 0f, 0f);
					pos = rings[renderIndex].rot * pos;
					pos = pos + rings[renderIndex].pos;
					// The ring gives position and orientation, but height comes from the path.
					pos.y = jumpHeights[i];
					Graphics.DrawMesh(mesh, Matrix4x4.TRS(pos, rings[renderIndex].rot, size * scale), material, 0);
				}
			}
			
		}
	}

}
