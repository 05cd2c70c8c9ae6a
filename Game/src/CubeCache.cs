/*
 * Builds one combined Unity mesh for a fixed number of eight-corner boxes, so many boxes can be
 * drawn as a single mesh. Init runs once: it sizes every array, fills the per-cube UVs and
 * triangle indices, and assigns the mesh to this object's MeshFilter. After that, AddOne writes
 * one box's transformed corners and colours at a time, and Bake pushes them into the mesh. Bake
 * also resets the write cursor, so the next batch of AddOne calls overwrites from the first box.
 */
using UnityEngine;

public class CubeCache : MonoBehaviour
{
    public bool centered = false;
    public bool usingNormals = true;
    public bool usingColors = true;
    /// <summary>
    /// Multiplies only the x of the four z = 1 corners in the non-centered shape, so values other
    /// than 1 taper the box towards one end.
    /// </summary>
    public float frontScale = 1.0f;
    /// <summary>
    /// When true, AddOne overrides the local y of the four top corners with its topHeight argument.
    /// </summary>
    public bool forcedTopHeight = true;


    /// <summary>
    /// Capacity fixed by Init; AddOne and Bake never go past it.
    /// </summary>
    private int numCubes;
    private Mesh mesh;
    private int   numVertices;
    private Vector3[] vertices;
    private int numIndices;
    private int[] triangles;
    private Vector2[] uvs;
    private Color[] colors;
    private Vector3[] cubeVerts;

    /// <summary>
    /// Cursor for the next free cube slot; cube k owns vertices k*8 to k*8+7.
    /// </summary>
    private int numCubesAdded;

    public Mesh GetMesh()
    {
        return mesh;
    }

