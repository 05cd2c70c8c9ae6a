/*
 * Shows one child object for the hovered button. Each frame, Update finds the highlighted button
 * and swaps which child is active. It can also move their shared parent into place and rewrite the
 * child's description with league unlock hints. Start caches each child's original description
 * text, so Update always rebuilds from that base. buttons, children and leagues are matched by
 * index.
 */
using UnityEngine;

public class ActivateChildrenByButtonStates : MonoBehaviour
{
	public UIButton[] buttons;
	public GameObject[] children;
	public Game.Leagues[] leagues;
	public bool moveParentTransformOnHoverChange;

	string[] descriptionTexts;
	SpriteText[] descriptionSpriteTexts;
	/// <summary>
	/// -1 means no child has been shown yet. The value is kept when nothing is hovered, so the last
	/// hovered child stays visible.
	/// </summary>
	int activeID=-1;


	void Start()
	{
		//ensure same amount of buttons as children
		if (buttons.Length != children.Length)
		{
			Debug.LogError("ActivateChildrenByButtonStates: input array lengths don't match");
		}

		descriptionTexts=new string[children.Length];
		descriptionSpriteTexts=new SpriteText[children.Length];
		for (int i = 0; i < children.Length; i++)
		{
			children[i].active = false;

			// Only a direct child named CharText is used, and its starting text becomes the base
			// for later hint text.
			int numChildren=children[i].transform.GetChildCount();
			for (int ii = 0; ii < numChildren; ii++)
			{
				if (children[i].transform.GetChild(ii).gameObject.name == "CharText")
				{
					descriptionSpriteTexts[i] = children[i].transform.GetChild(ii).gameObject.GetComponent<SpriteText>();
					descriptionTexts[i] = descriptionSpriteTexts[i].Text;
				}
			}
		}
	}
	
	void Update()
	{
		int oldActiveID = activeID;
		// The loop does not stop at the first match, so if several buttons are OVER or ACTIVE, the
		// highest index wins.
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i].controlState == UIButton.CONTROL_STATE.OVER || buttons[i].controlState == UIButton.CONTROL_STATE.ACTIVE)
			{
				activeID = i;
			}
		}

		if (activeID != oldActiveID)
		{
			children[activeID].SetActiveRecursively(true);
			// On the first change oldActiveID is still -1, so there is nothing to hide.
			if (oldActiveID >= 0)
			{
				children[oldActiveID].SetActiveRecursively(false);
			}

			if (moveParentTransformOnHoverChange)
			{
				children[activeID].transform.parent.position = new Vector3(200,64,-2);
				children[activeID].transform.parent.gameObject.SendMessage("Open");

				if (leagues != null)
				{
					switch (leagues[activeID])
					{
						case Game.Leagues.Casual:
						default:
							// Casual and any other league land here. Index 0 never gets a hint,
							// and higher indexes show one until the first tutorial is finished.
							if (activeID > 0)
							{
								if(Game.Instance.settings.finishedTutorial1)
								{
									// The text is always rebuilt from the cached base, so the
									// hints never pile up over repeated hovers.
									descriptionSpriteTexts[activeID].Text = descriptionTexts[activeID];
								}else
								{
									descriptionSpriteTexts[activeID].Text = descriptionTexts[activeID]+"\nUnlock: finish tutorial";
								}
							}else
							{
								descriptionSpriteTexts[activeID].Text=descriptionTexts[activeID];
							}
						break;
						case Game.Leagues.Pro:
							if (Game.Instance.settings.unlockedPro)
							{
								descriptionSpriteTexts[activeID].Text = descriptionTexts[activeID];
							}else
							{
								descriptionSpriteTexts[activeID].Text = descriptionTexts[activeID]+"\nUnlock: finish tutorial";
							}
						break;
						case Game.Leagues.Elite:
							if (Game.Instance.settings.unlockedElite)
							{
								descriptionSpriteTexts[activeID].Text = descriptionTexts[activeID];
							}else
							{
								descriptionSpriteTexts[activeID].Text = descriptionTexts[activeID]+"\nUnlock: 12,000 pts in 1 jump.";
							}
						break;
					}
				}
			}
		}
	}
	
}
