/*
 * Animates score flyups: sprites that appear at a puzzle cell's screen position, hold still, then
 * ease toward a fixed screen point while resizing, crediting their points when they finish. Launch
 * turns a row and column into a world position, LaunchAtWorldPos writes into a ring buffer of
 * Flyup slots, and LateUpdate ages every active slot and rebuilds the sprite cache each frame.
 * While a score multiplier is active, each launch also adds jittered copies, up to
 * maxDuplicateFlyupsToLaunch.
 */
using System;
using UnityEngine;

public class Flyups : MonoBehaviour {

	private struct Flyup
	{
		/// <summary>
		/// Lifetime from 0 to 1; a slot at 1 or more is idle and not drawn.
		/// </summary>
		public float age;
		public float ageingScaler;
		public Color color;
		public float points;
		public int row;
		public int col;
		public int playerNum;
		public Vector3 destOffset;
		public Vector3 screenPos;
	}

	public Puzzle puzzle;
	public SpriteCache spriteCache;
	public PuzzleRenderer puzzleRenderer;
	public Transform cameraTransform;
	public Vector3 spriteSize;
	public Vector3 spriteEndSize;
	public Camera mainCam;
	public Vector3 screenPosEnd;
	public float screenScalerX = 7f;
	public float screenScalerY = 4f;
	public Material flyupWithNumber;
	
	/// <summary>
	/// Ring buffer of flyups; currentFly is the next slot to write and wraps to 0, overwriting the
	/// oldest.
	/// </summary>
	private Flyup[] flys;
	private int currentFly;
	private int numDuplicateFlyupsToLaunch;
	public int maxDuplicateFlyupsToLaunch = 3;
	public float dupeMaxOffset = 0.2f;
	public float holdStillTime = 0.3f;
	private bool isElite;

	void Awake()
	{
		enabled = false;
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		Messenger.AddListener("GameplayEnd", OnGameplayEnd);
		Messenger<float>.AddListener("ScoreMultiplierAttained", OnScoreMultiplierAttained);
		Messenger.AddListener("ClearScoreMultiplier", OnClearScoreMultiplier);
	}

