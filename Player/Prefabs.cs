// The start's prefabs: the templates Resources.Load is asked for (services, the navigation frame, menu parts, list tiles, the socket test's client).
using System;
using UnityEngine;
using static Player.Build;

namespace Player
{
	public static class Prefabs
	{
		public static void RegisterAll()
		{
			Service<AudioPlayer_CrossScene>("AudioPlayer_CrossScene");
			Service<StorageManager>("StorageManager");
			Service<LeaderboardContents>("LeaderboardContents");
			Service<GameSocket>("GameSocket");
			Service<Loader>("Loader");
			Service<LuaMods>("LuaMods");
			Service<ObjReader>("ObjReader");
			Service<HelpOptions>("HelpOptionsMenu");
			Service<Settings>("SettingsMenu");
			Engine.RegisterPrefab("__NavFrame", NavFrame);
			Engine.RegisterPrefab("MenuBackground", () => MenuBackground(true));
			Engine.RegisterPrefab("PauseBackground", () => MenuBackground(false));
			Engine.RegisterPrefab("MenuButton", () => Button(null, "MenuButton", null, "").gameObject);
			Engine.RegisterPrefab("MenuCheck", () => Obj<UIStateToggleBtn>("MenuCheck").gameObject);
			Engine.RegisterPrefab("MenuSlider", () => Obj<UISlider>("MenuSlider").gameObject);
			Engine.RegisterPrefab("ModalDialog", () => Text("ModalDialog", null).gameObject);
			Engine.RegisterPrefab("ListRowParent", () => { var go = Obj<UIListButton>("Row").gameObject; Add<UIGamepadCompass>(go); return go; });
			Engine.RegisterPrefab("ListItem", ListItem);
			Engine.RegisterPrefab("SocketClient", () => Obj<SocketUser>("SocketClient").gameObject);
			Engine.RegisterPrefab("SongListItem", () => { var b = Obj<UIListButton>("Song"); b.spriteText = Obj<SpriteText>("Text", b.gameObject); Add<UIGamepadCompass>(b.gameObject); return b.gameObject; });
		}

		static void Service<T>(string name) where T : Component { Engine.RegisterPrefab(name, () => Obj<T>(name).gameObject); }

		// The persistent frame: a left panel of scene buttons, a bottom bar with the mode text, the Steam sign-in and workshop.
		static GameObject NavFrame()
		{
			var root = Go("__NavFrame", null, typeof(SteamUserFriends), typeof(SteamWorkshop));
			var nav = Add<NavFrame>(root);
			var home = Button(root, "Home", nav, "GoToScene_Home");
			var left = new[] { home, Button(home.gameObject, "Modes", nav, "GoToScene_ModeBrowser"), Button(home.gameObject, "Skins", nav, "GoToScene_SkinBrowser") };
			var songs = Button(root, "Songs", nav, "GoToScene_SongBrowser");
			Column(false, left);
			nav.leftPanel = home.gameObject;
			nav.bottomPanel = songs.gameObject;
			nav.topTabs = new GUITextCoach[0];
			nav.subTexts = new[] { Text("mode", home.gameObject), Text("skin", home.gameObject), Text("artist", home.gameObject), Text("song", home.gameObject) };
			nav.bottomBarModeText = Text("modeText", songs.gameObject);
			nav.progressSpinner = Go("progressSpinner", root);
			nav.progressSpinner.SetActive(false);
			return root;
		}

		// The backdrop every menu draws behind its items; its BACK button goes back in that menu.
		static GameObject MenuBackground(bool withBack)
		{
			var go = Go("MenuBackground");
			if (withBack) Add<MenuBack>(Button(go, "Back", null, "onBack", "BACK").gameObject);
			return go;
		}

		// A tile of the mode and skin lists: name, tooltip, picture, upload button, the preview video shown while hovered;
		// a locked tile's click punches it (OpenCloseEventManager.Punch).
		static GameObject ListItem()
		{
			var b = Obj<UIListButton>("Tile");
			var go = b.gameObject;
			Add<UIGamepadCompass>(go);
			Text("name", go);
			var tip = Go("Tooltip", go);
			Text("text", tip).gameObject.SetActive(false);
			var up = Button(go, "UPLOAD Button", null, "");
			up.gameObject.SetActive(false);
			var pic = Go("picture", go, typeof(MeshFilter));
			Add<MeshRenderer>(pic, r => r.material = Blank());
			Add<RingDesignMaterialPointer>(pic);
			Go("selectbutton", go);
			var vid = Go("video", go, typeof(MeshFilter), typeof(AudioSource));
			Add<MeshRenderer>(vid, r => { r.material = Blank(); r.enabled = false; });
			vid.audio.loop = true;
			Add<VideoSurface>(vid);
			Add<OpenCloseEventManager>(go);
			return go;
		}
	}

	// Part of the menu backdrop: points its Back button at the menu the backdrop was put under.
	public class MenuBack : MonoBehaviour
	{
		// How many menu backdrops with a Back button are up.
		public static int shown;

		void OnEnable() { shown++; }
		void OnDisable() { shown--; }

		void Start()
		{
			var b = GetComponent<UIButton>();
			for (var t = transform.parent; t != null && b.scriptWithMethodToInvoke == null; t = t.parent) b.scriptWithMethodToInvoke = t.GetComponent<Menu>();
		}
	}
}
