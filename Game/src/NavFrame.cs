/*
 * Persistent navigation frame that survives scene loads and shows the current mode, skin and song.
 * It updates its texts from "ModeChanged", "SkinChanged" and "SongChanged" messages, and on Start
 * it restores the previous mode and skin from PlayerPrefs. Scene-change methods reset time scale
 * and cursor lock before loading. Each frame it eases the left panel and bottom bar toward shown
 * or hidden positions, depending on the current scene and pause state.
 */
using UnityEngine;

public class NavFrame : MonoBehaviour
{	
	public GameObject leftPanel;
	public GameObject bottomPanel;
	public float leftPanelSlideSpeed = 1f;
	
	public GUITextCoach[] topTabs;
	public GUITextCoach[] subTexts;
	public GUITextCoach bottomBarModeText;
	
	public GameObject progressSpinner;
	
	/// <summary>
	/// Only the first frame to start becomes instance; any later copy still stays loaded and keeps
	/// listening.
	/// </summary>
	public static NavFrame instance = null;
	
	/// <summary>
	/// Listeners are registered here, before Start, so the "ModeChanged" broadcast caused by
	/// LoadDefaults already reaches OnModeChanged.
	/// </summary>
	void OnEnable()
	{
		Messenger.AddListener("SkinChanged", OnSkinChanged);
		Messenger.AddListener("ModeChanged", OnModeChanged);
		Messenger<Song>.AddListener("SongChanged", OnSongChanged);
		Messenger<bool>.AddListener("ShowBusyAnimation", OnShowBusyAnimation);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("SkinChanged", OnSkinChanged);
		Messenger.RemoveListener("ModeChanged", OnModeChanged);
		Messenger<Song>.RemoveListener("SongChanged", OnSongChanged);
		Messenger<bool>.RemoveListener("ShowBusyAnimation", OnShowBusyAnimation);
	}
	
	void Start()
	{
		Object.DontDestroyOnLoad(this.gameObject);
		
		if (instance == null)
		{
			instance = this;
		}
		
		LoadDefaults();
	}
	
	void OnShowBusyAnimation(bool show)
	{
		progressSpinner.SetActive(show);
	}
	
	void LoadDefaults()
	{
		string prevModePath = PlayerPrefs.GetString("Audiosurf2PreviousMode");
		string prevSkins = PlayerPrefs.GetString("Audiosurf2PreviousSkin");
		// Both saved values must be present; otherwise the neon skin and the wakeboard mode are
		// loaded instead.
		if (!string.IsNullOrEmpty(prevModePath) && !string.IsNullOrEmpty(prevSkins))
		{
			if (!string.IsNullOrEmpty(prevSkins)) RingDesignManager.SetSkinPath(prevSkins);
			if (!string.IsNullOrEmpty(prevModePath)) ModeSelect.SetModeScript(prevModePath);
		}
		else //Load before intro happens
		{
			RingDesignManager.SetSkinPath("/skins/neon");
			ModeSelect.SetModeScript("wakeboard");
		}
	}
	
	void OnModeChanged()
	{
		// subTexts needs at least four entries: mode, skin, artist and song name.
		subTexts[0].SetText(ModeSelect.selectedModeScript.dir.Name);
		
		string bottomModeText = "mod:" + ModeSelect.selectedModeScript.dir.Name;
		if (!string.IsNullOrEmpty(RingDesignManager.selectedSkinFriendlyName))
		{
			bottomModeText += " / skin:" + RingDesignManager.selectedSkinFriendlyName;
		}
		bottomBarModeText.SetText(bottomModeText);
	}
	
	void OnSkinChanged()
	{
		// The bottom bar is only rewritten once a mode is known; before that, only the skin
		// subtext changes.
		if (ModeSelect.selectedModeScript.dir != null && !string.IsNullOrEmpty(ModeSelect.selectedModeScript.dir.Name))
		{
			bottomBarModeText.SetText("mod:" + ModeSelect.selectedModeScript.dir.Name + " / skin:" + RingDesignManager.selectedSkinFriendlyName);
		}
		subTexts[1].SetText(RingDesignManager.selectedSkinFriendlyName);
	}
	
	void OnSongChanged(Song theSong)
	{
		subTexts[2].SetText(theSong.artist.Name + ":");
		subTexts[3].SetText(theSong.Name);
	}
	
	public void GoToScene_Home()
	{
		ChangeScene("TitleScreen");
	}
	
	public void GoToScene_ModeBrowser()
	{
		ChangeScene("CharacterSelector_Jump");
	}
	
	public void GoToScene_SkinBrowser()
	{
		ChangeScene("Unlocks");
	}
	
	public void GoToScene_SongBrowser()
	{
		ChangeScene("SongAndScoresBrowser_overlay");
	}
	
	public void GoToScene_PreGameplay()
	{
		ChangeScene("PreGameplay");
	}
	
	public void GoToScene_Gameplay()
	{
		Messenger.Broadcast("AboutToLoadGameplayScene");
		ChangeScene("GameplayTricky");
	}

	void ChangeScene(string sceneName)
	{
		LuaMods.BlockLuaEventsWhileShuttingDownScene();
		// Restores normal time and frees the cursor, since gameplay can leave time slowed or the
		// cursor locked.
		Time.timeScale = 1;
		Screen.lockCursor = false;
		Application.LoadLevel(sceneName);
	}
	
	float prevRealtime;
	
	void Update()
	{
		// Uses real time so the panels still slide when Time.timeScale is 0 during a pause.
		float dTime = Time.realtimeSinceStartup - prevRealtime;
		prevRealtime = Time.realtimeSinceStartup;
		
		bool isPanelVisible = true;
		bool isBottomBarVisible = true;
		
		//check for inactive gameplay
		if (TutorialPopups.isTutorialPaused)
		{
			isPanelVisible = false;
			isBottomBarVisible = false;
		}
		if (Application.loadedLevelName == "RestartGameplay")
		{
			isPanelVisible = false;
			isBottomBarVisible = false;
		}
		if (Application.loadedLevelName == "GameplayTricky")
		{
			isPanelVisible = false;
			
			// In gameplay the side panel shows only while time is slowed below half, outside the
			// lobby and outside a tutorial pause.
			if (Time.timeScale < 0.5f && !LobbyUI.inLobby && !TutorialPopups.isTutorialPaused)
			{
				isPanelVisible = true;
			}
			if (LobbyUI.inLobby)
			{
				isBottomBarVisible = false;
			}
		}
		
		
		
		var pos = leftPanel.transform.localPosition;
		float desiredValue = (isPanelVisible ? 0 : -100);
		// Moves a fraction of the remaining distance each frame; with speed 1 and 0.1 s elapsed, a
		// panel at -100 heading to 0 moves to -90.
		pos.x += leftPanelSlideSpeed * dTime * (desiredValue - pos.x);
		leftPanel.transform.localPosition = pos;
		
		var posB = bottomPanel.transform.localPosition;
		float desiredValueB = (isBottomBarVisible ? 0 : -15);
		posB.y += leftPanelSlideSpeed * dTime * (desiredValueB - posB.y);
		bottomPanel.transform.localPosition = posB;
	}
}
