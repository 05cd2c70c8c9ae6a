/*
 * Places a pool of scenery objects at random offsets beside rings ahead of the player, and moves
 * each one forward again once the playhead is more than 500 rings past it. On GameplayStart it
 * creates num copies from prefabs when the environment is "mountains"; for any other environment
 * it disables itself. Rings arrive separately through HighwayBuilt_LateOne and must already be set
 * by GameplayStart, because RepositionAll indexes them straight away. After the intro fly-in, a
 * repeating timer calls RepositionAll every updateCheckInterval_Seconds. currRing is a cursor that
 * only moves forward, so objects are laid out in order along the track until pastEnd stops
 * placement.
 */
using UnityEngine;

/// <summary>
/// Recycles a fixed pool of scenery objects ahead of the player along the track, keeping them off
/// the track's path.
/// </summary>
public class MountainManager : MonoBehaviour
{
    /// <summary>
    /// Each entry is cast to GameObject in OnGameplayStart, and every pool slot picks one entry
    /// uniformly at random.
    /// </summary>
    public Object[] prefabs; // references for future prefabs --- this is sort of a hack, only one 'mountain' should be in the list

    TrackServer.Node[] rings;
    Transform[] transforms;
    GameObject[] buildingGOs;
    Renderer[] buildingRenderers;
    /// <summary>
    /// Ring each pool object was last placed at. RepositionAll compares it with the playhead to
    /// decide which objects to move.
    /// </summary>
    int[] objectRings;
    /// <summary>
    /// Placement cursor shared by all pool objects. Each moved object advances it by a random
    /// spacing, so objects leapfrog ahead one after another.
    /// </summary>
    int currRing;

    public int num = 40;

    public Vector3 minOffset;
    public Vector3 maxOffset;

    public float updateCheckInterval_Seconds = 4.4f;
    public int minRingSpacing = 100;
    public int maxRingSpacing = 400;

    public Vector3 prefabReplacementScale;

    public int prefabReplacementRenderLayer = -1;

    bool pastEnd;

    void OnEnable()
    {
        Messenger.AddListener("GameplayStart", OnGameplayStart);
        Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
        Messenger.AddListener("PlayerLanded", OnPlayerLanded);
        Messenger.AddListener("PlayerCrashLanded", OnPlayerCrashLanded);

        Messenger.AddListener("IntroFlyinComplete", OnIntroFlyinComplete);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("GameplayStart", OnGameplayStart);
        Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
        Messenger.RemoveListener("PlayerLanded", OnPlayerLanded);
        Messenger.RemoveListener("PlayerCrashLanded", OnPlayerCrashLanded);

        Messenger.RemoveListener("IntroFlyinComplete", OnIntroFlyinComplete);

        // Stops the TimedUpdate repeat so it does not keep running after the listeners are gone.
        CancelInvoke();
    }

    void OnPlayerLanded()
    {
        MoveSpawnPointUp();
    }

    void OnPlayerCrashLanded()
    {
        MoveSpawnPointUp();
    }  

    void MoveSpawnPointUp()
    {
    }

    void OnGameplayStart()
    {
        Object[] BuildingPrefab = null;

        switch (Game.Instance.environment)
        {
            // "none" and any unrecognised environment leave the prefab list null, which disables
            // the component without creating objects.
            case "none":
            default:
                BuildingPrefab = null;
                break;
            case "mountains":
                BuildingPrefab = prefabs;
                break;
        }
     
        if (BuildingPrefab == null)
        {
            this.enabled = false;
            return;
        }

        transforms = new Transform[num];
        objectRings = new int[num];
        buildingGOs = new GameObject[num];
        buildingRenderers = new Renderer[num];
        currRing = 0;

        for (int i = 0; i < num; i++)
        {
            int iPrefab = Random.Range(0, BuildingPrefab.Length);

            GameObject prefab = ((GameObject)BuildingPrefab[iPrefab]);
            buildingGOs[i] = (GameObject)Instantiate(prefab, Vector3.zero, prefab.transform.rotation);
            transforms[i] = buildingGOs[i].transform;
            
            // A zero vector keeps each prefab's own scale. Likewise, a negative render layer keeps
            // the prefab's layer.
            if (prefabReplacementScale != Vector3.zero)
            {
                transforms[i].localScale = prefabReplacementScale;
            }

            if (prefabReplacementRenderLayer >= 0)
            {
                buildingGOs[i].layer = prefabReplacementRenderLayer;
            }

            transforms[i].parent = this.transform;

            buildingRenderers[i] = buildingGOs[i].renderer;

            // Far behind any playhead, so every object is placed on the first reposition.
            objectRings[i] = -10000;
        }

        RenderDuplicates renderDuplicates = gameObject.GetComponent<RenderDuplicates>();
        if (renderDuplicates != null)
        {
            renderDuplicates.Init();
        }

        RepositionAll();
    }

