// The start's scene registry: a builder for each scene name the scripts load.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		public static void RegisterAll()
		{
			// Prefabs are registered in this same call, before any scene is registered, so the
			// Prefab lookups made by builders such as SocketTest have entries by the time a scene
			// is built.
			Prefabs.RegisterAll();
			Engine.RegisterScene("Intro", Intro);
			Engine.RegisterScene("TitleScreen", TitleScreen);
			Engine.RegisterScene("CharacterSelector_Jump", ModeBrowser);
			Engine.RegisterScene("CharacterSelector_Puzzle", CharacterButtons);
			Engine.RegisterScene("CharacterSelector", CharacterSelector);
			Engine.RegisterScene("Unlocks", SkinBrowser);
			// Both this overlay name and SongSelector use the same SongBrowser builder, so the two
			// scenes come out alike.
			Engine.RegisterScene("SongAndScoresBrowser_overlay", SongBrowser);
			Engine.RegisterScene("SongSelector", SongBrowser);
			Engine.RegisterScene("PreSongBrowser", PreSongBrowser);
			Engine.RegisterScene("PreGameplay", PreGameplay);
			Engine.RegisterScene("GameplayTricky", GameplayTricky);
			Engine.RegisterScene("RestartGameplay", RestartGameplay);
			Engine.RegisterScene("RideSummary", RideSummary);
			Engine.RegisterScene("HelpOptions", HelpOptions);
			Engine.RegisterScene("Options", Options);
			// These three names get inline builders that each show one fixed line of text through
			// Notice.
			Engine.RegisterScene("Help", () => Notice("Ride the song: steer with the arrow keys, jump with space, Escape pauses."));
			Engine.RegisterScene("Controller", () => Notice("Arrow keys move the focus, Return clicks, Escape goes back."));
			Engine.RegisterScene("Upsell", () => Notice("The trial has ended."));
			Engine.RegisterScene("alphadump", Alphadump);
			Engine.RegisterScene("MainMenu", MainMenu);
			Engine.RegisterScene("SocketTest", SocketTest);
		}
	}
}
