using UnityEngine;

public class ButtonItem : Item
{
	public string name;

	public string methodName;

	private static UnityEngine.Object prefab;

	public ButtonItem(string _name, string _methodName)
	{
		name = _name;
		methodName = _methodName;
	}

	/// <summary>
	/// Builds a label button whose click calls the named method on the menu, and returns it.
	/// </summary>
	public override GameObject make(Menu menu, Vector3 pos)
	{
		if (prefab == null)
		{
			prefab = Resources.Load("MenuButton");
		}
		GameObject buttonGO = menu.InstantiatePrefab(prefab);
		buttonGO.transform.localPosition = pos;
		buttonGO.transform.parent = menu.transform;
		buttonGO.layer = menu.drawLayer;

		UIButton k = buttonGO.GetComponent<UIButton>();
		k.scriptWithMethodToInvoke = menu;
		k.methodToInvoke = methodName;

		SpriteText n = buttonGO.GetComponentInChildren<SpriteText>();
		n.text = name;
		n.gameObject.layer = menu.drawLayer;
		n.characterSize = 19f;
		return buttonGO;
	}
}
