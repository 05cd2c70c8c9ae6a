/*
 * Replays the track's best-jump line across the minimap. A progress fraction advances by tickSpeed
 * on each 33 ms step of real time, AddLineSegment writes one point per step, and
 * MarkAirTimeForJump labels the middle of each long airborne stretch with "Xs Air". With
 * displayOnStart, Build runs one second after Start. Otherwise the component waits disabled for
 * HighwayBuilt_LateOne, which enables it, and GameplayEnd disables it again, which ends the
 * TimedUpdate loop.
 */
using UnityEngine;
using System.Collections;

public class MinimapJumpMarkers : MonoBehaviour {

	public MinimapTexture minimap;
	
	public float jumpHeightScaler;
	public Color colorNormal;
	public Color colorJump;

	private TrackServer.Node[] rings;
	private float maxY;
	private float minY;
	/// <summary>
	/// Progress gained per step, so one pass over the song takes about 1000 steps, roughly 33
	/// seconds at one step per 33 ms.
	/// </summary>
	float tickSpeed = 0.001f;
	float songProgress = 0;
	void Awake()
	{
		// These listeners live from Awake to OnDestroy rather than across enable and disable,
		// because the component is disabled while it waits for them.
		if (!displayOnStart)
		{
			enabled=false;
			Messenger.AddListener("GameplayEnd", OnGameplayEnd);
			Messenger<TrackServer.Node[]>.AddListener ("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
		}
	}
		
	int lineIndex = 0;
	public bool displayOnStart = false;
	
	//We create text clones for every jump time, and place it above minimap when user jumps
	public GameObject headingText;
	public GameObject airTimeTextPrefab;
	public Camera airTimeTextCamera;
	
	

	

	private GameObject[] airTextClones;
	private Vector2[] line;
	private Color[] lineColors;
	private VectorLine vectorLine;
	public Material lineMaterial;
	public float lineWidth;

	void Start () {
		maxY = minimap.GetMaxY();
		minY = minimap.GetMinY();

		if (displayOnStart) {
			Invoke("Build", 1f);
		}
		
		if (headingText != null) {
			if (Highway.Instance.veryBestJumpsRecorded < 1) {
				headingText.SendMessage("SetText", "This song's track shape");
			} else if (Highway.Instance.veryBestJumpsRecorded == 1){
				headingText.SendMessage("SetText", "Try to jump here.");
			} else {
				headingText.SendMessage("SetText", "Try to jump at these places");
			}
		}
	}
	
	void OnDestroy()
	{
		if (!displayOnStart) {
			Messenger.RemoveListener("GameplayEnd", OnGameplayEnd);
			Messenger<TrackServer.Node[]>.RemoveListener ("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
		}
	}
	
	void OnDisable()
	{
		CancelInvoke();
		HideAll();
	}
	
	void HideAll()
	{
		StopCoroutine("TimedUpdate");
		Vector.DestroyLine(vectorLine); vectorLine = null;
		
		if (airTextClones != null) {
			for (int i=0; i<airTextClones.Length; i++) {
				if (airTextClones[i] != null)
					airTextClones[i].active = false;
			}
		}
	}
	
	void Build()
	{
		OnHighwayBuilt_LateOne (Highway.Instance.rings);
	}
	
	void OnHighwayBuilt_LateOne(TrackServer.Node[] rings)
	{
		Vector.SetCamera();
		
		float lineZPositon = 0f;
		minimap.setMapSize();

		// One point per replay tick across the whole ride, and one colour per segment between them.
		int nmPoints = Mathf.CeilToInt(1f / tickSpeed) + 2;
		line = new Vector2[nmPoints];
		lineColors = new Color[nmPoints - 1];

		vectorLine = new VectorLine("BestJumpsLine", line, lineColors, lineMaterial, lineWidth, lineZPositon, 2, LineType.Continuous, Joins.Fill);
		Vector.DrawLine(vectorLine);
		
		
				
		// There is one label per recorded best jump, and MarkAirTimeForJump stops placing labels
		// once these are used up.
		airTextClones = new GameObject[Highway.Instance.veryBestJumpsRecorded];
		for (int i=0; i<Highway.Instance.veryBestJumpsRecorded; i++) {
			airTextClones[i] = (GameObject) Object.Instantiate(airTimeTextPrefab);
		}
		
		// The coroutine runs at once up to its first yield, which is before enabled is set true
		// below. Its opening yield lets its while (enabled) check see true.
		StartCoroutine("TimedUpdate");
		
		enabled = true;
	}


	IEnumerator TimedUpdate()
	{
		yield return 0; //now OnHighwayBuilt_LateOne is entirely completed
		
		float tick = 0;
		float prevTime = Time.realtimeSinceStartup;
			
		while(enabled)
		{
			// Real time drives the steps, so a 0.1 s frame runs three of them and carries 0.001 s
			// over to the next frame.
			tick += Time.realtimeSinceStartup - prevTime;
			prevTime = Time.realtimeSinceStartup;

			while (tick > 0.033f)
			{
				UpdateTimed();
				tick -= 0.033f;
			}
			yield return 0;
		}
	}
	
	void OnGameplayEnd()
	{
		enabled = false;
		CancelInvoke();
	}
	
	float AddLineSegment(float songProgress, int iCurrentRing)
	{
		float jumpHeight = rings[iCurrentRing].veryBestJumps_JumpHeight;
		float currY = rings[iCurrentRing].pos.y + jumpHeightScaler * jumpHeight;
		
		float y = 1.0f;
		// Normalises the height between the minimap's minimum and maximum, e.g. 5 in a 0..10 range
		// gives 0.5. A flat range pins it to 1 and avoids dividing by zero.
		if (maxY != minY)
			y = (currY-minY) / (maxY-minY);
		
		int x = (int)(songProgress * minimap.mapSize.x);
		
		Vector2 pointTest = new Vector2(x + minimap.mapPos.x, minimap.honestMinimapHeightScaler * y * minimap.mapSize.y + minimap.mapPos.y);
		
		line[lineIndex] = pointTest;
				
		if (lineIndex < lineColors.Length)
			lineColors[lineIndex] = (jumpHeight > 0f)?Color.white:rings[iCurrentRing].color;
		
		return jumpHeight;
	}
	
	string OneDecimalPlace(string str)
	{
		// Leaves str unchanged when '.' is its second-to-last character, e.g. "12.5". Otherwise it
		// inserts '.' before the last two characters, e.g. "125" becomes "1.25".
		if (str.IndexOf('.') != str.Length - 2)
			return str.Insert(str.Length - 2, ".");
		else
			return str;
	}
	
	int currentAirTextClone = 0;
	int nmConsecutiveAirborneLines = 0;
	
	void MarkAirTimeForJump()
	{
		if (currentAirTextClone >= airTextClones.Length) return;
		
		if (nmConsecutiveAirborneLines < 4) return;
		
		int iCurrentRing = (int)(rings.Length * songProgress);
		GameObject clone = airTextClones[currentAirTextClone];
		SpriteText text = clone.GetComponentInChildren<SpriteText>();

		
		
		// Each step covers tickSpeed of the song, e.g. a 180 s song with 20 airborne steps gives
		// 180 * 0.001 * 20 = 3.6 s.
		float AirTime = Music.Instance.GetCurrentSong().DurationSeconds * tickSpeed * nmConsecutiveAirborneLines;
		
		string str = AirTime.ToString("0.0");
		
		str = OneDecimalPlace(str);
		
		text.Text = " " + str + "s Air";
		
		if (airTimeTextCamera != null)
		{
			text.renderCamera = airTimeTextCamera;
		}
		
		// Takes the point half the run back from the current index, which is the middle of the
		// stretch. It maps that point's screen pixels into a space 200 units tall centred on zero
		// and widened by the aspect ratio, so a point three quarters up the screen lands at y =
		// 50.
		Vector3 pos = (Vector3) line[lineIndex - nmConsecutiveAirborneLines / 2];
		pos.y = 200 * (-0.5f + pos.y/Screen.height);
		float screenRatio = ((float) Screen.width) / ((float) Screen.height);
		pos.x = screenRatio * 200 * (-0.5f + pos.x/Screen.width);
		pos.z = -9.1f;
		
		clone.transform.position = pos;
		
		nmConsecutiveAirborneLines = 0;
		currentAirTextClone++;
	}
	
	void UpdateTimed()
	{
		
		if (line == null) return;
		
		if (vectorLine == null) return;
			
		if (!CharacterManager.Instance.canJump) return;
		
		rings = Highway.Instance.rings;
	
		if (rings == null) {		
			Debug.LogWarning("MinimapJumpMarkers: tried to use highway.rings before it was initialized");
			return;
		}
		
		maxY = minimap.GetMaxY();
		minY = minimap.GetMinY();
			
		
		int iCurrentRing = (int) (rings.Length * songProgress);
	
		minimap.setMapSize();
		float s = AddLineSegment(songProgress, iCurrentRing);
		// Heights above 0.1 extend the current airborne run. Anything lower ends the run and may
		// place a label.
		if (s > 0.1f)
		{
			nmConsecutiveAirborneLines++;
		}
		else
		{
			MarkAirTimeForJump();
		}
		
		
		int last = lineIndex;
		lineIndex++;
		if (lineIndex >= line.Length)
			lineIndex = line.Length - 1;
		
		songProgress += tickSpeed;
		
		if (songProgress >= 1.0)
		{
			songProgress = 0;
			lineIndex = 0;
			nmConsecutiveAirborneLines = 0;
		} 
		
		// When best jumps exist, rings with no recorded jump are raced through within this step
		// while still being drawn, so only jumps take timed steps. The 2000-iteration cap is about
		// two full passes at tickSpeed 0.001.
		if (Game.Instance.bestJumps.Length > 0)
		{
			//jump to next jump line until currentRing has a jump
			iCurrentRing = (int) (rings.Length * songProgress);
			int cn = 0;
			while(rings[iCurrentRing].veryBestJumps_JumpHeight < 0.01f)
			{
				iCurrentRing = (int) (rings.Length * songProgress);
				if (nmConsecutiveAirborneLines > 0) {
					MarkAirTimeForJump();
				}
				AddLineSegment(songProgress, iCurrentRing);

				last = lineIndex;
				lineIndex++;
				if (lineIndex >= line.Length)
					lineIndex = line.Length - 1;
				
				songProgress += tickSpeed;
				
				if (songProgress >= 1.0)
				{
					songProgress = 0;
					lineIndex = 0;
					nmConsecutiveAirborneLines = 0;
				} 
				
				cn++;
				if (cn > 2000){
					Debug.LogError("MinimapJumpMarkers has looped to much. breaking");
					break;
				}
			}
		}
		
		// Points after the newest one collapse onto it, so points left from the previous pass are
		// not drawn.
		for (int i=last; i<line.Length; i++)
			line[i] = line[last];
		
		Vector.SetColors(vectorLine, lineColors);
		Vector.DrawLine(vectorLine);

	}
}
