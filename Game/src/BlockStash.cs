/*
 * Counts collected traffic blocks. The count sets a score multiplier of 1 + count/10, shown in a
 * text mesh, and each block is drawn flying from the player's lane into a stash line. Collecting a
 * block adds one, while type 5 clears the stash. Missing a ramp or crash landing clears it at
 * once; a normal landing clears it after two end-of-frame waits. LateUpdate draws each active
 * block with DrawMesh, lerping position and size over transitionSeconds.
 */
using UnityEngine;
using System.Collections;

public class BlockStash : MonoBehaviour
{
	public Mesh mesh;
	public Material material;
	public Vector3 startSize;
	public Vector3 endSize;
	public TextMesh totalCountDisplay;
	public Transform stashStart;
	public Transform stashEnd;

	public int layer = 13;
	public float transitionSeconds = 1f;

	private int maxCount = 40;
	/// <summary>
	/// Caps activeCount at 30, so the multiplier tops out at 4.0; maxCount only sizes the array.
	/// </summary>
	private int maxStashSize = 30;
	private int activeCount;

	private struct Block
	{
		public float age;
		public Vector3 originStrafe;
		public bool isMoving;
	}
	private Block[] blocks;

	private Vector3 punchSize;
	private bool gameplayStarted;

	void Start()
	{
		blocks = new Block[maxCount];
		punchSize = totalCountDisplay.transform.localScale;
		punchSize *= 1.5f;
	}

	void OnEnable()
	{
		Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
		Messenger<int, int, Vector3>.AddListener("TrafficCollected", OnTrafficCollected);
		Messenger<int, int, Vector3>.AddListener("TrafficMissed", OnTrafficMissed);
		Messenger.AddListener("PlayerLanded", OnPlayerLanded);
		Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
		Messenger.AddListener("PlayerMissedRamp", OnPlayerMissedRamp);
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}
	void OnDisable()
	{
		Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
		Messenger<int, int, Vector3>.RemoveListener("TrafficCollected", OnTrafficCollected);
		Messenger<int, int, Vector3>.RemoveListener("TrafficMissed", OnTrafficMissed);
		Messenger.RemoveListener("PlayerLanded", OnPlayerLanded);
		Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
		Messenger.RemoveListener("PlayerMissedRamp", OnPlayerMissedRamp);
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}


	private void OnPlayerJumped(float airTime)
	{
	}


	public int GetBlockCount()
	{
		return activeCount;
	}

	public float GetMultiplier()
	{
		// Float division: 23 blocks give 3.3.
		return (1f + activeCount / 10f);
	}

	public string GetMultiplierString()
	{
		if (activeCount <= 0) {
			return string.Empty;
		}
		else {
			// Integer arithmetic spells out the same value: 23 gives "x3.3" and 30 gives "x4.0";
			// zero or fewer shows an empty string.
			return "x" + (1 + (activeCount / 10)) + "." + (activeCount % 10);
		}
	}

	void DisplayMultiplierCount()
	{
		totalCountDisplay.text = GetMultiplierString();
	}

	public void PunchCountDisplay()
	{
		iTween.PunchScale(totalCountDisplay.gameObject, punchSize, 0.5f);
	}


	void ClearAll()
	{
		activeCount = 0;
		DisplayMultiplierCount();
	}

	void OnTrafficMissed(int type, int lane, Vector3 pos)
	{
	}

	void OnTrafficCollected(int type, int lane, Vector3 pos)
	{
		if (type == 5) { // colorshift
			ClearAll();
		}
		else {
			// The slot at activeCount is written before the increment; the 30 cap keeps that index
			// below the array length of 40.
			blocks[activeCount].originStrafe = new Vector3(Game.Instance.GetStrafeFromLane(lane), 0, 0);
			blocks[activeCount].age = 0;
			blocks[activeCount].isMoving = true;
			++activeCount;

			if (activeCount >= maxCount) {
				activeCount = maxCount - 1;
				Debug.LogWarning("Hit max count of stashed blocks");
			}

			if (activeCount > maxStashSize) {
				activeCount = maxStashSize;
			}

			// Punches at 10, 20 and 30; at the cap every further collection clamps back to 30 and
			// punches again.
			if ((activeCount%10) == 0) {
				PunchCountDisplay();
			}

			DisplayMultiplierCount();
		}
	}

	void OnPlayerMissedRamp()
	{
		ClearAll();
	}

	IEnumerator ClearAllAfterAFrame()
	{
		// Clearing only at the end of the second frame means GetMultiplier still returns the
		// pre-landing value during the landing frame.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		ClearAll();
	}

	void OnPlayerLanded()
	{
		StartCoroutine(ClearAllAfterAFrame());
	}

	void OnPlayerCrashLanded()
	{
		ClearAll();
	}

	void OnGameplayStart()
	{
		gameplayStarted = true;
	}


	void LateUpdate()
	{
		if (gameplayStarted) {
			material.SetColor("_Color", GlobalColors.HighwayColor);
		}

		if (activeCount > 0) {
			SongSync.HighwayPosition ringPos = SongSync.Playhead;

			TrackServer.Node playerNode = Highway.Instance.GetInterpolatedNode(ringPos);

			Vector3 startPos = stashStart.position;
			Vector3 endPos = stashEnd.position;
			Vector3 incPos = endPos - startPos;
			// The stash line is split into 2000 steps, and slot i sits (i + 10)/2000 of the way
			// along, so 30 blocks span 10/2000 to 39/2000 of it.
			float stashDist = 2000f;
			incPos /= stashDist;

			for (int i=0; i<activeCount; ++i) {
				Vector3 tempPos = startPos + incPos * (i + 10);
				Vector3 tempSize = endSize;

				if (blocks[i].isMoving) {
					Vector3 playerOffset = blocks[i].originStrafe;
					// The lane offset is rotated by the player's ring so it follows the track's
					// orientation.
					playerOffset = playerNode.rot * playerOffset;
					Vector3 correctPlayerPos = playerNode.pos + playerOffset;

					// t climbs from 0 to 1 over transitionSeconds; Vector3.Lerp clamps it, so the
					// block ends exactly at its slot at endSize.
					float t = blocks[i].age / transitionSeconds;
					tempSize = Vector3.Lerp(startSize, endSize, t);
					tempPos = Vector3.Lerp(correctPlayerPos, tempPos, t);

					blocks[i].age += Time.deltaTime;
					if (blocks[i].age >= transitionSeconds) {
						blocks[i].isMoving = false;
					}
				}

				// Every block uses the player node's rotation, not a rotation of its own.
				Graphics.DrawMesh(mesh,
				                  Matrix4x4.TRS(tempPos, playerNode.rot, tempSize),
				                  material,
				                  layer);
			}
		}
	}
}
