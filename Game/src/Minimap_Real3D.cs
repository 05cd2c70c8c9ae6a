/*
 * After GameplayStart, each frame moves a marker to the surfer's position along the straightened
 * track and raises it by the jump height. The camera follows that point, and its viewport is
 * fitted to a square around minimapMarker.
 */
using UnityEngine;

public class Minimap_Real3D : MonoBehaviour
{ 
    public Surfer surfer;
    public Camera cam;
    public GameObject surferMarker;

    public float camX;
    public float camExtraZ;
    public float yScreenOffset = -.03f;
    public float maxScreenSizePercentage = .3f;

    public Transform minimapMarker;

    TrackServer.Node[] rings;

    bool hasStarted;

    void OnEnable()
    {
        Messenger.AddListener("GameplayStart", OnGameplayStart);   
    }

    void OnDisable()
    {
        Messenger.RemoveListener("GameplayStart",OnGameplayStart); 
    }

    void OnGameplayStart()
    {
        rings = Highway.Instance.rings;
        hasStarted = true;
    }

    void Update()
    {
        if (! hasStarted)
        {
            return;
        }

        float iPlayheadArea = SongSync.Playhead.ringPos;
        
        int ring0index = (int)iPlayheadArea;
        Vector3 ring0point = rings[ring0index].straightPos;
        
        int ring1index = Mathf.Min(rings.Length-1, ring0index+1);
        Vector3 ring1point = rings[ring1index].straightPos;
        
        // Example: ringPos 12.4 blends rings 12 and 13 at .4; the second index is clamped to the
        // last ring.
        Vector3 pt = Vector3.Lerp(ring0point, ring1point, iPlayheadArea - ring0index);

        if (surfer.isJumping)
        {
            pt.y += surfer.jumpHeight;
        }
        
        cam.transform.localPosition = new Vector3(camX, pt.y, pt.z + camExtraZ);

        surferMarker.transform.localPosition = pt;

        // make cam rect equal to minimap marker

        float w = Mathf.Min(minimapMarker.transform.localPosition.x*2, maxScreenSizePercentage);
        float h = Mathf.Min(((1-(minimapMarker.transform.localPosition.y + yScreenOffset))*2), maxScreenSizePercentage);

        // Each size is capped so the rect stays inside the left and top viewport edges and under
        // maxScreenSizePercentage, then both take the smaller to stay square. Example: marker (.1,
        // .9) with offset -.03 gives w .2 and h .26, so a .2 by .2 rect at (0, .77).
        w = Mathf.Min(w, h);
        h = Mathf.Min(w, h);

        cam.rect = new Rect(minimapMarker.transform.localPosition.x - w*.5f, minimapMarker.transform.localPosition.y + yScreenOffset - h*.5f, w, h);
    }
}
