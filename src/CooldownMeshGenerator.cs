/*
 * Draws a cooldown overlay as a square fan mesh textured with a sprite. Its ten vertices are the
 * centre plus nine points that walk once round the square's edge midpoints and corners, from the
 * top centre back to it, joined by eight triangles around the centre. Init adds the mesh
 * components and material and builds the full square. For a fraction from 0 to 1, UpdateMesh then
 * drops the triangles already swept and slides one vertex along its edge so the visible region
 * ends at the right angle. Default positions and UVs are built once per direction and copied
 * before each use.
 */
using System.Linq;
using UnityEngine;

public class CooldownMeshGenerator : MonoBehaviour
{
    /// <summary>
    /// Picks the walking order: the DirectionCounterClockwise tables step from the top centre to
    /// the positive x side first, the DirectionClockwise tables to the negative x side first.
    /// </summary>
    public enum TurnDirection
    {
        DirectionCounterClockwise,
        DirectionClockwise
    }

    /// <summary>
    /// Built once per direction and rebuilt only while null or empty, so later changes to radius or
    /// sprite don't reach a direction already built.
    /// </summary>
    private Vector3[] sDefaultPositionsClockwise;
    private Vector2[] sDefaultUvsClockwise;
    private Vector3[] sDefaultPositionsCounterClockwise;
    private Vector2[] sDefaultUvsCounterClockwise;

    public Sprite sprite;
    /// <summary>
    /// Half the side of the square; the corners sit at (±radius, ±radius).
    /// </summary>
    public float radius = 0.5f;

    private Mesh mMesh;
    private MeshFilter mMeshFilter;

    private MeshRenderer mMeshRenderer;

    private TurnDirection _turnDirection;

