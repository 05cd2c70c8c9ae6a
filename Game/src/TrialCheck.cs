/*
 * At Start, changes a button according to one chosen condition: trial state, songs started this
 * session, or unlock flags. Greying keeps the button clickable, but its handler name becomes
 * "GreyedButton" and its sound and overlay change. The originals are stored here so that ungreying
 * can put them back. The Disable actions switch off scripts and renderers instead. While enabled,
 * the component listens for "UpgradedToFullVersion" to undo trial-only changes.
 */
using UnityEngine;

public class TrialCheck : MonoBehaviour
{

	public enum TRIALACTIONS { 
		NONE,
		Grey_If_Trial,
		Disable_If_Trial,
		Disable_If_Full,
		Grey_If_FirstSong,
		Grey_If_NotPuzzleUnlocked,
		Grey_IF_TRAINING,
		GreyIfNot_UnlockedBlocks,
		GreyIfNot_UnlockedAllTricks,
		GreyIfNot_UnlockedPro,
		GreyIfNot_UnlockedElite,
		GreyAlways
		};
	
	public TRIALACTIONS action;
	public GameObject greyOverlay;
	public AudioSource greySoundOnClick;
		
	private string ungreyedMethodToInvoke;
	private AudioSource ungreyedSoundOnClick;
	
	void Start () {
		// Nothing has been saved yet at this point, so this call only hides the overlay.
		GreyMainButton(false);
		
		switch (action)
		{
			case TRIALACTIONS.NONE:
				// Disabling the component here also runs OnDisable, which removes the upgrade
				// listener.
				enabled = false;
				break;
			
			case TRIALACTIONS.Disable_If_Trial:
				if (TrialManager.Instance.isTrial)
				{
					EnableSiblingComponents( false );
				}
				break;
				
			case TRIALACTIONS.Disable_If_Full:
				if (!TrialManager.Instance.isTrial)
				{
					EnableSiblingComponents( false );	
				}
				break;
				
			case TRIALACTIONS.Grey_If_Trial:
				if (TrialManager.Instance.isTrial)
				{
					GreyMainButton(true);
				}
				break;
				
			case TRIALACTIONS.Grey_If_FirstSong:
				// The button stays grey until at least one song has been started this session.
				if (Game.Instance.songsStartedThisSession < 1)
				{
					GreyMainButton(true);
				}
				break;
				
		
	
			case TRIALACTIONS.Grey_If_NotPuzzleUnlocked:
				if (!Game.Instance.settings.unlockedElite)
				{
					GreyMainButton(true);
				}
				break;
				
			case TRIALACTIONS.Grey_IF_TRAINING:
				if (!Game.Instance.settings.basicTrainingDone)
				{
					GreyMainButton(true);
				}
				break;
				
			case TRIALACTIONS.GreyIfNot_UnlockedBlocks:
				break;
				
			case TRIALACTIONS.GreyIfNot_UnlockedAllTricks:
				if (!Game.Instance.settings.unlockedAllTricks)
				{
					GreyMainButton(true);
				}
				break;
				
			case TRIALACTIONS.GreyIfNot_UnlockedPro:
				if (!Game.Instance.settings.unlockedPro)
				{
					GreyMainButton(true);
				}
				else
				{
					GreyMainButton(false);
				}
				break;
				
			case TRIALACTIONS.GreyIfNot_UnlockedElite:
				if (!Game.Instance.settings.unlockedElite)
				{
					GreyMainButton(true);
				}
				break;
				
			case TRIALACTIONS.GreyAlways:
				GreyMainButton(true);
				break;
		}
	}
	
	void GreyMainButton( bool shouldGrey )
	{
		UIButton button = gameObject.GetComponent<UIButton>();
		if (button != null)
		{
			if (shouldGrey)
			{
				// The saved name lets the else branch restore the real handler.
				ungreyedMethodToInvoke = button.methodToInvoke;		//save the old methodToInvoke
				
				button.methodToInvoke = "GreyedButton";

				if (greyOverlay)
				{
					greyOverlay.active = true;
				}
				
				// The original sound is saved even when no grey sound is set; in that case the
				// button keeps its own sound.
				ungreyedSoundOnClick = button.soundOnClick;
				if (greySoundOnClick)
				{
					button.soundOnClick = greySoundOnClick;
				}

			}
			else
			{
				// A saved name is restored only if it is non-empty, so ungreying a button that was
				// never greyed leaves its handler unchanged.
				if (ungreyedMethodToInvoke != null && ungreyedMethodToInvoke.Length > 0)
				{
					button.methodToInvoke = ungreyedMethodToInvoke;		//restore old method to invoke
				}
				
				if (ungreyedSoundOnClick)
				{
					button.soundOnClick = ungreyedSoundOnClick;
				}
				
				if (greyOverlay)
				{
					greyOverlay.active = false;
				}
			}
		}
	}
	
	void OnUpgradedToFullVersion()
	{
		// Only the three trial actions respond to the upgrade. Greying based on unlocks or song
		// count stays as Start set it.
		switch (action)
		{
			case TRIALACTIONS.Disable_If_Trial:
				if (!TrialManager.Instance.isTrial)
				{
					EnableSiblingComponents( true );
				}
				break;
				
			case TRIALACTIONS.Disable_If_Full:
				if (!TrialManager.Instance.isTrial)
				{
					EnableSiblingComponents( false );	
				}
				break;
				
			case TRIALACTIONS.Grey_If_Trial:
				if (!TrialManager.Instance.isTrial)
				{
					GreyMainButton(false);
				}
				break;
		}
	}
	
	void EnableSiblingComponents(bool shouldEnable)
	{
		// Every TrialCheck is skipped so that it stays enabled and keeps listening. All other
		// scripts and renderers on this object and its children are switched.
		Component[] components = gameObject.GetComponentsInChildren<Component>();
		foreach (Component component in components)
		{
			if (component is TrialCheck)
			{
				continue;
			}
			else if (component is MonoBehaviour)
			{
				((MonoBehaviour)component).enabled = shouldEnable;
			}
			else if (component is Renderer)
			{
				((Renderer)component).enabled = shouldEnable;
			}
		}	
	}
	
	void OnEnable()
	{
		// Adding the listener in OnEnable and removing it in OnDisable keeps subscriptions
		// balanced over repeated enable cycles.
		Messenger.AddListener("UpgradedToFullVersion", OnUpgradedToFullVersion );
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("UpgradedToFullVersion", OnUpgradedToFullVersion );
	}
}
