/*
 * Builds a set of screen objects from a list of transforms. Each viewport definition destroys the
 * screens made last time, then instantiates one prefab per entry under this object with its
 * position, rotation and scale. At gameplay start the game's stored transforms are replayed, but
 * only when game cameras render to texture.
 */
using UnityEngine;
using System.Collections.Generic;
using static LuaMods;

public class VisualizerScreens : MonoBehaviour {

	public GameObject screenPrefab;
	private List<GameObject> screens;

	void OnEnable () {
		Messenger<List<NOTATRANSFORM>>.AddListener("DefineVisualizerViewports", OnDefineVisualizerViewports);
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}

	void OnDisable () {
		Messenger<List<NOTATRANSFORM>>.RemoveListener("DefineVisualizerViewports", OnDefineVisualizerViewports);
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}

	void OnGameplayStart () {
		if (Game.Instance.visualizerTransforms != null && Game.Instance.renderGameCamerasToTexture) {
			OnDefineVisualizerViewports(Game.Instance.visualizerTransforms);
		}
	}

	void OnDefineVisualizerViewports (List<NOTATRANSFORM> tables) {
		// remove, recreate
		if (screens != null) {
			foreach (GameObject go in screens) {
				Destroy(go);
			}
		}
		screens = new List<GameObject>();
		
		foreach (NOTATRANSFORM nota in tables) {
			// create
			GameObject st_go = Instantiate(screenPrefab) as GameObject;
			// Parenting first makes the pose below relative to this object; an empty list leaves
			// no screens.
			st_go.transform.parent = transform;

			// setup
			st_go.transform.localPosition = nota.pos;
			st_go.transform.localRotation = nota.rot;
			st_go.transform.localScale = nota.scale;
			screens.Add(st_go);
		}
	}
}
