/*
 * At Start, when a character was just unlocked, redirects the NextScene component on the same
 * object to alternateNextScene, and logs an error if there is none.
 */
using UnityEngine;

public class NextScene_Setter : MonoBehaviour
{
	public enum NextSceneChangeConditions
	{
		None,
		JustUnlockedCharacter,
	}
	
	public NextSceneChangeConditions changeCodition;
	public string alternateNextScene;
	
	void Start()
	{
		switch(changeCodition)
		{
		case NextSceneChangeConditions.JustUnlockedCharacter:
			{
				if (Game.Instance.justUnlockedCharacters)
				{
					var nextScene = gameObject.GetComponent<NextScene>();
					if (nextScene != null)
					{
						// NextScene reads nextSceneName only when it loads, so this change applies
						// to a delayed automatic load as well.
						nextScene.nextSceneName = alternateNextScene;
					}
					else
					{
						Debug.LogError("NextScene not found");
					}
				}
				break;
			}
			
		}
	}
}
