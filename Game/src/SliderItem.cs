/*
 * Builds a labelled slider row for a Menu: make creates a label and a slider from prefabs cached
 * in static fields shared by all SliderItem instances. The slider is placed 58 units right of the
 * label, and every slider value change is forwarded to the caller's callback.
 */
using System;
using UnityEngine;

public class SliderItem : Item
{
	public delegate void Callback(float state);

	public string name;

	private Callback callback;

	public float startState;

	private Menu menu;

	private static UnityEngine.Object prefab;

	private static UnityEngine.Object labelPrefab;

	public SliderItem(string _name, Callback _callback, float _startState)
	{
		name = _name;
		callback = _callback;
		startState = _startState;
	}

	private void onChange(IUIObject x)
	{
		callback(((UISlider)x).Value);
	}

	public override GameObject make(Menu _menu, Vector3 pos)
	{
		menu = _menu;
		if (prefab == null)
		{
			prefab = Resources.Load("MenuSlider");
		}
		if (labelPrefab == null)
		{
			labelPrefab = Resources.Load("MenuButton");
		}

		// label
		GameObject text = menu.InstantiatePrefab(labelPrefab);
		text.transform.localPosition = pos;
		text.transform.parent = menu.transform;
		text.layer = menu.drawLayer;
		// The label carries a MenuSlideCatcher, whose slide method moves the slider linked to it
		// below.
		text.AddComponent("MenuSlideCatcher");

		// slider
		GameObject slider = menu.InstantiatePrefab(prefab);
		slider.transform.localPosition = pos + new Vector3(58f, 0f, 0f);
		slider.transform.parent = menu.transform;
		slider.layer = menu.drawLayer;
		
		UISlider k = slider.GetComponent<UISlider>();
		k.AddValueChangedDelegate(onChange);

		SpriteText l = text.GetComponentInChildren<SpriteText>();
		l.text = name;
		l.gameObject.layer = menu.drawLayer;
		l.characterSize = 19f;
		l.SetAlignment(SpriteText.Alignment_Type.Right);
		l.SetAnchor(SpriteText.Anchor_Pos.Middle_Right);
		MenuSlideCatcher n = text.GetComponent<MenuSlideCatcher>();
		n.slider = k;

		k.defaultValue = startState;

		// Returning the label makes it the row that Menu focuses and links for gamepad navigation.
		return text;
	}
}