    void OnIntroFlyinComplete()
    {
        // The component is disabled when the environment has no scenery, so no timer is started in
        // that case.
        if (! this.enabled)
        {
            return;
        }

        RepositionAll();
        // Cancelling first keeps a single timer if the fly-in completes more than once.
        CancelInvoke();
        InvokeRepeating("TimedUpdate", 0f, updateCheckInterval_Seconds);
    }

    void OnHighwayBuilt_LateOne(TrackServer.Node[] rings)
    {
        this.rings = rings;
    }

    void TimedUpdate()
    {
        if (! this.enabled)
        {
            return;
        }
        
        RepositionAll();
    }

    bool CollidesWithTrack(GameObject go, int startRing)
    {
        MeshCollider meshCollider = go.GetComponent<MeshCollider>();
        // Rings per chord. With startRing 120 the chords checked are 70→120, 120→170, and so on
        // until the end of the track.
        int timeStep = 50;
        int collisionXOffset = 0;

        // Each segment looks back by timeStep rings, so the scan starts at least that far in.
        startRing = Mathf.Max(startRing, timeStep);
        RaycastHit hit = new RaycastHit();
        for (int i = startRing; i < rings.Length; i+= timeStep)
        {
            Vector3 phonyTrackPositionMethod = rings[i-timeStep].pos;
            Vector3 phonyTrackPositionMethodNextSegment = rings[i].pos;
            Vector3 offsetTheMethods = (phonyTrackPositionMethodNextSegment - phonyTrackPositionMethod);
            float magnitudeOfVector = Vector3.Magnitude(offsetTheMethods);
            Ray ray = new Ray(rings[i-timeStep].pos, Vector3.Normalize(offsetTheMethods));

            // Casts along each 50-ring chord of the track against the object's collider; a hit
            // means the object would block the track.
            if (meshCollider.Raycast(ray, out hit, magnitudeOfVector))
            {
                return true;
            }
        }
        
        return false;
    }

    void RepositionAll()
    {
        // get ring that player is currently on
        int iPlayhead = SongSync.Playhead.iCurrentRing;

        Vector3 offsetVector;
        Vector3 ptOnHighway = new Vector3();

        // Nothing is placed once the cursor has reached the final ring.
        if (!pastEnd && currRing < rings.Length)
        {

            for (int i = 0; i < num; i++)
            {
                // renew trees / buildings that are too behind the player
                if (objectRings[i] < iPlayhead -500)
                {
                    // The integer Random.Range excludes the upper bound, so with the defaults the
                    // cursor advances 100 to 399 rings. For example, it goes from 0 to somewhere
                    // in 100..399.
                    currRing += Random.Range(minRingSpacing, maxRingSpacing);

                    // Once past the end, placement stops for the rest of the game.
                    if (currRing >= rings.Length)
                    {
                        pastEnd = true;
                        currRing = rings.Length-1;
                    }
                    // Keeps the cursor non-negative even if the spacing settings are negative.
                    currRing = Mathf.Max(0, currRing);

                    int nmLoops = 0;
                    int maxLoops = 11;
                    do
                    {
                        // reposition tree
                        offsetVector.x = ((Random.Range(0f,1f) > .5f) ? 1f : -1f) * Random.Range(minOffset.x, maxOffset.x);
                        offsetVector.y = Random.Range(minOffset.y, maxOffset.y);
                        offsetVector.z = minOffset.z;

                        // Rotated about the vertical axis by the ring's rotVector.x, so the side
                        // offset follows the track's direction at that ring.
                        offsetVector = Quaternion.AngleAxis(rings[currRing].rotVector.x, Vector3.up)*offsetVector;

                        transforms[i].position = rings[currRing].pos + offsetVector; 

                        objectRings[i] = currRing;

                        nmLoops++;
                    }
                    while (CollidesWithTrack(buildingGOs[i], iPlayhead) && nmLoops <= maxLoops);

                    // After 12 colliding attempts the object is hidden rather than left on the
                    // track.
                    if (nmLoops > maxLoops)
                    {
                        // destory tree
                        buildingRenderers[i].enabled = false;
                    }
                    else
                    {
                        // Re-enables the renderer, because an object hidden after an earlier
                        // failed placement can be shown again once it lands in a clear spot.
                        buildingRenderers[i].enabled = true;
                    }
                }
            }
        }
    
    }
}
