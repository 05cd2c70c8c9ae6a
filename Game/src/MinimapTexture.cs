/*
 * Draws the whole track's height profile as a coloured line in a screen box sized from screen
 * percentages. It also exposes the height range and scale that MinimapRideSummary uses to draw
 * over the profile. The line is built on Start when displayOnStart is set, otherwise on the
 * GameplayStart message, and it is rebuilt on UpdatedTrackColors once it has been built. With
 * hideInLobby set and the lobby open, the line is built but not drawn until LobbyClose arrives.
 * BuildVector samples rings per pixel column, scales heights into the box and colours segments by
 * the chosen mode, replacing any previous line.
 */
using UnityEngine;

public class MinimapTexture : MonoBehaviour
{
    public float lineWidth;
    public Material lineMaterial;

    public float displayXStart_ScreenPercent = .05f;
    public float displayYStart_ScreenPercent = .05f;

    public float displayWidth_ScreenPercent = .33f;
    public float displayHeight_ScreenPercent = .33f;

    public float textureScale;

    public bool displayOnStart;
    public bool hideInLobby;

    [HideInInspector]
    public int width = 512;
    [HideInInspector]
    public int height = 256;

    /// <summary>
    /// Highest and lowest ring physicalY from the last BuildVector; maxY starts at 0 there, so it
    /// is never below 0.
    /// </summary>
    float maxY;
    float minY;

    bool ready;
    bool hasBuilt;

    [HideInInspector]
    public float honestMinimapHeightScaler = 1;

    [HideInInspector]
    public Vector2 mapSize;
    [HideInInspector]
    public Vector2 mapPos;

    public bool useScrollOffset;
    public Transform offset;

    VectorLine line;

    enum COLORMODE
    {
        white,
        black,
        track,
        greyscale,
    };

    private COLORMODE colormode = COLORMODE.track;

    void Start()
    {
        if (displayOnStart)
        {
            if (Highway.Instance.rings != null)
            {
                BuildIt(Highway.Instance.rings);
            }
        }
    }

    void OnEnable()
    {
        Messenger.AddListener("UpdatedTrackColors", OnUpdatedTrackColors);
        // GameplayStart only triggers a build when displayOnStart is off, matching Start, which
        // builds only when it is on.
        if (! displayOnStart)
        {
            Messenger.AddListener("GameplayStart", OnGameplayStart);
        }
    }

    void OnDisable()
    {
        Messenger.RemoveListener("UpdatedTrackColors", OnUpdatedTrackColors);
        if (! displayOnStart)
        {
            Messenger.RemoveListener("GameplayStart", OnGameplayStart);
        }
        if (line != null)
        {
            Vector.DestroyLine(line);
            line = null;
        }
    }

    void OnUpdatedTrackColors()
    {
        if (hasBuilt)
        {
            BuildIt(Highway.Instance.rings);
        }
    }

    void OnGameplayStart()
    {
        BuildIt(Highway.Instance.rings);
    }

    void BuildIt(TrackServer.Node[] rings)
    {
        bool renderLine = true;

        if (hideInLobby && GameSocket.Instance.inLobby)
        {
            renderLine = false;
            // One-shot listener: OnLobbyClose removes itself when it fires.
            Messenger.AddListener("LobbyClose", OnLobbyClose);
        }

        BuildVector(rings, renderLine);

        hasBuilt = true;

    }

    void OnLobbyClose()
    {
        Messenger.RemoveListener("LobbyClose", OnLobbyClose);
        if (hideInLobby && line != null)
        {
            Vector.DrawLine(line);
        }
    }

    public float GetMaxY()
    {
        return maxY;
    }

    public float GetMinY()
    {
        return minY;
    }

    /// <summary>
    /// Same rectangle math as BuildVector, without rebuilding the line. Example on 1920x1080 with
    /// the default percentages: width 633, height 356, position (96, 1080 - 356 - 54) = (96, 670),
    /// so the box's top edge sits 5% below the screen top, with y counted up from the bottom.
    /// </summary>
    public void setMapSize()
    {
        width = (int)(Screen.width * displayWidth_ScreenPercent);
        height = (int)(Screen.height * displayHeight_ScreenPercent);
        
        Vector2 position = new Vector2(Screen.width * displayXStart_ScreenPercent, Screen.height - height - Screen.height * displayYStart_ScreenPercent);
        
        mapSize = new Vector2(width, height);
        mapPos = position;
    }

