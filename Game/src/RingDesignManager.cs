/*
 * Builds a four-column, gamepad-navigable grid of skin tiles from folders on disk and stores the
 * chosen skin path. FindSkins fills shared static state (skinFolders, a parallel workshop flag
 * list, skinsPath and relativePath), which Start, PickValidSkinIfNeeded and
 * GetRandomValidSkinPathForModeName read right after calling it. Start turns the folders into
 * designs, local ones first. AddListItem places each tile in a row and tags it with its design
 * index, so the select and upload delegates can find the design again. Picking an unlocked tile
 * saves its path through SetSkinPath and moves on to the song browser.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

public class RingDesignManager : MonoBehaviour
{
	public UIScrollList scrollList;
	public GameObject prefab_ListRowParent;
	public GameObject prefab_ListItem;
	public EZAnimation.EASING_TYPE firstSlideIn;
	/// <summary>
	/// One skin folder: display name, absolute folder path ending in '/', the path relative to the
	/// game root that SetSkinPath stores, and two flags.
	/// </summary>
	struct RingDesign
	{
		public string name;
		public string fullPath;
		public string relativePath;
		public Color[] colors;
		public bool locked;
		public bool isFromWorkshop;
	}
	private RingDesign[] designs;
	/// <summary>
	/// Relative folder names with '/' separators; entry i pairs with skinFolders_IsFromWorkshop[i].
	/// </summary>
	private static string[] skinFolders;
	private static List<bool> skinFolders_IsFromWorkshop;
	private static string skinsPath;
	private static string relativePath;
	private static bool dedicatedSkins;
	bool hasSelectedADesign = false;
	
	public static string selectedSkinRelativePath;
	public static string selectedSkinFriendlyName;

	private IUIListObject currentRowParent;
	private UIGamepadCompass prevCompassInThisRow;
	private List<IUIListObject> rowParents;
	/// <summary>
	/// Tiles placed so far in each column. The count also picks the row: column c's nth tile goes
	/// into row n-1.
	/// </summary>
	private int[] countsPerCol;
	private int firstLockedID = -1;

	private static Dictionary<string, int> me;
	
	/// <summary>
	/// Both candidate roots sit in the folder above Application.dataPath. A mod's skins folder is
	/// used only if it exists and holds at least one subfolder; otherwise the shared /skins folder
	/// is used, or no folders at all if it is absent. With modName null, the current mode's
	/// relativePath names the mod.
	/// </summary>
	private static void FindSkins(string modName = null)
	{
		skinFolders = null;
		skinsPath = null;
		relativePath = null;
		int ind = Application.dataPath.LastIndexOf ('/');
		
		if(modName==null)
			modName = ModeSelect.selectedModeScript.relativePath;
		relativePath = "/mods/"+modName+"/skins";
		skinsPath = Application.dataPath.Substring(0, ind)+relativePath;
		dedicatedSkins = false;
		
		DirectoryInfo[] dirInfo = null;
		if(Directory.Exists(skinsPath))
		{
			DirectoryInfo info = new DirectoryInfo(skinsPath);
			if(info!=null)
			{
				dirInfo = info.GetDirectories();
				if(dirInfo.Length > 0)
				{
					dedicatedSkins = true;
				}
			}
		}

		if(!dedicatedSkins)
		{
			relativePath = "/skins";
			skinsPath = Application.dataPath.Substring(0, ind)+relativePath;
			DirectoryInfo info = new DirectoryInfo(skinsPath);
			dirInfo = info.Exists ? info.GetDirectories() : new DirectoryInfo[0];
		}

		List<string> dirList = new List<string>();
		skinFolders_IsFromWorkshop = new List<bool>();
		foreach(DirectoryInfo info in dirInfo)
		{
			bool takenCareOf = false;
			// All-digit folder names are treated as workshop roots, and each of their subfolders
			// becomes "root/sub" with a true flag. A digit folder with no subfolders falls through
			// and is listed as an ordinary skin.
			if(Regex.IsMatch(info.Name, @"^\d+$"))
			{
				string workshopRoot = info.Name;
				DirectoryInfo[] workshopDirInfo = info.GetDirectories();
				if(workshopDirInfo.Length > 0)
				{
					takenCareOf = true;
					for(int i = 0; i < workshopDirInfo.Length; i++)
					{
						dirList.Add(workshopRoot+"/"+workshopDirInfo[i].Name);
						skinFolders_IsFromWorkshop.Add(true);
					}
				}
			}
			if(!takenCareOf)
			{
				dirList.Add(info.Name);
				skinFolders_IsFromWorkshop.Add(false);
			}
		}
		skinFolders = new string[dirList.Count];
		for(int i = 0; i < dirList.Count; i++)
		{
			// Normalizes separators so that later splitting on '/' works.
			skinFolders[i] = dirList[i].Replace('\\', '/');
		}
	}

	/// <summary>
	/// Rescans for the current mode and selects its first folder when nothing is selected or the
	/// stored path lies outside the current skins root. With no folders, the selection is left as
	/// it is.
	/// </summary>
	public static void PickValidSkinIfNeeded()
	{
		FindSkins(null);
		if((selectedSkinRelativePath == null || !selectedSkinRelativePath.StartsWith (relativePath)) && skinFolders.Length > 0)
		{
			SetSkinPath(relativePath+"/"+skinFolders[0]);
		}
	}

	/// <summary>
	/// Expects at least one folder. Random.Range with ints excludes the upper bound, so the picked
	/// index is always in range.
	/// </summary>
	public static string GetRandomValidSkinPathForModeName(string modeName)
	{
		FindSkins(modeName);
		int rand = UnityEngine.Random.Range(0, skinFolders.Length);
		return relativePath+"/"+skinFolders[rand];
	}

	IEnumerator Start()
	{
		int colCount = 4;
		rowParents = new List<IUIListObject>();
		countsPerCol = new int[colCount];
		// Waits until the end of the first frame before touching NavFrame and the list.
		yield return new WaitForEndOfFrame();
		
	    // Links this list both ways with the left and bottom navigation panels, so gamepad left or
	    // down leaves the list and right or up returns to it.
	    UIGamepadCompass myCompass = this.GetComponent<UIGamepadCompass>();
		myCompass.nextLeft = NavFrame.instance.leftPanel.GetComponent<UIGamepadCompass>();
		myCompass.nextDown = NavFrame.instance.bottomPanel.GetComponent<UIGamepadCompass>();
		UIGamepadCompass leftNavCompass = NavFrame.instance.leftPanel.GetComponent<UIGamepadCompass>();
		leftNavCompass.nextRight = myCompass;
		UIGamepadCompass bottomNavCompass = NavFrame.instance.bottomPanel.GetComponent<UIGamepadCompass>();
		bottomNavCompass.nextUp = myCompass;
		
		FindSkins();
		designs = new RingDesign[skinFolders.Length];
		int designIndex = 0;
		// Two passes fill designs: local folders first, then workshop ones. designIndex counts
		// across both passes, so workshop skins always follow local ones. Only the text after the
		// last '/' becomes the name.
		for(int i = 0; i < designs.Length; i++)
		{
			//kind of unnecessary special-casing but oh well
			if(!skinFolders_IsFromWorkshop[i])
			{
				string name = skinFolders[i];
				if(name.Contains("/"))
				{
					name = name.Substring(name.LastIndexOf('/')+1);
				}
				designs[designIndex].name = name;
				designs[designIndex].locked = false;
				designs[designIndex].fullPath = skinsPath + "/" + skinFolders[i] +"/";
				designs[designIndex].relativePath = relativePath + "/" + skinFolders[i];
				designs[designIndex].isFromWorkshop = skinFolders_IsFromWorkshop[i];
				designIndex++;
			}
		}
		for(int i = 0; i < designs.Length; i++)
		{
			if(skinFolders_IsFromWorkshop[i])
			{
				string name = skinFolders[i];
				if(name.Contains("/"))
				{
					name = name.Substring(name.LastIndexOf('/')+1);
				}
				designs[designIndex].name = name;
				designs[designIndex].locked = false;
				designs[designIndex].fullPath = skinsPath + "/" + skinFolders[i] +"/";
				designs[designIndex].relativePath = relativePath + "/" + skinFolders[i];
				designs[designIndex].isFromWorkshop = skinFolders_IsFromWorkshop[i];
				designIndex++;
			}
		}

		UIGamepadCompass scrollListCompass = this.gameObject.GetComponent<UIGamepadCompass>();

		int i2 = 0;
		int workshopCol = 2;
		// i2 is the design index passed to AddListItem and stored as Index2, which the select
		// delegates use to read designs back.
		foreach(RingDesign rd in designs)
		{
			GameObject go = null;
			bool uploadable = !rd.isFromWorkshop;
			string loadedTooltip = null;
			// tooltip addition:
			if(File.Exists(rd.fullPath + "tooltip_EN.txt"))
			{
				loadedTooltip = Loader.instance.SyncGetText(rd.fullPath + "tooltip_EN.txt");
			}
			string realTooltip = rd.name;
			if(!String.IsNullOrEmpty (loadedTooltip))
			{
				realTooltip = loadedTooltip;
			}
			// neon and sandstorm get fixed columns 0 and 1 and no upload button. Other skins go to
			// column 2 or 3 and get an upload button unless they come from the workshop.
			switch(rd.name)
			{
			case "neon":
				go = AddListItem(rd.name, scrollListCompass, i2, 0, false, realTooltip);
				break;
			case "sandstorm":
				go = AddListItem(rd.name, scrollListCompass, i2, 1, false, realTooltip);
				break;
			default:
					go = AddListItem(rd.name, scrollListCompass, i2, workshopCol, false, realTooltip, uploadable);
				break;
			}
			// The toggle runs for every design, including neon and sandstorm. Example: designs A,
			// neon, B put both A and B in column 2.
			if(workshopCol == 2)
			{
				workshopCol = 3;
			}
			else
			{
				workshopCol = 2;
			}
			
			// The preview loads asynchronously into the tile's material when uigraphic.jpg exists.
			RingDesignMaterialPointer texHolder = go.GetComponentInChildren<RingDesignMaterialPointer>();
			if(File.Exists(rd.fullPath + "uigraphic.jpg"))
				Loader.instance.AsyncLoadTextureInto(rd.fullPath + "uigraphic.jpg", this.gameObject, texHolder.gameObject.renderer.material);
			
			// Hides the select button child on every tile.
			int childCount = go.transform.GetChildCount ();
			for(int i=0; i<childCount; i++)
			{
				Transform T = go.transform.GetChild(i);
				if(T.gameObject.name == "selectbutton")
				{
					T.gameObject.SetActiveRecursively(false);
				}
			}
			
			i2++;
		}
		
		scrollList.PositionItems();
		// Item 0 of the scroll list is the first row parent, used as the initial gamepad hover.
		Game.Instance.startingHover = scrollList.GetItem(0).gameObject;
		StartCoroutine (this.DelayedStartingScroll ());
	}
	
	/// <summary>
	/// Resets the scroll, then on the next frame scrolls to item 0 over one second with
	/// firstSlideIn easing.
	/// </summary>
	IEnumerator DelayedStartingScroll()
	{
		yield return new WaitForEndOfFrame();
		scrollList.ScrollPosition = 0f;
		yield return new WaitForEndOfFrame();
		scrollList.ScrollToItem(0, 1f, firstSlideIn);
	}
	
	public void ItemSelectedDelegate(IUIObject obj)
	{
		if(obj is IUIListObject)
		{
			OnListItemSelected(((IUIListObject)obj).Index2, obj.gameObject);
		}
	}

	/// <summary>
	/// The upload button is a child of the tile, so the UIListButton on its parent carries the
	/// design index.
	/// </summary>
	public void UploadButtonSelectedDelegate(IUIObject obj)
	{
		if(obj is UIButton)
		{
			UIListButton asUILB = ((UIButton)obj).gameObject.transform.parent.gameObject.GetComponent<UIListButton>();
			OnListItemUploadSelected(asUILB.Index2);
		}
	}
	
	/// <summary>
	/// Persists the path in PlayerPrefs and derives the friendly name from the text after the last
	/// '/', so "/skins/neon" gives "neon". It then broadcasts SkinChanged.
	/// </summary>
	public static void SetSkinPath(string skinPath)
	{
		PlayerPrefs.SetString ("Audiosurf2PreviousSkin", skinPath);
		selectedSkinRelativePath = skinPath;
		int lastSlashIndex = selectedSkinRelativePath.LastIndexOf('/');
		selectedSkinFriendlyName = selectedSkinRelativePath.Substring(lastSlashIndex + 1);
		Messenger.Broadcast ("SkinChanged");
	}
	
	private void OnListItemUploadSelected(int index)
	{
		RingDesign rd = designs[index];
		SteamWorkshop.instance.UploadContent(true, rd.fullPath, rd.name, "description");
	}

	/// <summary>
	/// hasSelectedADesign lets only the first unlocked pick through, since a scene load follows it.
	/// Locked tiles receive Punch instead, though Start marks every design unlocked.
	/// </summary>
	public void OnListItemSelected(int index, GameObject tile)
	{
		if(hasSelectedADesign)
			return;
		
		if(designs[index].locked)
		{
			tile.BroadcastMessage("Punch");
		}
		else
		{
			hasSelectedADesign = true;
			RingDesignManager.SetSkinPath (designs[index].relativePath);
			Application.LoadLevel("SongAndScoresBrowser_overlay");
		}
	}

	/// <summary>
	/// Creates a row parent only when this column's count exceeds the rows made so far. Example:
	/// tiles in columns 2, 3, 2 land in rows 0, 0, 1; the first creates row 0 and the third creates
	/// row 1.
	/// </summary>
	private GameObject AddListItem(string itemText, UIGamepadCompass scrollListCompass, int modIndex, int col, bool isLocked, string tooltip, bool isUploadable = false)
	{
		IUIListObject newListItem = null;
		countsPerCol[col]++;
		if(rowParents.Count < countsPerCol[col])
		{
			rowParents.Add(scrollList.CreateItem(prefab_ListRowParent));
			scrollListCompass.AddChild(rowParents[countsPerCol[col]-1].gameObject.GetComponent<UIGamepadCompass>());
		}
		
		IUIListObject rowParent = rowParents[countsPerCol[col]-1];
		UIGamepadCompass rowCompass = rowParent.gameObject.GetComponent<UIGamepadCompass>();
		rowCompass.parentCompass = scrollListCompass;
		GameObject newBottomObj = (GameObject)Instantiate(prefab_ListItem);
		newBottomObj.transform.parent = rowParent.transform;
		newListItem = newBottomObj.GetComponent<UIListButton>();
		
		// X offsets within the row: column 0 at -81, 1 at -33, 2 at 31, 3 at 80.
		float leftEdge = -81;
		float rightEdge = 80;
		switch(col)
		{
		case 0:
			newBottomObj.transform.localPosition = new Vector3(leftEdge, 0, 0);
			break;
		case 1:
			newBottomObj.transform.localPosition = new Vector3(leftEdge + 48, 0, 0);
			break;
		case 2:
			newBottomObj.transform.localPosition = new Vector3(leftEdge + 112, 0, 0);
			break;
		case 3:
			newBottomObj.transform.localPosition = new Vector3(rightEdge, 0, 0);
			break;
		}
		
		GUITextCoach[] textSprites = ((UIListButton)newListItem).gameObject.GetComponentsInChildren<GUITextCoach>();
		foreach(GUITextCoach gtc in textSprites)
		{
			if(gtc.gameObject.name == "name")
			{
				gtc.SetText(itemText);
			}
		}
		
		// The tooltip's children are enabled just long enough for GetComponentInChildren, which
		// skips inactive objects by default, to find the text, then disabled again.
		if(!isLocked)
		{
			Transform tooltipOriginal = newListItem.transform.FindChild("Tooltip");
			for(int i = 0; i < tooltipOriginal.GetChildCount(); i++)
			{
				tooltipOriginal.GetChild(i).gameObject.SetActive(true);
			}
			GUITextCoach tooltipSprite = tooltipOriginal.gameObject.GetComponentInChildren<GUITextCoach>();
			tooltipSprite.SetText(tooltip);
			for(int i = 0; i < tooltipOriginal.GetChildCount(); i++)
			{
				tooltipOriginal.GetChild(i).gameObject.SetActive(false);
			}
		}
		
		newListItem.Index2 = modIndex;
		newListItem.AddValueChangedDelegate(new EZValueChangedDelegate(ItemSelectedDelegate));
		UIGamepadCompass itemCompass = ((UIListButton)newListItem).gameObject.GetComponent<UIGamepadCompass>();
		itemCompass.parentCompass = rowCompass;
		rowCompass.AddChild(itemCompass);
		
		// The upload button is found by its exact child name and wired to
		// UploadButtonSelectedDelegate.
		if(isUploadable)
		{
			for(int i = 0; i < newBottomObj.transform.childCount; i++)
			{
				if(newBottomObj.transform.GetChild(i).name == "UPLOAD Button")
				{
					UIButton mybtn = newBottomObj.transform.GetChild(i).gameObject.GetComponent<UIButton>();
					
					mybtn.gameObject.SetActive(true);
					mybtn.AddValueChangedDelegate(new EZValueChangedDelegate(this.UploadButtonSelectedDelegate));
				}
			}
		}
		
		prevCompassInThisRow = itemCompass;
		return newListItem.gameObject;
	}
}
