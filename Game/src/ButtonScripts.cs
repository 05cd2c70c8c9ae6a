/*
 * Collects public handlers for UI buttons to call. Each one loads a named scene, passes a fixed
 * address to SteamUserFriends.instance.BrowseTo, forwards to the Game, GameSocket, UIGlobals or
 * CharacterManager singletons, or quits. The character-selection handlers set the league and a
 * character index before loading the Unlocks scene, so that state is in place when the next scene
 * starts. theList is the only field, and only AddListItem uses it.
 */
using UnityEngine;

public class ButtonScripts : MonoBehaviour
{
	public UIScrollList theList;

	/// <summary>
	/// The three handlers below differ only in the fixed web address they pass to BrowseTo.
	/// </summary>
	public void OpenHowToMakeSkins()
	{
		SteamUserFriends.instance.BrowseTo("http://www.forum-host.example/forum/index.php/topic,12775.0.html");
	}

	public void OpenHowToMakeMods()
	{
		SteamUserFriends.instance.BrowseTo("http://www.forum-host.example/forum/index.php/topic,12774.0.html");
	}

	public void OpenWorkshop()
	{
		SteamUserFriends.instance.BrowseTo("http://steamcommunity.com/workshop/browse/?appid=YOUR_APP_ID");
	}

	public void ResetTutorial()
	{
		Game.Instance.ResetTutorialFully();
	}

	/// <summary>
	/// Broadcasts TriedToLaunchMultiplayerWithNoFollowers through Messenger instead of launching,
	/// and leaves the reaction to its listeners.
	/// </summary>
	public void LaunchMultiGameplayFromLobby_FailNoFollowers()
	{
		Messenger.Broadcast("TriedToLaunchMultiplayerWithNoFollowers");
	}
	/// <summary>
	/// The flag passed to OnLaunching tells a multiplayer launch (true) from the solo launch below
	/// (false).
	/// </summary>
	public void LaunchMultiGameplayFromLobby()
	{
		GameSocket.Instance.OnLaunching(true);
	}

	public void LaunchSoloGameplayFromLobby()
	{
		GameSocket.Instance.OnLaunching(false);
	}

	public void ToMinimapJumpsScreen()
	{
		// Loads the same gameplay scene as ToGameplay.
		ToGameplay();
	}

	/// <summary>
	/// Unlocks is also the scene that every character handler ends in, through
	/// ToScreenAfterCharacterSelection.
	/// </summary>
	public void ToDesignSelector()
	{
		Application.LoadLevel("Unlocks");
	}

	public void ToGameplay()
	{
		Application.LoadLevel("GameplayTricky");
	}

	public void ToSongSelector()
	{
		Application.LoadLevel("SongAndScoresBrowser_overlay");
	}

	public void ToSongSelectorFromPreSongBrowser()
	{
		// Loads the same scene as ToSongSelector.
		Application.LoadLevel("SongAndScoresBrowser_overlay");
	}

	public void ToPreSongSelector()
	{
		Application.LoadLevel("PreSongBrowser");
	}

	public void ToCharacterSelector()
	{
		Application.LoadLevel("CharacterSelector_Jump");
	}

	public void ToHelpOptions()
	{
		// Delegates, so both handler names reach the HelpOptions scene.
		ToHelpAndOptions();
	}

	public void ToHelpAndOptions()
	{
		Application.LoadLevel("HelpOptions");
	}

	public void FromTitle_Unlocks()
	{
		Application.LoadLevel("Unlocks");
	}

	public void ToController()
	{
		Application.LoadLevel("Controller");
	}

	public void ToHelp()
	{
		Application.LoadLevel("Help");
	}

	public void ToOptions()
	{
		Application.LoadLevel("Options");
	}

	public void ToTitle()
	{
		Application.LoadLevel("TitleScreen");
	}

