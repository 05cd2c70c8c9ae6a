/*
 * Builds a ribbon mesh trailing behind an origin transform, from a fixed ring buffer of sections
 * that each hold a point, a side direction and whether they have carried the head. Build lays out
 * the vertex, color, UV and triangle arrays once, and LateUpdate moves the points and rewrites
 * vertices and colors every frame. A zero size scaler collapses the trail onto the origin. Landing
 * or crashing sets the scaler back to zero, and SetSizeScaler opens the trail again.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class TronTrail : MonoBehaviour {
	class TronTrailSection {
		public Vector3 point = new Vector3(0,0,0);
		public Vector3 upDir = new Vector3(0,1,0);
		/// <summary>
		/// Sections that have never been the head are drawn with zero width and snapped to the tail
		/// point.
		/// </summary>
		public bool hasBeenHead = false;
	}
	
	public Transform origin;
	public Transform offsetOrigin;
	public float startHeight = 2.0f;
	public float endHeight = 2.0f;
	public int sectionCount = 50;
	public float minDistance = 0.1f;
	/// <summary>
	/// Fraction of the origin's per-frame movement applied to every point; below 1 the trail lags
	/// behind and stretches.
	/// </summary>
	public float keepUpRate = 0.95f;
	public float minDistForNewNode = 0.5f;
	public bool alwaysUp;
	public bool isRival;
	
	public Color startColor = Color.white;
	public Color endColor = new Color(1,1,1,0);

	/// <summary>
	/// Index of the newest section; it moves downward through the buffer, so older sections sit at
	/// higher, wrapping indices.
	/// </summary>
	int head;
	Vector3 vLastPos;
	Mesh mesh;
	float[] heights;
	Vector3 lastPermanentHeadPos = new Vector3(0,0,0);
	Color originalStartColor;
	Color originalEndColor;
	
	TronTrailSection[] sections;
	Vector3[] vertices;
	Color[] colors;
	Vector2[] uv;
	int[] triangles;
	
	TronTrailSection currentSection;

	bool gameStarted;
	bool isJumping;
	float sizeScaler;
	float prevSizeScaler;
	/// <summary>
	/// Index that was head when the trail last opened; sections not yet filled are parked at its
	/// point.
	/// </summary>
	int tail;

	public void Start () {
        originalStartColor = startColor;
        originalEndColor = endColor;

        mesh = (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;

        sections = new TronTrailSection[sectionCount];
        for (int i = 0; i < sectionCount; i++)
        {
            sections[i] = new TronTrailSection();
        }


        Build();

    }

	void OnEnable()
	{
		if (sections != null)
		{
			for (int i = 0; i < sectionCount; i++)
			{
				vLastPos = origin.position;
				// Re-enabling after Start restarts every point at the offset origin, with the head
				// at slot 0.
				sections[i].point = offsetOrigin.position;
				head = 0;
			}
		}
		
		Messenger.AddListener("GameplayStart", OnGameplayStart);
		
		if (!isRival)
		{
			Messenger<float>.AddListener("PlayerJumped", OnPlayerJumped);
			Messenger<int,float>.AddListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
			Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);
		}
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("GameplayStart", OnGameplayStart);
		
		if (!isRival)
		{
			Messenger<float>.RemoveListener("PlayerJumped", OnPlayerJumped);
			Messenger<int,float>.RemoveListener("PlayerLandedFromDistanceTime", OnPlayerLandedFromDistance);
			Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);
		}
	}
	
	void OnGameplayStart()
	{
		gameStarted = true;
	}
	
	void OnPlayerJumped(float f)
	{
		isJumping = true;
	}
	
	void OnPlayerLandedOrCrashLanded()
	{
		isJumping = false;
		sizeScaler = 0;
	}
	
	void OnPlayerCrashLanded()
	{
		OnPlayerLandedOrCrashLanded();
	}
	
	void OnPlayerLandedFromDistance(int dist, float time)
	{
		OnPlayerLandedOrCrashLanded();
	}

    void Build () {
	
		// Scaffolding structures.
		mesh.Clear();
		vLastPos = new Vector3(0,0,0);

		heights = new float[sectionCount];
		float heightRange = endHeight - startHeight;
		for (int i = 0; i < sectionCount; i++)
		{
			// Linear from startHeight at the newest section to endHeight at the oldest, e.g. 5
			// sections from 2 to 0 give 2, 1.5, 1, 0.5, 0; sectionCount must be at least 2.
			heights[i] = startHeight + heightRange * ((float)i/(sectionCount-1));
		}

		vertices = new Vector3[sectionCount*2];
		colors = new Color[sectionCount*2];
		uv = new Vector2[sectionCount*2];
			
		for (int i = 0; i < sectionCount; i++)
		{
			// U runs from 0 up to (n-1)/n and never reaches 1.
			float t = (float)i / (float)sectionCount;
			uv[i*2].x = t;
			uv[i*2].y = 0;
			uv[(i*2)+1].x = t;
			uv[(i*2)+1].y = 1;
		}
		
		// Twelve indices per adjacent pair of sections: two triangles with each winding, so the
		// strip is visible from both sides.
		triangles = new int[(sectionCount-1)*12];
		
		for (int i = 0; i < sectionCount - 1; i++)
		{
			triangles[i*12] = (i*2);
			triangles[i*12+1] = (i*2)+1;
			triangles[i*12+2] = (i*2)+3;

			triangles[i*12+3] = (i*2);
			triangles[i*12+4] = (i*2)+3;
			triangles[i*12+5] = (i*2)+2;

			triangles[i*12+6] = (i*2);
			triangles[i*12+7] = (i*2)+2;
			triangles[i*12+8] = (i*2)+3;
			
			triangles[i*12+9] = (i*2);
			triangles[i*12+10] = (i*2)+3;
			triangles[i*12+11] = (i*2)+1;
		}
	
		// SET PROCEDURALLY
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.uv = uv;
		mesh.triangles = triangles;
	}

	public void ResetColors()
	{
	}
	
	public void SetSizeScaler(float scaler)
	{
		sizeScaler = scaler;
	}

    public void SetStartColor(Color newColor)
    {
        startColor = newColor;
    }

    public void SetEndColor(Color newColor)
    {
        endColor = newColor;
    }

    public void LateUpdate () {

		// Clearing hasBeenHead here makes the trail grow from nothing the next time it opens,
		// instead of showing old points.
		if (sizeScaler == 0)
		{
			// Tucked in mode
			for (int i = 0; i < sectionCount; i++)
			{
				sections[i].point = origin.position;
				sections[i].hasBeenHead = false;
			}
		}
		else
		{
			Vector3 vCurPos = origin.position;
	
			Vector3 vDeltaPos = vCurPos - vLastPos;
			vDeltaPos *= this.keepUpRate;
	
			for (int i = 0; i < sectionCount; i++)
			{
				sections[i].point += vDeltaPos;
			}
			sections[head].point = offsetOrigin.position;
			sections[head].hasBeenHead = true;

			// On the first frame after opening, the current head becomes the tail anchor.
			if (prevSizeScaler == 0)
			{
				tail = head;
			}

			for (int i = 0; i < sectionCount; i++)
			{
				if (!sections[i].hasBeenHead)
				{
					sections[i].point = sections[tail].point;
				}
			}

			if (alwaysUp)
			{
				sections[head].upDir = Vector3.up;
			}
			else
			{
				// The ribbon widens along offsetOrigin's local X axis, so it tilts with that
				// transform; alwaysUp keeps it vertical.
				sections[head].upDir = offsetOrigin.TransformDirection(Vector3.right);
			}

			int cur = head;

            if (isRival)
            {
                startColor = GlobalColors.HighwayColor;
            }
		
			// Walks from the head with an increasing, wrapping index, so vertex pair i is the i-th
			// newest section, and width and color taper with i.
			for (int i = 0; i < sectionCount; i++)
			{
				currentSection = sections[cur];
				
				float t = (float)i / (float)sectionCount;
				
				// Half the height goes to each side, scaled by sizeScaler, e.g. height 2 and
				// scaler 0.5 give 0.5 on either side.
				Vector3 vSideVector = currentSection.upDir * heights[i] * sizeScaler * .5f * (currentSection.hasBeenHead ? 1 : 0);
				vertices[i*2] = currentSection.point - vSideVector;
				vertices[(i*2)+1] = currentSection.point + vSideVector;

				// Fades from startColor at the head toward endColor, never fully reaching it
				// because t stays below 1.
				Color c = Color.Lerp(startColor, endColor, t);

				colors[i*2] = c;
				colors[(i*2)+1] = c;
				
				++cur;
				if (cur >= sectionCount)
				{
					cur = 0;
				}
			}
			
			// REBUILD MESH
			mesh.vertices = vertices;
			mesh.colors = colors;
			mesh.RecalculateBounds();

			float fDistToLastPermanentHead = Vector3.Distance(sections[head].point, lastPermanentHeadPos);
			// The head slot advances only after moving minDistForNewNode from the last fixed
			// point; until then the same slot keeps following offsetOrigin, so node spacing is
			// independent of frame rate.
			if (fDistToLastPermanentHead >= minDistForNewNode)
			{
				lastPermanentHeadPos = sections[head].point;
				
				head--;
				if (head < 0) { head = sectionCount-1; }
			}
		}
	
		// Recorded in both modes, so the next frame's delta does not include movement made while
		// tucked.
		vLastPos = origin.position;
		prevSizeScaler = sizeScaler;
	}
}
