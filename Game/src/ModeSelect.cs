/*
 * Builds the mode-selection screen from the folders under the game's "mods" directory and keeps
 * the chosen mode's Lua script in static state for other screens. GetModFolders scans the folders,
 * and the Start coroutine then places a fixed set of named modes in columns 0 and 1 with unlock
 * rules, and every other folder in column 2 or 3. AddListItem lays each tile into rows by a
 * per-column counter and links it into the gamepad navigation tree. Selecting an unlocked tile
 * calls SetModeScript, which stores the path in PlayerPrefs, loads the script text into liveCode,
 * broadcasts "ModeChanged" and then loads the "Unlocks" scene.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;


public class ModeSelect : MonoBehaviour
{
	public UIScrollList scrollList;
	public GameObject prefab_ListRowParent,
		prefab_ListItem,
		prefab_ListItemLocked;
	
	public EZAnimation.EASING_TYPE firstSlideIn;
	public GameObject workshopItemsParent_ForHidingWorkshop;
	
	/// <summary>
	/// One mode folder as found on disk; instances are copied by value, so changes are written back
	/// through the mods array using index.
	/// </summary>
	public struct Mode
	{
		public DirectoryInfo dir;
		/// <summary>
		/// Locked tiles use the locked prefab, get no tooltip text and only "Punch" when selected.
		/// </summary>
		public bool isLocked;
		/// <summary>
		/// Set when a named AddModeToGUI call has placed this mode, so the later loop in Start
		/// skips it.
		/// </summary>
		public bool addedToList;
		/// <summary>
		/// Position in the mods array, set in Start and later stored in the tile's Index2 so
		/// selections map back to this entry.
		/// </summary>
		public int index;
		public bool isDownloadedFromWorkshop;
		
		/// <summary>
		/// A mod inside an all-digit parent folder is named with that folder, e.g. mods/12345/mymod
		/// gives "12345/mymod"; any other mod gives just its folder name, e.g. "wakeboard".
		/// </summary>
		public string relativePath
		{
			get
			{
		        if (Regex.IsMatch(dir.Parent.Name, @"^\d+$")) //is digit, so just number = must be workshop
				{
					return dir.Parent.Name + "/" + dir.Name;
				}
				return dir.Name;
			}
		}
	}
	
	/// <summary>
	/// Strips the last path segment from Application.dataPath and appends "/mods", e.g.
	/// ".../Game/Game_Data" becomes ".../Game/mods".
	/// </summary>
	static string GetModsPath()
	{
		int i_lastSlash = Application.dataPath.LastIndexOf('/');
		return Application.dataPath.Substring(0, i_lastSlash) + "/mods";
	}
	
	/// <summary>
	/// An all-digit top-level folder that has subfolders is replaced by those subfolders, each
	/// flagged as downloaded from the workshop. An all-digit folder with no subfolders is kept as
	/// an ordinary mode. Workshop entries are appended after all ordinary ones, so a name lookup
	/// that takes the first match prefers the ordinary folder.
	/// </summary>
	static Mode[] GetModFolders()
	{
		string modsFolder = GetModsPath();
		DirectoryInfo topDirInfo = new DirectoryInfo(modsFolder);
		DirectoryInfo[] modsOrWorkshopFolders = topDirInfo.GetDirectories();
		List<Mode> output = new List<Mode>();
		List<Mode> workshopModsOnly = new List<Mode>();
		foreach (var modOrWorkshopFolder in modsOrWorkshopFolders)
		{
			// A fresh struct per folder resets isDownloadedFromWorkshop; each Add stores a copy,
			// so reusing m inside the inner loop is fine.
			var m = new Mode();
			m.isDownloadedFromWorkshop = false;
			bool containsDownloadedMods = false;
			if (Regex.IsMatch(modOrWorkshopFolder.Name, @"^\d+$")) //is digit, so just number = must be workshop
			{
				var modsInside = modOrWorkshopFolder.GetDirectories();
				if (modsInside.Length > 0)
				{
					containsDownloadedMods = true;
					for (int i = 0;i < modsInside.Length;i++)
					{
						m.dir = modsInside[i];
						m.isDownloadedFromWorkshop = true;
						workshopModsOnly.Add(m);
					}
				}
			}
			if (!containsDownloadedMods)
			{
				m.dir = modOrWorkshopFolder;
				output.Add(m);
			}
		}
		
		for (int i = 0;i < workshopModsOnly.Count;i++)
		{
			output.Add(workshopModsOnly[i]);
		}
		return output.ToArray();
	}
	
	public static string GetFullModPath(string modName)
	{
		return GetModsPath() + "/" + modName + "/";
	}
	
	/// <summary>
	/// Picks uniformly among all mod folders, with workshop mods included, and returns the relative
	/// path that SetModeScript(string) accepts.
	/// </summary>
	public static string GetRandomModName()
	{
		var modFolders = GetModFolders();
		
		int i_random = UnityEngine.Random.Range(0, modFolders.Length);
		return modFolders[i_random].relativePath;
	}
	
	Mode[] mods;
	/// <summary>
	/// Static, so the command line is scanned once per run even if the screen is loaded again.
	/// </summary>
	public static bool hasCheckedCommandLine;
	public static bool unlockAll;
	
	/// <summary>
	/// Compares against the lowercased folder name, so callers must pass lowercase names; returns
	/// null when no folder matches, so AddModeToGUI then adds nothing.
	/// </summary>
	Nullable<Mode> GetModeByName(string nameLow)
	{
		for (int i=0;i<mods.Length;i++)
		{
			if (mods[i].dir.Name.ToLower() == nameLow)
			{
				return mods[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Places one named mode in the given column. A non-empty tooltip_EN.txt in the mod folder
	/// replaces the built-in tooltip, and uigraphic.jpg, if present, is loaded asynchronously into
	/// the tile's RingDesignMaterialPointer material.
	/// </summary>
	void AddModeToGUI(string name, int col, string tooltip, bool isUnlocked, UIGamepadCompass scrollListCompass)
	{
		var modReal = GetModeByName(name);
		if (modReal != null)
		{
			var mod = modReal.Value;
			// Writes through mods[mod.index] because modReal.Value is only a copy.
			mods[mod.index].addedToList = true;
			mods[mod.index].isLocked = !isUnlocked;
			
			string tooltipAlt = null;
			if (File.Exists(mods[mod.index].dir.FullName + "/tooltip_EN.txt"))
			{
				tooltipAlt = Loader.instance.SyncGetText(mods[mod.index].dir.FullName + "/tooltip_EN.txt");
			}
			
			string theTooltip = tooltip;
			if (!string.IsNullOrEmpty(tooltipAlt))
			{
				theTooltip = tooltipAlt;
			}
			
			var go = AddListItem(mods[mod.index], scrollListCompass, col, theTooltip, false);
			var texHolder = go.GetComponentInChildren<RingDesignMaterialPointer>();
			
			if (File.Exists(mods[mod.index].dir.FullName + "/uigraphic.jpg"))
			{
				Loader.instance.AsyncLoadTextureInto(
					mods[mod.index].dir.FullName + "/uigraphic.jpg",
					this.gameObject,
					texHolder.gameObject.renderer.material,
					null,
					TextureWrapMode.Clamp,
					false,
					FilterMode.Bilinear
					);
			}
		}
	}
	
	IEnumerator Start()
	{
		//read cliargs
		if (!hasCheckedCommandLine)
		{
			string[] allCLIArgs = System.Environment.GetCommandLineArgs();
			for (int i=0;i<allCLIArgs.Length;i++)
			{
				if (allCLIArgs[i].ToLower() == "+unlockall")
				{
					unlockAll = true;
				}
			}
			
			hasCheckedCommandLine = true;
		}
		unlockAll = true;
		
		var aGame = Game.Instance;
		// Mono below requires trainingLevel strictly above 50, while wakeboard grid unlocks at
		// exactly 50.
		bool finishedFirstTutorial = aGame.settings.trainingLevel >= 50;
		bool finishedTraining = aGame.settings.basicTrainingDone;
		
		bool showWorkshop = true;
		if (!showWorkshop)
		{
			workshopItemsParent_ForHidingWorkshop.SetActive(false);
		}
		
		// Waits one frame before building the list, so the scene's UI objects have finished their
		// own setup.
		yield return new WaitForEndOfFrame();
		
		// Must cover the column numbers 0 to 3 used by AddListItem's position switch and by the
		// neighbour-linking loop below.
		int colCount = 4;
		rows = new List<IUIListObject>();
		countsPerCol = new int[colCount];
		
		
		mods = GetModFolders();
		var scrollListCompass = gameObject.GetComponent<UIGamepadCompass>();
		for (int i = 0;i < mods.Length;i++)
		{
			//init
			mods[i].addedToList = false;
			// Must be set before any AddModeToGUI or AddListItem call, since both rely on index.
			mods[i].index = i;
		}
		
		AddModeToGUI("mono", 1, "Hit colors. Dodge greys.", aGame.settings.trainingLevel > 50, scrollListCompass);
		AddModeToGUI("mono turbo", 1, "Must go faster", finishedTraining, scrollListCompass);
		
		AddModeToGUI("pusher", 1, "Make color clusters. Left-click to push left. Right-click to push right.", finishedTraining, scrollListCompass);
		AddModeToGUI("double vision", 1, "2-player co-op. Make color clusters", finishedTraining, scrollListCompass);
		
		AddModeToGUI("wakeboard", 0, "Cut across the wake and jump at intense moments.", true, scrollListCompass);
		AddModeToGUI("wakeboard grid", 0, "Fill your grid for a big trick multiplier.", finishedFirstTutorial, scrollListCompass);
		AddModeToGUI("wakeboard pro", 0, "More gravity for more compact jumping.", finishedTraining, scrollListCompass);
		AddModeToGUI("wakeboard elite", 0, "Careful, you can crash.", finishedTraining, scrollListCompass);
		AddModeToGUI("wakeboard puzzle", 0, "Make color matches on your grid for a huge multiplier.", finishedTraining, scrollListCompass);
		
		if (showWorkshop)
		{
			string tooltip = string.Empty;
			for (int i=0;i<mods.Length;i++)
			{
				if (!mods[i].addedToList)
				{
					tooltip = "todo";
					mods[i].isLocked = !ModeSelect.unlockAll;
					// Folders not named here land randomly in column 2 or 3, so their layout can
					// differ each time the screen opens.
					int col = UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f ? 2 : 3;
					switch(mods[i].dir.Name.ToLower())
					{
					case "audiosprint easy":
						mods[i].isLocked = false;
						tooltip = "1 button. Jump over hurdles.";
						col = 2;
						break;
					case "audiosprint":
						mods[i].isLocked = false;
						tooltip = "2 buttons. Jump over hurdles and duck under blocks.";
						col = 2;
						break;
					case "audiosprint hard":
						mods[i].isLocked = false;
						tooltip = "2 buttons. Jump over hurdles and duck under blocks. Goes FAST.";
						col = 2;
						break;
					}
					
					string tooltipAlt = null;
					if (File.Exists(mods[i].dir.FullName + "/tooltip_EN.txt"))
					{
						tooltipAlt = Loader.instance.SyncGetText(mods[i].dir.FullName + "/tooltip_EN.txt");
					}
					
					string theTooltip = tooltip;
					if (!string.IsNullOrEmpty(tooltipAlt))
					{
						theTooltip = tooltipAlt;
					}
					
					// Only folders not downloaded from the workshop get an upload button.
					var go = AddListItem(mods[i], scrollListCompass, col, theTooltip, !mods[i].isDownloadedFromWorkshop);
					var texHolder = go.GetComponentInChildren<RingDesignMaterialPointer>();
					
					if (File.Exists(mods[i].dir.FullName + "/uigraphic.jpg"))
					{
						Loader.instance.AsyncLoadTextureInto(
							mods[i].dir.FullName + "/uigraphic.jpg",
							this.gameObject,
							texHolder.gameObject.renderer.material
							);
					}
				}
			}
		}
		
		//do some extra widget commands for hovering over each
		for (int j = 0; j < scrollListCompass.children.Count; j++)
		{
			//one row
			var rowCompass = scrollListCompass.children[j];
			// Within each row, joins the tiles present left to right and skips empty columns; a
			// row holding columns 0, 2 and 3 links 0 with 2 and 2 with 3.
			UIGamepadCompass prevCompass = null;
			UIGamepadCompass thisCompass = null;
			for (int i = 0; i < colCount; i++)
			{
				if (rowCompass.children.TryGetValue(i, out thisCompass))
				{
					if (prevCompass != null)
					{
						thisCompass.nextLeft = prevCompass;
						prevCompass.nextRight = thisCompass;
					}
					prevCompass = thisCompass;
				}
			}
		}
		
		
		scrollList.PositionItems();
		StartCoroutine(DelayedStartingScroll());
	}
	
	//this delay because immideately, scroll does not return correct value for ScrollPosition
	//so wait for the next frame, because the gui should have been initiated already
	IEnumerator DelayedStartingScroll()
	{
		yield return new WaitForEndOfFrame();
		
		// Resets to the top first, then on the next frame scrolls to item 1 with the firstSlideIn
		// easing.
		scrollList.ScrollPosition = 0f;
		yield return new WaitForEndOfFrame();
		scrollList.ScrollToItem(1, 1f, firstSlideIn);
	}
	
	public void ItemSelectedDelegate(IUIObject obj)
	{
		if (obj is IUIListObject)
		{
			// Index2 holds the mods array index set in AddListItem.
			OnListItemSelected(((IUIListObject)obj).Index2, obj.gameObject);
		}
	}
	
	public void UploadButtonSelectedDelegate(IUIObject obj)
	{
		if (obj is UIButton)
		{
			// The upload button is a child of the list tile, so the index is read from the
			// parent's UIListButton.
			var pressedButton = obj.gameObject.transform.parent.gameObject.GetComponent<UIListButton>();
			
			OnListItemUploadSelected(pressedButton.Index2);
		}
	}
	
	public static string liveCode;
	public static Mode selectedModeScript;
	public static void SetModeScript(string modeRelativePath)
	{
		// Only dir is filled, so relativePath is derived from the path, e.g. "12345/mymod" yields
		// dir mods/12345/mymod and relativePath "12345/mymod"; the other fields keep their
		// defaults.
		SetModeScript(new Mode() { dir = new DirectoryInfo(ModeSelect.GetModsPath() + "/" + modeRelativePath) });
	}
	
	public static void SetModeScript(Mode newMode)
	{
		// NavFrame.LoadDefaults reads this key on the next launch to restore the mode.
		PlayerPrefs.SetString("Audiosurf2PreviousMode", newMode.relativePath);
		
		selectedModeScript = newMode;
		
		int i_lastSlash = Application.dataPath.LastIndexOf('/');
		// The script path is the mod folder plus a file named after the folder, e.g.
		// mods/wakeboard/wakeboard.lua.
		string path = Application.dataPath.Substring(0, i_lastSlash) + "/mods/"
			+ selectedModeScript.relativePath + "/" + selectedModeScript.dir.Name + ".lua";
		
		string normalized = path.Replace(@"\", "/");
		
		// liveCode and selectedModeScript are set before the broadcast so that "ModeChanged"
		// listeners such as NavFrame read the new mode. If the file cannot be read, this throws
		// after the preference is already saved.
		liveCode = System.IO.File.ReadAllText(normalized);
		Messenger.Broadcast("ModeChanged");
		
		RingDesignManager.PickValidSkinIfNeeded();
	}
	
	void OnListItemUploadSelected(int index)
	{
		var selectedMode = mods[index];
		
		Debug.Log("uploading mod ugc index "+index);
		SteamWorkshop.instance.UploadContent(false, selectedMode.dir.FullName, selectedMode.dir.Name, "description");
	}
	
	bool hasSelectedADesign;
	
	public void OnListItemSelected(int index, GameObject tile)
	{
		// Once an unlocked tile is chosen, further clicks are ignored while the "Unlocks" scene
		// loads.
		if (hasSelectedADesign) return;
		
		if (mods[index].isLocked)
		{
			tile.BroadcastMessage("Punch");
		}
		else
		{
			hasSelectedADesign = true;
			SetModeScript(mods[index]);
			Application.LoadLevel("Unlocks");
		}
	}
	
	/// <summary>
	/// Places a tile in the row given by how many tiles its column already has. For example, three
	/// items in column 1 create rows 0, 1 and 2, and a first item in column 0 then reuses row 0.
	/// Returns the tile's GameObject so callers can find its texture holder.
	/// </summary>
	GameObject AddListItem(Mode mod, UIGamepadCompass scrollListCompass, int col, string tooltip, bool uploadable)
	{
		int index = mod.index;
		string modName = mod.dir.Name;
		
		countsPerCol[col]++;
		
		if (rows.Count < countsPerCol[col])
		{
			rows.Add(scrollList.CreateItem(prefab_ListRowParent));
			scrollListCompass.AddChild(
				rows[countsPerCol[col] - 1].gameObject.GetComponent<UIGamepadCompass>(),
				-1);
		}

		var parent = rows[countsPerCol[col] - 1];
		var rowCompass = parent.gameObject.GetComponent<UIGamepadCompass>();
		rowCompass.parentCompass = scrollListCompass;
		
		
		GameObject gObj = (GameObject)Instantiate((mod.isLocked ? prefab_ListItemLocked : prefab_ListItem));
		gObj.transform.parent = parent.transform;
		
		IUIListObject item = gObj.GetComponent<UIListButton>();
		
		switch (col)
		{
		case 0:
			gObj.transform.localPosition = new Vector3(-81, 0, 0);
			break;
		case 1:
			gObj.transform.localPosition = new Vector3(-33, 0, 0);
			break;
		case 2:
			gObj.transform.localPosition = new Vector3(31, 0, 0);
			break;
		case 3:
			gObj.transform.localPosition = new Vector3(80, 0, 0);
			break;
		}
			
		var texts = item.gameObject.GetComponentsInChildren<GUITextCoach>();
		
		foreach (var aText in texts)
		{
			if (aText.gameObject.name == "name")
			{
				aText.SetText(modName);
			}
		}
		
		var movie = item.gameObject.GetComponentInChildren<VideoSurface>();
		string modUIVideo = mod.dir.FullName + "/uivid.ogv";
		modUIVideo = modUIVideo.Replace(@"\\", "/");
		modUIVideo = modUIVideo.Replace(@"\", "/");
		
		if (File.Exists(modUIVideo) && movie != null)
		{
			movie.moviePath = "file://" + modUIVideo; //cheatsy assume theres a single "file://" (should be myplatform?) prefix for all movies
		}
		
		UIGamepadCompass compass;
		if (!mod.isLocked)
		{
			// The tooltip children are briefly activated so GetComponentInChildren can find the
			// text component, then they are hidden again.
			Transform tooltipParent = item.transform.FindChild("Tooltip");
			
			
			for (int i=0;i<tooltipParent.GetChildCount();i++)
			{
				tooltipParent.GetChild(i).gameObject.SetActive(true);
			}

			GUITextCoach tipText = tooltipParent.gameObject.GetComponentInChildren<GUITextCoach>();
			tipText.SetText(tooltip);
			
			for (int i=0;i<tooltipParent.GetChildCount();i++)
			{
				tooltipParent.GetChild(i).gameObject.SetActive(false);
			}
		}
		
		bool doWorkshopUpload = true;
		if (doWorkshopUpload && uploadable)
		{
			for (int i = 0;i < gObj.transform.childCount;i++)
			{
				if (gObj.transform.GetChild(i).name == "UPLOAD Button")
				{
					var uploadButton = gObj.transform.GetChild(i).gameObject.GetComponent<UIButton>();
					uploadButton.gameObject.SetActive(true);
					uploadButton.AddValueChangedDelegate(UploadButtonSelectedDelegate);
				}
			}
		}
		
		// Start reads each row's children by column number 0 to 3 to link left and right
		// neighbours.
		item.Index2 = index;
		item.AddValueChangedDelegate(ItemSelectedDelegate);
		compass = item.gameObject.GetComponent<UIGamepadCompass>();
		compass.parentCompass = rowCompass;
		rowCompass.AddChild(compass, -1);
		
		return item.gameObject;
	}
	
	/// <summary>
	/// Row objects created so far, indexed by row number, shared across all columns.
	/// </summary>
	List<IUIListObject> rows;
	/// <summary>
	/// countsPerCol[c] is the number of tiles placed in column c and so the next row number for it;
	/// both are reset at the start of Start.
	/// </summary>
	int[] countsPerCol; //a col is a column in the gui
	
	int firstLockedID = -1;
	
	private static Dictionary<string, int> md;
}
