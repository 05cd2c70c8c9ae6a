using UnityEngine;

/// <summary>
/// Force render settings to be what we want them to be in our game.
/// </summary>
public class RenderSettingsSetter : MonoBehaviour {
	public Surfer surfer;
	
	bool hasStarted;
	
	/// <summary>
	/// Holds the scene fog captured at gameplay start, restored when a jump ends.
	/// </summary>
	FogMode normalFogMode = FogMode.Linear;
	Color normalFogColor = new Color(0f, 0f, 0f);
	bool normalFogIsOn;
	
	public float jumpFogColorScaler = 0.30f;
	
	public bool allowJumpFogEffect = true;
	bool prev_isJumping;
	bool jumpFogApplied;
	
	void OnEnable() {
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}

	void OnDisable () {
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
	}
	
	void OnGameplayStart () {
		normalFogIsOn = RenderSettings.fog;
		normalFogColor = RenderSettings.fogColor;
		normalFogMode = RenderSettings.fogMode;
		
		hasStarted = true;
	}
	
	void Update () {
		if (!hasStarted) return;
		
		if (allowJumpFogEffect && Game.Instance.skin == Game.Skins.Black) {
			if (surfer.isJumping) {
				// The fog mode and colour switch once per jump, after one second in the air.
				if ( surfer.airSeconds > 1f && !jumpFogApplied ) {
					jumpFogApplied = true;
					RenderSettings.fog = true;
					RenderSettings.fogColor = GlobalColors.HighwayColor * jumpFogColorScaler;
					RenderSettings.fogMode = FogMode.ExponentialSquared;
				}
				// Refreshed every jumping frame so the fog follows changes to the highway colour.
				RenderSettings.fogColor = GlobalColors.HighwayColor * jumpFogColorScaler;
			}
			else {
				// Restores only on the first frame after a jump, leaving the fog alone at other
				// times.
				if (prev_isJumping) {
					jumpFogApplied = false;
					RenderSettings.fog = normalFogIsOn;
					RenderSettings.fogColor = normalFogColor;
					RenderSettings.fogMode = normalFogMode;
				}
			}
			prev_isJumping = surfer.isJumping;
		}
	}
}
