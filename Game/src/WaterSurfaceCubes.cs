/*
 * Builds and animates a water surface made of cubes laid across the highway. Rows of cubes are
 * sampled at three points per ring, baked into chunk meshes through the
 * CubeCacheWaterSurfacePreBuilt component, and drawn each frame with Graphics.DrawMesh. When the
 * highway-built message arrives, FillFullTrackWithChunks chooses between prebuilding chunks for
 * the whole track and keeping a small ring of chunk slots that are rebuilt on demand, and it makes
 * one material per drawn slot. Update then walks the chunks around the playhead. For chunks near
 * it, UpdateChunk writes each cube's brightness, height offset and speed into posPix and uploads
 * them to that chunk's _PosTex, adding a wake ahead of the player and trails behind traffic
 * blocks. The startRing, endRing, playhead and posPix fields are scratch state shared by these
 * methods, so they only hold meaning within one call.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterSurfaceCubes : MonoBehaviour {

    public TrafficManager trafficManager;
    public Material exampleMaterial;
    public Surfer surfer;
    /// <summary>
    /// When set, FillFullTrackWithChunks takes the live-update path even on GPUs with enough memory
    /// for prebuilt chunks.
    /// </summary>
    public bool forceLiveUpdateMode;
    /// <summary>
    /// Overwritten in Start so that it is true only at quality level 0. When true, cubes keep the
    /// positions baked into the mesh, no _PosTex is made or updated, and jump markings come from
    /// mesh UVs instead.
    /// </summary>
    public bool fixedPositions;
    public Material fixedPositionsExampleMaterial;
    public float light_ForJumpMarks;
    public bool useNormals;

    /// <summary>
    /// The 32-texel-wide position texture, the 32-entry wake table, the index 31 in the edge
    /// weighting and the fixed lane cube ranges all use 32 columns directly, so this value is tied
    /// to them.
    /// </summary>
    public int cubesPerRow = 32;
    /// <summary>
    /// Rows are sampled at ring offsets 0.6666, 0.3333 and about 0, stepping by 0.3333, so other
    /// values change where rows fall.
    /// </summary>
    public int rowsPerRing = 3;
    /// <summary>
    /// Rings per chunk, replaced by 84 or 21 in FillFullTrackWithChunks; nmCubes is computed from
    /// it in Start.
    /// </summary>
    int nmRings = 84;
    /// <summary>
    /// Number of chunk slots drawn at once and whether every chunk is built up front; both are set
    /// in FillFullTrackWithChunks.
    /// </summary>
    int numChunksToRender = 5;
    bool preBuildMeshes = true;

    private Vector2 uvCubeTop = new Vector2(0.5f, 126.0f/128); //n.b. include extra pixel for extra space left in texture to set posTex to signal during benign ripple
    /// <summary>
    /// Points at the 37% row of the texture, the same band that OnWaterTextureChanged paints white
    /// for jump markers.
    /// </summary>
    private Vector2 uvCubeTopJumpable = new Vector2(0.5f, 0.37f);
    private Vector2 uvCubeBottom = new Vector2(0.5f, 2.0f/128);
    public Vector3 cubeScale = new Vector3(1, 1, 1);
    public int renderQueue = 3500;

    /// <summary>
    /// A chunk stops being drawn once its start ring lies this many rings plus one chunk length
    /// behind the current ring (see Update).
    /// </summary>
    public int minPassedRingsToCubify = 40;
    /// <summary>
    /// Chunks starting this many rings or more ahead of the current ring are drawn, but their
    /// position texture is not refreshed.
    /// </summary>
    public int minForwardRingsToCubeDance = 80;

    public bool wakeBehindTraffic = true;
    public WakeWaves wakeWaves;
    /// <summary>
    /// Compared against a cube's scaled height difference from the waving water, taken before the
    /// +9 lift. Above whiteCapThresholdLighter a cube gets the lighter shade; above this threshold
    /// it gets the light shade.
    /// </summary>
    public float whiteCapThreshold = 1.0f;
    public float whiteCapThresholdLighter = 1.5f;
    public float lightest = 0.7f;
    public float lighter = 0.3f;
    public float light = 0.22f;
    public bool useColors = true;

    public float spectrumWavesScaler = 1;
    public float spectrumFalloffSpeed = 1;

    public int layer = 13;
    [HideInInspector]
    public bool builtChunks;
    /// <summary>
    /// World offsets at which every chunk is drawn again, set by the SetWaterSurfaceCubeClones
    /// message; when null, only the original is drawn.
    /// </summary>
    Vector3[] waterclones;
    CubeCacheWaterSurfacePreBuilt cc;
    int nmCubes;
    SongSync.HighwayPosition playhead;
    /// <summary>
    /// For each cube column, how far along the track the wake peak sits relative to dist in
    /// UpdateChunk.
    /// </summary>
    float[] wakePeakDistances;
    /// <summary>
    /// One texel per cube, in mesh order: r is brightness, g the height offset and b the speed
    /// written to a chunk's _PosTex.
    /// </summary>
    Color[] posPix;
    /// <summary>
    /// One material per drawn chunk slot. Chunk k uses mats[k % numChunksToRender], so the
    /// consecutive chunks drawn together never share one.
    /// </summary>
    Material[] mats;

    [HideInInspector]
    List<WaveChunk> waveChunks;

    /// <summary>
    /// For each chunk, whether its _PosTex has been reset to the idle pattern before its first
    /// draw.
    /// </summary>
    bool[] hasChunkInitializedTexture;
    int totalChunksInSong;
    int startRing;
    int endRing;

    /// <summary>
    /// One mesh of nmRings rings of cubes, plus the baseline heights and random offsets that
    /// UpdateChunk compares against the waving water.
    /// </summary>
    public struct WaveChunk {
        public Mesh mesh;
        public int startRing;
        public int endRing;
        /// <summary>
        /// Highway height of each cube before the random offset, indexed like the mesh cubes.
        /// </summary>
        public float[] uncompressedHeights;
        public float[] randomHeightOffsets;
        public Material mat;
        public Texture2D posTex;

        /// <summary>
        /// Drops the height arrays and destroys the mesh once a prebuilt chunk has scrolled out of
        /// view.
        /// </summary>
        public void Cleanup() {
            uncompressedHeights = null;
            randomHeightOffsets = null;
            Destroy(mesh);
        }
    }
    /// <summary>
    /// Rows in each position texture: 256 for 84-ring chunks and 64 for 21-ring chunks.
    /// </summary>
    float posTexHeight = 256;

    float[] spectrum;
    /// <summary>
    /// Shared by all instances; the value 2 selects the shader without lines when the highway is
    /// built.
    /// </summary>
    public static int waterType = 0;

    /// <summary>
    /// Index of the first chunk drawn last frame. Update resumes its scan here, so the drawn range
    /// only ever moves forward along the track.
    /// </summary>
    int previousFirstChunk;

    void Start() {
        fixedPositions = (QualitySettings.GetQualityLevel() == 0);

        waveChunks = new List<WaveChunk>();
        posPix = new Color[32*256];
        playhead = new SongSync.HighwayPosition();
        cc = gameObject.GetComponent<CubeCacheWaterSurfacePreBuilt>();
        // Computed from the initial 84 rings per chunk; FillFullTrackWithChunks may later change
        // nmRings.
        nmCubes = cubesPerRow * rowsPerRing*nmRings;

        wakePeakDistances = new float[32];
        // Columns 6 to 15 get 1, 3, ..., 19, and columns 0 to 5 copy 11 down to 6, giving 11, 9,
        // 7, 5, 3, 1. Columns 16 to 31 mirror 15 to 0, so the peak is nearest (1) at columns 5, 6,
        // 25 and 26, and farthest at the centre (19) and the outer edges (11).
        for(int i=6; i<=15; i++) {
            wakePeakDistances[i] = 1+(i-6)*2;
        }
        wakePeakDistances[5]=wakePeakDistances[6];
        wakePeakDistances[4]=wakePeakDistances[7];
        wakePeakDistances[3]=wakePeakDistances[8];
        wakePeakDistances[2]=wakePeakDistances[9];
        wakePeakDistances[1]=wakePeakDistances[10];
        wakePeakDistances[0]=wakePeakDistances[11];
        int countDown = 15;
        for(int i=16; i<32; i++) {
            wakePeakDistances[i] = wakePeakDistances[countDown];
            countDown--;
        }

        // Passes the normals choice to the cube cache before any chunk is built.
        if (useNormals) {
            cc.usingNormals = true;
        }
        else {
            cc.usingNormals = false;
        }
    }

    void OnEnable() {
        // Registrations here are paired with removals in OnDisable.
        Messenger<TrackServer.Node[]>.AddListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
        Messenger<Color>.AddListener("WaterTintChanged", OnWaterTintChanged);
        Messenger<Texture>.AddListener("WaterTextureChanged", OnWaterTextureChanged);
        Messenger<Vector3[]>.AddListener("SetWaterSurfaceCubeClones", OnSetWaterSurfaceCubeClones);
        // builtChunks stays true after OnDisable clears the chunks, so a re-enabled component
        // rebuilds them at once instead of waiting for the highway message.
        if (builtChunks) {
            posPix = new Color[32*256];
            playhead = new SongSync.HighwayPosition();
            // The chunk list is rebuilt from index 0, so the forward-only scan in Update must
            // restart there too.
            previousFirstChunk = 0;
            FillFullTrackWithChunks();
        }
    }

    void OnDisable() {

        Messenger<TrackServer.Node[]>.RemoveListener("HighwayBuilt_LateOne", OnHighwayBuilt_LateOne);
        Messenger<Color>.RemoveListener("WaterTintChanged", OnWaterTintChanged);
        Messenger<Texture>.RemoveListener("WaterTextureChanged", OnWaterTextureChanged);
        Messenger<Vector3[]>.RemoveListener("SetWaterSurfaceCubeClones", OnSetWaterSurfaceCubeClones); 

        // Releases the meshes, position textures and materials held by the chunks.
        for(int i=0; i<waveChunks.Count; i++) {
            if (waveChunks[i].mesh != null)
                Destroy(waveChunks[i].mesh);
            if (waveChunks[i].posTex != null)
                Destroy(waveChunks[i].posTex);
            if (waveChunks[i].mat != null)
                Destroy(waveChunks[i].mat);
        }
        waveChunks.Clear();
        posPix = null;
        // The caches are dropped here and recreated in OnEnable, together with the chunks,
        // before Update runs again.
        playhead = null;
    }

    void OnSetWaterSurfaceCubeClones(Vector3[] clones) {
        waterclones = clones;
    }

    void OnHighwayBuilt_LateOne(TrackServer.Node[] rings) {
        // The shader is switched on the template material before any chunk material is built from
        // its shader.
        if (waterType == 2)
            exampleMaterial.shader = Shader.Find("GpuOffsetCubesNoLines");
        else
            exampleMaterial.shader = Shader.Find("GpuOffsetCubes");

        // The component turns itself off when the graphics level is outside the toggle's range or
        // cube water is off, so no chunks are built in those cases.
        ToggleByGraphicsLevel t = gameObject.GetComponent<ToggleByGraphicsLevel>();
        if (t != null) {
            if (Game.Instance.graphicsLevel > t.maxGraphicsLevel || Game.Instance.graphicsLevel < t.minGraphicsLevel) {
                enabled = false;
                return;
            }
        }
        if (!Game.Instance.useCubeWater) {
            enabled = false;
            return;
        }

        // Chunks are built only once here; a rebuild after re-enabling happens in OnEnable.
        if (!builtChunks)
            FillFullTrackWithChunks();
    }

    void OnWaterTintChanged(Color c){
        // Null until FillFullTrackWithChunks has run.
        if (mats != null) {
            for (int i=0; i<mats.Length; i++) {
                mats[i].color = c;
            }
        }
    }

    

    void OnWaterTextureChanged(Texture newTex) {
        // The explicit cast throws for a texture that is not a Texture2D; null passes through and
        // is ignored below.
        Texture2D newTex2D = (Texture2D)newTex;

        // With jump markers on, three rows around 37% of the texture's height are painted white in
        // place, which is the band that uvCubeTopJumpable samples. For a 128-pixel-high texture
        // yIndex is 47, so rows 46 to 48 change.
        if (newTex2D != null && CharacterManager.Instance.GetIsUsingJumpMarkers()) {
            int yIndex = (int)(newTex2D.height * 0.37f);
            for(int x=0; x<newTex2D.width; x++) {
                for(int y=yIndex-1; y<=yIndex+1; y++) {
                    newTex2D.SetPixel(x, y, new Color(1.0f,1.0f,1.0f,1.0f));
                }
            }
            newTex2D.Apply();
        }

        if (newTex2D != null) {
            // The template is updated too, so a later FillFullTrackWithChunks can fall back to
            // this texture.
            exampleMaterial.mainTexture = newTex2D;

            if (mats != null) {
                for (int i=0; i<mats.Length; i++) {
                    mats[i].mainTexture = newTex2D;
                }
            }
        }
    }


    void FillFullTrackWithChunks() {
        TrackServer.Node[] rings = Highway.Instance.rings;
        //0-75  75-150   150-225   (225-300)

        int iTotalRings = rings.Length;
        float numChunksInsideSong = iTotalRings/84;

        // Live mode is chosen when GPU memory in MB is at most 3 per full 84-ring stretch of
        // track; for 840 rings, that means 30 MB or less.
        int ramAmountMB = SystemInfo.graphicsMemorySize;
        Debug.Log("GPU total RAM:" + ramAmountMB);
        if (forceLiveUpdateMode || ramAmountMB <= 3 * (iTotalRings/84)) {
            Debug.Log("Live building 21-ring-size wave chunks");
            // Live mode: only numChunksToRender meshes of 21 rings exist, and they are rebuilt as
            // the playhead moves.
            nmRings = 21;
            preBuildMeshes = false;
            posTexHeight = 64;
            if (CharacterManager.Instance.numRenderedWaterChunks > 1)
                numChunksToRender = CharacterManager.Instance.numRenderedWaterChunks;
            else
                numChunksToRender = 8;
        }
        else {
            // Prebuilt mode: one 84-ring mesh for every chunk in the song, all built here.
            Debug.Log("Prebuilding 84-ring-size wave chunks");
            nmRings = 84;
            preBuildMeshes = true;
            posTexHeight = 256;   
            if (CharacterManager.Instance.numRenderedWaterChunks > 1)
                numChunksToRender = CharacterManager.Instance.numRenderedWaterChunks;
            else
                numChunksToRender = 4;
        }

        if (fixedPositions == true)
            exampleMaterial = fixedPositionsExampleMaterial;

        Texture2D posTex = null;
        Color[] startPosTexPix = null;

        // Each material gets its own _PosTex in the template's format, 32 texels wide and
        // posTexHeight high. Every texel is filled with g 0.45, which is the +9 lift times the
        // 0.05 scale that UpdateChunk uses.
        if (fixedPositions == false) {
            posTex = (Texture2D)exampleMaterial.GetTexture("_PosTex");
            startPosTexPix = new Color[32*(int)posTexHeight];
            for(int i=0; i<startPosTexPix.Length; i++) {
                startPosTexPix[i] = new Color(0.0f, 45.0f*0.01f, 0.0f);
            }
        }

        // A tint set in Game takes precedence over the template colour. The texture named in Game
        // is loaded from Resources, and the template texture is used if it cannot be found.
        Color col = Game.Instance.waterTint != null ? (Color)Game.Instance.waterTint : exampleMaterial.color;
        Texture tex = null;
        if (Game.Instance.waterTextureName != null) {
            tex = (Texture)Resources.Load(Game.Instance.waterTextureName, typeof(Texture));
        }
        if (tex == null) {
            tex = exampleMaterial.mainTexture;
        }

        mats = new Material[numChunksToRender];
        for(int j=0; j<mats.Length; j++) {
            mats[j] = new Material(exampleMaterial.shader);
            mats[j].color = col;
            mats[j].mainTexture = tex;

            if (fixedPositions == false) {
                Texture2D p = new Texture2D(32, (int)posTexHeight, posTex.format, false);
                p.SetPixels(startPosTexPix);
                p.Apply();
                mats[j].SetTexture("_PosTex", p);
            }
        }


        // Counts chunks rounding up: 200 rings at 84 per chunk give starts 0, 84 and 168, so 3
        // chunks.
        totalChunksInSong = 0;
        for(int i=0; i<iTotalRings; i+=nmRings) {
            totalChunksInSong++;
        }

        // Prebuilt chunks are added in order, so chunk c sits at index c. Live mode fills
        // numChunksToRender slots with the first chunks, and Update reuses slot c %
        // numChunksToRender.
        if (preBuildMeshes) {
            int chunkID = 0;
            for (int i=0; i<iTotalRings; i+=nmRings) {
                waveChunks.Add(CreateWaveChunk(i, chunkID++));
            }
        }
        else {
            int i=0;
            for(int j=0; j<numChunksToRender; j++) {
                waveChunks.Add(CreateWaveChunk(i, j));
                i += nmRings;
            }
        }
        builtChunks = true;
        // Sized after the list is filled; every texture starts out unreset.
        hasChunkInitializedTexture = new bool[waveChunks.Count];
    }

    /// <summary>
    /// Samples the highway to place cubes for the rings from theStartingRing to the chunk's end. It
    /// either bakes a new mesh, when this index is built for the first time, or rewrites the
    /// vertices of the existing slot's mesh. It also sets the shared startRing and endRing fields.
    /// </summary>
    WaveChunk CreateWaveChunk(int theStartingRing, int chunkID) {
        float minPosScaler = Game.Instance.minWaterDarknessScaler;
        bool firstTime = false;

        // An index not yet in the list means a new chunk, so the cache is reinitialised; otherwise
        // the slot's mesh is reused.
        if (waveChunks.Count <= chunkID) {
            if (Game.Instance.gameIsRunning) {
                Debug.LogError("waveChunk updating for first time here?");
            }
            firstTime = true;
            cc.Init(nmCubes, useColors, useNormals, posTexHeight);
        }

        TrackServer.Node[] rings = Highway.Instance.rings;
        float[] uncompressedHeights = new float[nmCubes];
        float[] randomHeightOffsets = new float[nmCubes];
        startRing = theStartingRing;
        // The last chunk is cut short at the end of the track.
        endRing = Mathf.Min(rings.Length, startRing + nmRings);
        int count = 0;
        float cubesPerRowMinusOne = cubesPerRow - 1.0f;

        //prep array of nmCubes posPixs  (reusable, because could in future have 1 array containing all waves in song (1000s ok?)
        bool isUsingJumpMarkers = CharacterManager.Instance.GetIsUsingJumpMarkers();
        // Rings run from last to first, rows from last to first and cubes left to right. So count
        // = ((endRing-1-iRing)*rowsPerRing + (rowsPerRing-1-iRow))*cubesPerRow + iCube, and
        // UpdateChunk and the traffic trail rely on this same order.
        for(int iRing=endRing-1; iRing>=startRing; iRing--) {
            bool useJumpMarkerWave = false;
            if (fixedPositions == true) {
                float ringRelativeJumpSeconds = rings[iRing].jumpSeconds; //n.b. capped to 5/4
                if (isUsingJumpMarkers && ringRelativeJumpSeconds > 1.5f)
                    useJumpMarkerWave = true;
            }

            // Seeding with the ring number makes a ring's offsets and brightness come out the same
            // on every build, so a live-mode rebuild of a chunk reproduces its layout.
            Random.seed = iRing;
            float ringPosForRow = 0.6666f;
            for(int iRow=rowsPerRing-1; iRow>=0; iRow--) {
                playhead.Init(iRing + ringPosForRow);
                ringPosForRow -= 0.3333f;
                TrackServer.Node node = Highway.Instance.GetInterpolatedNode(playhead);
                Vector3 nodePos = node.pos;
                Quaternion nodeRot = node.rot;
                for(int iCube=0; iCube<cubesPerRow; iCube++) {
                    // Spreads the row across 22.5 units, from x -11.25 at cube 0 to +11.25 at cube
                    // 31, about 0.726 apart, then rotates it into the node's frame.
                    Vector3 offs = new Vector3((-11.25f + ((iCube/cubesPerRowMinusOne) * 22.5f) ), 0, 0);
                    offs = nodeRot * offs;
                    Vector3 pos = nodePos + offs;
                    // Height before the random offset, kept for UpdateChunk to compare against the
                    // waving water.
                    uncompressedHeights[count] = pos.y;
                    if (fixedPositions) {
                        randomHeightOffsets[count] = Random.Range(-0.15f, 0.15f);
                    }
                    else {
                        randomHeightOffsets[count] = Random.Range(-0.05f, 0.05f);
                    }
                    pos.y = pos.y + randomHeightOffsets[count];   //n.b. jet jumpers could be so high this wauld have to be clamped
                    if (fixedPositions == false) {
                        // Moving cubes are lowered 9 units in the mesh; UpdateChunk adds 9 back
                        // into each height offset.
                        pos.y -= 9f;
                    }

                    float brightness = Random.Range(minPosScaler, 1);
                    Color col = new Color(brightness,brightness,brightness);
                    if (fixedPositions) {
                        // For fixed-position cubes the top UV is chosen here, switching to the
                        // jump-marker band for rings whose jumpSeconds exceed 1.5 when markers are
                        // on.
                        cc.AddOneUVs_CallBeforeAddOne(useJumpMarkerWave ? uvCubeTopJumpable : uvCubeTop, uvCubeBottom);
                    }
                    cc.AddOne(pos, nodeRot, cubeScale, col, col);
                    count++;

                } //n.b. offs = interesting. this is before offset by highway transform, so that cubes fan outwards
                  //       deformed by track curvature (usually at end of rings, makes lovely burst/spray wake.  might not want for player jumps
            }
        }

        WaveChunk wc = new WaveChunk();

        // For a reused slot only the vertices change, so bounds, and normals when used, are
        // recalculated.
        if (firstTime == false) {
            if (preBuildMeshes) {
                Debug.LogError("Watercube updating for first time, but that shouldn't happen");
            }
            wc = waveChunks[chunkID];
            wc.mesh.vertices = cc.GetVertices();
            cc.FakeBake();
            if (useNormals) {
                wc.mesh.RecalculateNormals();
            }
            wc.mesh.RecalculateBounds();
        }
        else {
            cc.Bake();
            wc.mesh = cc.GetMesh();
            if (useNormals) {
                wc.mesh.RecalculateNormals();
            }
            // With prebuilt chunks, chunk k shares its material and _PosTex with chunk k +
            // numChunksToRender.
            wc.mat = mats[chunkID%numChunksToRender];
            if (fixedPositions == false) {
                wc.posTex = (Texture2D)wc.mat.GetTexture("_PosTex");
            }
        }
        wc.startRing = startRing;
        wc.endRing = endRing;
        wc.uncompressedHeights = uncompressedHeights;
        wc.randomHeightOffsets = randomHeightOffsets;
        return wc;
    }

    /// <summary>
    /// Fills posPix with r 0, g 0.45 and b 0.1 before uploading, giving a fresh chunk the idle
    /// offset. posPix is shared scratch, so this overwrites whatever the last update left in it.
    /// </summary>
    void ResetChunkTexture(int chunkID) {
        Texture2D posTex = waveChunks[chunkID].posTex;
        for (int i=0; i < posPix.Length; i++) {
            posPix[i].r = 0f;
            posPix[i].g = 45.0f*0.01f;
            posPix[i].b = 0.1f;
        }
        waveChunks[chunkID].posTex.SetPixels(posPix);
        waveChunks[chunkID].posTex.Apply();
        hasChunkInitializedTexture[chunkID] = true;
    }

    /// <summary>
    /// Draws the chunk at the origin and again at each clone offset, all with the same material and
    /// layer.
    /// </summary>
    void RenderChunk(int chunkID) {
        if (!hasChunkInitializedTexture[chunkID]) {
            if (!fixedPositions) {
                ResetChunkTexture(chunkID);
            }
        }

        Graphics.DrawMesh(
            waveChunks[chunkID].mesh,
            Vector3.zero, Quaternion.identity,
            waveChunks[chunkID].mat,
            layer
        );
        if (waterclones != null) {
            for(int i=0; i<waterclones.Length; i++) {
                Graphics.DrawMesh(
                    waveChunks[chunkID].mesh,
                    waterclones[i],
                    Quaternion.identity,
                    waveChunks[chunkID].mat,
                    layer
                );
            }
        }
    }

    /// <summary>
    /// Computes every cube's texel for one chunk into posPix, in mesh order, then uploads it to the
    /// chunk's _PosTex. It returns early for fixed positions and when timeScale is below 0.9, which
    /// leaves the last texture in place.
    /// </summary>
    void UpdateChunk(int chunkID, int iCurrentRing) {
        if (fixedPositions)
            return;

        if (Time.timeScale < 0.9f) {
            return;
        }
        int cubeID = 0;

        startRing = waveChunks[chunkID].startRing;
        endRing = waveChunks[chunkID].endRing;
        float[] uncompressedHeights = waveChunks[chunkID].uncompressedHeights;
        float[] randomHeightOffsets = waveChunks[chunkID].randomHeightOffsets;

        //prep array of nmCubes posPixs  (reusable, because could in future have 1 array containing all waves in song (1000s ok?)
        bool drawWakeWave = wakeWaves.GetIsRunning();
        bool draw;
        float dist = 0;
        // Playhead position in rings. dist below measures how far a row lies behind the point six
        // rings ahead of the playhead.
        float previewDist = SongSync.Playhead.ringPos;
        float buildupScaler;
        bool startOfJump = false;
        bool endOfJump = false;
        bool isUsingJumpMarkers = CharacterManager.Instance.GetIsUsingJumpMarkers();
        TrackServer.Node[] rings = Highway.Instance.rings;
        float speed = 0.15f;
        for(int iRing=endRing-1; iRing>=startRing; iRing--) {
            bool useJumpMarkerWave = false;
            float ringRelativeJumpSeconds = rings[iRing].jumpSeconds; //n.b. capped to 5/4
            float jumpBrightnessScaler = Mathf.Clamp01(ringRelativeJumpSeconds/5);
            float jumpHeightBonus = jumpBrightnessScaler*1.2f;
            // Speed is 0.25 at or behind the current ring. Ahead of it, speed falls linearly from
            // 0.25 to 0.1 over 20 rings; for example, 10 rings ahead gives 0.1 + 0.15*0.5 = 0.175.
            if (iRing <= iCurrentRing) {
                speed = 0.25f;
            }
            else {
                float distFromCurrent = (iRing - iCurrentRing);
                float distAdjusted = 1 - Mathf.Clamp01(distFromCurrent/20);
                speed = 0.1f + 0.15f * distAdjusted;
            }

            if (isUsingJumpMarkers && ringRelativeJumpSeconds > 1.5f) {
                useJumpMarkerWave = true;
            }
            bool loud = false;
            bool meh = false;
            // Rings before current+6 count as loud and get the wake, while rings current+6 and
            // current+7 count as meh. Neither applies when the wake is not running.
            if (iRing < iCurrentRing + 6) { //n.b. using wave tex highlights in chunks with highlights makes the ON togglings so choppy! :(
                loud = true;
            }
            if (loud == false && iRing < iCurrentRing + 8) { //n.b. using wave tex highlights in chunks with highlights makes the ON togglings so choppy! :(
                meh = true;
            }

            if (drawWakeWave == false) {
                loud = false;
                meh = false;
            }
            float ringPosForRow = 0.6666f;
            for(int iRow=rowsPerRing-1; iRow>=0; iRow--) {
                startOfJump = false;
                if (iRow%2==0) {
                    endOfJump = true;
                }
                else {
                    endOfJump = false;
                }
                float iActualRing = iRing + ringPosForRow;
                playhead.Init(iActualRing);
                ringPosForRow -= 0.3333f;
                // Example: with the playhead at 100.0, the row at 96.6666 gets dist 9.3334, and a
                // row at ring 106 gets 0.
                dist = previewDist + 6 - iActualRing;
                buildupScaler = 1-Mathf.Clamp01(dist/3);
                TrackServer.Node node = Highway.Instance.GetInterpolatedNode(playhead);
                Vector3 nodePos = node.pos;
                Quaternion nodeRot = node.rot;

                float currentYPos = Highway.Instance.GetWavingWaterHeight(playhead.ringPos, 0.5f);
                for(int iCube=0; iCube<cubesPerRow; iCube++) {

                    // The weight is 1 at cubes 0 and 31 and falls to 1/16 at cubes 15 and 16, so
                    // height differences are amplified most at the edges.
                    float edgeModifier = 0;
                    if (iCube < 16)
                        edgeModifier = iCube/16.0f;
                    else
                        edgeModifier = (31 - iCube)/16.0f;
                    edgeModifier = 1 - edgeModifier;

                    float diff = currentYPos - uncompressedHeights[cubeID];
                    diff *= 1.5f * edgeModifier;
                    // diff2 keeps the scaled height difference before the +9 lift and drives the
                    // white-cap shades below.
                    float diff2 = diff;
                    diff += 9f;
                    // Example: with dist 5, cube 12 has its peak at 3, so distToPeak is 2,
                    // distToPeak01 is 1/3 and addScaler is 5/6, which raises g by about 0.014 on
                    // top of the height term.
                    float distToPeak = Mathf.Abs(dist - wakePeakDistances[iCube]);

                    draw = false;
                    bool simpleWave = false;
                    if (loud) {
                        if (distToPeak < 3f) {
                            draw = true;
                            float distToPeak01 = (1f - distToPeak/3f);
                            float addScaler = 1f;
                            if (dist < 6f) {
                                addScaler *= (dist / 6f);
                            }
                            posPix[cubeID] = new Color(
                                0.0f,
                                ((jumpHeightBonus + distToPeak01*addScaler + diff - randomHeightOffsets[cubeID])*0.05f),
                                speed);
                        }
                        // In loud rings, columns 5, 6, 25 and 26, where the peak is nearest, are
                        // always drawn with r 0.8 and without the wake bonus.
                        if (iCube == 5 || iCube == 6 || iCube == 25 || iCube == 26) {
                            posPix[cubeID] = new Color(0.8f, (diff - randomHeightOffsets[cubeID])*0.05f, speed);
                            draw = true;
                        }
                    }
                    if (meh) {
                        // Cubes 4 to 7 and 24 to 27 flicker: about 5% get light_ForJumpMarks,
                        // about 15% get lighter, and the rest keep the r already left in posPix.
                        if ((iCube>3 && iCube < 8) || (iCube>cubesPerRow-8-1 && iCube < cubesPerRow-4)) {
                            simpleWave = true;
                            float randomBrightness = Random.Range(0.0f, 1.0f);
                            if (randomBrightness > 0.95f) {
                                posPix[cubeID].r = light_ForJumpMarks;
                            }
                            else if (randomBrightness > 0.8f) {
                                posPix[cubeID].r = lighter;
                            }
                            posPix[cubeID].g = diff * 0.05f;
                            posPix[cubeID].b = speed;
                        }                        
                    }
                    // Shade priority: a jump-marker ring first, then the two edge cubes, then the
                    // two white-cap thresholds, and otherwise dark.
                    if (!draw && !simpleWave) {
                        if (useJumpMarkerWave) {
                            posPix[cubeID].r = light_ForJumpMarks;
                        }
                        else if (iCube == 0 || iCube == cubesPerRow-1) {
                            posPix[cubeID].r = lighter;
                        }
                        else if (diff2 > whiteCapThresholdLighter) {
                            posPix[cubeID].r = lighter;
                        }
                        else if (diff2 > whiteCapThreshold) {
                            posPix[cubeID].r = light;
                        }
                        else {
                            posPix[cubeID].r = 0;
                        }
                        posPix[cubeID].g =
                            diff *0.05f ;
                        posPix[cubeID].b = speed;
                    }

                    cubeID++;
                }
            }
        }

        wakeBehindTraffic = true;
        if (wakeBehindTraffic && !(trafficManager.hideBlocks)) {
            // Trails are only computed for chunks that end at or after the current ring and start
            // fewer than 75 rings ahead of it.
            if ( !(endRing < iCurrentRing) && !(startRing >= iCurrentRing + 75)) { //do not draw the trail on Blocks not in sight
                TrafficManager.ActiveBlock[] activeBlocks = trafficManager.GetActiveTraffic();
                if (activeBlocks != null) {
                    for(int i=0; i<activeBlocks.Length; i++) {

                        // Rounds the block's position to the nearest ring; for example, 120.5
                        // becomes 121.
                        int intRingPos = (int)Mathf.Floor(activeBlocks[i].ringPos + 0.5f); //ring POSITIONS not ring #
                        if (intRingPos < endRing) {
                            int minRing = intRingPos - 3; //collects them before they hit the camera :)
                            int planningRing = minRing - startRing;
                            // Requiring minRing past the chunk start keeps the nine rows written
                            // below inside this chunk's part of posPix.
                            if (planningRing > 0) {
                                int laneFirstCube = 14;
                                int laneLastCube = 17;
                                float cubeLaneOfBlock = 15.5f;
                                bool execWave = true;
                                // Lanes -1, 0 and 1 map to cubes 10-13, 14-17 and 18-21, with
                                // centres 11.5, 15.5 and 19.5; any other lane leaves no trail.
                                switch(activeBlocks[i].lane) {
                                case -1:
                                    cubeLaneOfBlock = 11.5f;
                                    laneFirstCube = 10;
                                    laneLastCube = 13;
                                    break;
                                case 1:
                                    cubeLaneOfBlock = 19.5f;
                                    laneFirstCube = 18;
                                    laneLastCube = 21;
                                    break;
                                case 0:
                                    cubeLaneOfBlock = 15.5f;
                                    laneFirstCube = 14;
                                    laneLastCube = 17;
                                    break;
                                default:
                                    execWave = false;
                                    break;
                                }

                                if (execWave == false) { continue; }

                                // Starts at the first row of the block's ring in mesh order and
                                // walks nine rows, three rings of three, toward lower ring
                                // numbers.
                                int iRowArr = (endRing - 1) - intRingPos;
                                cubeID = iRowArr * rowsPerRing * cubesPerRow;
                                int origCube = cubeID;
                                float rowGoingBack = 0f;
                                for(int iZ=intRingPos-1; iZ>=minRing; iZ--) {
                                    for(int iRow=rowsPerRing-1; iRow>=0; iRow--) {
                                        for(int iCube=0; iCube<cubesPerRow; iCube++) {
                                            if (iCube >= laneFirstCube && iCube <= laneLastCube) {
                                                // Lane cubes flicker: about 1% get
                                                // light_ForJumpMarks and about 24% get lighter.
                                                float randomBrightness = Random.Range(0.0f, 1.0f);
                                                if (randomBrightness > 0.99f) {
                                                    posPix[origCube].r = light_ForJumpMarks;
                                                }
                                                else if (randomBrightness > 0.75f) {
                                                    posPix[origCube].r = lighter;
                                                }
                                            }
                                            origCube++;
                                        }

                                        for(float iCube2=0; iCube2 < cubesPerRow; iCube2++) {

                                            float distToLane = Mathf.Abs(iCube2 - cubeLaneOfBlock);
                                            // Forms a V-shaped ridge that widens by 0.45 cubes per
                                            // row back. Example: four rows back the ridge is 1.8
                                            // cubes from the lane centre, so cube 14 in lane 0,
                                            // 1.5 cubes away, gets wave 0.7 and g rises by 0.007.
                                            float wave = 1 - Mathf.Clamp01(Mathf.Abs(distToLane - 0.45f * rowGoingBack));
                                            posPix[cubeID].g += 0.010f * wave;
                                            cubeID++;
                                        }
                                        rowGoingBack += 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Uploads the whole scratch array to this chunk's texture; the GPU sees the change only
        // after Apply.
        waveChunks[chunkID].posTex.SetPixels(posPix);
        waveChunks[chunkID].posTex.Apply();
    }


    /// <summary>
    /// Returns 84 or 21 once FillFullTrackWithChunks has picked a mode.
    /// </summary>
    public int GetNumRingsPerChunk() {
        return nmRings;
    }

    /// <summary>
    /// Keeps a peak-hold spectrum: a band jumps up to a louder reading and otherwise falls by
    /// spectrumFalloffSpeed per second, never below the new reading. Bands 16-31 mirror bands 15-0,
    /// so the 32 columns are symmetric.
    /// </summary>
    void GetSpectrum() {
        if (spectrum == null) {
            spectrum = new float[32];
        }
        float[] newSpectrum = Music.Instance.GetFFT16();

        for(int i=0; i<16; i++) {
            if (newSpectrum[i] >= spectrum[i]) {
                spectrum[i] = newSpectrum[i];
            }
            else {
                float newVal = spectrum[i] - (spectrumFalloffSpeed*Time.deltaTime);
                spectrum[i] = Mathf.Max(newVal, newSpectrum[i]);
            }
        }
        for(int i=16; i<32; i++) {
            spectrum[i] = spectrum[Mathf.Abs(i-31)];
        }
    }

    /// <summary>
    /// Each frame, skips past chunks that have scrolled behind, then walks the next
    /// numChunksToRender chunks from far to near. It rebuilds live slots that hold the wrong chunk,
    /// updates those near the player and draws them.
    /// </summary>
    void Update() {
        if (!builtChunks) { return; }

        int iCurrentRing = SongSync.Playhead.iCurrentRing;
        // Example: with current ring 200, 40 passed rings and 84-ring chunks this gives 76, so
        // chunk 0 (start 0) is passed and chunk 1 (start 84) is the first drawn.
        int firstRingToRenderChunk = iCurrentRing - minPassedRingsToCubify - nmRings;
        int firstChunkToDraw = 0;
        int i;
        for(int c=previousFirstChunk; c < totalChunksInSong; c++) {
            i = c;
            if (preBuildMeshes == false) {
                i = c%numChunksToRender;
            }

            if (waveChunks[i].startRing <= firstRingToRenderChunk) {
                if (preBuildMeshes) {
                    waveChunks[i].Cleanup();
                }
            }
            else {
                firstChunkToDraw = c;
                break;
            }
        }
        previousFirstChunk = firstChunkToDraw;
        int lastChunkToDraw = firstChunkToDraw + numChunksToRender;
        lastChunkToDraw = Mathf.Min(totalChunksInSong, lastChunkToDraw);
        int j=0;
        // Far chunks get lower queues and near ones higher; for example, with 3500 and 4 chunks
        // the farthest gets 3496 and the nearest 3499.
        int renderQueueToStart = renderQueue - numChunksToRender;
        for(int c=lastChunkToDraw-1; c >= firstChunkToDraw; c--) {
            i = c;
            if (preBuildMeshes == false) {
                i = c%numChunksToRender;
            }

            waveChunks[i].mat.renderQueue = renderQueueToStart + (j++);
            // In live mode, a slot still holding an older chunk is rebuilt in place for chunk c.
            if (waveChunks[i].startRing != c*nmRings) {
                waveChunks[i] = CreateWaveChunk(c*nmRings, i);
            }
            // Chunks ending more than two rings behind the current ring are drawn only while the
            // surfer is jumping.
            if (waveChunks[i].endRing >= iCurrentRing - 2) {
                if (waveChunks[i].startRing < iCurrentRing + minForwardRingsToCubeDance) {
                    UpdateChunk(i, iCurrentRing);
                }
                RenderChunk(i);
            } 
            else {
                if (surfer.isJumping) {
                    RenderChunk(i); //hack. when playing in jumpsaplenty, a jet jumping gets out of the water and loses their marks otherwise. would be better to track these 3 ring positions of jumpers
                }
            }
        }
    }

}
