/*
 * Shows the best jump's breakdown from ScorecardFinal once after a song ends. The static
 * finalizedAndNew flag gates the display and Start clears it, so later loads hide the panel.
 */
using UnityEngine;

public class RideStatsDisplay : MonoBehaviour 
{
	public SpriteText[] tricks;
	public SpriteText[] trickPoints;
	public SpriteText blocksCarried;
	public SpriteText blocksBonus;
	public SpriteText bestJumpPoints;
	public SpriteText numJumps;
	public SpriteText finalScore;


	void Awake()
	{
		if(!ScorecardFinal.finalizedAndNew)
			this.gameObject.SetActiveRecursively(false); // only shows if you just finished a song, else all info destroyed
	}
	
	/// <summary>
	/// Ids 0 to 3 map to fixed values; any other id falls back to 150.
	/// </summary>
	private int GetTrickPoints(int trickID)
	{
		switch(trickID)
		{
		case 0:
			return 150;
		case 1:
			return 1000;
		case 2:
			return 3000;
		case 3:
			return 10000;
		}
		return 150;
	}

	void Start () 
	{
		if(ScorecardFinal.finalizedAndNew && ScorecardFinal.bestExecutedJump.trickCompletedCounts!=null)
		{
			// The length of trickPoints drives the loop, so trickCompletedCounts needs at least as
			// many entries.
			for(int x=0; x<this.trickPoints.Length; x++)
			{
				// The "#,#" format groups thousands, so 3000 becomes "3,000", and it renders zero
				// as an empty string.
				trickPoints[x].Text = ScorecardFinal.bestExecutedJump.trickCompletedCounts[x] + "x " + GetTrickPoints(x).ToString("#,#");
			}
			
			blocksBonus.Text = "Block Multiplier: x"+ScorecardFinal.bestExecutedJump.trickScoreMultiplier;
			blocksCarried.Text = "(" + ScorecardFinal.bestExecutedJump.blocksCarried + " blocks carried up)";
		
			bestJumpPoints.Text = "Jump Points: " + ScorecardFinal.bestExecutedJump.points.ToString("#,#");
			numJumps.Text = "Total Jumps: " + ScorecardFinal.numJumps;
			finalScore.Text = "Total Song Score: " + ScorecardFinal.finalScore.ToString("#,#");
			
			ScorecardFinal.finalizedAndNew = false;
		}
	}
}