	void OnDestroy()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger.RemoveListener("GameplayEnd", OnGameplayEnd);
		Messenger<float>.RemoveListener("ScoreMultiplierAttained", OnScoreMultiplierAttained);
		Messenger.RemoveListener("ClearScoreMultiplier", OnClearScoreMultiplier);
	}

	void OnClearScoreMultiplier()
	{
		numDuplicateFlyupsToLaunch = 0;
	}

	void OnScoreMultiplierAttained(float multiplier)
	{
		// A multiplier of 3 launches 2 copies, capped at the maximum; a multiplier of 1 gives 0.
		numDuplicateFlyupsToLaunch = Mathf.Min(maxDuplicateFlyupsToLaunch, (int)multiplier - 1);
	}

	void OnGameplayStart()
	{
		if (Game.Instance.GetLeague() == Game.Leagues.Casual)
		{
			renderer.material = flyupWithNumber;
		}
		enabled = true;
		int puzzleSize = puzzle.width * puzzle.height;

		// One slot per puzzle cell plus room for its copies.
		puzzleSize *= (maxDuplicateFlyupsToLaunch + 1);
		spriteCache.Init(puzzleSize);
		flys = new Flyup[puzzleSize];
		for (int i = 0; i < puzzleSize; i++)
		{
			// Starting at age 1 marks every slot idle.
			flys[i].age = 1f;
            flys[i].ageingScaler = 1f;
			flys[i].screenPos = new Vector3(0f, 0f, 0f);
		}
		currentFly = 0;
		isElite = Game.Instance.GetLeague() == Game.Leagues.Elite;
	}

	void OnGameplayEnd()
	{
		enabled = false;
	}
	
	void LaunchDupe(Flyup originalFlyup)
	{
		// Copies keep the original's age and points, so they animate in step and each also
		// broadcasts ScoreChanged when it expires.
		flys[currentFly] = originalFlyup;
		flys[currentFly].screenPos.x += UnityEngine.Random.Range(-dupeMaxOffset, dupeMaxOffset);
		flys[currentFly].screenPos.y += UnityEngine.Random.Range(-dupeMaxOffset, dupeMaxOffset);
		currentFly++;
		if (currentFly >= flys.Length)
		{
			currentFly = 0;
		}
	}

	public void LaunchAtWorldPos(Vector3 worldPos, int colorID, float points, float startAge)
    {
		Flyup fly = flys[currentFly];
		fly.age = startAge;
        fly.ageingScaler = UnityEngine.Random.RandomRange(.9f, 1.1f);
		fly.points = points;
		fly.screenPos = new Vector3(0f, 0f, 0f);
		
		// Viewport coordinates 0..1 are mapped to -scaler..+scaler; x 0.75 with scaler 7 gives
		// 3.5.
		fly.screenPos = mainCam.WorldToViewportPoint(worldPos);
		fly.screenPos.x = -screenScalerX + fly.screenPos.x * screenScalerX * 2f;
        fly.screenPos.y = -screenScalerY + fly.screenPos.y * screenScalerY * 2f;
        
        if (isElite)
		{
			fly.color = GlobalColors.GetEliteColorFromID(colorID);
		}
		else
		{
			fly.color = GlobalColors.GetColorFromColorID(colorID);
		}
		fly.playerNum = 1;
		fly.destOffset = new Vector3(0f, 8f, 0f);

        flys[currentFly] = fly;
        currentFly++;
		if (currentFly >= flys.Length)
		{
			currentFly = 0;
		}

		for (int i = 0; i < numDuplicateFlyupsToLaunch; i++)
		{
			LaunchDupe(fly);
		}
	}

	public void Launch(int row, int col, int colorID, float points, int playerNum)
	{
		Vector3 pos = new Vector3(0f, 0f, 0f);
		Transform t = puzzleRenderer.GetRowTransform(row);
		// Offsets across the row by the column's strafe, turned by the row's rotation.
		pos.x = Game.Instance.GetStrafeFromPuzzleColumn(col);
		pos = t.rotation * pos;
		pos = t.position + pos;

        LaunchAtWorldPos(pos, colorID, points, 0f); 
		
	}


	void LateUpdate()
	{
		Vector3 pos = new Vector3(0f, 0f, 0f);
		Transform t = puzzleRenderer.GetRowTransform(0);
		float elapsed = 0f;
        Vector3 destOffset;
        
		int active = 0;
		for (int i = 0; i < flys.Length; i++)
		{
			if (flys[i].age < 1f)
			{
				destOffset = t.rotation * flys[i].destOffset;
				// During the hold elapsed is 0, after it (age - holdStillTime) / 0.7, reaching 1
				// at age 1 with the default 0.3 hold; age 0.65 gives 0.5.
				if (flys[i].age < holdStillTime) // hold still before moving
				{
					elapsed = 0f;
				}
				else
				{
					elapsed = (flys[i].age - holdStillTime) / 0.7f;
				}

				Vector3 size = Vector3.Lerp(spriteSize, spriteEndSize, elapsed);
				pos = Ease.easeInExpo_v3(flys[i].screenPos, screenPosEnd, elapsed);
				spriteCache.AddOne(pos, Quaternion.identity, size, flys[i].color);
				active++;

				// Age advances 0.8 per second scaled by 0.9 to 1.1, so a flyup launched at age 0
				// lasts about 1.25 s.
				flys[i].age += (Time.deltaTime * 0.8f * flys[i].ageingScaler);
				// Points are broadcast once, on the frame the age crosses 1, since idle slots are
				// skipped afterwards.
				if (flys[i].age >= 1f)
				{
					if (flys[i].points > 0)
					{
						Messenger<float, int>.Broadcast("ScoreChanged", flys[i].points, 1);
					}
				}
			}
		}
		
		// With no active flyups the cache is cleared before baking.
		if (active < 1)
		{
			spriteCache.Clear();
		}

		spriteCache.Bake();
	}
}