    /// <summary>
    /// The setter rebuilds the mesh at once through InitializeMesh, which writes to mMesh, so Init
    /// must have run first.
    /// </summary>
    public TurnDirection mTurnDirection
    {
        get
        {
            return this._turnDirection;
        }
        set
        {
            this._turnDirection = value;
            this.InitializeMesh();
        }
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Must run once before InitializeMesh, UpdateMesh or EnableRenderer, which use the mesh and
    /// renderer created here. The material shows the sprite's whole texture; the UVs built later
    /// narrow it to the sprite's rect.
    /// </summary>
    public void Init()
    {
        this.mMesh = new Mesh();
        this.mMeshFilter = this.gameObject.AddComponent<MeshFilter>();
        this.mMeshFilter.mesh = this.mMesh;

        Material newMat = new Material(Shader.Find("Sprites/Default"));
        newMat.mainTexture = this.sprite.texture;

        this.mMeshRenderer = this.gameObject.AddComponent<MeshRenderer>();
        this.mMeshRenderer.sharedMaterial = newMat;

        this.InitializeMesh();
    }

    private void InitializeMesh()
    {
        if (mTurnDirection == TurnDirection.DirectionCounterClockwise)
        {
            if (sDefaultPositionsCounterClockwise == null || this.sDefaultPositionsCounterClockwise.Length == 0)
            {
                this.sDefaultPositionsCounterClockwise = new Vector3[10];

                this.sDefaultPositionsCounterClockwise[0] = Vector3.zero;

                this.sDefaultPositionsCounterClockwise[1] = new Vector3(0, this.radius, 0);
                this.sDefaultPositionsCounterClockwise[2] = new Vector3(this.radius, this.radius, 0);
                this.sDefaultPositionsCounterClockwise[3] = new Vector3(this.radius, 0, 0);

                this.sDefaultPositionsCounterClockwise[4] = new Vector3(this.radius, -this.radius, 0);
                this.sDefaultPositionsCounterClockwise[5] = new Vector3(0, -this.radius, 0);
                this.sDefaultPositionsCounterClockwise[6] = new Vector3(-this.radius, -this.radius, 0);

                this.sDefaultPositionsCounterClockwise[7] = new Vector3(-this.radius, 0, 0);
                this.sDefaultPositionsCounterClockwise[8] = new Vector3(-this.radius, this.radius, 0);
                this.sDefaultPositionsCounterClockwise[9] = new Vector3(0, this.radius, 0);
            }
            
            if (this.sDefaultUvsCounterClockwise == null || this.sDefaultUvsCounterClockwise.Length == 0)
            {
                // Converts the sprite's pixel rect into 0 to 1 texture coordinates. Example: a
                // rect from x 64 to 128 in a 256-pixel-wide texture gives left 0.25, right 0.5,
                // centre 0.375. texRectTop holds yMin and texRectBottom holds yMax, so the vertex
                // at (0, radius) takes the yMax coordinate.
                float texRectLeft = this.sprite.textureRect.xMin / this.sprite.texture.width;
                float texRectRight = this.sprite.textureRect.xMax / this.sprite.texture.width;

                float texRectTop = this.sprite.textureRect.yMin / this.sprite.texture.height;
                float texRectBottom = this.sprite.textureRect.yMax / this.sprite.texture.height;

                float texRectHorizontalCenter = (texRectLeft + texRectRight) / 2.0f;
                float texRectVerticalCenter = (texRectTop + texRectBottom) / 2.0f;

                this.sDefaultUvsCounterClockwise = new Vector2[10];

                this.sDefaultUvsCounterClockwise[0] = new Vector2(texRectHorizontalCenter, texRectVerticalCenter);

                // Each UV sits at the same relative spot of the sprite rect as its vertex on the
                // square, so the sprite fills the square without distortion.
                this.sDefaultUvsCounterClockwise[1] = new Vector2(texRectHorizontalCenter, texRectBottom);
                this.sDefaultUvsCounterClockwise[2] = new Vector2(texRectRight, texRectBottom);
                this.sDefaultUvsCounterClockwise[3] = new Vector2(texRectRight, texRectVerticalCenter);

                this.sDefaultUvsCounterClockwise[4] = new Vector2(texRectRight, texRectTop);
                this.sDefaultUvsCounterClockwise[5] = new Vector2(texRectHorizontalCenter, texRectTop);
                this.sDefaultUvsCounterClockwise[6] = new Vector2(texRectLeft, texRectTop);

                this.sDefaultUvsCounterClockwise[7] = new Vector2(texRectLeft, texRectVerticalCenter);
                this.sDefaultUvsCounterClockwise[8] = new Vector2(texRectLeft, texRectBottom);
                this.sDefaultUvsCounterClockwise[9] = new Vector2(texRectHorizontalCenter, texRectBottom);
            }
        }
        else
        {
            if (sDefaultPositionsClockwise == null || this.sDefaultPositionsClockwise.Length == 0)
            {
                this.sDefaultPositionsClockwise = new Vector3[10];

                this.sDefaultPositionsClockwise[0] = Vector3.zero;

                this.sDefaultPositionsClockwise[1] = new Vector3(0, this.radius, 0);
                this.sDefaultPositionsClockwise[2] = new Vector3(-this.radius, this.radius, 0);
                this.sDefaultPositionsClockwise[3] = new Vector3(-this.radius, 0, 0);

                this.sDefaultPositionsClockwise[4] = new Vector3(-this.radius, -this.radius, 0);
                this.sDefaultPositionsClockwise[5] = new Vector3(0, -this.radius, 0);
                this.sDefaultPositionsClockwise[6] = new Vector3(this.radius, -this.radius, 0);

                this.sDefaultPositionsClockwise[7] = new Vector3(this.radius, 0, 0);
                this.sDefaultPositionsClockwise[8] = new Vector3(this.radius, this.radius, 0);
                this.sDefaultPositionsClockwise[9] = new Vector3(0, this.radius, 0);
            }

            if (this.sDefaultUvsClockwise == null || this.sDefaultUvsClockwise.Length == 0)
            {
                float texRectLeft = this.sprite.textureRect.xMin / this.sprite.texture.width;
                float texRectRight = this.sprite.textureRect.xMax / this.sprite.texture.width;

                float texRectTop = this.sprite.textureRect.yMin / this.sprite.texture.height;
                float texRectBottom = this.sprite.textureRect.yMax / this.sprite.texture.height;

                float texRectHorizontalCenter = (texRectLeft + texRectRight) / 2.0f;
                float texRectVerticalCenter = (texRectTop + texRectBottom) / 2.0f;

                this.sDefaultUvsClockwise = new Vector2[10];

                this.sDefaultUvsClockwise[0] = new Vector2(texRectHorizontalCenter, texRectVerticalCenter);

                this.sDefaultUvsClockwise[1] = new Vector2(texRectHorizontalCenter, texRectBottom);
                this.sDefaultUvsClockwise[2] = new Vector2(texRectLeft, texRectBottom);
                this.sDefaultUvsClockwise[3] = new Vector2(texRectLeft, texRectVerticalCenter);

                this.sDefaultUvsClockwise[4] = new Vector2(texRectLeft, texRectTop);
                this.sDefaultUvsClockwise[5] = new Vector2(texRectHorizontalCenter, texRectTop);
                this.sDefaultUvsClockwise[6] = new Vector2(texRectRight, texRectTop);

                this.sDefaultUvsClockwise[7] = new Vector2(texRectRight, texRectVerticalCenter);
                this.sDefaultUvsClockwise[8] = new Vector2(texRectRight, texRectBottom);
                this.sDefaultUvsClockwise[9] = new Vector2(texRectHorizontalCenter, texRectBottom);
            }
        }

        // Eight triangles (0,1,2), (0,2,3) up to (0,8,9), covering the whole square.
        int[] triangles = new int[8 * 3];
        int nextVert = 1;
        for (int triIndex = 0; triIndex < triangles.Length; triIndex += 3)
        {
            triangles[triIndex] = 0;
            triangles[triIndex + 1] = nextVert;
            triangles[triIndex + 2] = nextVert + 1;
            nextVert++;
        }

        // Opaque white vertex colours leave the texture as it is under the Sprites/Default shader
        // until UpdateMesh applies an opacity.
        Color[] colors = new Color[10];
        for (int colorIndex = 0; colorIndex < colors.Length; colorIndex++)
        {
            colors[colorIndex] = Color.white;
        }

        this.mMesh.name = "Cooldown_Mesh";

        this.mMesh.vertices = mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultPositionsCounterClockwise.ToArray() : sDefaultPositionsClockwise.ToArray();
        this.mMesh.uv = mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultUvsCounterClockwise.ToArray() : sDefaultUvsClockwise.ToArray();

        this.mMesh.colors = colors;

        this.mMesh.triangles = triangles;

        this.mMesh.RecalculateNormals();
    }

    public void UpdateMesh(float value, float opacity = 1)
    {
        // CEIL OUR VALUE TO FIT OUR CLOCK
        int detailLevel = Mathf.CeilToInt(value * 8);
        // detailLevel is the one-based eighth of the sweep that value falls in, e.g. 0.3 × 8 = 2.4
        // rounds up to 3. Zero or negative values become the first eighth with value 0, which
        // leaves the whole square drawn.
        if (detailLevel <= 0)
        {
            detailLevel = 1;
            value = 0;
        }

        // RETRIEVE ALL POSITIONS
        Vector3[] positions = this.mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultPositionsCounterClockwise.ToArray() : sDefaultPositionsClockwise.ToArray();
        // These are working copies: positions[detailLevel] and uvs[detailLevel] are overwritten
        // below, and the cached tables must keep their defaults for the next call.
        Vector2[] uvs = this.mTurnDirection == TurnDirection.DirectionCounterClockwise ? sDefaultUvsCounterClockwise.ToArray() : sDefaultUvsClockwise.ToArray();

        // CHANGE ALPHA
        Color[] colors = Enumerable.Repeat(Color.white, positions.Length).ToArray();
        // Alpha is only rewritten when not fully opaque; colours start from opaque white on every
        // call.
        if (opacity != 1)
        {
            for (int colorIndex = (colors.Length - 1); colorIndex >= 0; colorIndex -= 1)
            {
                colors[colorIndex].a = 1 * opacity;
            }
        }

        // CLEAR OUR MESH
        this.mMesh.triangles = null;
        // Because the mesh is emptied first, the early return below leaves nothing drawn.
        this.mMesh.colors = null;
        this.mMesh.uv = null;
        this.mMesh.vertices = null;

        // CUTOFF REACHED
        if (detailLevel > 8)
        {
            // Only a value above 1 reaches this. Exactly 1 gives detailLevel 8 with the moved
            // vertex landing on vertex 9, a zero-area last triangle, so it also shows nothing.
            return;
        }

        // SET THE POSITION OF THE LAST MOVABLE VERTEX
        int secondLastIndex = detailLevel + 1;

        // Together these reduce to max = 8 × value − (detailLevel − 1), the fraction through the
        // current eighth, in (0, 1]. angleDegree is that share of the eighth's 45 degrees. For
        // value 0.3: min 0.625, max 0.4, angle 18.
        float min = 1 - 0.125f * detailLevel;
        float max = 1 - (1 - value - min) / 0.125f;
        float angleDegree = 45 * max;

        // Odd eighths start at an edge midpoint, so the edge point at angle a lies tan(a) of the
        // way along. Even eighths start at a corner, so it lies 1 − tan(45 − a) along. This keeps
        // the swept angle proportional to value rather than to edge length. For value 0.3 (eighth
        // 3), max becomes tan 18° ≈ 0.325, moving vertex 3 from (radius, 0) about a third of the
        // way to (radius, −radius) in the DirectionCounterClockwise table.
        if (detailLevel % 2 == 0)
        {
            max = 1 - Mathf.Tan((45f - angleDegree) * Mathf.Deg2Rad);
        }
        else
        {
            max = Mathf.Tan(angleDegree * Mathf.Deg2Rad);
        }

        Vector3 lastPosition = Vector3.Lerp(this.mTurnDirection == TurnDirection.DirectionCounterClockwise ? this.sDefaultPositionsCounterClockwise[detailLevel] : this.sDefaultPositionsClockwise[detailLevel], this.mTurnDirection == TurnDirection.DirectionCounterClockwise ? this.sDefaultPositionsCounterClockwise[secondLastIndex] : this.sDefaultPositionsClockwise[secondLastIndex], max);
        positions[detailLevel] = lastPosition;

        Vector2 lastUv = Vector2.Lerp(this.mTurnDirection == TurnDirection.DirectionCounterClockwise ? this.sDefaultUvsCounterClockwise[detailLevel] : this.sDefaultUvsClockwise[detailLevel], this.mTurnDirection == TurnDirection.DirectionCounterClockwise ? this.sDefaultUvsCounterClockwise[secondLastIndex] : this.sDefaultUvsClockwise[secondLastIndex], max);
        uvs[detailLevel] = lastUv;

        // CALCULATE TRIANGLE INDICES
        int[] triangles = new int[(8 - (detailLevel - 1)) * 3];
        // Keeps only the 9 − detailLevel triangles from the moved vertex on, (0, detailLevel,
        // detailLevel + 1) up to (0, 8, 9). For value 0.3 that is six triangles starting at (0, 3,
        // 4). Vertices before detailLevel stay in the array but no triangle uses them.
        int nextVert = detailLevel;
        for (int triIndex = 0; triIndex < triangles.Length; triIndex += 3)
        {
            triangles[triIndex] = 0;
            triangles[triIndex + 1] = nextVert;
            triangles[triIndex + 2] = nextVert + 1;
            nextVert++;
        }

        // SHOW THE MESH
        this.mMesh.vertices = positions;
        this.mMesh.uv = uvs;
        this.mMesh.colors = colors;
        this.mMesh.triangles = triangles;

        // RECALCULATE EVERYTHING
        this.mMesh.RecalculateNormals();
    }

    /// <summary>
    /// Needs Init to have created the renderer; hides or shows the mesh without changing it.
    /// </summary>
    public void EnableRenderer(bool enable)
    {
        this.mMeshRenderer.enabled = enable;
    }
}
