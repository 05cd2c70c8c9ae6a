/*
 * Builds a labelled checkbox row for a Menu: make creates a label button and a toggle box from
 * prefabs cached in static fields shared by all CheckItem instances. Pressing the label toggles
 * the box through MenuBoxPoker, and every toggle change reaches the caller's callback as a float
 * state number.
 */
using UnityEngine;

public class CheckItem : Item
{
	public delegate void Callback(float state);

	public string name;

	private Callback callback;

	public bool startState;

	private Menu menu;

	private static UnityEngine.Object prefab;

	private static UnityEngine.Object labelPrefab;

	public CheckItem(string _name, Callback _callback, bool _startState)
	{
		name = _name;
		callback = _callback;
		startState = _startState;
	}

	/// <summary>
	/// The cast holds because this handler is only registered on the UIStateToggleBtn built in
	/// make.
	/// </summary>
	private void onChange(IUIObject x)
	{
		callback(((UIStateToggleBtn)x).StateNum);
	}

	public override GameObject make(Menu _menu, Vector3 pos)
	{
		menu = _menu;
		if (prefab == null)
		{
			prefab = Resources.Load("MenuCheck");
		}
		if (labelPrefab == null)
		{
			labelPrefab = Resources.Load("MenuButton");
		}
		GameObject labelGO = menu.InstantiatePrefab(labelPrefab);
		labelGO.transform.localPosition = pos;
		labelGO.transform.parent = menu.transform;
		labelGO.layer = menu.drawLayer;
		labelGO.AddComponent("MenuBoxPoker");
		MenuBoxPoker l = labelGO.GetComponent<MenuBoxPoker>();

		// Pressing the label calls poke on the MenuBoxPoker, which toggles the box linked below.
		UIButton k = labelGO.GetComponent<UIButton>();
		k.scriptWithMethodToInvoke = l;
		k.methodToInvoke = "poke";

		SpriteText n = labelGO.GetComponentInChildren<SpriteText>();
		n.text = name;
		n.gameObject.layer = menu.drawLayer;
		n.characterSize = 19f;
		n.SetAlignment(SpriteText.Alignment_Type.Right);
		n.SetAnchor(SpriteText.Anchor_Pos.Middle_Right);
		GameObject boxGO = menu.InstantiatePrefab(prefab);
        boxGO.transform.parent = menu.transform;
		boxGO.layer = menu.drawLayer;
		boxGO.transform.localPosition = pos + new Vector3(-2f, 0f, 0f);
		UIStateToggleBtn p = boxGO.GetComponent<UIStateToggleBtn>();
		p.AddValueChangedDelegate(onChange);
		l.box = p;
		p.SetToggleState(startState ? 1 : 0);
		// The label is returned instead of the box, so Menu.setContents uses the label's
		// UIGamepadCompass for navigation.
		return labelGO;
	}
}