    public void Init(int maxCount)
    {
        numCubes = maxCount;

        mesh = new Mesh();
        GetComponent<MeshFilter>().sharedMesh = mesh;

        // Corners 0 to 3 are the top face and 4 to 7 the bottom face, each ordered as two x pairs
        // at the two z values; the index and colour code relies on this order.
        cubeVerts = new Vector3[8];

        if (centered)
        {
            cubeVerts[0] = new Vector3(-0.5f, 0.5f, 0.5f);
            cubeVerts[1] = new Vector3( 0.5f, 0.5f, 0.5f);
            cubeVerts[2] = new Vector3(-0.5f, 0.5f,-0.5f);
            cubeVerts[3] = new Vector3( 0.5f, 0.5f,-0.5f);
            cubeVerts[4] = new Vector3(-0.5f,-0.5f, 0.5f);
            cubeVerts[5] = new Vector3( 0.5f,-0.5f, 0.5f);
            cubeVerts[6] = new Vector3(-0.5f,-0.5f,-0.5f);
            cubeVerts[7] = new Vector3( 0.5f,-0.5f,-0.5f);
        }
        else
        {
            // The pivot sits on the top face and one edge: y runs from 0 down to -1 and z from 0
            // to 1.
            cubeVerts[0] = new Vector3(frontScale * -0.5f, 0.0f, 1.0f);
            cubeVerts[1] = new Vector3(frontScale *  0.5f, 0.0f, 1.0f);
            cubeVerts[2] = new Vector3(-0.5f, 0.0f, 0.0f);
            cubeVerts[3] = new Vector3( 0.5f, 0.0f, 0.0f);
            cubeVerts[4] = new Vector3(frontScale * -0.5f,-1.0f, 1.0f);
            cubeVerts[5] = new Vector3(frontScale *  0.5f,-1.0f, 1.0f);
            cubeVerts[6] = new Vector3(-0.5f,-1.0f, 0.0f);
            cubeVerts[7] = new Vector3( 0.5f,-1.0f, 0.0f);
        }

        // For example, maxCount 10 gives 80 vertices and 360 indices (6 faces × 2 triangles × 3).
        numVertices = numCubes * 8;
        vertices = new Vector3[numVertices];
        if (usingColors)
        {
            colors = new Color[numVertices];
            for (int i = 0; i < numVertices; i++)
            {
                colors[i] = Color.white;
                vertices[i] = new Vector3(1.0f, 3.4f, 6.8f);
            }
        }

        uvs = new Vector2[numVertices];

        int uvIndex = 0;
        for (int c = 0; c < numCubes; c++)
        {
            uvs[uvIndex++] = new Vector2(0.0f, 1.0f); // 0
            uvs[uvIndex++] = new Vector2(1.0f, 1.0f); // 1
            uvs[uvIndex++] = new Vector2(0.0f, 0.0f); // 2
            uvs[uvIndex++] = new Vector2(1.0f, 0.0f); // 3
            uvs[uvIndex++] = new Vector2(0.0f, 1.0f); // 4
            uvs[uvIndex++] = new Vector2(1.0f, 1.0f); // 5
            uvs[uvIndex++] = new Vector2(0.0f, 0.0f); // 6
            uvs[uvIndex++] = new Vector2(1.0f, 0.0f); // 7
        }

        numIndices = numCubes * 36;
        triangles = new int[numIndices];

        for (int c = 0; c < numCubes; c++)
        {
            // offset is the cube's first slot in triangles, and index is its first vertex.
            int offset = c * 36;
            int index = c * 8;

            AddQuadIndices(
                index + 0,
                index + 1,
                index + 2,
                index + 3,
                offset + 0
            );

            AddQuadIndices(
                index + 1,
                index + 0,
                index + 5,
                index + 4,
                offset + 6
            );

            AddQuadIndices(
                index + 3,
                index + 1,
                index + 7,
                index + 5,
                offset + 12
            );

            AddQuadIndices(
                index + 2,
                index + 3,
                index + 6,
                index + 7,
                offset + 18
            );

            AddQuadIndices(
                index + 0,
                index + 2,
                index + 4,
                index + 6,
                offset + 24
            );

            AddQuadIndices(
                index + 5,
                index + 4,
                index + 7,
                index + 6,
                offset + 30
            );
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        if (usingColors)
        {
            mesh.colors = colors;
        }
        mesh.triangles = triangles;
        if (usingNormals)
        {
            mesh.RecalculateNormals();
        }
    }

    /// <summary>
    /// Splits a quad into triangles (i0, i1, i2) and (i1, i3, i2), filling six consecutive slots
    /// from offset.
    /// </summary>
    private void AddQuadIndices(int index0, int index1, int index2, int index3, int offset)
    {
        triangles[offset + 0] = index0;
        triangles[offset + 1] = index1;
        triangles[offset + 2] = index2;
        triangles[offset + 3] = index1;
        triangles[offset + 4] = index3;
        triangles[offset + 5] = index2;
    }

    public void AddOne(
        Vector3 pos,
        Quaternion rot,
        Vector3 scale,
        float topHeight,
        Color topColor,
        Color bottomColor
    )
    {
        // Calls beyond capacity are ignored without any error.
        if (numCubesAdded < numCubes)
        {
            for (int i = 0; i < 8; ++i)
            {
                Vector3 v = cubeVerts[i];
                v.Scale(scale);
                if (forcedTopHeight && i < 4)
                {
                    // This is set after scaling, so topHeight is a local height that is not
                    // multiplied by scale.y.
                    v.y = topHeight;
                }
                // The corner is scaled, then rotated, then translated by pos.
                vertices[numCubesAdded * 8 + i] = pos + rot * v;
            }

            if (usingColors)
            {
                for (int i = 0; i < 4; ++i)
                {
                    // Top corners take topColor and bottom corners take bottomColor, so each side
                    // face blends between the two.
                    colors[numCubesAdded * 8 + i + 0] = topColor;
                    colors[numCubesAdded * 8 + i + 4] = bottomColor;
                }
            }
            numCubesAdded++;
        }
    }

    /// <summary>
    /// Call this after a batch of AddOne calls to upload the written vertices, colours and normals.
    /// </summary>
    public void Bake()
    {
        // if we added fewer cubes than expected
        // pad the end of the list
        while (numCubesAdded < numCubes)
        {
            for (int i = 0; i < 8; ++i)
            {
                // Collapsing unused cubes to the origin turns their triangles into zero-area ones,
                // so they draw nothing.
                vertices[numCubesAdded * 8 + i] = Vector3.zero;
            }
            numCubesAdded++;
        }

        mesh.vertices = vertices;
        if (usingColors)
        {
            mesh.colors = colors;
        }
        if (usingNormals)
        {
            mesh.RecalculateNormals();
        }
        // Bounds must follow the moved vertices, or culling would use stale extents.
        mesh.RecalculateBounds();
        numCubesAdded = 0;
    }
}
