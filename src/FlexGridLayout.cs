/*
 * Lays out a grid of module prefabs inside a popup, with its size taken from the UI camera's
 * visible world height. Initialize runs its steps in a fixed order. CalculateSize derives the
 * layout size and the square cell size, and CreateScrollArea builds an optional horizontal scroll
 * root. Subclasses hook in through InternalInit and InitModule, InitModules instantiates and
 * places each prefab, and FitCenteredInSpace positions and shrinks the grid. Each step reads
 * mLayoutSize, mModuleSize or mScrollArea written by an earlier one, so the order matters. When
 * the grid is scrollable, UpdateMaterials swaps module materials for clipping copies and a
 * coroutine keeps their clip matrix in step with the scroll root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlexGridLayout : MonoBehaviour
{
    [Serializable]
    public struct Padding
    {
        public float top, bottom, left, right;

        /// <summary>
        /// This is the vertical total of the padding, taken off the layout height before it is
        /// divided into rows.
        /// </summary>
        public float height { get { return this.top + this.bottom; } }
        public float width { get { return this.right + this.left; } }
    }

    /// <summary>
    /// Holds the centre and size of the space the grid must fit in; only the constructor sets them.
    /// </summary>
    public class FlexGridLayoutData
    {
        public FlexGridLayoutData(Vector3 _center, Vector3 _size)
        {
            this.center = _center;
            this.size = _size;
        }

        public Vector3 center { get; private set; }
        public Vector3 size { get; private set; }
    }

    // Define all your public variables, these will be displayed in inspector so u can tweak them easily without recompiling
    public float Rows;
    public float Columns;
    public float borderSize = 0.1f;
    public bool Scrollable;

    [Serializable]
    public struct ModulePosition
    {
        /// <summary>
        /// These are the module's top-left cell coordinates. They are cast to int for the stored
        /// grid position but used as floats for placement, so a fractional value shifts the module
        /// within the grid.
        /// </summary>
        public float X, Y;
        public GameObject ModulePrefab;
    }
    // Position of modules inside grid. Must match dimensions of layout. Modules are a prefab equal to various FlexGridModule classes
    // define ur prefabs  here, it is possible to define the same prefab many times
    public ModulePosition[] Modules;

    // Module size in percentage of screen height, also maximum height for the grid depending on scrollable setting
    public float HeightPercentage;

    // Maximum width of grid in relation to screen width. Only applies if element is scrollable
    public float MaxWidthPercentage;

    public Padding padding;

    // Other public variables, you can add as many as you need. Anything the individual modules may need
    public Sprite StretchBox, StretchBoxBackground;
    public Material BackgroundMaterial, TextBackgroundSmall, TextShadowSmall, TextBackgroundBig, TextShadowBig;

    // Internal variables, do not set
    [HideInInspector]
    public Popup popup;

    /// <summary>
    /// Side length in world units of one square cell, written by CalculateSize.
    /// </summary>
    protected float mModuleSize;
    protected List<FlexGridModule> mCurrentModules = new List<FlexGridModule>();
    /// <summary>
    /// Full layout size including padding; x is capped by MaxWidthPercentage when the grid is
    /// scrollable.
    /// </summary>
    protected Vector2 mLayoutSize = Vector2.zero;
    /// <summary>
    /// Set only when Scrollable is true; null otherwise.
    /// </summary>
    protected ScrollAreaModule mScrollArea;

    /// <summary>
    /// World distance between the top and bottom screen edges as seen by the UI camera; an
    /// orthographic camera of size 5 gives 10.
    /// </summary>
    static protected float GetScreenWorldHeight()
    {
        Camera cam = GlobalGameObjects.UICamera;
        float top = cam.ScreenToWorldPoint(new Vector3(0.0f, cam.pixelHeight, 0.0f)).y;
        float bottom = cam.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f)).y;
        return (top - bottom);
    }

    /// <summary>
    /// Horizontal counterpart: the world x at the right pixel edge minus the world x at pixel zero.
    /// </summary>
    static protected float GetScreenWorldWidth()
    {
        Camera cam = GlobalGameObjects.UICamera;
        float left = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, 0.0f, 0.0f)).x;
        float right = cam.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, 0.0f)).x;
        return (left - right);
    }

    public void Initialize(FlexGridLayoutData data)
    {
        CalculateSize();

        CreateScrollArea();

        InternalInit(data);

        InitModules();

        // Fitting comes after the modules exist, so scaling the root also scales them. The scroll
        // default position is read from the final placement.
        FitCenteredInSpace(data.center, data.size);

        UpdateMaterials();
    }

    // Use this function for add custom initializations
    protected virtual void InternalInit(FlexGridLayoutData data)
    {
    }

    protected void InitModules()
    {
        // Scrolled modules go under the inner ScrollArea, whose origin is the centre of the full
        // stack of rows, so the top edge is half the stack height up. Otherwise modules sit under
        // the layout root, where the top inner edge is half the layout height minus the top
        // padding.
        Transform relative = Scrollable ? mScrollArea.GetScrollTransform() : transform;
        float heightOffset = Scrollable ? ((mModuleSize * Rows) * 0.5f) : ((mLayoutSize.y * 0.5f) - padding.top);

        // Instantiate module prefab so they are inside the popup as children
        foreach (ModulePosition pos in Modules)
        {
            GameObject mod = GameObject.Instantiate(pos.ModulePrefab) as GameObject;
            FlexGridModule modDesc = mod.GetComponent<FlexGridModule>();

            InitModule(modDesc);
            // InitializeModule parents the module under relative and runs its InitModule. The
            // position set next replaces the one InitializeModule gives it.
            modDesc.InitializeModule((int)pos.X, (int)pos.Y, mModuleSize, mModuleSize, this, relative);
            // x counts cells from the inner left edge and y counts down from the top edge. z
            // starts at -0.125 and steps 0.25 more negative per row. With 1-unit cells, left
            // padding 0.1 and a 5-unit layout, cell (2,1) lands at x -0.4, one unit below the top,
            // z -0.375.
            mod.transform.localPosition = new Vector3(
                (-mLayoutSize.x * 0.5f) + padding.left + (pos.X * mModuleSize),
                (heightOffset - pos.Y * mModuleSize),
                -0.125f + pos.Y * -0.25f);

            mCurrentModules.Add(modDesc);
        }

        // Correct layer stuff for all children
        Transform[] children = GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            child.gameObject.layer = gameObject.layer;
        }
    }

    // Override this for initializing your own module stuff with layout wide
    // configurations
    protected virtual void InitModule(FlexGridModule module)
    {
    }

    protected void CreateScrollArea()
    {
        // Create scrollable area
        if (Scrollable)
        {
            GameObject root = new GameObject("ScrollRoot");
            root.transform.parent = transform;
            // The root is centred on the full row stack below the top padding. Using
            // CalculateSize's cell size, this works out to y = (bottom padding − top padding) / 2.
            root.transform.localPosition = new Vector3(
                0.0f,
                (mLayoutSize.y * 0.5f) - padding.top - (mModuleSize * Rows) * 0.5f,
                0.0f);

            BoxCollider bc = root.AddComponent<BoxCollider>();
            // The collider covers the visible inner area, so input anywhere inside the padding
            // reaches the scroll root.
            bc.size = new Vector3(mLayoutSize.x - padding.width, mLayoutSize.y - padding.height, 0.1f);

            GameObject secondLevelRoot = new GameObject("ScrollArea");
            secondLevelRoot.transform.parent = root.transform;
            secondLevelRoot.transform.localPosition = Vector3.zero;

            // The scroll range is how much wider the full column stack is than the visible inner
            // width. Eight 1-unit columns in a 5-unit inner width give 3, and the value is
            // negative when everything fits.
            float max = (mModuleSize * Columns) - (mLayoutSize.x - padding.width);

            //This is required for doing stuff in popups!!
            root.AddComponent<ModularInputHandler>();

            mScrollArea = root.AddComponent<ScrollAreaModule>();
            mScrollArea.Init(secondLevelRoot.transform, ScrollAreaModule.ScrollDirection.kScrollHorizontal, 0.25f, max);
        }
    }

    protected void CalculateSize()
    {
        // Height is a share of the screen, square cells fill the inner height evenly, and width
        // follows from the column count. A 10-unit screen at 0.5, with 0.25 top and bottom padding
        // and 2 rows, gives 2.25-unit cells. Four columns with 0.1 left and right padding then
        // give a width of 9.2.
        mLayoutSize.y = GetScreenWorldHeight() * HeightPercentage;

        mModuleSize = ((mLayoutSize.y - padding.height) / Rows);

        mLayoutSize.x = mModuleSize * Columns + padding.width;

        if (Scrollable)
        {
            // Only the visible width is capped; cells keep their size and the overflow becomes
            // scroll range.
            mLayoutSize.x = Mathf.Min(mLayoutSize.x, GetScreenWorldWidth() * MaxWidthPercentage);
        }
    }

    protected void UpdateMaterials()
    {
        if (Scrollable)
        {
            // Maps each original shared material to a single clipping copy, so renderers that
            // shared a material still share one afterwards. Shaders other than the two handled map
            // to null.
            Dictionary<Material, Material> mats = new Dictionary<Material, Material>();

            // The clipping width passed to the shaders is half the visible inner width, 2.5 for a
            // 5-unit inner width; the clipping height is fixed at 2.
            Vector2 matNums = new Vector2((mLayoutSize.x - padding.width) * 0.5f, 2.0f);
            float Modifier = 20.0f;

            for (int i = 0; i < mCurrentModules.Count; ++i)
            {
                Renderer[] renderers = mCurrentModules[i].GetComponentsInChildren<Renderer>(true);
                for (int j = 0; j < renderers.Length; ++j)
                {
                    Material mat = renderers[j].sharedMaterial;
                    if (!mats.ContainsKey(mat))
                    {
                        Material newMaterial = null;
                        switch (mat.shader.name)
                        {
                            case "Sprites/Default":
                                newMaterial = new Material(Shader.Find("Custom/ClippingMatrixSprite"));
                                break;

                            case "Custom/TextGradient":
                                newMaterial = new Material(Shader.Find("Custom/ClippingMatrixTextShader"));
                                // Outline and main colour settings carry over from the text
                                // material, and its main min and max values go into the clipping
                                // shader's edge properties.
                                newMaterial.SetColor("_OutlineColor", renderers[j].material.GetColor("_OutlineColor"));
                                newMaterial.SetFloat("_OutlineMin", renderers[j].material.GetFloat("_OutlineMin"));
                                newMaterial.SetFloat("_OutlineMax", renderers[j].material.GetFloat("_OutlineMax"));
                                newMaterial.SetColor("_MainColor", renderers[j].material.GetColor("_MainColor"));
                                newMaterial.SetFloat("_EdgeMin", renderers[j].material.GetFloat("_MainMin"));
                                newMaterial.SetFloat("_EdgeMax", renderers[j].material.GetFloat("_MainMax"));
                                break;

                            default:
                                Debug.LogWarning("Couldn't create clipping material for material with shader: " + mat.shader.name + "!");
                                break;
                        }

                        // Set parameters for clipping, they are global for now
                        if (newMaterial != null)
                        {
                            // The texture comes from the first renderer that used this material;
                            // later renderers sharing it reuse this copy unchanged.
                            newMaterial.mainTexture = renderers[j].material.mainTexture;
                            newMaterial.SetFloat("_ClippingWidth", matNums.x);
                            newMaterial.SetFloat("_ClippingHeight", matNums.y);
                            newMaterial.SetFloat("_FadeModifier", Modifier);
                            newMaterial.SetFloat("_DesaturateFromAlpha", 1.0f);
                        }

                        mats.Add(mat, newMaterial);
                    }

                    renderers[j].sharedMaterial = mats[mat];
                }
            }

            // Only the copies that were created receive matrix updates, and the coroutine runs for
            // the life of this behaviour.
            StartCoroutine(UpdateClipping(mats.Values.Where(m => m != null).ToList()));
        }
    }

    /// <summary>
    /// Pushes the scroll root's world-to-local matrix into every clipping material, but only on
    /// frames when it changed.
    /// </summary>
    IEnumerator UpdateClipping(List<Material> materials)
    {
        Matrix4x4 lastLocalMatrix = Matrix4x4.identity;
        Transform scrollTransform = mScrollArea.transform;
        while (true)
        {
            Matrix4x4 localMatrix = scrollTransform.worldToLocalMatrix;
            // Because the previous matrix starts as identity, the first frame writes the matrix
            // unless the root sits unrotated and unscaled at the world origin.
            if (localMatrix != lastLocalMatrix)
            {
                for (int i = 0; i < materials.Count; ++i)
                {
                    materials[i].SetMatrix("_Matrix", localMatrix);
                }

                lastLocalMatrix = localMatrix;
            }
            
            yield return null;
        }
    }

    protected void FitCenteredInSpace(Vector3 center, Vector3 size)
    {
        // z is fixed at -1.5 in world space whatever center.z holds.
        transform.position = new Vector3(center.x, center.y, -1.5f);

        // Scaling only shrinks and looks only at width. A 9.2-wide layout in 4.6 units of space
        // gets scale 0.5, while a narrower layout keeps scale 1 even if it is too tall.
        float scaling = mLayoutSize.x > size.x ? (size.x / mLayoutSize.x) : 1.0f;
        transform.localScale = Vector3.one * scaling;

        if (Scrollable)
        {
            // Found by the object names CreateScrollArea gave them.
            Transform scrollable = transform.Find("ScrollRoot/ScrollArea");

            // Default position is in center
            scrollable.localPosition = Vector3.zero;

            // Assign default offset for proper clipping
            GetComponentInChildren<ScrollAreaModule>().SetDefaultPosition(scrollable.position);
        }
    }

    public void TriggerModuleUpdate()
    {
        // Only active modules are found, because GetComponentsInChildren is called without
        // includeInactive.
        FlexGridModule[] mods = GetComponentsInChildren<FlexGridModule>();
        for (int i = 0; i < mods.Length; ++i)
        {
            mods[i].UpdateModule();
        }
    }

    public void ClosePopup()
    {
        popup.ClosePopup();
    }

    public ScrollAreaModule GetScrollModule()
    {
        // Null unless Scrollable is true.
        return mScrollArea;
    }

    public FlexGridModule GetModuleAtPosition(int x, int y)
    {
        int curx, cury;

        // Linear search by the cell each module was given at init. It returns the first match, or
        // null when no module starts at that cell, including cells covered only by a larger
        // module's span.
        for (int i = 0; i < mCurrentModules.Count; ++i)
        {
            mCurrentModules[i].GetPositionInGrid(out curx, out cury);
            if (x == curx && y == cury)
            {
                return mCurrentModules[i];
            }
        }

        return null;
    }

    // Optional, you can render a Gizmo for better "siteplanning" in editor
    private void OnDrawGizmosSelected()
    {
        // Recomputes the sizes in the editor so the gizmo follows inspector changes; this
        // overwrites mLayoutSize and mModuleSize.
        CalculateSize();

        float left = transform.position.x - mLayoutSize.x * 0.5f + padding.left;
        float right = transform.position.x + mLayoutSize.x * 0.5f - padding.right;
        float top = transform.position.y + mLayoutSize.y * 0.5f - padding.top;
        float bottom = transform.position.y - mLayoutSize.y * 0.5f + padding.bottom;
        float z = transform.position.z;

        // Draw outer borders
        Gizmos.DrawLine(new Vector3(left, top, z), new Vector3(left, bottom, z));
        Gizmos.DrawLine(new Vector3(left, top, z), new Vector3(right, top, z));
        Gizmos.DrawLine(new Vector3(right, top, z), new Vector3(right, bottom, z));
        Gizmos.DrawLine(new Vector3(left, bottom, z), new Vector3(right, bottom, z));

        // Draw inner borders
        for (int i = 1; i < Columns; i++)
        {
            // Column lines are spaced one cell apart from the inner left edge; 4 columns draw 3
            // lines.
            Gizmos.DrawLine(new Vector3(left + mModuleSize * i, top, z), new Vector3(left + mModuleSize * i, bottom, z));
        }

        for (int i = 1; i < Rows; i++)
        {
            // Row lines count up from the inner bottom edge. For a capped scrollable width the
            // lines still use the uncapped cell size.
            Gizmos.DrawLine(new Vector3(left, bottom + mModuleSize * i, z), new Vector3(right, bottom + mModuleSize * i, z));
        }
    }
}
