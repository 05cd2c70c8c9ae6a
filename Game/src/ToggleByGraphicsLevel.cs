using UnityEngine;

// added for Trance billboard prefabs

// toggles rendering and/or FlareMaker based on graphics quality setting
public class ToggleByGraphicsLevel : MonoBehaviour
{
	public bool toggleFlare = false;	// x-platform constant brightness "flares" (not lens reflections)
	public MonoBehaviour[] optionalSpecificComponents;

	// disable us if cell's graphics level is less than this:
	public int minGraphicsLevel = 1;		// Unity default: 0=Fastest, 5=Ultra
	public int maxGraphicsLevel = 11;		// MAX 11, because we use 0 to 5 for commands

	void Awake ()
	{
		// Runs in both Awake and Start, and again at gameplay start when the object is active, so
		// quality changes made in between are picked up.
		DoToggles ();
	}
		
	void Start ()
	{
		DoToggles ();
	}

	void OnEnable ()
	{
		Messenger.AddListener ("GameplayStart", OnGameplayStart);
	}

	void OnDisable ()
	{
		Messenger.RemoveListener ("GameplayStart", OnGameplayStart);
	}

	void RecursivelyEnable (bool bEnabled)
	{
		bool bHandledSpecificRules = false;
		
		// Any specific components listed means only those are toggled, and renderers and active
		// state stay untouched.
		for (int i = 0; i < optionalSpecificComponents.Length; i++) {
			bHandledSpecificRules = true;
			optionalSpecificComponents [i].enabled = bEnabled;
		} 
		
		if (bHandledSpecificRules == false) {
			// enable/disable this entire object's visual rendering
			Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>();

			foreach (Renderer renderer in renderers) {
				renderer.enabled = bEnabled;
			}

			// hack: need the below because ThrusterX's MeshRenderer wasn't enough (probably lost child connection when generating its own mesh # dynamically)
			this.gameObject.SetActive (bEnabled);	
		}
		
		if (toggleFlare == true) {
			Behaviour flare = (Behaviour) this.gameObject.GetComponent ("FlareLayer");
		
			if (flare != null) {
				flare.enabled = bEnabled;
			}
		}
	}

	void OnGameplayStart ()
	{
		if (this.gameObject.activeSelf == true) {
			// Once deactivated, the object unregisters itself in OnDisable, so it won't be
			// re-checked.
			DoToggles ();
		}
	}

	void DoToggles ()
	{
		// This only ever disables; an object inside the range is left as it is.
		if (QualitySettings.GetQualityLevel () > maxGraphicsLevel ||
			QualitySettings.GetQualityLevel () < minGraphicsLevel) {
			RecursivelyEnable (false);
		} 
	}
}
