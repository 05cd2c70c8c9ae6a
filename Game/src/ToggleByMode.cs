/*
 * Switches an object's renderers, active state or chosen components on or off when a condition
 * picked by toggleType holds. DoToggles runs from Awake when toggleAtAwake is set, on every
 * GameplayStart message, and on LobbyClose for the LobbyCloseDisable type only. The GameplayStart
 * and LobbyClose listeners exist only while the component is enabled. When its condition is false,
 * a type leaves the object unchanged.
 */
using UnityEngine;

// if toggle type is GameplayStart(Enable,Disable), this script must be Enabled or it w/ have no effect

// toggles rendering and/or FlareMaker based on current game mode, league, or user settings
//   removed from monobehaviors to save perf
public class ToggleByMode : MonoBehaviour
{
	public ToggleType toggleType;
	public bool toggleAtAwake;
	/// <summary>
	/// When false, the GameObject's active state is set directly instead of walking its renderers.
	/// </summary>
	public bool recursive = true; // if false, cull the whole thing.
	/// <summary>
	/// When non-empty, only these components are switched, and the renderer and active-state path
	/// is skipped.
	/// </summary>
	public MonoBehaviour[] optionalSpecificComponents;
	/// <summary>
	/// Awake runs even on a disabled component, so this keeps toggleAtAwake from acting while the
	/// component is switched off.
	/// </summary>
	public bool checkIfSelfEnabled;

	/// <summary>
	/// Set only by OnGameplayStart, so the GameplayStart types do nothing when DoToggles runs from
	/// Awake.
	/// </summary>
	private bool gameplayStarted;

	void Awake ()
	{
		if (toggleAtAwake == true) {
			DoToggles ();
		}
	}
		
	/// <summary>
	/// Each value picks one condition tested in DoToggles. Enable values only switch on and Disable
	/// values only switch off.
	/// </summary>
	public enum ToggleType
	{
		JumpEnable,
		JumpDisable,

		PuzzleEnable,
		PuzzleDisable,

		VisEnable,
		VisDisable,

		NotVisEnable,
		NotVisDisable,

		VisEnableKaleid,
		VisEnableBreaker,

		MouseDisable,

		NotCasualDisable,
		CasualDisable,
		VisOrCasual_Disable,

		ProDisable,
		EliteDisable,
		VisOrElite_Disable,
	
		WhiteSkinDisable,
		BlackSkinDisable,

		NotEliteDisable,
		WhiteSkinOrCasual_Disable,
		BlackSkinOrCasual_Disable,

		RampsDisable,
		NoRampsDisable,

		NoDefaultRailsDisable,
		UsingWaterCubesDisable,

		LobbyCloseDisable,
		GameplayStartEnable,
		GameplayStartDisable,
		NoJumpMarkersDisable,
		
		VisOrCasualOrNoPuzzle_Disable,
		TutorialDisable,
		NotCasualOrMono_Disable
	}

	void OnEnable ()
	{
		// Deactivating the object in RecursivelyEnable runs OnDisable, so a hidden object stops
		// receiving these messages.
		Messenger.AddListener ("GameplayStart", OnGameplayStart);
        Messenger.AddListener("LobbyClose", OnLobbyClose);
	}

	void OnDisable ()
	{
		Messenger.RemoveListener ("GameplayStart", OnGameplayStart);
        Messenger.RemoveListener("LobbyClose", OnLobbyClose);
	}

	void RecursivelyEnable (GameObject go, bool bEnabled)
	{
		bool bHandledSpecificRules = false;

		for (int i = 0; i < optionalSpecificComponents.Length; i++) {
			bHandledSpecificRules = true;
			optionalSpecificComponents [i].enabled = bEnabled;
		} 
		
		if (bHandledSpecificRules == false) {
			if(!recursive) {
				go.active = bEnabled;
				return;
			}

			// enable/disable this entire object's visual rendering
			Renderer[] renderers = go.GetComponentsInChildren<Renderer>();

			foreach (Renderer renderer in renderers) {
				renderer.enabled = bEnabled;
			}

			// hack: meanwhile ThrusterX and lights still exist, so be safe and FORCE deactivation
			go.SetActiveRecursively (bEnabled);
		}
	}

