/*
 * Controls the wakeboard visuals. The board is hidden when skis are in use, and the board and both
 * multiplier texts are shown or hidden on "HideSurfer". The board's mesh, material and shadow
 * flags are copied from a prototype, but only after "GameplayStart_LateOne". Because the prototype
 * is stored and replayed on start, the copy happens whichever message arrives first.
 */
using UnityEngine;

public class BoardSkiManager : MonoBehaviour
{
	// turns on or off board/ski components
	public GameObject wakeboard;
	public GameObject multiplierTextOnBoard;
	public GameObject multiplierTextOnTrack;
	public bool isRival;

	GameObject proto;
	bool gameStarted;

	void OnEnable()
	{
		Messenger.AddListener("GameplayStart_LateOne", OnGameplayStart_LateOne);
		Messenger<bool>.AddListener("HideSurfer", OnHideSurfer);
		Messenger<GameObject>.AddListener("BoardPrototypeReady", OnBoardPrototypeReady);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("GameplayStart_LateOne", OnGameplayStart_LateOne);
		Messenger<bool>.RemoveListener("HideSurfer", OnHideSurfer);
		Messenger<GameObject>.RemoveListener("BoardPrototypeReady", OnBoardPrototypeReady);
	}

	void OnHideSurfer(bool hide)
	{
		wakeboard.SetActiveRecursively(!hide);
		// hack in for multipliers disappearing with surfer
		multiplierTextOnBoard.SetActiveRecursively(!hide);
		multiplierTextOnTrack.SetActiveRecursively(!hide);
	}

	void Start()
	{
		if (CharacterManager.Instance.useSkis) {
			wakeboard.SetActiveRecursively(false);
		}
	}

	public void OnBoardPrototypeReady(GameObject prototype)
	{
		proto = prototype;
		if (gameStarted) {
			var mf = proto.GetComponent<MeshFilter>();
			// The mesh is copied only if the prototype has a non-empty mesh, while material and
			// shadow flags are copied regardless.
			if (mf != null && mf.mesh.vertexCount > 0) {
				wakeboard.GetComponent<MeshFilter>().mesh = mf.mesh;
			}
			wakeboard.renderer.material = proto.renderer.sharedMaterial;
			wakeboard.renderer.castShadows = proto.renderer.castShadows;
			wakeboard.renderer.receiveShadows = proto.renderer.receiveShadows;
		}
	}

	void OnGameplayStart_LateOne()
	{
		gameStarted = true;
		if (proto != null) {
			// Replays a prototype that arrived before gameplay started.
			OnBoardPrototypeReady(proto);
		}
	}
}