    void BuildVector(TrackServer.Node[] rings, bool renderLine)
    {
        // An unrecognized mode string leaves colormode as it was.
        switch (Game.Instance.minimap_colormode)
        {
            case "white":
                colormode = COLORMODE.white;
                break;
            case "black":
                colormode = COLORMODE.black;
                break;
            case "track":
                colormode = COLORMODE.track;
                break;
            case "greyscale":
                colormode = COLORMODE.greyscale;
                break;
        }


        Vector.SetCamera(); // somewhat rude way of user ensuring / loading 

        foreach (Camera camera in Camera.allCameras)
        {
            if(camera.gameObject.name == "VectorCam")
            {
                // Raising this camera's depth to 20 makes it render after cameras with lower
                // depth.
                camera.depth = 20;
            }
        }

        width = (int)(Screen.width * displayWidth_ScreenPercent);
        height = (int)(Screen.height * displayHeight_ScreenPercent);
        
        Vector2 position = new Vector2(Screen.width * displayXStart_ScreenPercent, Screen.height - height - Screen.height * displayYStart_ScreenPercent);

        mapSize = new Vector2(width, height);
        mapPos = position;

        // One point per pixel column of the box, with one fewer colour because colours belong to
        // the segments between points.
        Vector2[] linePoints = new Vector2[width];
        Color[] lineColors = new Color[width-1];
        
        maxY = 0;
        minY = 99999.9f;

        for (int i = 0; i < rings.Length; i++)
        {
            maxY = Mathf.Max(rings[i].physicalY, maxY);
            minY = Mathf.Min(rings[i].physicalY, minY);
        }

        float range = maxY - minY;
        bool rangeIsEmpty = false;
        // A flat track would divide by zero below, so every column is then drawn at the top of the
        // box.
        if (range <= 0)
        {
            rangeIsEmpty = true;
        }

        float metersPerSong = 0;
        float prevRingY = 0;
        for (int i = 0; i < rings.Length; i++)
        {
            // Sums absolute height changes between consecutive rings, starting from 0 before the
            // first ring.
            metersPerSong += Mathf.Abs(rings[i].physicalY - prevRingY);
            prevRingY = rings[i].physicalY;
        }

        float metersPerSecondDurationOfSong = metersPerSong/Music.Instance.GetCurrentSong().DurationSeconds;

        float maxMetersPerSecond = 40*40;
        // Squared average vertical speed over 1600 (40 squared), capped at 1. Example: 20 m/s
        // gives 400/1600 = .25, so the profile uses a quarter of the box height, while 40 m/s or
        // more uses all of it.
        honestMinimapHeightScaler = Mathf.Min(1, metersPerSecondDurationOfSong*metersPerSecondDurationOfSong/maxMetersPerSecond);


        // Rings per column, at least 1. Example: 3000 rings on 600 columns gives 5, so column i
        // shows ring 5i; with fewer rings than columns each column takes the next ring and the
        // rest repeat the last one.
        float nmLineSegmentsPerRing = Mathf.Max(1, (float)rings.Length/width);

        for (int i = 0; i < width; i++)
        {
            int y;

            int zIndex = (int)Mathf.Min(i*nmLineSegmentsPerRing, rings.Length-1);

            if (rangeIsEmpty)
            {
                y = height;
            }
            else
            {
                // Normalized height times the scaler times the box height, in pixels above the
                // box's bottom.
                y = (int)(honestMinimapHeightScaler*height*((rings[zIndex].physicalY - minY)/range));
            }

            linePoints[i] = new Vector2((position.x+i), (position.y+y));

            if (i < lineColors.Length)
            {

                float intensity = rings[zIndex].intensity;

                switch (colormode)
                {
                    case COLORMODE.track:
                        lineColors[i] = rings[zIndex].color;
                        break;
                    case COLORMODE.white:
                        lineColors[i] = Color.white;
                        break;
                    case COLORMODE.black: 
                        lineColors[i] = Color.black;
                        break;
                    case COLORMODE.greyscale:
                        lineColors[i] = GlobalColors.GetGreyscaleFromColor(rings[zIndex].color);
                        break;
                }
                
            }
        }

        float lineScreenWidth = 0;
        int depth = 0;

        // The previous line is destroyed so a rebuild does not leave the old one on screen.
        if (line != null)
        {
            Vector.DestroyLine(line);
        }

        // Create the vector line!
        line = new VectorLine("MinimapLine", linePoints, lineColors,
             lineMaterial, lineWidth, lineScreenWidth, depth, LineType.Continuous, Joins.Fill);

        // use the track's colors 
        Vector.SetColors(line, lineColors);

        // static image strech value
        Vector.SetTextureScale(line, textureScale);

        // begin scroll animation
        if(useScrollOffset)
        {
            // With useScrollOffset the line is redrawn every .2 seconds through the offset
            // transform; UpdateTimed skips drawing while hideInLobby is set and the lobby is open.
            InvokeRepeating("UpdateTimed", .2f, .2f);
        }
        else if (renderLine)
        {
            // Draw the line at start so user can see it in debug
            Vector.DrawLine(line);
        }
        
    }

    void UpdateTimed()
    {
        if (hideInLobby && GameSocket.Instance.inLobby)
        {
            return;
        }

        if (!this.enabled || !this.gameObject.active)
        {
            return;
        }

        if (line == null)
        {
            return;
        }
        Vector.DrawLine(line, offset);
    }
}
