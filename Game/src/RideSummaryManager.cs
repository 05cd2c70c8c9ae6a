/*
 * Writes the end-of-ride score summary and registers the song with LeaderboardData; CloseMe
 * chooses the next scene.
 */
using UnityEngine;

public class RideSummaryManager : MonoBehaviour 
{
	public GUITextCoach summaryText;
	
	void Start()
	{
		string msg = "Raw Points: " + ScorecardFinal.mod_RawScore;
		if(ScorecardFinal.mod_BonusLines != null)
		{
			for(int ctr=0; ctr<ScorecardFinal.mod_BonusLines.Length; ctr++)
			{
				msg += "\n" + ScorecardFinal.mod_BonusLines[ctr];
			}
		}
		msg += "\nFinal Score: " + ScorecardFinal.finalScore;
		
		summaryText.SetText(msg);
		// Song length is passed in whole milliseconds, truncated: 183.4567 seconds becomes 183456.
		LeaderboardData.instance.setSong(ScorecardFinal.artistName, ScorecardFinal.songName, (int)(ScorecardFinal.songSeconds * 1000));
	}
	
	public void CloseMe()
	{
		// Freshly unlocked characters take precedence over the song browser.
		if(Game.Instance.justUnlockedCharacters)
		{
			Application.LoadLevel("CharacterSelector_Jump");
			return;
		}
		Application.LoadLevel("SongAndScoresBrowser_overlay");
	}
}
