/*
 * Places sprite markers along each chosen jump when gameplay starts and bakes them once into the
 * sprite cache. For every ring in FlightPlanPrescanner.bestJumpRings it reruns the flight path
 * calculation, so the prescanner must have run first, and puts a marker on every sixth ring of the
 * path, alternating sides of the track.
 */
using UnityEngine;

// visually displays possible jumps ahead on the track

public class FlightTargets : MonoBehaviour {

	public SpriteCache spriteCache;
	private TrackServer.Node[] rings;

	void Awake()
	{
		enabled = false;
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		Messenger.AddListener("GameplayEnd", OnGameplayEnd);
	}

	void Start()
	{

	}

	void OnDestroy()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger.RemoveListener("GameplayEnd", OnGameplayEnd);
	}

	void OnGameplayStart()
	{
		enabled = true;

		rings = Highway.Instance.rings;

		FlightPlanPrescanner scanner = FlightPlanPrescanner.Instance;
		SongSync.HighwayPosition playhead = new SongSync.HighwayPosition();

		int currentRing;
		Vector3 pos;

		// The cache holds 500 markers per jump, and the jump length is capped at 500 * 6 rings so
		// one jump never exceeds that.
		int maxPerMarker = 500;
		spriteCache.Init(scanner.bestJumpRings.Length * maxPerMarker);
		Vector3 offset = new Vector3(9.5f, 0f, 0f);
		Vector3 finalOffset;

		for (int i = 0; i < scanner.bestJumpRings.Length; i++)
		{
			// Even-numbered jumps get markers on one side and odd ones on the other.
			offset.x = i % 2 == 0 ? 9.5f : -9.5f;

			playhead.Init(scanner.bestJumpRings[i]);
			int jumpLength = FlightPathCalculator.Instance.CalculateJumpHeights(playhead, rings);
			float[] jumpHeights = FlightPathCalculator.Instance.jumpHeightsLocalPlayer;

			jumpLength = Mathf.Min(maxPerMarker * 6, jumpLength);

			for (int j = 0; j < jumpLength; j+= 6)
			{
				currentRing = scanner.bestJumpRings[i] + j;
				pos = rings[currentRing].pos;
				// Height comes from the simulated path rather than the ring.
				pos.y = jumpHeights[j];
				finalOffset = rings[currentRing].rot * offset;
				spriteCache.AddOne(pos + finalOffset, rings[currentRing].rot, new Vector3(2f, 2f, 0f));
			}
		}
		// Markers never change during play, so they are baked once here.
		spriteCache.Bake();
		
	}

	void OnGameplayEnd()
	{
		enabled = false;
	}
}
