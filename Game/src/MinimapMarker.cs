/*
 * Draws the player's live progress line on the minimap and moves this GUITexture marker to its
 * head. GameplayStart schedules Build 1.5 s later, which gives the line one point per horizontal
 * map pixel and starts UpdateTimed every 0.2 s. Each update writes the point for the current ring
 * and copies it to every later point, so the line grows rightward. With useScrollOffset, the
 * offset transform moves instead of the marker.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class MinimapMarker : MonoBehaviour {

	public MinimapTexture minimap;
	
	public Surfer surfer;
	public SurferTricks surferTricks;
	public float jumpHeightScaler;
	public Color colorNormal;
	public Color colorJump;

	private TrackServer.Node[] rings;
	SongSync.HighwayPosition playhead;
	float maxY;
	float minY;
	
	Vector2[] line;
	Color[] lineColors;
	private VectorLine vectorLine;
	public Material lineMaterial;
	public float lineWidth;
	public bool useScrollOffset = false;
	public float minimapYOffset = 0;

	//if true, minimap is hidden in lobby
	public bool hideInLobby;
	bool once = false;
	Vector3 firstPos;
	
	public Transform offset;
	
	// Use this for initialization
	void Start () 
	{
		// The marker stays hidden until the one-shot LobbyClose message, whose handler shows it
		// again and unsubscribes.
		if (hideInLobby) {
			GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
			if (guiTexture != null) {
				guiTexture.enabled = false;
			}
			Messenger.AddListener("LobbyClose", OnLobbyClose);
		}
	}
	
	void OnLobbyClose()
	{
		GUITexture guiTexture = gameObject.GetComponent<GUITexture>();
		if (guiTexture != null) {
			guiTexture.enabled = true;
		}
		Messenger.RemoveListener("LobbyClose", OnLobbyClose);
		
	}
	
	
	
	void OnEnable()
	{
		Messenger.AddListener("GameplayStart", OnGameplayStart);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		// Cancels both a pending Build and the repeating UpdateTimed.
		CancelInvoke();
	}

	bool firstUpdate = true;

	void OnGameplayStart()
	{
		Invoke("Build", 1.5f);
	}
	
	void Build()
	{

		TrackServer.Node[] rings = Highway.Instance.rings;
		
		float lineZPositon = 0;
		minimap.setMapSize();

		line = new Vector2[(int)minimap.mapSize.x];
		lineColors = new Color[((int)minimap.mapSize.x) - 1];

		vectorLine = new VectorLine("ProgressLine", line, lineColors, lineMaterial, lineWidth, lineZPositon, 2, LineType.Continuous, Joins.Fill);
		Vector.DrawLine(vectorLine);
		

		// Clearing first keeps a second GameplayStart from stacking another repeating update.
		CancelInvoke();
		InvokeRepeating("UpdateTimed", 0.2f, 0.2f);
	}
	
	void UpdateTimed()
	{
		maxY = minimap.GetMaxY();
		minY = minimap.GetMinY();
		
		if (line == null) return;
		
		rings = Highway.Instance.rings;
		
		if (rings == null) {
			Debug.LogWarning("MinimapMarker: tried to use highway.rings before it was initialized");
			return;
		}
		
		
		playhead = SongSync.Playhead;

		// For example, ring 250 of 1000 gives 0.25, so x is a quarter of the map width. The first
		// update is forced to x = 0.
		float progress = (1f * playhead.iCurrentRing)/(rings.Length);
		float currY = jumpHeightScaler * surfer.jumpHeight + rings[playhead.iCurrentRing].physicalY;
		
		float yHeightRange = maxY - minY;
		
		float y = 1.0f;
		if (yHeightRange > 0) {
			y = (currY-minY) / yHeightRange;
		}

		minimap.setMapSize();
		int x = firstUpdate ? 0 : (int)(progress * minimap.mapSize.x);
		firstUpdate = false;
		x = Mathf.Min(line.Length - 1, Mathf.Max(0, x));

		Vector2 pointTest = new Vector2(x + minimap.mapPos.x, minimap.honestMinimapHeightScaler * y * minimap.mapSize.y + minimap.mapPos.y);

		line[x] = pointTest;

		for(int i=x; i<line.Length; i++)
			line[i] = line[x];
		
		if (x < lineColors.Length) {
			if(surfer.jumpHeight > 0.0f) {
				lineColors[x] = Color.white;
			} else {
				lineColors[x] = rings[playhead.iCurrentRing].color;
			}
		}
		
		// Pixel positions become viewport fractions, the units the marker's transform uses.
		float newPosX = line[x].x / Screen.width;
		float newPosY = line[x].y / Screen.height;
		
		if (useScrollOffset) {
			if (!once) {
				transform.position = new Vector3(newPosX,newPosY,0);
				firstPos = transform.position;
				once = true;
			}

			// The offset moves opposite to the head's pixel travel since the first update, e.g. a
			// head 30 px right of its first position gives offset x = -30. The line is drawn
			// through offset in this mode.
			float moveX = newPosX - firstPos.x;
			moveX *= Screen.width;
			float moveY = newPosY - firstPos.y;
			moveY *= Screen.height;

			offset.localPosition = new Vector3(-moveX, -moveY + minimapYOffset, 0);
		} else {
			if (float.IsNaN(newPosY)) {
				Debug.LogWarning("NaN in Minimap marker");
				newPosY = 0;
			}
			transform.position = new Vector3(newPosX,newPosY,0);
		}
		

		// Drawing is skipped while the marker is hidden in the lobby.
		if (!hideInLobby || !GameSocket.Instance.inLobby) {
			Vector.SetColors(vectorLine, lineColors);
			if (useScrollOffset)
				Vector.DrawLine(vectorLine, offset);
			else
				Vector.DrawLine(vectorLine);
		}
	}
}
