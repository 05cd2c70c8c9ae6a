/*
 * Caches the GlowEffect component of glowEffectGO at Start; Update has no per-frame logic.
 */
using UnityEngine;

public class DayNightManager : MonoBehaviour {

	public GameObject glowEffectGO;
	public SilverLining silverLining;

	GlowEffect glowEffect;


	void Start () {
		glowEffect = glowEffectGO.GetComponent<GlowEffect>();
	}
	

	void Update () {
	
	}
}
