/*
 * A nine-slice box: a plain class that creates its own GameObject with a 16-vertex, 9-quad mesh.
 * The border cells keep a size derived from borderSize while the middle stretches to width and
 * height. The constructor picks a per-renderer or shared material, assigns the sprite's texture
 * and builds the mesh. SetSize rebuilds the mesh and SetColor recolors it, and the stored color
 * survives later rebuilds.
 */
using UnityEngine;

public class StretchBox
{
    public GameObject gameObject;

    protected MeshFilter mMeshFilter;

    protected MeshRenderer mMeshRenderer;

    protected CachedMesh mMesh;

    private Material mMaterial;

    private float _width;

    private float _height;

    private float mBorderSize;

    private Sprite mStretchBoxSprite;

    private Color mColor;

    public StretchBox(float width, float height, float borderSize, Sprite stretchBoxSprite, Material material, bool createNewMaterialInstance = false)
    {
        this.width = width;
        this.height = height;
        mBorderSize = borderSize;
        mMaterial = material;
        mStretchBoxSprite = stretchBoxSprite;
        mColor = Color.white;

        mMesh = new CachedMesh("Stretchbox_Mesh");

        gameObject = new GameObject("StretchBox");
        mMeshFilter = gameObject.AddComponent<MeshFilter>();
        mMeshRenderer = gameObject.AddComponent<MeshRenderer>();
        mMeshFilter.mesh = mMesh.mesh;

        // renderer.material gives this renderer its own copy, so the texture change stays local.
        // The shared path writes the texture into the material that every other user of it sees.
        if (createNewMaterialInstance)
        {
            mMeshRenderer.material = mMaterial;
            mMeshRenderer.material.mainTexture = stretchBoxSprite.texture;
        }
        else
        {
            mMeshRenderer.sharedMaterial = mMaterial;
            mMeshRenderer.sharedMaterial.mainTexture = stretchBoxSprite.texture;
        }
        
        RecalculateMesh();
    }

    public float width
    {
        get { return _width; }
        private set { _width = value; }
    }

    public float height
    {
        get { return _height; }
        private set { _height = value; }
    }

    /// <summary>
    /// Recalculates the mesh.
    /// </summary>
    public void RecalculateMesh()
    {
        var uvImageSizeX = mStretchBoxSprite.textureRect.width;
        var uvInsetX = mStretchBoxSprite.textureRect.xMin;
        var uvTotalSizeX = mStretchBoxSprite.texture.width;

        var uvImageSizeY = mStretchBoxSprite.textureRect.height;
        var uvInsetY = mStretchBoxSprite.textureRect.yMin;
        var uvTotalSizeY = mStretchBoxSprite.texture.height;

        // Each border cell is a third of borderSize tall, and its width is scaled by the sprite
        // rect's aspect ratio. borderSize 3 on a 30x60 rect gives cells 1 tall and 0.5 wide.
        var cellWidth = mBorderSize / 3.0f;

        var vertexPositionBorderCellHeight = cellWidth;
        var borderSpriteMinWidth = vertexPositionBorderCellHeight * (uvImageSizeX / uvImageSizeY);

        var vertsInWidth = 4; //Left and right border + at least 1 for the content wihtin the scaling borders
        var vertsInHeight = 4; //Top and bottom border + at least 1 for the content within the borders

        mMesh.UpdateVertexAmount(vertsInWidth * vertsInHeight);

        Vector3[] vertexPositions = mMesh.vertices;
        Vector2[] uvPositions = mMesh.uv;
        Color[] vertexColors = mMesh.colors;

        for (int v = 0; v < vertsInHeight; v++)
        {
            for (int u = 0; u < vertsInWidth; u++)
            {
                // Columns 0 and 1 sit at 0 and one cell width; columns 2 and 3 are shifted by
                // width minus three cell widths, landing at width minus one cell and at width.
                // Width 10 with cell 0.5 gives 0, 0.5, 9.5 and 10. Rows are laid out the same way
                // using height.
                var currPosx = u * borderSpriteMinWidth + ((u >= (vertsInWidth / 2)) ? width - borderSpriteMinWidth * 3f : 0);
                var currPosy = v * vertexPositionBorderCellHeight + ((v >= (vertsInHeight / 2)) ? height - mBorderSize : 0);

                // UVs split the sprite rect into thirds, converted to 0..1 texture coordinates by
                // dividing by the texture size.
                var currU = (uvInsetX + 0.3333f * u * uvImageSizeX) / uvTotalSizeX;
                var currV = (uvInsetY + 0.3333f * v * uvImageSizeY) / uvTotalSizeY;

                // Vertices are stored row by row, 4 per row.
                var vertexindex = v * 4 + u;
                vertexPositions[vertexindex] = new Vector3(currPosx, currPosy, 0);
                uvPositions[vertexindex] = new Vector2(currU, currV);
                vertexColors[vertexindex] = mColor;
            }

        }

        // 54 is the index count: 9 quads, 2 triangles each, 3 indices per triangle.
        var totalTriangleCount = 54;
        mMesh.UpdateTriangleAmount(totalTriangleCount);

        var vertivesIndices = mMesh.triangles;

        var iter = 0;
        var cornerIter = 0;
        for (int i = 0; i < totalTriangleCount; i += 6)
        {
            // Each quad uses its lower-left vertex, the two above it (+4, +5) and the one to its
            // right (+1). The order is clockwise as seen from negative z, which Unity treats as
            // the front face.
            vertivesIndices[i] = iter;
            vertivesIndices[i + 0 + 1] = iter + 3 + 1;
            vertivesIndices[i + 0 + 2] = iter + 3 + 2;

            vertivesIndices[i + 3] = iter;
            vertivesIndices[i + 3 + 1] = iter + 3 + 2;
            vertivesIndices[i + 3 + 2] = iter + 1;
            iter++;
            cornerIter++;
            // After three quads in a row, skip that row's last vertex so iter starts the next row.
            if (cornerIter == 3)
            {
                iter++;
                cornerIter = 0;
            }


        }


        mMesh.vertices = vertexPositions;
        mMesh.uv = uvPositions;
        mMesh.colors = vertexColors;
        mMesh.triangles = vertivesIndices;
        // Refreshes the bounds for the new vertex positions; Unity uses them for culling.
        mMesh.mesh.RecalculateBounds();



    }

    /// <summary>
    /// Rebuilds the whole mesh, taking vertex colors from the stored color.
    /// </summary>
    public void SetSize(float w, float h)
    {
        width = w;
        height = h;
        RecalculateMesh();
    }

    /// <summary>
    /// Stores the color so RecalculateMesh keeps it, and writes it to every current vertex.
    /// </summary>
    public void SetColor(Color color)
    {
        mColor = color;
        Color[] colors = mMesh.colors;
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = mColor;
        }

        mMesh.colors = colors;

    }

    public Color GetColor()
    {
        return mColor;
    }




}
