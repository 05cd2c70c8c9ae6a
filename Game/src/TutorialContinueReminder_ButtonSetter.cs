/*
 * At Start, picks the button's label and handler name from a static flag. Because the flag is
 * static, it keeps its value between scenes.
 */
using UnityEngine;

public class TutorialContinueReminder_ButtonSetter : MonoBehaviour {

	public UIButton button;
	public SpriteText buttonText;
	
	public static bool continueTutorialToGameplay = true;
	
	void Start () {
		if ( continueTutorialToGameplay )
		{
			buttonText.Text = "Play" ;
			button.methodToInvoke = "ToGameplay";
		}
		else
		{
			buttonText.Text = "View Jumps";
			button.methodToInvoke = "ToMinimapJumpsScreen";
		}
	}
}
