// Stand-in for the EZGUI widget kit's SpriteText: a text label holding its string and layout settings (drawn by nothing).
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Alignment_Type { Left, Center, Right }
	public enum Anchor_Pos { Upper_Left, Upper_Center, Upper_Right, Middle_Left, Middle_Center, Middle_Right, Lower_Left, Lower_Center, Lower_Right }

	public string text = "";
	public float characterSize = 1f;
	public float maxWidth;
	public Camera renderCamera;
	public Alignment_Type alignment;
	public Anchor_Pos anchor;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public void SetAlignment(Alignment_Type a)
	{
		alignment = a;
	}

	public void SetAnchor(Anchor_Pos a)
	{
		anchor = a;
	}
}
