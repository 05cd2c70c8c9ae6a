// The start's builders of the mode, skin, character and song screens.
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static partial class Scenes
	{
		// The tile list of a browser: a scroll list whose compass holds the rows of tiles.
		static GameObject TileList(string name)
		{
			var go = Go(name, null, typeof(UIScrollList));
			Add<UIGamepadCompass>(go);
			return go;
		}

		static void ModeBrowser()
		{
			var bs = MenuScene();
			Button(bs.gameObject, "Back", bs, "ToTitle", "BACK");
			var list = TileList("ModeList");
			Compass(list.transform).startHovered = true;
			var workshop = Go("Workshop", list);
			Add<ModeSelect>(list, m =>
			{
				m.scrollList = list.GetComponent<UIScrollList>();
				m.prefab_ListRowParent = Prefab("ListRowParent");
				m.prefab_ListItem = m.prefab_ListItemLocked = Prefab("ListItem");
				m.workshopItemsParent_ForHidingWorkshop = workshop;
			});
			// The workshop links, opened in the Steam overlay.
			Button(workshop, "Browse the Workshop", bs, "OpenWorkshop");
			Button(workshop, "How to make modes", bs, "OpenHowToMakeMods");
			WebPage("HowToPlay", SolrovioWebAddressSetter.WebAddressType.modhowto);
		}

		static void SkinBrowser()
		{
			var bs = MenuScene();
			Button(bs.gameObject, "Back", bs, "ToCharacterSelector", "BACK");
			var list = TileList("SkinList");
			Add<RingDesignManager>(list, m =>
			{
				m.scrollList = list.GetComponent<UIScrollList>();
				m.prefab_ListRowParent = Prefab("ListRowParent");
				m.prefab_ListItem = Prefab("ListItem");
			});
			Button(bs.gameObject, "How to make skins", bs, "OpenHowToMakeSkins");
		}

		// The song browser with the loader that analyses the picked song and then shows the ride button.
		static void SongBrowser()
		{
			var bs = MenuScene();
			var root = bs.gameObject;
			var list = Go("SongList", null, typeof(UIScrollList));
			Add<SongSelector>(list, s => { s.scrollList = list.GetComponent<UIScrollList>(); s.prefab_ListItem = Prefab("SongListItem"); });
			var ride = Button(root, "Ride", bs, "ToGameplay");
			var back = Button(root, "Back", bs, "ToDesignSelector", "BACK");
			var lc = Add<UIGamepadCompass>(list, c => c.nextRight = Compass(ride));
			foreach (var b in Column(false, back, Button(root, "Up a folder", bs, "Back_OnSongSelector", "B"), ride)) Compass(b).nextLeft = lc;
			Obj<SongLoader>("SongLoader", null, l => { l.launchButton = ride.gameObject; l.decodeProgressSlider = Obj<UISlider>("Progress", l.gameObject); l.gtext = l.gameObject.AddComponent<GUIText>(); });
			// The music service's login window: a web view camera, shown while signing in.
			Camera("WebViewCamera", "Untagged", Go("Web_Solrovio")).SetActive(false);
		}

		// The league and character buttons of ButtonScripts (they go on to the skin screen); Pro and Elite are greyed until unlocked.
		static void CharacterButtons()
		{
			var bs = MenuScene();
			var root = bs.gameObject;
			Button(root, "Back", bs, "ToTitle", "BACK");
			string[] leagues = { "Casual", "Pro", "Elite" };
			int[] counts = { 3, 8, 3 };
			var locks = new[] { TrialCheck.TRIALACTIONS.NONE, TrialCheck.TRIALACTIONS.GreyIfNot_UnlockedPro, TrialCheck.TRIALACTIONS.GreyIfNot_UnlockedElite };
			var buttons = new System.Collections.Generic.List<UIButton>();
			for (int l = 0; l < 3; l++)
				for (int c = 0; c < counts[l]; c++)
				{
					buttons.Add(Button(root, leagues[l] + " " + (c + 1), bs, "L" + l + "_C" + c + "_FromCharSelectJump"));
					Add<TrialCheck>(buttons[buttons.Count - 1].gameObject, t => t.action = locks[l]);
				}
			Column(true, buttons.ToArray());
		}

		// The league, board and guide columns of CharacterSelector (Fire1 steps on, then to the song selector).
		static void CharacterSelector()
		{
			Camera();
			var pivot = Go("Pivot");
			Obj<CharacterSelector>("CharacterSelector", pivot, c =>
			{
				c.leagueText = Obj<TextMesh>("League", pivot);
				c.boardText = Obj<TextMesh>("Board", pivot);
				c.guideText = Obj<TextMesh>("Guide", pivot);
				c.leagueHighlighter = Go("LeagueHighlighter", pivot).transform;
				c.boardHighlighter = Go("BoardHighlighter", pivot).transform;
				c.guideHighlighter = Go("GuideHighlighter", pivot).transform;
				c.playerNameEntry = Obj<SongBrowser_NameCaptureField>("PlayerName", pivot);
			});
		}

		static void PreSongBrowser()
		{
			var bs = MenuScene();
			Column(true, Button(bs.gameObject, "Continue", bs, "ToSongSelectorFromPreSongBrowser"), Button(bs.gameObject, "Back", bs, "ToTitle", "BACK"));
		}

		static void PreGameplay()
		{
			var bs = MenuScene();
			Column(true, Button(bs.gameObject, "Ride", bs, "ToGameplay"), Button(bs.gameObject, "Back", bs, "ToSongSelector", "BACK"));
		}
	}
}
