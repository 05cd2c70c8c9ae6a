/*
 * Pause menu built on Menu. TogglePauseMenu reads Time.timeScale to decide whether to open the
 * menu and freeze the game, or to close it and resume. Each button entry pairs a label with the
 * name of a method in this class.
 */
using UnityEngine;

public class PauseScreenManager : Menu {
	public TutorialPopups tutorialPopups;
	public RideStatsRecorder temporaryOnly;
	ButtonItem[] list;

	override public void Start() {
		base.Start();
		ButtonItem[] list = {new ButtonItem("Resume", "onBack"), new ButtonItem("Restart", "Restart"), new ButtonItem("To Title", "ToTitle"), new ButtonItem("Help & Options", "startHelpOptions")};

		drawLayer = 31;
		setContents(list);
		deactivate();
	}

	void ToTitle()
	{
		// Leaves the pause's near-zero time scale behind, or the next scene's timed waits never end.
		Time.timeScale = 1f;
		Application.LoadLevel("TitleScreen");
	}

	void ShowAchievements()
	{
		AchievementManager.Instance.ShowAchievementGuide();
	}

	void Restart()
	{
		// Leaves the pause's near-zero time scale behind, or the next scene's timed waits never end.
		Time.timeScale = 1f;
		Application.LoadLevel("RestartGameplay");
	}

	public void nothing()
	{
	}

	/// <summary>
	/// Freezes by setting a time scale of 1e-9 rather than zero. It also unlocks the cursor, stops
	/// controller vibration, pauses music and puts gamepad focus on contents[0], the Resume entry.
	/// </summary>
	void PauseGame() {
		Screen.lockCursor = false;
		Debug.Log("*Pause* called on PauseScreenManager");
		tutorialPopups.ShowHint(true);
		Game.Instance.KillControllerVibrations();
		Music.Instance.Pause(true);
		Time.timeScale = 1e-9f;
		UIGamepadManager.instance.HoverFocusTo(contents[0]);
		System.GC.Collect();
	}

	public void ResumeGame() {
		Screen.lockCursor = true;
		Debug.Log("*Resume* called on PauseScreenManager");
		tutorialPopups.ShowHint(false);
		Time.timeScale = 1f;
		Music.Instance.Pause(false);
		UIGamepadManager.instance.ClearHoverFocus();
	}

	public void TogglePauseOn() {
		Debug.Log("TogglePauseOn");
		activate();
		PauseGame();
	}

	override public void onBack()
	{
		Debug.Log("onBack");
		deactivate();
		ResumeGame();
	}

	public void TogglePauseMenu()
	{
		Debug.Log("TogglePauseMenu");
		// The scale is 1e-9 while paused and 1 otherwise, so this threshold tells the two states
		// apart.
		if(Time.timeScale < .9)
			onBack();
		else
			TogglePauseOn();
	}

	public void startHelpOptions() {
		startOtherMenu("HelpOptionsMenu", 3);
	}
	
}
