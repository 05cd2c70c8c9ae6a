/*
 * Runs a main menu drawn as one multi-line TextMesh, with a highlighter bar placed over the
 * hovered row. Start writes eight rows and caches the starting positions of the highlighter and
 * the list, and every later placement uses those as its origin. Update sways the menu's parent and
 * acts on the confirm button according to the hovered row. It also sends the highlighter back to
 * the top on cancel and turns the vertical axis into single steps with an accelerating
 * auto-repeat.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {

	public GameObject[] objects;
	public TextMesh songListText;
	public Transform rowHighlighter;
	public float scrollTimeThreshold = 0.15f;
	public float rowHeight = 2.341f;
	public SongBrowser_NameCaptureField playerNameEntry;

	int hoveredRow = 0;
	int numRows;
	private float hoveredRowXPos;
	private float hoverHeightOffset = -1.25f;
	private Transform songListTransform;
	private Vector3 baseSongListPosition;


	// Use this for initialization
	void Start () 
	{

		hoveredRowXPos = rowHighlighter.localPosition.x;
		hoverHeightOffset = rowHighlighter.localPosition.y;
		// scrollTimeThreshold shrinks during auto-repeat, so the inspector value is kept here to
		// restore it on each new press, release or reversal.
		scrollTimeThresholdOrig = scrollTimeThreshold;
		songListTransform = songListText.gameObject.transform;
		baseSongListPosition = songListTransform.localPosition;
		parentTransform = gameObject.transform.parent;
		baseParentRotation = parentTransform.localRotation;

		numRows=0;
		songListText.text = "Play Jump Mode\n";
		numRows++;
		songListText.text += "Play Puzzle Mode\n";
		numRows++;
		songListText.text += "Play Duel Mode\n";
		numRows++;
		songListText.text += "Browse Online Scores\n";
		numRows++;
		songListText.text += "Watch Visualizer\n";
		numRows++;
		songListText.text += "Help\n";
		numRows++;
		songListText.text  += "Options\n";
		numRows++;
		songListText.text  += "Exit";
		numRows++;
		
		
	}
	float rotCounter = 0f;
	float rotCounter2 = 0f;
	
	float stickVertical = 0;
	float prevStickVertical = 0;
	int stickVerticalDir = 0;
	float stickVerticalCounter = 0f;
	float scrollTimeThresholdOrig;
	Transform parentTransform;
	Quaternion baseParentRotation;
	System.Collections.Generic.List<int> selectedRowHistory;
	
	
		
	void MoveHoveredRow(int stickVerticalDir)
	{
		hoveredRow += stickVerticalDir;
		// Clamps to 0..numRows-1, so with eight rows a step down from row 7 stays at 7. The
		// highlighter sits rowHeight lower per row, e.g. row 3 is 3 * 2.341 = 7.023 units below
		// row 0.
		hoveredRow = Mathf.Min(numRows - 1, Mathf.Max(0, hoveredRow));
		rowHighlighter.localPosition = new Vector3(hoveredRowXPos, hoverHeightOffset + -hoveredRow * rowHeight, 0);
		
		//offscreen rows mark
		if (hoveredRow > 10){
			// Past row 10 the list is lifted one rowHeight per extra row, e.g. row 12 lifts it by
			// 2 * rowHeight.
			Vector3 pos = baseSongListPosition;
			pos.y += rowHeight * (hoveredRow - 10);
			songListTransform.localPosition = pos;
		} else {	
			songListTransform.localPosition = baseSongListPosition;
		}
	}
	
	//This restores the white highlighter to the start row, so you will not
	//start off from a pevious selection, which happens after entering song browser via backspace
	void ResetHoveredRow()
	{
		ResetHoveredRow(0);
	}
	
	void ResetHoveredRow(int newRow)
	{
		// A newRow past the end falls back to 0. A negative one passes this check but is caught by
		// the clamp in MoveHoveredRow(0), which also resets the list scroll.
		if (newRow < numRows) {
			hoveredRow = newRow;
		} else {
			hoveredRow = 0;
		}
		rowHighlighter.localPosition = new Vector3(hoveredRowXPos, hoverHeightOffset + -hoveredRow * rowHeight, 0);
		MoveHoveredRow(0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetButtonDown("BACK")) {
			Application.Quit ();
		}
		
		rotCounter += Time.deltaTime;

		// rotCounter2 runs at half the speed of rotCounter, so the parent tilts up to 6 degrees
		// about x and 17 degrees about y on two different periods.
		rotCounter2 += 0.5f * Time.deltaTime;
		
		Quaternion newParentRotation = baseParentRotation;
		newParentRotation *= Quaternion.AngleAxis (6f * Mathf.Sin (rotCounter), Vector3.right);
		newParentRotation *= Quaternion.AngleAxis (17f * Mathf.Sin (rotCounter2), Vector3.up);
		parentTransform.localRotation = newParentRotation;
		
		if (Input.GetButtonDown("Fire1"))
		{
			// The entered name is stored before any menu action, so the scene loaded below sees
			// it.
			Game.Instance.SetPlayerName(playerNameEntry.GetPlayerName());
			switch(hoveredRow)
			{
				case 0:
					Game.Instance.playerCount = 1;
					Game.Instance.SetMode(Game.Modes.Tricky);
					Application.LoadLevel("CharacterSelector");
				break;
				case 1:
					Game.Instance.playerCount = 1;
					Game.Instance.SetMode(Game.Modes.Puzzle);
					Application.LoadLevel("CharacterSelector");
				break;

				case 2:
				break;
				
				case 3:
				break;
				
				case 4:
				break;
				
				case 5:
				break;
				
				case 6:
				break;
				
				case 7:
					Application.Quit ();
					//exit
				break;
				
				default: break;
			}
		}
		
		if (Input.GetButtonDown("Fire2"))
		{
			ResetHoveredRow(0);
		}
		
					

		
		prevStickVertical = stickVertical;
		stickVertical = Input.GetAxisRaw("Vertical");

		
		if (stickVertical != 0) {
			if (prevStickVertical == 0) {
				//pressing down right now
				scrollTimeThreshold = scrollTimeThresholdOrig;
				// A positive axis (up) steps to a lower row index, which is drawn higher on
				// screen.
				stickVerticalDir = stickVertical > 0 ? -1 : 1;
				
				MoveHoveredRow(stickVerticalDir);
				
				stickVerticalCounter = 0;
			} else {
				
				int newStickVerticalDir = stickVertical > 0 ? -1 : 1;
				
				if (newStickVerticalDir == stickVerticalDir) {
					//Still pressing down
					
					stickVerticalCounter += Time.deltaTime;
					// Each elapsed threshold moves one row and shortens the next wait by 0.01 s,
					// down to a floor of 0.03 s. From the default 0.15 s, steps come after 0.15,
					// 0.14, 0.13 s and so on, and one long frame can take several steps.
					while (stickVerticalCounter > scrollTimeThreshold) {
						
						MoveHoveredRow(stickVerticalDir);
						
						
						stickVerticalCounter -= scrollTimeThreshold;
						scrollTimeThreshold -= 0.01f;
						if (scrollTimeThreshold < 0.03f) {
							scrollTimeThreshold = 0.03f;
						}
					}
				} else {
					//reset counter because user reversed direction
					scrollTimeThreshold = scrollTimeThresholdOrig;
					
					stickVerticalCounter = 0;
					
					stickVerticalDir = newStickVerticalDir;
					
					MoveHoveredRow(stickVerticalDir);
				}
			}
		} else {
			scrollTimeThreshold = scrollTimeThresholdOrig;
			stickVerticalCounter = 0;
		}


	}


}
