using UnityEngine;
using Xunit;

// The start's jobs, through the start's own scene builders and frame driver.
[Collection("Engine")]
public class StartTests
{
	static Player.Runner Boot(string keys, int frames, bool fresh = false)
	{
		Fresh.Reset();
		return Fresh.Start(null, Fresh.Folder("start", fresh), keys, frames);
	}

	[Fact]
	public void StartUpMakesTheServicesAndReadsSavedSettingsBack()
	{
		var r = Boot("", 150, true);
		Assert.Contains("scene: TitleScreen", r.report);
		Assert.Contains("focus: Play", r.report);
		Assert.True(StorageManager.instance && LeaderboardContents.instance && GameSocket.Instance && Loader.instance && LuaMods.instance && ObjReader.instance && NavFrame.instance && AudioPlayer_CrossScene.instance);
		// A save that fails (its folder is gone) holds up none of the saves queued after it.
		StorageManager.instance.save(StorageManager.Content.User, "gone/settings.bin", new byte[1]);
		Game.Instance.settings.musicVolume = 0.25f;
		Game.Instance.settings.save();
		for (int i = 0; i < 400; i++) Engine.RunFrame();
		Boot("", 150);
		Assert.Equal(0.25f, Game.Instance.settings.musicVolume);
	}

	[Fact]
	public void KeysWalkFromTheTitleToTheSongBrowserAndHelpGoesBack()
	{
		var r = Boot("wait,return,wait,return,wait,return,wait", 300, true);
		Assert.Equal(new[] { "TitleScreen", "CharacterSelector_Jump", "Unlocks", "SongAndScoresBrowser_overlay" }, Fresh.Scenes(r));
		r = Boot("wait,down,down,down,down,return,wait,escape,wait", 300);
		Assert.Equal(new[] { "TitleScreen", "HelpOptions", "TitleScreen" }, Fresh.Scenes(r));
	}
}
