/*
 * Builds three stacked text menus at Start (league, board and guide) and tracks a hovered row that
 * the vertical stick moves, with auto-repeat that speeds up while the stick is held. Fire1 stores
 * the player name, applies a league choice on the first menu, resets the row and slides the menus
 * one slot left. On the guide menu Fire1 also loads the SongSelector scene. Fire2 only steps
 * currentMenu back. Because MoveHoveredRow clamps against numRows, numRows has to be switched to
 * the new menu's count after every menu change. The parent object wobbles every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;



public class CharacterSelector : MonoBehaviour
{
	public GameObject[] objects;

	public TextMesh leagueText;
	public Transform leagueHighlighter;
	public TextMesh boardText;
	public Transform boardHighlighter;
	public TextMesh guideText;
	public Transform guideHighlighter;

	public SongBrowser_NameCaptureField playerNameEntry;
	

    /// <summary>
    /// Seconds between auto-repeat steps while the stick is held. It shrinks during a hold and is
    /// restored from scrollTimeThresholdOrig.
    /// </summary>
    public float scrollTimeThreshold = 0.15f;
	public float rowHeight = 5.7f;
	

	/// <summary>
	/// Three slot positions captured at Start: this object's own local position, then the board and
	/// guide texts' start positions.
	/// </summary>
	Vector3[] menuPositions;
	int hoveredRow;
	int numRows;
	/// <summary>
	/// numRows1..3 hold the line counts of the league, board and guide menus. numRows is the active
	/// copy that every clamp reads.
	/// </summary>
	int numRows1;
	int numRows2;
	int numRows3;

	Transform songListTransform;
	Vector3 baseSongListPosition;

	float rotCounter;
	float rotCounter2;

	float stickVertical;
	float prevStickVertical;
	int stickVerticalDir;
	float stickVerticalCounter;

	float scrollTimeThresholdOrig;

	Transform parentTransform;
	Quaternion baseParentRotation;

	List<int> selectedRowHistory;

	float highlighterXOffset;
	float highlighterYOffset;

	int currentMenu;//0=league, 1=board, 2=guide


	void Start()
	{
		// Offsets are read from the league highlighter but applied to whichever highlighter is
		// active.
		highlighterXOffset = leagueHighlighter.localPosition.x;
		highlighterYOffset = leagueHighlighter.localPosition.y;

		menuPositions = new Vector3[3];
		menuPositions[0] = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		menuPositions[1] = new Vector3(boardText.transform.localPosition.x, boardText.transform.localPosition.y, boardText.transform.localPosition.z);
		menuPositions[2] = new Vector3(guideText.transform.localPosition.x, guideText.transform.localPosition.y, guideText.transform.localPosition.z);

		scrollTimeThresholdOrig = scrollTimeThreshold;
		// Only the league text's start position is kept. MoveHoveredRow uses it as the scroll
		// origin for every menu.
		songListTransform = leagueText.gameObject.transform;
		baseSongListPosition = songListTransform.localPosition;

		parentTransform = gameObject.transform.parent;
		// Wobble rotations in Update are applied on top of this captured rotation, so the wobble
		// does not accumulate.
		baseParentRotation = parentTransform.localRotation;
		

		// Each appended line is followed by an increment, so the count always equals the number of
		// lines the text shows.
		numRows1 = 0;
		leagueText.text = "Casual\n";
		++numRows1;
		leagueText.text += "Pro\n";
		++numRows1;
		leagueText.text += "Elite\n";
		++numRows1;

		numRows2 = 0;
        boardText.text = "Hindsight\n";
        ++numRows2;
        boardText.text += "Chain Breaker\n";
        ++numRows2;
        boardText.text += "Orchestrated Assault\n";
        ++numRows2;
        boardText.text += "Hightower\n";
        ++numRows2;
        boardText.text += "UUDDLRLRBAS\n";
        ++numRows2;
        boardText.text += "Kiterider\n";
        ++numRows2;
        boardText.text += "Imagine\n";
        ++numRows2;

        numRows3 = 0;
        guideText.text = "Metro\n";
		++numRows3;
		guideText.text += "Joga (LOCKED)\n";
		++numRows3;
		guideText.text += "Dune (LOCKED)\n";
		++numRows3;
		guideText.text += "Abominable (LOCKED)\n";
		++numRows3;
		guideText.text += "Swell (LOCKED)\n";
		++numRows3;
		guideText.text += "Meat Boy (LOCKED)\n";
		++numRows3;
		
		numRows = numRows1;

		// numRows is 3 here, so the league menu opens on row 2 (Elite).
		ResetHoveredRow(2);


	}

	void MoveHoveredRow(int stickVerticalDir)
	{
		hoveredRow += stickVerticalDir;
		// Clamps to 0..numRows-1. With 3 rows, a move to -1 stays at 0 and a move to 3 stays at 2.
		hoveredRow = Mathf.Min(numRows-1, Mathf.Max(0, hoveredRow));

		// Defaults to the league pair, which is also what any currentMenu outside 0..2 gets.
		Transform highTransform = leagueHighlighter.transform;
		Transform textTransform = leagueText.transform;
		if(currentMenu == 0)
		{
			highTransform = leagueHighlighter.transform;
			textTransform = leagueText.transform;
		}
		else if(currentMenu == 1)
		{
			highTransform = boardHighlighter.transform;
			textTransform = boardText.transform;
		}
		else if(currentMenu == 2)
		{
			highTransform = guideHighlighter.transform;
			textTransform = guideText.transform;
		}
		// Rows stack downward. Row 2 puts the highlighter at highlighterYOffset - 11.4.
		highTransform.localPosition = new Vector3(highlighterXOffset, highlighterYOffset + -hoveredRow * rowHeight, 0);
		// Past row 10 the text slides up one rowHeight per extra row; row 12 shifts it by 11.4.
		// baseSongListPosition is the league text's start, so only the league text snaps back
		// there.
		if(hoveredRow > 10)
		{
			Vector3 newListPosition = baseSongListPosition;
			newListPosition.y += rowHeight * (hoveredRow - 10);
			textTransform.localPosition = newListPosition;
		}
		else if(currentMenu == 0)
		{
			textTransform.localPosition = baseSongListPosition;
		}
	}

	void ResetHoveredRow()
	{
		ResetHoveredRow(0);
	}
	/// <summary>
	/// A row at or past numRows falls back to 0.
	/// </summary>
	void ResetHoveredRow(int newRow)
	{
		if(newRow < numRows)
		{
			hoveredRow = newRow;
		}
		else
		{
			hoveredRow = 0;
		}
		// Sets the league highlighter directly. MoveHoveredRow(0) then re-clamps the row and
		// positions the current menu's highlighter and text.
		leagueHighlighter.localPosition = new Vector3(highlighterXOffset, highlighterYOffset + -hoveredRow * rowHeight, 0);
		MoveHoveredRow(0);
	}

	/// <summary>
	/// A moveDir of 1 tweens all three texts one slot left over 1 second, in local space with z
	/// forced to 0. Any other moveDir only changes currentMenu.
	/// </summary>
	void MoveToNextMenu(int moveDir)
	{
		float dur = 1.0f;
		if(moveDir == 1)
		{
			Vector3 posToMoveTo;
			if(currentMenu == 0)
			{
				// A negated slot x is used as the off-screen position on the far side of slot 0.
				posToMoveTo = new Vector3(-menuPositions[1].x, menuPositions[1].y, menuPositions[1].z);
				iTween.MoveTo(leagueText.gameObject, iTween.Hash("x", posToMoveTo.x, "y", posToMoveTo.y, "z", 0, "time", dur, "isLocal", true) );
				posToMoveTo = menuPositions[0];
				iTween.MoveTo(boardText.gameObject, iTween.Hash("x", posToMoveTo.x, "y", posToMoveTo.y, "z", 0, "time", dur, "isLocal", true) );
				posToMoveTo = menuPositions[1];
				iTween.MoveTo(guideText.gameObject, iTween.Hash("x", posToMoveTo.x, "y", posToMoveTo.y, "z", 0, "time", dur, "isLocal", true) );
			}
			else if(currentMenu == 1)
			{
				posToMoveTo = new Vector3(-menuPositions[2].x, menuPositions[2].y, menuPositions[2].z);
				iTween.MoveTo(leagueText.gameObject, iTween.Hash("x", posToMoveTo.x, "y", posToMoveTo.y, "z", 0, "time", dur, "isLocal", true) );
				posToMoveTo = new Vector3(-menuPositions[1].x, menuPositions[1].y, menuPositions[1].z);
				iTween.MoveTo(boardText.gameObject, iTween.Hash("x", posToMoveTo.x, "y", posToMoveTo.y, "z", 0, "time", dur, "isLocal", true) );
				posToMoveTo = menuPositions[0];
				iTween.MoveTo(guideText.gameObject, iTween.Hash("x", posToMoveTo.x, "y", posToMoveTo.y, "z", 0, "time", dur, "isLocal", true) );
			}
		}

		currentMenu+=moveDir;
	}

	void Update()
    {
		//exit game
		if(Input.GetButtonDown("BACK"))
		{
			Application.Quit();
		}

		// The parent tilts ±6° about x over one period of about 6.3 s, and ±17° about y at half
		// that rate, about 12.6 s per period.
		rotCounter += Time.deltaTime;
		rotCounter2 += 0.5f * Time.deltaTime;
    	Quaternion newQuat = baseParentRotation;
		newQuat *= Quaternion.AngleAxis(6 * Mathf.Sin(rotCounter), Vector3.right);
		newQuat *= Quaternion.AngleAxis(17 * Mathf.Sin(rotCounter2), Vector3.up);
		parentTransform.localRotation = newQuat;

		if (Input.GetButtonDown("Fire1"))
        {
			// The name is stored on every Fire1 press, whatever menu is showing.
			Game.Instance.SetPlayerName(playerNameEntry.GetPlayerName());

			if(currentMenu == 0)
			{
				// Row indices map to leagues in the order the lines were appended in Start.
				switch(hoveredRow)
				{
					case 0:
						Game.Instance.SetLeague(Game.Leagues.Casual);
						break;
					case 1:
						Game.Instance.SetLeague(Game.Leagues.Pro);
						break;
					case 2:
						Game.Instance.SetLeague(Game.Leagues.Elite);
						break;
					default:
						break;
				}
			}
			else if(currentMenu == 1)
			{

			}
			else if(currentMenu == 2)
			{
            	// Execution continues this frame after the load call, so currentMenu still steps
            	// to 3. None of the cases below match 3, so numRows stays unchanged.
            	Application.LoadLevel("SongSelector");
			}
			
			// The row resets before the menu switch and the numRows update. Row 0 is valid for any
			// non-empty menu, so this order is harmless.
			ResetHoveredRow();
			MoveToNextMenu(1);
			switch(currentMenu)
			{
				case 0:
					numRows = numRows1;
					break;
				case 1:
					numRows = numRows2;
					break;
				case 2:
					numRows = numRows3;
					break;
			}
        }
		if(Input.GetButtonDown("Fire2"))
		{
			MoveToNextMenu(-1);
			// A currentMenu below 0 falls through to the league count.
			numRows = (currentMenu == 1) ? numRows2 : ((currentMenu == 2) ? numRows3 : numRows1);
		}

		// Comparing with the previous frame's axis value separates a fresh push from a held stick.
		prevStickVertical = stickVertical;
		stickVertical = Input.GetAxisRaw("Vertical");
		if(stickVertical != 0)
		{
			if(prevStickVertical == 0)
			{
				scrollTimeThreshold = scrollTimeThresholdOrig;
				// Up on the stick gives -1 because lower row indices sit higher on screen.
				stickVerticalDir = (stickVertical > 0)?-1:1;
				MoveHoveredRow(stickVerticalDir);
				stickVerticalCounter = 0;
			}
			else
			{
				int dirToCheck = (stickVertical > 0)?-1:1;
				if(dirToCheck == stickVerticalDir)
				{
					stickVerticalCounter += Time.deltaTime;
					// A loop rather than an if, so one long frame can step several rows.
					while(stickVerticalCounter > scrollTimeThreshold)
					{
						MoveHoveredRow(stickVerticalDir);
						stickVerticalCounter -= scrollTimeThreshold;
						// Each repeat shortens the delay by 0.01 s. Starting at 0.15, the delay
						// reaches the 0.03 floor after about 12 repeats.
						scrollTimeThreshold -= 0.01f;
						if(scrollTimeThreshold < 0.03f) scrollTimeThreshold = 0.03f;
					}
				}
				else
				{
					scrollTimeThreshold = scrollTimeThresholdOrig;
					stickVerticalCounter =0;
					stickVerticalDir = dirToCheck;
					MoveHoveredRow(stickVerticalDir);
				}
			}
		}
		else
		{
			// Releasing the stick restores the original delay, so the next hold starts slow again.
			scrollTimeThreshold = scrollTimeThresholdOrig;
			stickVerticalCounter = 0;
		}
    }
}
