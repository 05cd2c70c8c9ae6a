/*
 * Drives the program from its start through the menus by key strings, then reads back scenes,
 * focus reports, settings and manager state. Boot resets the engine, runs the optional setup, then
 * starts on the shared "menu_jobs" folder; fresh clears the saves. Several tests boot twice, so
 * that the second start shows what the first run saved: settings saved explicitly, or a pick kept
 * across Application.Quit followed by one frame. Tiles and Click find list entries by the text of
 * their "name" GUIText.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The menu jobs (settings, character and league, mode, skin, the trial) from the start.
[Collection("Engine")]
public class MenuJobsTests
{
	// A start of the program (setup runs just before it); fresh clears the saves.
	static Player.Runner Boot(string keys, int frames, bool fresh = false, string data = null, Action setup = null)
	{
		Fresh.Reset();
		// Setup runs after Reset and before Start, so a value it sets, such as the trial time, is
		// in place when the program starts.
		setup?.Invoke();
		return Fresh.Start(data, Fresh.Folder("menu_jobs", fresh), keys, frames);
	}

	// The names shown on the tiles of a mode or skin list.
	static GUIText[] Tiles() { return UnityEngine.Object.FindObjectsOfType<GUIText>().Where(g => g.name == "name").ToArray(); }

	// Clicks the list tile of that name as a pointer would.
	static void Click(string tile, int frames = 60)
	{
		// First throws if no tile shows that text. The click goes to the label's parent object,
		// and the frames that follow let any scene change finish.
		UIGamepadManager.instance.ClickOn(Tiles().First(g => g.text == tile).transform.parent.gameObject);
		for (int i = 0; i < frames; i++) Engine.RunFrame();
	}

	[Fact]
	public void SettingsMenuSavesVolumesAndVibrationForTheNextStart()
	{
		// In Options, three lefts on the first row and one left on the next lead to the 0.7 music
		// and 0.9 sfx volumes asserted after the restart, and the last return turns vibration off.
		var r = Boot("wait,down,down,down,down,down,down,return,wait,left,left,left,down,left,down,return,wait,escape,wait", 600, true);
		Assert.Equal(new[] { "TitleScreen", "Options", "TitleScreen" }, Fresh.Scenes(r));
		// Not fresh, so this start reads the settings the first run saved.
		Boot("", 60);
		Assert.Equal(0.7f, Game.Instance.settings.musicVolume, 3);
		Assert.Equal(0.9f, Game.Instance.settings.sfxVolume, 3);
		Assert.False(Game.Instance.settings.vibration);
		Music.Instance.SetVolume(0.5f);
		// The source volume is the requested volume scaled by the saved music setting: 0.5 × 0.7 =
		// 0.35.
		Assert.Equal(0.35f, Music.Instance.GetComponent<AudioSource>().volume, 3);
	}

	[Fact]
	public void LeagueAndCharacterButtonsSetTheRulesAndProWaitsForItsUnlock()
	{
		// Pressing the locked Pro entry only logs "Greyed Button Pressed". The run ends with the
		// Casual league and the Newbie2 character, with traffic on and the puzzle grid off.
		var r = Boot("wait,down,return,wait,down,down,down,down,down,down,return,wait,up,up,up,up,return,wait", 400, true);
		Assert.Contains("Greyed Button Pressed", Engine.Log);
		Assert.Equal(new[] { "TitleScreen", "CharacterSelector_Puzzle", "Unlocks" }, Fresh.Scenes(r));
		Assert.Equal(Game.Leagues.Casual, Game.Instance.GetLeague());
		Assert.Equal(CharacterManager.CHARACTER.Newbie2, CharacterManager.Instance.GetCharacter());
		Assert.True(CharacterManager.Instance.useTraffic && !CharacterManager.Instance.usePuzzleGrid);
		// With Pro unlocked and saved, the same keys on the next start select the Pro league,
		// Wakeboarder3, and its 1.5 trick and 0.5 collection multipliers.
		Game.Instance.settings.unlockedPro = true;
		Game.Instance.settings.save();
		for (int i = 0; i < 300; i++) Engine.RunFrame();
		r = Boot("wait,down,return,wait,down,down,down,down,down,down,return,wait", 300);
		Assert.Equal(new[] { "TitleScreen", "CharacterSelector_Puzzle", "Unlocks" }, Fresh.Scenes(r));
		Assert.Equal(Game.Leagues.Pro, Game.Instance.GetLeague());
		Assert.Equal(CharacterManager.CHARACTER.Wakeboarder3, CharacterManager.Instance.GetCharacter());
		Assert.Equal(1.5f, CharacterManager.Instance.launchTrickMultiplier);
		Assert.Equal(0.5f, CharacterManager.Instance.matchCollectionPointsMultiplier);
	}

	[Fact]
	public void MainMenuPuzzleRowLeadsThroughTheCharacterSelectorColumnsToTheSongSelector()
	{
		Fresh.Reset();
		// The fifth argument starts at MainMenu instead of the title. The saves are not cleared
		// here.
		var r = Fresh.Start(null, Fresh.Folder("menu_jobs"), "wait,down,return,wait,up,return,wait,return,wait,return,wait", 300, "MainMenu");
		Assert.Equal(new[] { "MainMenu", "CharacterSelector", "SongSelector" }, Fresh.Scenes(r));
		Assert.Equal(Game.Modes.Puzzle, Game.Instance.mode);
		Assert.Equal(Game.Leagues.Pro, Game.Instance.GetLeague());
	}

	[Fact]
	public void ModeScreenListsTheShippedModsLocksByTrainingAndRemembersThePick()
	{
		var r = Boot("wait,return,wait", 120, true);
		Assert.Equal(new[] { "TitleScreen", "CharacterSelector_Jump" }, Fresh.Scenes(r));
		// Sorted, so the order of the tiles on screen does not matter.
		Assert.Equal(new[] { "wakeboard", "wakeboard grid" }, Tiles().Select(g => g.text).OrderBy(n => n));
		// On a fresh save this tile is locked, so the scene stays put and the selected mode is
		// still "wakeboard".
		Click("wakeboard grid");
		Assert.Equal("CharacterSelector_Jump", Application.loadedLevelName);
		// Clicking the locked tile must not broadcast Punch with no receiver.
		Assert.DoesNotContain("Error: BroadcastMessage Punch has no receiver!", Engine.Log);
		Assert.Equal("wakeboard", ModeSelect.selectedModeScript.dir.Name);
		Game.Instance.settings.trainingLevel = 50;
		Game.Instance.settings.save();
		for (int i = 0; i < 300; i++) Engine.RunFrame();
		// With trainingLevel saved at 50 the grid mode is open: tab moves the focus onto it and
		// return reaches Unlocks.
		r = Boot("wait,return,wait,tab,return,wait", 200);
		Assert.Contains("focus: wakeboard grid", r.report);
		Assert.Equal("Unlocks", Application.loadedLevelName);
		// The file name is appended directly, so GetFullModPath returns a folder path that ends in
		// a separator.
		var lua = File.ReadAllText(ModeSelect.GetFullModPath("wakeboard grid") + "wakeboard grid.lua");
		Assert.Equal(lua, ModeSelect.liveCode);
		// The quit and one frame come before the next boot, which must restore both the picked
		// mode and its live code.
		Application.Quit();
		Engine.RunFrame();
		Boot("", 30);
		Assert.Equal("wakeboard grid", ModeSelect.selectedModeScript.dir.Name);
		Assert.Equal(lua, ModeSelect.liveCode);
	}

	[Fact]
	public void SkinScreenListsTheSkinsAndRemembersTheChoice()
	{
		// The program's folders with a second skin beside the shipped one, picked by keys.
		var root = Fresh.Folder("menu_skins", true, true);
		Directory.CreateDirectory(root + "/skins/plain");
		File.WriteAllText(root + "/skins/plain/plain.lua", "print('plain')");
		var r = Boot("wait,down,down,return,wait,tab,return,wait", 300, true, root + "/Data");
		Assert.Equal(new[] { "TitleScreen", "Unlocks", "SongAndScoresBrowser_overlay" }, Fresh.Scenes(r));
		Assert.Contains("focus: plain", r.report);
		Assert.Equal("mod:wakeboard / skin:plain", NavFrame.instance.bottomBarModeText.GetComponent<GUIText>().text);
		Application.Quit();
		Engine.RunFrame();
		Boot("", 30, false, root + "/Data");
		// The saved skin path is relative to the program's root, not absolute.
		Assert.Equal("/skins/plain", RingDesignManager.selectedSkinRelativePath);
	}

	[Fact]
	public void TrialChecksRunPastTheTrialTimeAndTheTitleKeepsItsFullLayout()
	{
		// Past the trial time (1 s here) the trial checks still find a full game.
		var r = Boot("wait,down,down,down,down,down,return,wait,escape,wait,down,down,down,down,down,down,down,down,down,wait", 500, true, null, () => TrialManager.Instance.trialTime = 1f);
		Assert.False(TrialManager.Instance.isTrial);
		Assert.Equal(new[] { "TitleScreen", "Help", "TitleScreen" }, Fresh.Scenes(r));
		// More than 5 s of real time has passed, well past the 1 s trial time that setup set.
		Assert.True(Time.realtimeSinceStartup > 5f);
		// Substring(7) removes the seven characters of "focus: ".
		var focus = r.report.Where(l => l.StartsWith("focus: ")).Select(l => l.Substring(7)).ToArray();
		// The last four focus reports show that moving down past Exit wraps back to Play, never
		// stopping on the unlock button.
		Assert.Equal(new[] { "Options", "Controller", "Exit", "Play" }, focus.Skip(focus.Length - 4));
		Assert.DoesNotContain("Unlock Full Game", focus);
		// Single throws unless exactly one button has this label, so the button exists but is
		// disabled.
		var unlock = UnityEngine.Object.FindObjectsOfType<UIButton>().Single(b => Player.Runner.Label(b) == "Unlock Full Game");
		Assert.False(unlock.enabled);
	}
}
