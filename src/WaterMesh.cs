using UnityEngine;

/// <summary>
/// Procedural generated water mesh. The values represent a typical run-down-river with vertices on every 2 meters.
/// So the values need to be adjusted if the size or dunes of the water change.
/// </summary>
public class WaterMesh : MonoBehaviour
{
    // Values need to be adjusted when dune/resolution changes.
    public float width = 1f;               // with:5, depth:4, verticesX:11
    public float depth = 1f;
    public int verticesX = 2;
    public int tilingX = 1;

    // maximum flow direction distortion
    public float sine1 = 1f;
    public float sine2 = 1f;
    public float sineDepth = 1f;

	void Start ()
    {
        UpdateMesh();
    }

    /// <summary>
    /// Generate a Mesh. Dirty code hack: YZ are here switched
    /// </summary>
    public void UpdateMesh()
    {
        Mesh mesh = new Mesh();
        mesh.name = "WaterMesh";
        // Each column along X holds four vertices (two outer edge copies, middle line, far edge),
        // so verticesX must be at least 2; with 1 the divisor below is zero.
        int numVertices = verticesX * 4;
        Vector3[] vertices = new Vector3[numVertices];
        Vector2[] uvs = new Vector2[numVertices];
        Vector2[] uv2 = new Vector2[numVertices];

        // Generate four vertices at once
        for (int i = 0; i < numVertices; i += 4)
        {
            // 4 vertices for left and right
            float t = ((float)i) / (numVertices - 4);
            // t runs from 0 to 1 over the columns and is mapped to [-width/2, width/2]; with width
            // 5 and verticesX 11, columns sit every 0.5.
            t = -width * 0.5f + width * t;
            // Water distortion
            float d = (Mathf.Sin(t * sine1) * Mathf.Sin(t * sine2) * 0.5f + 0.5f) * sineDepth;
            // The two outer vertices share a position except for a tiny Y offset, so left and
            // right edges can carry different uv2 values without a seam gap.
            vertices[i + 0] = new Vector3(t, -0.001f, -depth * 0.5f + d);
            vertices[i + 1] = new Vector3(t, 0.001f, -depth * 0.5f + d);

            // 2 vertices of the middle line
            vertices[i + 2] = new Vector3(t, 0.0f, 0.0f);
            vertices[i + 3] = new Vector3(t, 0.0f, depth * 0.5f);

            // U repeats tilingX times across the width; the left edge gets 0 and the right edge
            // gets tilingX.
            t = (vertices[i + 0].x + width * 0.5f) / width * tilingX;
            // Subtracting d cancels the distortion, so the outer edges map to V near 0 regardless
            // of the sine offset; the clamp keeps V off the texture border.
            uvs[i + 0] = new Vector2(t, Mathf.Clamp((vertices[i + 0].z + depth * 0.5f - d) / depth, 0.01f, 0.99f));
            uvs[i + 1] = new Vector2(t, Mathf.Clamp((vertices[i + 1].z + depth * 0.5f - d) / depth, 0.01f, 0.99f));
            uvs[i + 2] = new Vector2(t, Mathf.Clamp((vertices[i + 2].z + depth * 0.5f) / depth, 0.01f, 0.99f));
            uvs[i + 3] = new Vector2(t, Mathf.Clamp((vertices[i + 3].z + depth * 0.5f) / depth, 0.01f, 0.99f));

            // uv2 marks each vertex role (outer left, outer right, middle, far edge) for the
            // shader.
            uv2[i + 0] = new Vector2(-1, -1); // left water outside
            uv2[i + 1] = new Vector2(1, 1); // right water outside
            uv2[i + 2] = new Vector2(0, 0.5f);
            uv2[i + 3] = new Vector2(0, 0);
        }

        // order: [i  left0, i+1 left1, i+2 mid0, i+3 mid1]
        int[] triangles = new int[(verticesX - 1) * 3 * 2 * 3];
        // Each column pair yields six triangles (18 indices) and advances four vertices; j+4..j+7
        // are the next column, so the loop never reads past the last column.
        for (int i = 0, j = 0; i < triangles.Length; i += 18, j += 4)
        {
            triangles[i + 0] = j + 0; // outside
            triangles[i + 1] = j + 2;
            triangles[i + 2] = j + 6;

            triangles[i + 3] = j + 0;
            triangles[i + 4] = j + 6;
            triangles[i + 5] = j + 4;

            triangles[i + 6] = j + 1; // inside
            triangles[i + 7] = j + 2;
            triangles[i + 8] = j + 6;

            triangles[i + 9] = j + 1;
            triangles[i + 10] = j + 6;
            triangles[i + 11] = j + 5;

            triangles[i + 12] = j + 2; // pre outside
            triangles[i + 13] = j + 3;
            triangles[i + 14] = j + 7;

            triangles[i + 15] = j + 2;
            triangles[i + 16] = j + 7;
            triangles[i + 17] = j + 6;
        }

        // Yeah, mesh created
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.uv2 = uv2;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        // sharedMesh is replaced rather than edited, so calling UpdateMesh again swaps in a new
        // mesh.
        GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    // Dirty code hack: YZ are here switched
    void OnDrawGizmosSelected()
    {
        // Show the maximal size of the water
        Gizmos.DrawWireCube(transform.position, new Vector3(width, 0.1f, depth));
    }
}
