/*
 * Animates an exhaust tube. A 2D outline is extruded into numRings rings along z, Build creates
 * the triangle topology once, and a pulse size per ring then drives vertex positions and colors.
 * Awake creates the Mesh and clone list so they exist when clones register from their Start. Start
 * sizes the pulse array and calls Build. Once gameplay starts, LateUpdate pushes a new pulse into
 * the front rings every updateInterval, shifts older pulses toward the tail, and rewrites the
 * mesh. Clones registered through RegisterClone get this same Mesh object, so every update shows
 * on them too.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Thruster : MonoBehaviour {
    /// <summary>
    /// Must be at least 3, because PropagatePulse always writes rings 0 to 2. Ring i sits at
    /// ringSeparation*i on z, so the defaults trail 22 rings back to z=-2.1.
    /// </summary>
    public int numRings = 22;
    public float ringSeparation = -.1f;
    public float updateInterval = 0.025f;
    public bool shouldCloseExtrusionLoop = true;

    /// <summary>
    /// Outline repeated on every ring. extrusionColorScalers is read with the same point index, so
    /// it needs at least as many entries as this array.
    /// </summary>
    public Vector3[] extrusionPoints = new Vector3[]{ new Vector3(-.5f, .5f, 0f), new Vector3(.5f, .5f, 0f), new Vector3(.5f, -.5f, 0f), new Vector3(-.5f, -.5f, 0f) };
    public float[] extrusionColorScalers = new float[]{ 1f, 1f, .5f, .5f };
    public float xscaler = 1.0f;
    public float yscaler = 1.0f;

    [HideInInspector]
    public Mesh mesh;
    /// <summary>
    /// One entry per ring: orig is the size at emission, distScaler the falloff along the tube, and
    /// current the size actually applied to vertices.
    /// </summary>
    private PULSESIZER[] pulseSizes;
    
    private Vector3[] vertices;
    private int[] triangles;
    private Color[] colors;
    private Vector2[] uvs; // not used really

    private int numQuads;
    private float counter;
    private float bigIntensity;
    /// <summary>
    /// Highest ring index already folded into bigIntensity, so each Highway ring is sampled once as
    /// the playhead passes it.
    /// </summary>
    private int bigIntensityLastRing;

    private List<ThrusterClone> clones;
    struct PULSESIZER{
        public float orig;
        public float distScaler;
        public float current;
        public Color color;
    }

    void Awake() {
        clones = new List<ThrusterClone>();
        mesh = new Mesh(); 
    }

    // Use this for initialization
    void Start(){
        // Every ring starts at size zero, so the tube is collapsed to points until the first
        // pulses arrive.
        pulseSizes = new PULSESIZER[numRings];
        for (int i = 0; i < numRings; i++)
        {
            pulseSizes[i].color = new Color(0f, 0f, 0f);
            pulseSizes[i].orig = 0f;
            pulseSizes[i].current = 0f;
            pulseSizes[i].distScaler = 0f;
        }
        Build();
    }

    public void RegisterClone(ThrusterClone newClone)
    {
        clones.Add(newClone);
        newClone.SetMesh(mesh);
    }

    void Build() {
    	
        int numPoints = numRings;
        
        int verts = extrusionPoints.Length * numPoints;
        // Example: 4 points and 22 rings with a closed loop give 88 vertices and 21*(3+1)=84
        // quads, which is 504 triangle indices.
        numQuads = ((numPoints-1) * ((extrusionPoints.Length-1) + (shouldCloseExtrusionLoop?1:0)));
        int tris = numQuads * 6;
        
        vertices = new Vector3[verts];
        triangles = new int[tris];
        uvs = new Vector2[verts];
        colors = new Color[verts];
        for(int i = 0; i < verts; i++) {
            // Placeholder color until UpdateGeometry writes the pulse colors.
            colors[i] = new Color(1f, 0f, 1f, 1f);
        }

        GetComponent<MeshFilter>().mesh = mesh;

        int ind = 0;

        int stride = extrusionPoints.Length;
        int stride_1 = stride - 1;
        int stride_2 = stride + stride - 1;
        for(int j =0; j < numPoints-1; j++) {
            // Vertex offsetA+i is point i on ring j, and offsetA+i+stride is the same point on
            // ring j+1. Each quad is two triangles across that pair.
            int offsetA = stride*j;
            for(int i = 0; i < stride_1; i++) {
                // quads
                triangles[ind++] = /*for each ring*/ offsetA + /*for each Ring point*/ i + stride + 1;
                triangles[ind++] = offsetA + i+stride;
                triangles[ind++] = offsetA + i;

                triangles[ind++] = offsetA + i+1;
                triangles[ind++] = offsetA + i + stride + 1;
                triangles[ind++] = offsetA + i;
            }
            if(shouldCloseExtrusionLoop) {
                // The closing quad joins the last point (stride_1) back to point 0;
                // offsetA+stride_2 is the last point of ring j+1.
                triangles[ind++] = offsetA + stride;
                triangles[ind++] = offsetA + stride_2;
                triangles[ind++] = offsetA + stride_1;

                triangles[ind++] = offsetA;
                triangles[ind++] = offsetA + stride;
                triangles[ind++] = offsetA + stride_1;
            }
        }
        
        // Clearing first lets the new arrays replace old ones of any size without stale triangle
        // indices pointing past the vertex array.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.uv = uvs;
        mesh.triangles = triangles;
    }
	
	void LateUpdate () {
        if(!Game.Instance.gameplayStarted) {
            return;
        }
        int currentRing = SongSync.Playhead.iCurrentRing;

        Highway hw = Highway.Instance;
        // Takes the peak intensity of every ring the playhead passed since the last step, then
        // floors it at a random 0.2 to 0.3.
        while(bigIntensityLastRing < currentRing) {
            bigIntensityLastRing++;
            bigIntensity = Mathf.Max(bigIntensity, hw.rings[bigIntensityLastRing].intensity);
        }
        bigIntensity = Mathf.Max(0.2f + Random.Range(0f, 0.1f), bigIntensity);
        
        bool updatedGeometry = false;

        counter += Time.deltaTime;
        // One pulse per elapsed updateInterval. A long frame pushes several identical pulses and
        // shifts the tube by that many rings.
        while(counter > updateInterval) {
            if(bigIntensity == 0f) {
                bigIntensity = hw.rings[bigIntensityLastRing].intensity;
            }
            PropagatePulse(bigIntensity, hw.rings[currentRing].color);

            counter -= updateInterval;
            updatedGeometry = true;
        }
        if(updatedGeometry){
            // Reset so the next peak only covers newly passed rings.
            bigIntensity = 0f;
            UpdateGeometry();
        }
	}

    void PropagatePulse(float bigIntensity, Color ringColor) {
        PULSESIZER newPulse = new PULSESIZER();
        // Squared intensity, doubled. Intensity 0.5 gives 0.5 at ring 2, which is halved to 0.25
        // at ring 1 and 0.125 at ring 0.
        newPulse.orig = (bigIntensity*bigIntensity) * 2f;
        newPulse.distScaler = 1f;
        newPulse.current = newPulse.orig;
        newPulse.color = ringColor;

        int i = 0;
        // Copies each older pulse one ring back, from the end down to ring 3; the pulse in the
        // last ring is dropped.
        for(i = numRings-1; i > 2; i--) {
            pulseSizes[i] = pulseSizes[i-1];
        }

        pulseSizes[2] = newPulse;
        newPulse.orig = newPulse.orig * .5f;
        newPulse.current = newPulse.orig;
        pulseSizes[1] = newPulse;

        newPulse.orig = newPulse.orig * .5f;
        newPulse.current = newPulse.orig;
        pulseSizes[0] = newPulse;

        float divd = (numRings - 1);
        // Only even rings are rescaled; odd rings keep the size computed one ring earlier.
        for(i = 0; i < numRings; i += 2) {
            if(i == 0 || i == 1 || i == 2){
                pulseSizes[i].distScaler = 1;
            } else {
                // Linear falloff along the tube: with 22 rings, ring 4 keeps 1-3/21, about 0.86 of
                // its size.
                pulseSizes[i].distScaler = 1 - ((i - 1) / divd);
            }
            pulseSizes[i].current = pulseSizes[i].distScaler * pulseSizes[i].orig;
            // Sizes below 0.1 collapse the ring to a point. Intensity 0.2 gives 0.08 at ring 2,
            // which is cut to 0.
            if(pulseSizes[i].current < 0.1f) {
                pulseSizes[i].current = 0;
            }
        }
    }
    
    void UpdateGeometry() {
        int i = 0;
        int j = 0;
        Vector3 v = new Vector3(0f, 0f, 0f);

        int index = 0;
        int stride = extrusionPoints.Length;
        // Fills every ring's vertices contiguously, spaced ringSeparation apart along z.
        for(i = 0; i < numRings; i++) {
            for(j = 0; j < stride; j++) {
                // Only vertices and colors change. The triangle indices from Build stay valid
                // because the counts do not change.
                v.x = extrusionPoints[j].x * pulseSizes[i].current * xscaler;
                v.y = extrusionPoints[j].y * pulseSizes[i].current * yscaler;
                v.z = ringSeparation*i;
                colors[index] = pulseSizes[i].color * extrusionColorScalers[j];
                vertices[index++] = v;
            }
        }

        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.uv = uvs;
        mesh.RecalculateNormals();
        // Recomputed so culling follows the pulsing size.
        mesh.RecalculateBounds();
    }
}
