/*
 * Switches the main menu to its full layout. It hides the trial-only object by disabling its
 * scripts and renderers, moves another object into its place, and links gamepad navigation
 * straight past it. Start applies this when TrialManager reports no trial. The
 * UpgradedToFullVersion message applies it later, but only while this component is enabled,
 * because the listener is added in OnEnable and removed in OnDisable.
 */
using UnityEngine;

public class ChangeMainMenuToTrial : MonoBehaviour {

	public GameObject disableOnTrial;
	public GameObject moveToDisabledObjectPosition;
	public UIGamepadCompass connectItemsTop;
	public UIGamepadCompass connectItemsBottom;
	Transform origTransform;
	// Use this for initialization
	void Start () {
		if (!TrialManager.Instance.isTrial)
		{
			SetFullState(true);
		}
	}
	
	void SetFullState(bool bFull)
	{
		if (bFull)
		{
			// Disabling components instead of deactivating the object keeps it in the hierarchy
			// while hiding it and stopping its scripts.
			RecursivelyEnableComponents(disableOnTrial, false);

			origTransform = moveToDisabledObjectPosition.transform;
			moveToDisabledObjectPosition.transform.localPosition = disableOnTrial.transform.localPosition;

			// Linking top and bottom to each other makes up/down navigation skip the hidden item.
			connectItemsTop.nextDown = connectItemsBottom;
			connectItemsBottom.nextUp = connectItemsTop;
		}
		else
		{
			RecursivelyEnableComponents(disableOnTrial, true);

			moveToDisabledObjectPosition.transform.localPosition = origTransform.localPosition;

			// Puts the restored item back between top and bottom in both directions.
			UIGamepadCompass tmp = disableOnTrial.gameObject.GetComponent<UIGamepadCompass>();
			tmp.nextUp = connectItemsTop;
			tmp.nextDown = connectItemsBottom;
			connectItemsTop.nextDown = tmp;
			connectItemsBottom.nextUp = tmp;

		}
	}

	void RecursivelyEnableComponents(GameObject go, bool shouldEnable)
	{
		// Covers the object's own components and those of its active children, but only
		// MonoBehaviours and Renderers are toggled.
		Component[] comps = go.GetComponentsInChildren<Component>();
		foreach (var comp in comps)
		{
			if (comp is MonoBehaviour)
			{
				((MonoBehaviour)comp).enabled = shouldEnable;
			}
			if (comp is Renderer)
			{
				((Renderer)comp).enabled = shouldEnable;
			}
		}
	}

	void OnUpgradedToFullVersion()
	{
		SetFullState(true);
	}

	void OnEnable()
	{
		Messenger.AddListener("UpgradedToFullVersion", OnUpgradedToFullVersion);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("UpgradedToFullVersion", OnUpgradedToFullVersion);
	}
}
