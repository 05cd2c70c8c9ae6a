// The start's builders of the title and the help, options and notice scenes.
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		// Buttons whose clicks call ButtonScripts, the scene's camera and menu driver.
		static ButtonScripts MenuScene()
		{
			Camera();
			Ui();
			return Obj<ButtonScripts>("Buttons");
		}

		static void TitleScreen()
		{
			var bs = MenuScene();
			var root = bs.gameObject;
			var unlock = Button(root, "Unlock Full Game", bs, "FromTitle_UnlockFullGame");
			var b = Column(true, Button(root, "Play", bs, "FromTitle_Play"), Button(root, "Play Puzzle", bs, "FromTitle_PlayPuzzle"),
				Button(root, "Skins", bs, "FromTitle_Unlocks"), Button(root, "Songs", bs, "ToSongSelector"),
				Button(root, "Help & Options", bs, "ToHelpAndOptions"), Button(root, "Help", bs, "FromTitle_Help"), Button(root, "Options", bs, "FromTitle_Options"),
				Button(root, "Controller", bs, "ToController"), unlock, Button(root, "Exit", bs, "ExitGame"));
			Obj<ChangeMainMenuToTrial>("TrialLayout", root, t => { t.disableOnTrial = unlock.gameObject; t.moveToDisabledObjectPosition = b[9].gameObject; t.connectItemsTop = Compass(b[7]); t.connectItemsBottom = Compass(b[9]); });
			Add<TrialTimeoutOneTimeChecker>(root);
			Add<TrialTimoutChecker>(root);
			WebPage("HomePage", SolrovioWebAddressSetter.WebAddressType.home);
		}

		// The intro: the movie Data/Intro.ogv and its sound on a surface; its VideoPlayer goes on to the title when the clip ends.
		static void Intro()
		{
			var movie = new WWW(new System.Uri(Application.dataPath + "/Intro.ogv").AbsoluteUri).movie;
			while (!movie.isReadyToPlay) System.Threading.Thread.Sleep(1);
			Camera();
			var go = Go("IntroMovie", null, typeof(MeshFilter), typeof(AudioSource));
			Add<MeshRenderer>(go, r => r.material = new Material(Shader.Find("Diffuse")) { mainTexture = movie });
			go.audio.clip = movie.audioClip;
			Add<VideoPlayer>(go, v => { v.nextSceneOnVideoEnd = true; v.nextScene = Add<NextScene>(go, n => n.nextSceneName = "TitleScreen"); });
		}

		static void WebPage(string name, SolrovioWebAddressSetter.WebAddressType type)
		{
			var go = Go(name);
			Add<LansaNixView>(go);
			Add<SolrovioWebAddressSetter>(go, s => s.addressType = type);
		}

		// A notice with one button back to the title (Escape too).
		static void Notice(string text)
		{
			var bs = MenuScene();
			Text("Notice", bs.gameObject, text);
			Column(true, Button(bs.gameObject, "Back", bs, "ToTitle", "BACK"));
		}

		static void HelpOptions()
		{
			Camera();
			Ui();
			Obj<FrontEndMenuStarter>("HelpOptions");
		}

		static void Options()
		{
			var bs = MenuScene();
			Button(bs.gameObject, "Title", bs, "ToTitle", "BACK");
			Obj<Settings>("SettingsMenu");
		}

		static void Alphadump()
		{
			Camera();
			Obj<alphadump>("alphadump", null, a => a.guiText = a.gameObject.AddComponent<GUIText>());
		}
	}
}
