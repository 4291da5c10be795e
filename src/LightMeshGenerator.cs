/*
 * Builds and animates a light pool as a separate mesh object placed on the ground at heightOffset.
 * Init creates that object with the cached mesh and shadow material, parents it under the
 * ShadowRoot-tagged object if there is one, and hooks the drag callback. LateUpdate initializes
 * lazily, then either flickers size and alpha every frame or rebuilds the mesh only when mDirty is
 * set. The pool and enable hooks keep the separate object's visibility and position in step with
 * this component.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/LightMeshGenerator")]
public class LightMeshGenerator : MeshGenerator, IPoolable
{

    public bool flickering = false;

    /// <summary>
    /// Per-frame size while flickering; it wanders within 90 to 110 percent of shadowSize.
    /// </summary>
    private Vector2 mCurrSize = Vector2.zero;

    public Color lightColor = Color.white;

    /// <summary>
    /// Alpha of lightColor at Init, the center of the flicker range.
    /// </summary>
    private float mDefaultAlpha = 1.0f;

    private Color mColor = Color.white;

    protected override void Init()
    {
        base.Init();
        mShadow = new GameObject();
        MeshRenderer meshRenderer = mShadow.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = mShadow.AddComponent<MeshFilter>();
        meshRenderer.material = shadowMaterial;
        meshFilter.mesh = mCachedMesh.mesh;
        // Subtracting (y - heightOffset) along up keeps x and z and puts the object at height
        // heightOffset.
        mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
        mShadow.name = transform.name + "_light";
        // Queue 2005 is just after the Geometry queue (2000).
        mShadow.GetComponent<Renderer>().sharedMaterial.renderQueue = 2005;

        mCurrSize = shadowSize;

        SetEnabled(true);
        mDefaultAlpha = lightColor.a;
        mColor = lightColor;

        // Without a ShadowRoot object the light object stays at the scene root.
        GameObject shadowRoot = GameObject.FindGameObjectWithTag("ShadowRoot");
        if (shadowRoot != null)
        {
            mShadow.transform.parent = shadowRoot.transform;
        }

        Dragable dragable = GetComponent<Dragable>();
        if (dragable != null)
        {
            // After a successful drag, the light object is moved back under this object's new
            // position.
            dragable.draggingSuccessfulCallback += UpdatePosition;
        }

        // The anchor uses the same ground projection, giving the mesh code its reference point.
        mAnchorOffset = transform.position - Vector3.up * (transform.position.y - heightOffset);
        GenerateAlignedMesh(transform.position, shadowSize, true, mColor);
    }

    public void LateUpdate()
    {
        // Lazy setup for objects that reach LateUpdate before being initialized.
        if (!mIsInitialized)
        {
            InitializeObject();
        }

        if (flickering)
        {
            // Alpha takes a random step of up to 3.5 per second, at most about 0.056 in a 16 ms
            // frame, and is held within 0.125 of the default alpha.
            float flickeringStrength = 3.5f;
            mColor.a += Random.Range(-flickeringStrength, flickeringStrength) * Time.deltaTime;
            mColor.a = Mathf.Clamp(mColor.a, mDefaultAlpha - 0.125f, mDefaultAlpha + 0.125f);

            mCurrSize.x += Random.Range(-flickeringStrength, flickeringStrength) * Time.deltaTime;
            mCurrSize.y += Random.Range(-flickeringStrength, flickeringStrength) * Time.deltaTime;

            mCurrSize.x = Mathf.Clamp(mCurrSize.x, shadowSize.x * 0.9f, shadowSize.x * 1.1f);
            mCurrSize.y = Mathf.Clamp(mCurrSize.y, shadowSize.y * 0.9f, shadowSize.y * 1.1f);

            // When GenerateAlignedMesh returns true, the light object and anchor follow this
            // object. UVs and colors are refreshed every frame either way.
            if (GenerateAlignedMesh(transform.position, mCurrSize, false, mColor))
            {
                mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
                mAnchorOffset = mShadow.transform.position;
            }
            
            UpdateUVs(transform.position, mCurrSize, mCachedMesh.vertices, mColor);

        }
        else
        {
            // Without flickering, the mesh is rebuilt only when it is marked dirty, and the flag
            // is cleared afterwards.
            if (mDirty)
            {
                if (GenerateAlignedMesh(transform.position, shadowSize, true, mColor))
                {
                    mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
                    mAnchorOffset = mShadow.transform.position;
                }
                mDirty = false;
            }
        }
    }

    public void UpdatePosition()
    {
        if (mShadow != null)
        {
            mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
            mAnchorOffset = mShadow.transform.position;
        }
            
    }

    public void SetEnabled(bool val, float duration)
    {
        // Started by name, so StopCoroutine with the same name can end it.
        StartCoroutine("FadeShadow", new FadingInfo() { fadeIn = val, duration = duration });
    }

    /// <summary>
    /// Pool hook: makes sure setup has run, then shows the light object and snaps it under the
    /// reused object's position.
    /// </summary>
    public void OnActivated()
    {
        InitializeObject();
        if (mShadow != null)
        {
            mShadow.SetActive(true);
            UpdatePosition();
        }
    }

    public void OnDeactivated()
    {
        if (mShadow != null)
        {
            mShadow.SetActive(false);
            UpdatePosition();
        }
    }

    /// <summary>
    /// The light object is never a child of this one, so it does not follow this object's active
    /// state on its own; these handlers mirror it.
    /// </summary>
    private void OnDisable()
    {
        if (mShadow != null)
        {
            mShadow.SetActive(false);
        }
    }

    private void OnEnable()
    {
        if (mShadow != null)
        {
            mShadow.SetActive(true);
        }
    }

    public void OnCreated()
    {
    }

    public int GetPoolPriority()
    {
        // Fixed pool priority for this type.
        return 5;
    }
}