    void OnLobbyClose()
    {
		// Only the LobbyCloseDisable type reacts to this message; the other types wait for Awake
		// or GameplayStart.
		if(toggleType == ToggleType.LobbyCloseDisable) {
			DoToggles();
		}
    }

	void OnGameplayStart ()
	{
		// The flag is set before DoToggles so the GameplayStart types act on this same call.
		gameplayStarted = true;
		DoToggles ();		
	}

	void DoToggles ()
	{
		if(checkIfSelfEnabled && !enabled) {
			return;
		}
	
		switch (toggleType) {
		case ToggleType.JumpEnable:
			if (Game.Instance.mode == Game.Modes.Tricky) {
				RecursivelyEnable (gameObject, true);
			}
			break;

		case ToggleType.JumpDisable:
			if (Game.Instance.mode == Game.Modes.Tricky) {
				RecursivelyEnable (gameObject, false);
			}
			break;


		case ToggleType.PuzzleEnable:
			if (Game.Instance.mode == Game.Modes.Puzzle) {
				RecursivelyEnable (gameObject, true);
			}
			break;

		case ToggleType.PuzzleDisable:
			if (Game.Instance.mode == Game.Modes.Puzzle) {
				RecursivelyEnable (gameObject, false);
			}
			break;


		case ToggleType.VisEnable:
			if (Game.Instance.mode == Game.Modes.Visualizer) {
				RecursivelyEnable (gameObject, true);
			}
			break;

		case ToggleType.VisEnableKaleid:
			if (Game.Instance.mode == Game.Modes.Visualizer && Game.Instance.visMode == Game.VisualizerModes.Kaleid) {
				RecursivelyEnable (gameObject, true);
			}
			break;
			
		case ToggleType.VisEnableBreaker:
			if (Game.Instance.mode == Game.Modes.Visualizer && Game.Instance.visMode == Game.VisualizerModes.Breaker) {
				RecursivelyEnable (gameObject, true);
			}
			break;

		case ToggleType.VisDisable:
			if (Game.Instance.mode == Game.Modes.Visualizer) {
				RecursivelyEnable (gameObject, false);
			}
			break;


		case ToggleType.NotVisEnable:
			if (Game.Instance.mode != Game.Modes.Visualizer) {
				RecursivelyEnable (gameObject, true);
			}
			break;

		case ToggleType.NotVisDisable:
			if (Game.Instance.mode != Game.Modes.Visualizer) {
				RecursivelyEnable (gameObject, false);
			}
			break;


		case ToggleType.MouseDisable:
			if (Game.Instance.GetIsMouseControl() == true) {
				RecursivelyEnable (gameObject, false);
			}
			break;


		// Disables in every league except Casual.
		case ToggleType.NotCasualDisable:
			if (Game.Instance.GetLeague() != Game.Leagues.Casual) {
				RecursivelyEnable (gameObject, false);
			}
			break;
		
		case ToggleType.CasualDisable:
			if (Game.Instance.GetLeague() == Game.Leagues.Casual) {
				RecursivelyEnable (gameObject, false);
			}
			break;

		// Either condition alone is enough to disable.
		case ToggleType.VisOrCasual_Disable:
			if (Game.Instance.GetLeague() == Game.Leagues.Casual || Game.Instance.mode == Game.Modes.Visualizer) {
				RecursivelyEnable (gameObject, false);
			}
			break;

		case ToggleType.ProDisable:
			if (Game.Instance.GetLeague() == Game.Leagues.Pro) {
				RecursivelyEnable (gameObject, false);
			}
			break;

		case ToggleType.EliteDisable:
			if (Game.Instance.GetLeague() == Game.Leagues.Elite) {
				RecursivelyEnable (gameObject, false);
			}
			break;

		case ToggleType.VisOrElite_Disable:
			if (Game.Instance.GetLeague() == Game.Leagues.Elite || Game.Instance.mode == Game.Modes.Visualizer) {
				RecursivelyEnable (gameObject, false);
			}
			break;

		case ToggleType.WhiteSkinDisable:
			if (Game.Instance.skin == Game.Skins.White) {
				Debug.Log ("whitskin disabling");
				RecursivelyEnable (gameObject, false);
			}
			break;
		
		case ToggleType.BlackSkinDisable:
			if (Game.Instance.skin == Game.Skins.Black) {				
				RecursivelyEnable (gameObject, false);
			}
			break;

		case ToggleType.NotEliteDisable:
			if (Game.Instance.GetLeague () != Game.Leagues.Elite) {
				RecursivelyEnable (gameObject, false);
			}
			break;

		case ToggleType.WhiteSkinOrCasual_Disable:
			if (Game.Instance.skin == Game.Skins.White || Game.Instance.GetLeague() == Game.Leagues.Casual) {
				RecursivelyEnable (gameObject, false);
			}
			break;
		
		case ToggleType.BlackSkinOrCasual_Disable:
			if (Game.Instance.skin == Game.Skins.Black || Game.Instance.GetLeague() == Game.Leagues.Casual) {
				RecursivelyEnable (gameObject, false);
			}
			break;

		// RampsDisable and NoRampsDisable are opposites, so of two objects using them exactly one
		// stays shown.
		case ToggleType.RampsDisable:
			if (CharacterManager.Instance.useRamps == true) {
				RecursivelyEnable (gameObject, false);
			}
			break;
		case ToggleType.NoRampsDisable:
			if (CharacterManager.Instance.useRamps == false) {
				RecursivelyEnable (gameObject, false);
			}
			break;

		case ToggleType.NoDefaultRailsDisable:
			if (Game.Instance.hideDefaultRails == true) {
				RecursivelyEnable (gameObject, false);
			}
			break;

		case ToggleType.UsingWaterCubesDisable:
			if (Game.Instance.useCubeWater == true) {
				RecursivelyEnable (gameObject, false);
			}
			break;

        // Disables once the socket reports it is no longer in the lobby.
        case ToggleType.LobbyCloseDisable:
            if (GameSocket.Instance.inLobby == false)
            {
                RecursivelyEnable(gameObject, false);
            }
            break;
		case ToggleType.GameplayStartEnable:
			if(gameplayStarted == true) {
				RecursivelyEnable(gameObject, true);
			}
			break;
		case ToggleType.GameplayStartDisable:
			if(gameplayStarted == true) {
				RecursivelyEnable(gameObject, false);
			}
			break;
		
		case ToggleType.NoJumpMarkersDisable:
			if(CharacterManager.Instance.useJumpMarkers == false) {
				RecursivelyEnable(gameObject, false);
			}
			break;

		case ToggleType.VisOrCasualOrNoPuzzle_Disable:
			if (Game.Instance.GetLeague() == Game.Leagues.Casual || Game.Instance.mode == Game.Modes.Visualizer || CharacterManager.Instance.usePuzzleGrid == false) {
				RecursivelyEnable (gameObject, false);
			}
			break;

		// Stays hidden until basic training is marked done, which is checked each time DoToggles
		// runs.
		case ToggleType.TutorialDisable:
			if (Game.Instance.settings.basicTrainingDone == false) {
				RecursivelyEnable (gameObject, false);
			}
			break;
		// Both comparisons must hold, so only leagues other than Casual and MonoClassic disable.
		case ToggleType.NotCasualOrMono_Disable:
			if(Game.Instance.GetLeague () != Game.Leagues.Casual && Game.Instance.GetLeague() != Game.Leagues.MonoClassic) {
				RecursivelyEnable(gameObject, false);
			}
			break;
		}
	}
}
