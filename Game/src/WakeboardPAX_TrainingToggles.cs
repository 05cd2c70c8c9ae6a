/*
 * Only in the mode whose directory name, lowercased, is "wakeboard pax", this waits for gameplay
 * to start. It then shows jump hints and hides the puzzle display and traffic; in any other mode
 * it deactivates its own object. After that, key 6 toggles jump hints and key 7 toggles the puzzle
 * display and traffic together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WakeboardPAX_TrainingToggles : MonoBehaviour {
	
	public TrafficManager trafficManager;
	public Chainspans chainspans;
	public TrickHUD_Manager trickHUD;
	public GameObject multiplierDisplay;
	public GameObject multiplierDisplayTrack;
	public PuzzleRenderer puzzleRenderer;
	public GameObject jumpHintsMarker;
	
	[HideInInspector] public bool showingTrafficAndGrid = false;
	[HideInInspector] public bool showingJumpHints = true;

	void ShowTraffic(bool show) {
		// Hiding traffic also sets ignoreCollisions, so one flag drives both visibility and
		// collisions.
		trafficManager.hideBlocks = !show;
		trafficManager.ignoreCollisions = !show;
		chainspans.hide = !show;
	}
	
	void ShowPuzzle(bool show) {
		trickHUD.ShowMultiplier(show);
		multiplierDisplay.renderer.enabled = show;
		multiplierDisplayTrack.SetActive(show);
		puzzleRenderer.Show(show);
	}
	
	void ShowJumpHints(bool show) {
		CharacterManager.Instance.useJumpMarkers = show;
		jumpHintsMarker.SetActive(show);
	}
	
	IEnumerator Start () {
		bool keepGoing = true;
		if(ModeSelect.selectedModeScript.dir.Name.ToLower() != "wakeboard pax") {
			keepGoing = false;
			gameObject.SetActive(false);
		}
		if(keepGoing) {
			// Checks once per frame, at the end of the frame, until gameplayStarted becomes true.
			while(!Game.Instance.gameplayStarted) {
				yield return new WaitForEndOfFrame();
			}
			showingJumpHints = true;
			ShowJumpHints(showingJumpHints);
			
			showingTrafficAndGrid = false;
			ShowPuzzle(showingTrafficAndGrid);
			ShowTraffic(showingTrafficAndGrid);
		}
	}
	
	void Update () {
		if(Input.GetKeyDown(KeyCode.Alpha6)) {
			showingJumpHints = !showingJumpHints;
			ShowJumpHints(showingJumpHints);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha7)) {
			// One flag drives both ShowPuzzle and ShowTraffic, so the two stay in step.
			showingTrafficAndGrid = !showingTrafficAndGrid;
			ShowPuzzle(showingTrafficAndGrid);
			ShowTraffic(showingTrafficAndGrid);
		}
	}
}
