/*
 * Recolors this object's light from the global highway color each frame during gameplay, either as
 * is or inverted. The component disables itself at Awake and is enabled only while gameplay runs,
 * so Update does not run outside gameplay.
 */
using UnityEngine;

public class LightColorSetter : MonoBehaviour {
    public enum LIGHTCOLORMODE {
        HIGHWAYCOLOR,
        HIGHWAYCOLORINVERTED
    }

    public LIGHTCOLORMODE colorMode = LIGHTCOLORMODE.HIGHWAYCOLOR;

	void Awake() {
		enabled = false;
		// Listeners are added in Awake and removed in OnDestroy, so they stay registered while the
		// component is disabled.
		Messenger.AddListener(GameMsg.GameplayStart, OnGameplayStart);
		Messenger.AddListener(GameMsg.GameplayEnd, OnGameplayEnd);
	}

	void OnDestroy() {
        Messenger.RemoveListener(GameMsg.GameplayStart, OnGameplayStart);
        Messenger.RemoveListener(GameMsg.GameplayEnd, OnGameplayEnd);
    }

	void OnGameplayStart() {
		// Stays disabled when the object has no Light.
		if (light != null) {
			enabled = true;
		} else {
			Debug.LogError("LightColorSetter: failed to get needed references");
		}
	}

	void OnGameplayEnd() {
		enabled = false;
	}

	void Update() {
		if (colorMode == LIGHTCOLORMODE.HIGHWAYCOLOR) {
			// Assigned every frame so the light follows changes to the global color.
			light.color = GlobalColors.HighwayColor;
		} else {
			light.color = GlobalColors.HighwayColorInverse;
		}
	}
}
