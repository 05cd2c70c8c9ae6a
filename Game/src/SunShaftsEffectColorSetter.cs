/*
 * Keeps a SunShafts effect tinted to the current highway color by copying
 * GlobalColors.HighwayColor every frame. At gameplay start it takes the effect from its own object
 * if none was assigned.
 */
using UnityEngine;

public class SunShaftsEffectColorSetter : MonoBehaviour 
{
	public SunShafts sunShafts;
	
	void OnEnable()
	{
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		Messenger.AddListener("GameplayEnd", OnGameplayEnd);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		Messenger.RemoveListener("GameplayEnd", OnGameplayEnd);
	}
	
	void OnGameplayStart()
	{
		if ( sunShafts == null ) {
			sunShafts = gameObject.GetComponent<SunShafts>();
		}
	}
	
	void OnGameplayEnd()
	{
		// Stops the per-frame copy. OnDisable then removes both listeners as well, so
		// GameplayStart no longer reaches this component until it is enabled again.
		enabled = false;
	}
	
	void Update()
	{
		sunShafts.sunColor = GlobalColors.HighwayColor;
	}
}
