/*
 * After the GameplayStart message, scales the object each frame between its starting scale and
 * maxIncrease times that, by the current ring's intensity.
 */
using UnityEngine;


public class Intensity_Scale : MonoBehaviour {

			[HideInInspector] public Vector3 scaleOrig;
			[HideInInspector] public Vector3 scaleTo;
			public float maxIncrease = 2;
			bool gameStarted = false;

	// Use this for initialization
	void Start () {
		scaleOrig = transform.localScale;
		scaleTo = scaleOrig * maxIncrease;
	}
	
	void OnEnable () {
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}

    void OnDisable() {
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}
    void OnGameplayStart() {
        gameStarted = true;
	}

	void Update () {
		if (gameStarted) {
            float intensity = Highway.Instance.rings[SongSync.Playhead.iCurrentRing].intensity;
			// Vector3.Lerp clamps its factor to 0–1; intensity 0.5 with maxIncrease 2 gives 1.5
			// times the original scale.
			transform.localScale = Vector3.Lerp(scaleOrig, scaleTo, intensity);
		}
	}
}