	public void GreyedButton()
	{
		Debug.Log("Greyed Button Pressed");
	}
	public void Back_OnSongSelector()
	{
		// Goes back without naming a tab, so the choice is left to UIGlobals.
		UIGlobals.Instance.BackOnSongSelector();
	}
	/// <summary>
	/// The ToTab handlers differ only in the tab index they pass, one parameterless handler for
	/// each index from 0 to 16.
	/// </summary>
	public void Back_OnSongSelector_ToTab0()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(0);
	}
	public void Back_OnSongSelector_ToTab1()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(1);
	}
	public void Back_OnSongSelector_ToTab2()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(2);
	}
	public void Back_OnSongSelector_ToTab3()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(3);
	}
	public void Back_OnSongSelector_ToTab4()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(4);
	}
	public void Back_OnSongSelector_ToTab5()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(5);
	}
	public void Back_OnSongSelector_ToTab6()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(6);
	}
	public void Back_OnSongSelector_ToTab7()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(7);
	}
	public void Back_OnSongSelector_ToTab8()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(8);
	}
	public void Back_OnSongSelector_ToTab9()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(9);
	}
	public void Back_OnSongSelector_ToTab10()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(10);
	}
	public void Back_OnSongSelector_ToTab11()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(11);
	}
	public void Back_OnSongSelector_ToTab12()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(12);
	}
	public void Back_OnSongSelector_ToTab13()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(13);
	}
	public void Back_OnSongSelector_ToTab14()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(14);
	}
	public void Back_OnSongSelector_ToTab15()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(15);
	}
	public void Back_OnSongSelector_ToTab16()
	{
		UIGlobals.Instance.BackOnSongSelectorToTab(16);
	}

	public void FireButton1()
	{
		Debug.Log("FIRE BUTTON1");
	}

	public void FireButton2()
	{
		Debug.Log("FIRE BUTTON2");
	}

	public void FireButton3()
	{
		Debug.Log("FIRE BUTTON3");
	}

	/// <summary>
	/// The refresh is left to UIGlobals, and this class does not touch theList here.
	/// </summary>
	public void FireListButton()
	{
		UIGlobals.Instance.UpdateScrollList();
	}

	public void AddListItem()
	{
		// Removes the item at index 2 from the inspector-assigned theList, with true as the second
		// argument.
		theList.RemoveItem(2, true);
	}

	public void FromTitle_Play()
	{
		// Player count and mode are set before the load so the character selector starts with
		// them. Tricky goes to the Jump selector, and Puzzle goes to the Puzzle selector.
		Game.Instance.playerCount = 1;
		Game.Instance.SetMode(Game.Modes.Tricky);
		Application.LoadLevel("CharacterSelector_Jump");
	}

	public void FromTitle_PlayPuzzle()
	{
		Game.Instance.playerCount = 1;
		Game.Instance.SetMode(Game.Modes.Puzzle);
		Application.LoadLevel("CharacterSelector_Puzzle");
	}

	public void FromTitle_Visualizer()
	{
	}

	public void FromTitle_Achievements()
	{
	}

	public void FromTitle_Leaderboards()
	{
		Debug.Log("todo leaderboards");
	}

	public void FromTitle_UnlockFullGame()
	{
		Debug.Log("todo unlockfullgame");
	}

	public void ExitGame()
	{
		Application.Quit();
	}

	public void ReturnToArcade()
	{
		// Quits the application, the same as ExitGame.
		Application.Quit();
	}

	public void FromTitle_Options()
	{
		Application.LoadLevel("Options");
	}


	public void FromTitle_Help()
	{
		Application.LoadLevel("Help");
	}

	public void SelectVisualizer_0()
	{
	}

	public void SelectVisualizer_1()
	{
	}

	public void SelectVisualizer_2()
	{
	}

	public void SelectVisualizer_3()
	{
	}

	/// <summary>
	/// Every character handler ends here, so changing the scene that follows character selection
	/// only means changing this call.
	/// </summary>
	void ToScreenAfterCharacterSelection()
	{
		ToDesignSelector();
	}

	/// <summary>
	/// Handler names read L&lt;league&gt;_C&lt;character&gt;: L0 is Casual, L1 is Pro and L2 is
	/// Elite. The same league goes to SetLeague and SetCharacter.
	/// </summary>
	public void L0_C0_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Casual);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Casual, 0);
		// Only Casual character 0 calls ResetTutorial1State, and only when the first tutorial is
		// already finished.
		if(Game.Instance.settings.finishedTutorial1)
		{
			Game.Instance.ResetTutorial1State();
		}
		ToScreenAfterCharacterSelection();
	}

	public void L0_C1_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Casual);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Casual, 1);
		ToScreenAfterCharacterSelection();
	}

	public void L0_C2_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Casual);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Casual, 2);
		ToScreenAfterCharacterSelection();
	}
	
	/// <summary>
	/// Pro offers characters 0 through 7, and each handler differs only in that index.
	/// </summary>
	public void L1_C0_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Pro);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Pro, 0);
		ToScreenAfterCharacterSelection();
	}

	public void L1_C1_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Pro);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Pro, 1);
		ToScreenAfterCharacterSelection();
	}

	public void L1_C2_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Pro);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Pro, 2);
		ToScreenAfterCharacterSelection();
	}

	public void L1_C3_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Pro);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Pro, 3);
		ToScreenAfterCharacterSelection();
	}

	public void L1_C4_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Pro);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Pro, 4);
		ToScreenAfterCharacterSelection();
	}

	public void L1_C5_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Pro);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Pro, 5);
		ToScreenAfterCharacterSelection();
	}

	public void L1_C6_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Pro);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Pro, 6);
		ToScreenAfterCharacterSelection();
	}

	public void L1_C7_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Pro);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Pro, 7);
		ToScreenAfterCharacterSelection();
	}

	/// <summary>
	/// Elite offers characters 0 through 2.
	/// </summary>
	public void L2_C0_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Elite);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Elite, 0);
		ToScreenAfterCharacterSelection();
	}

	public void L2_C1_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Elite);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Elite, 1);
		ToScreenAfterCharacterSelection();
	}

	public void L2_C2_FromCharSelectJump()
	{
		Game.Instance.SetLeague(Game.Leagues.Elite);
		CharacterManager.Instance.SetCharacter(Game.Leagues.Elite, 2);
		ToScreenAfterCharacterSelection();
	}
}
