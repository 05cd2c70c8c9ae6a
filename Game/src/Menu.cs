/*
 * Runs one menu screen. setContents builds item rows, stacks them and links them for gamepad
 * up/down movement, then activate shows the menu and focuses a row. startOtherMenu spawns a child
 * menu, hides this one and remembers the selected row. The child's onBack destroys itself and
 * reactivates this menu with that row focused. Pieces are parented to the menu and placed on its
 * drawLayer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Menu : MonoBehaviour
{
	public GameObject backgroundPrefab;

	public GameObject backButtonPrefab;

	[HideInInspector]
	public int drawLayer;

	private Menu previousMenu;

	[HideInInspector]
	public List<GameObject> contents;

	[HideInInspector]
	public GameObject background;

	private int savedMenuSelPos = -1;

	public GameObject InstantiatePrefab(UnityEngine.Object prefab)
	{
		return InstantiatePrefab(prefab, Vector3.zero, Quaternion.identity);
	}

	public GameObject InstantiatePrefab(UnityEngine.Object prefab, Vector3 pos, Quaternion q)
	{
		return (GameObject)UnityEngine.Object.Instantiate(prefab, pos, q);
	}

	public void setContents(Item[] items)
	{
		int itemHeight = 10;
		contents = new List<GameObject>();

		// Integer arithmetic centres the rows on y=0: with 3 items the top is -5 + 30/2 = 10,
		// giving rows at 10, 0 and -10; with 2 items the rows sit at 5 and -5.
		Vector3 itemTop = new Vector3(0f,
			-5 + items.Length*itemHeight/2,
			0f);

		foreach (Item i in items) {
			contents.Add(i.make(this, itemTop));
			itemTop.y -= itemHeight;
		}

		// Each returned row object needs a UIGamepadCompass. The links wrap, so up from the first
		// row goes to the last and down from the last goes to the first.
		for(int j=0; j < contents.Count; j++) {
			GameObject i = contents[j];

			UIGamepadCompass compass = i.GetComponent<UIGamepadCompass>();
			compass.nextUp = (j > 0 ? contents[j-1].GetComponent<UIGamepadCompass>() :
				contents[contents.Count-1].GetComponent<UIGamepadCompass>());
			compass.nextDown = (j < contents.Count-1 ? contents[j+1].GetComponent<UIGamepadCompass>() :
				contents[0].GetComponent<UIGamepadCompass>());
		}

		activate();
	}

	public virtual void activate()
	{
		gameObject.SetActiveRecursively(true);
		foreach (GameObject i in contents) {
			i.transform.localScale = new Vector3(1f, 1f, 1f);
			UIButton j = i.GetComponent<UIButton>();
			if (j != null) {
				j.SetControlState(UIButton.CONTROL_STATE.NORMAL, true);
			}
		}
		// Needs at least one row in contents. The saved index is used once and then cleared, so a
		// later activate falls back to the first row.
		UIGamepadManager.instance.HoverFocusTo(savedMenuSelPos >= 0
			? contents[savedMenuSelPos] : contents[0]);
		savedMenuSelPos = -1;
	}

	public void deactivate()
	{
		gameObject.SetActiveRecursively(false);
	}

	private GameObject instantiate(GameObject obj, Vector3 v, Quaternion q)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(obj, v, q);
		gameObject.transform.parent = transform;
		gameObject.gameObject.layer = drawLayer;
		gameObject.layer = drawLayer;
		// Only direct children are moved to drawLayer; deeper descendants keep their layer.
		foreach (Transform item in gameObject.gameObject.transform)
		{
			item.gameObject.layer = drawLayer;
		}
		return gameObject;
	}

	public void startOtherMenu(string resourceName, int menuOptionIndex)
	{
		GameObject i = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(resourceName),
			Vector3.zero, Quaternion.AngleAxis(0, new Vector3(1f, 0f, 0f)));
		Menu menu = i.GetComponent<Menu>();
		savedMenuSelPos = menuOptionIndex;
		deactivate();
		menu.drawLayer = drawLayer;
		menu.previousMenu=this;
		menu.savedMenuSelPos = -1;
	}

	public virtual void onBack()
	{
		UnityEngine.Object.Destroy(gameObject);
		// Unity's bool conversion is false when previousMenu is unset or already destroyed.
		if((bool)previousMenu)
			previousMenu.activate();
	}

	public void assert(bool ok)
	{
		if(!ok)
			throw new Exception("assertion error");
	}

	private void defaultPrefab(ref GameObject bo, string name)
	{
		if(bo != null) return;
		bo = (GameObject) Resources.Load(name);
		assert(bo != null);
	}

	public virtual void Start()
	{
		defaultPrefab(ref backgroundPrefab, "MenuBackground");
		background = instantiate(backgroundPrefab,
			Vector3.zero,
			Quaternion.AngleAxis(-90,
			new Vector3(1f, 0f, 0f)));
	}
}
