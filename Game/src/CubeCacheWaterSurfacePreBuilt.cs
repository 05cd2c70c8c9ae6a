using UnityEngine;

/// <summary>
/// CubeCache's sibling for the water surface: each Init builds a new mesh of cubes that the caller
/// keeps (one a wave chunk). Every cube's uv points at its own pixel of a position texture
/// posTexHeight pixels high (cube n is pixel n, row by row), unless AddOneUVs_CallBeforeAddOne
/// gives the next cube fixed top and bottom uvs. Cubes are 1 wide and deep, the top at y 0.
/// </summary>
public class CubeCacheWaterSurfacePreBuilt : MonoBehaviour
{
    public bool usingNormals = true;

    private static readonly Vector3[] cubeVerts = {
        new Vector3(-0.5f, 0.0f, 0.5f), new Vector3(0.5f, 0.0f, 0.5f), new Vector3(-0.5f, 0.0f, -0.5f), new Vector3(0.5f, 0.0f, -0.5f),
        new Vector3(-0.5f, -1.0f, 0.5f), new Vector3(0.5f, -1.0f, 0.5f), new Vector3(-0.5f, -1.0f, -0.5f), new Vector3(0.5f, -1.0f, -0.5f)
    };
    // Corners of the six faces (top, front, right, back, left, bottom), split as (0,1,2) and (1,3,2).
    private static readonly int[] quadOrder = { 0, 1, 2, 1, 3, 2 };
    private static readonly int[] faceCorners = { 0, 1, 2, 3, 1, 0, 5, 4, 3, 1, 7, 5, 2, 3, 6, 7, 0, 2, 4, 6, 5, 4, 7, 6 };

    private int numCubes;
    private int numCubesAdded;
    private Mesh mesh;
    private Vector3[] vertices;
    private Vector2[] uvs;
    private Color[] colors;
    private bool nextUVsSet;
    private Vector2 nextTopUV;
    private Vector2 nextBottomUV;

    public void Init(int maxCount, bool useColors, bool useNormals, float posTexHeight)
    {
        numCubes = maxCount;
        numCubesAdded = 0;
        usingNormals = useNormals;
        mesh = new Mesh();
        vertices = new Vector3[numCubes * 8];
        uvs = new Vector2[numCubes * 8];
        colors = useColors ? new Color[numCubes * 8] : null;
        int texWidth = Mathf.Max(1, (int)Mathf.Floor((numCubes + posTexHeight - 1) / posTexHeight));
        int[] triangles = new int[numCubes * 36];
        for (int c = 0; c < numCubes; c++)
        {
            Vector2 pixel = new Vector2((c % texWidth + 0.5f) / texWidth, (c / texWidth + 0.5f) / posTexHeight);
            for (int i = 0; i < 8; i++)
            {
                uvs[c * 8 + i] = pixel;
            }
            for (int k = 0; k < 36; k++)
            {
                triangles[c * 36 + k] = c * 8 + faceCorners[k / 6 * 4 + quadOrder[k % 6]];
            }
        }
        mesh.vertices = vertices;
        mesh.uv = uvs;
        if (colors != null) mesh.colors = colors;
        mesh.triangles = triangles;
    }

    /// <summary>
    /// The next AddOne gives its top corners topUV and its bottom corners bottomUV.
    /// </summary>
    public void AddOneUVs_CallBeforeAddOne(Vector2 topUV, Vector2 bottomUV)
    {
        nextUVsSet = true;
        nextTopUV = topUV;
        nextBottomUV = bottomUV;
    }

    /// <summary>
    /// Cubes beyond maxCount are dropped until the next Bake or FakeBake.
    /// </summary>
    public void AddOne(Vector3 pos, Quaternion rot, Vector3 scale, Color topColor, Color bottomColor)
    {
        if (numCubesAdded < numCubes)
        {
            int at = numCubesAdded * 8;
            for (int i = 0; i < 8; i++)
            {
                vertices[at + i] = pos + rot * Vector3.Scale(cubeVerts[i], scale);
                if (colors != null) colors[at + i] = i < 4 ? topColor : bottomColor;
                if (nextUVsSet) uvs[at + i] = i < 4 ? nextTopUV : nextBottomUV;
            }
            numCubesAdded++;
        }
        nextUVsSet = false;
    }

    /// <summary>
    /// Collapses the unused cubes to the origin and starts the next fill from the first cube,
    /// without touching the mesh.
    /// </summary>
    public void FakeBake()
    {
        for (int i = numCubesAdded * 8; i < vertices.Length; i++)
        {
            vertices[i] = Vector3.zero;
        }
        numCubesAdded = 0;
    }

    public void Bake()
    {
        FakeBake();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        if (colors != null) mesh.colors = colors;
        if (usingNormals) mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    public Mesh GetMesh()
    {
        return mesh;
    }

    public Vector3[] GetVertices()
    {
        return vertices;
    }
}
