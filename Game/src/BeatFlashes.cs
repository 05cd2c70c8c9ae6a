/*
 * Keeps a ring buffer of 20 spinning, shrinking flash sprites and renders them through the
 * required SpriteCache. The component is off until "GameplayStart", which allocates the pool,
 * sizes the cache and reads the league, and it is switched off again on "GameplayEnd". A traffic
 * collision fires six full-size flashes at the strafe position, colored by league; FireSmallFlash
 * fires one smaller flash. Update submits each live flash, advances its rotation, shrinks it and
 * bakes the cache.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteCache))]
public class BeatFlashes : MonoBehaviour
{
	public float startSize;
	public float smallStartSize;
	public Vector3 shrinkRate; // 2 units per second
	public float maxRotSpeed; // degrees per second

	public float startSizeVisualizer;
	public float smallStartSizeVisualizer;

	private SpriteCache spriteCache;
	private int maxCount;
	private Flash[] flashes;
	/// <summary>
	/// Next slot to overwrite; wraps to 0, so new flashes replace the oldest.
	/// </summary>
	private int currentFlash;
	/// <summary>
	/// Remembered across frames so Update can tell when the last flash has just died.
	/// </summary>
	private int numRendered;

	private bool isElite;

	private struct Flash
	{
		public Vector3 pos;
		public float rot;
		public float rotSpeed;
		public Vector3 size;

		public Color color;
	}


	void Awake()
	{
		// Disabled until the pool exists, since Update indexes flashes.
		enabled = false;
		
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		Messenger.AddListener("GameplayEnd", OnGameplayEnd);
		
		Messenger<int, float, Vector3>.AddListener("TrafficCollisionTested", OnTrafficCollisionTested);		
	}

	void OnDestroy()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger.RemoveListener("GameplayEnd", OnGameplayEnd);
		
		Messenger<int, float, Vector3>.RemoveListener("TrafficCollisionTested", OnTrafficCollisionTested);		
	}

	void OnGameplayStart()
	{
		// In Visualizer mode the inspector sizes are overwritten for the rest of this component's
		// life.
		if (Game.Instance.mode == Game.Modes.Visualizer) {
			startSize = startSizeVisualizer;
			smallStartSize = smallStartSizeVisualizer;
		}

		spriteCache = gameObject.GetComponent<SpriteCache>();
		maxCount = 20;
		currentFlash = 0;
		flashes = new Flash[maxCount];
		for (int i=0; i<maxCount; ++i) {
			flashes[i] = new Flash();
			flashes[i].size = new Vector3(0,0,0);
		}
		spriteCache.Init(maxCount);


		enabled = true;
		isElite = Game.Instance.GetLeague() == Game.Leagues.Elite;
	}

	void OnGameplayEnd()
	{
		enabled = false;
	}

	void OnTrafficCollisionTested(int colorID, float strafe, Vector3 pos)
	{
		Color flashColor;
		if (isElite) {
			flashColor = GlobalColors.GetEliteColorFromID(colorID);
		}
		else {
			flashColor = GlobalColors.GetBlockColorFromColorID(colorID);
		}

		// Six flashes fill six of the 20 slots, each with its own random angle and spin, so they
		// overlap as a burst; a fourth collision before they shrink reuses slots of the first.
		FireFlash(strafe, flashColor, startSize);
		FireFlash(strafe, flashColor, startSize);
		FireFlash(strafe, flashColor, startSize);
		FireFlash(strafe, flashColor, startSize);
		FireFlash(strafe, flashColor, startSize);
		FireFlash(strafe, flashColor, startSize);
	}


	public void FireSmallFlash(float strafe, Color color)
	{
		FireFlash(strafe, color, smallStartSize);
	}

	void FireFlash(float strafe, Color color, float size)
	{
		flashes[currentFlash].pos = new Vector3(strafe,0,0);
		flashes[currentFlash].color = color;
		flashes[currentFlash].size = new Vector3(size,size, 0);
		// Picks a spin direction at random, then a speed from 0 up to maxRotSpeed.
		float sign = Random.Range(0f,1f) > 0.5f ? 1 : -1;
		flashes[currentFlash].rotSpeed = sign * Random.Range(0, maxRotSpeed);
		flashes[currentFlash].rot = Random.Range(0f, 360f);

		++currentFlash;
		if (currentFlash >= maxCount) {
			currentFlash = 0;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		int lastNumRendered = numRendered;
		numRendered = 0;

		for (int i=0; i<maxCount; ++i) {
			// A flash is dead once its x size reaches zero or below, so shrinkRate.x sets the
			// lifetime: startSize 4 with shrinkRate.x 2 lasts about 2 seconds.
			if (flashes[i].size.x <= 0) {
				continue;
			}

			spriteCache.AddOne(flashes[i].pos,
			                   Quaternion.AngleAxis(flashes[i].rot, Vector3.forward),
			                   flashes[i].size,
			                   flashes[i].color);
			++numRendered;

			flashes[i].rot += flashes[i].rotSpeed * Time.deltaTime;
			flashes[i].size -= Time.deltaTime * shrinkRate;
		}

		if (numRendered == 0 && lastNumRendered != 0) {
			// have to push empty dummy vertices, because otherwise it just doesn't update
			spriteCache.AddOne(Vector3.zero, Quaternion.identity, Vector3.zero, Color.black);
		}

		// Bakes every frame, even when nothing was added.
		spriteCache.Bake();
	}
}
