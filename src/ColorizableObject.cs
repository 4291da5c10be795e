using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for colorized sprites or meshes.
/// Handles the computation of colors based on adding lights and shadows.
/// Further computation (interacting with the scene) is done in ColorZone or classes inherit from it.
/// </summary>
public class ColorizableObject : MonoBehaviour, IResetable
{
    /// <summary>
    /// The Type of ColorizeType to apply.
    /// </summary>
    public enum ColorizeType
    {
        kColorizeUndefined,
        kColorizeDefault,
        kColorizeGrass,
        kColorizeStone
    }

    /// <summary>
    /// Determines if shadows should be colorized.
    /// </summary>
    public bool receiveShadows = true;

    /// <summary>
    /// Determines if light should be colorized.
    /// </summary>
    public bool receiveLight = true;

    /// <summary>
    /// The target gameobject to work on.
    /// </summary>
    public GameObject root;

    // get original object color in the beginning
    protected Color mDefaultColor = Color.white;
    protected Color mShadowColor = Color.white;
    protected Color mLightColor = Color.black;
    protected float mLightIntensity = 1;
    protected Vector3 mLastPosition = Vector3.zero;
    protected int mLastLight = 0;
    protected bool mRequiresUpdate = true;
    protected SpriteRenderer[] mRenderer = null;

    private int mLastUpdateCheck = 0;
    private bool mForceUdpate = false;
    private LinkedList<KeyValuePair<GameObject, float>> mShadowSources = new LinkedList<KeyValuePair<GameObject, float>>();
    protected Color[] mRendererColor = null;
    protected ColorizeType[] mRendererColorizeTypes = null;
    private bool mInitialized = false;

    protected virtual void Start()
    {
        Init();
    }

    /// <summary>
    /// By calling this method, the 'RequiresUpdate' method will always return TRUE on the
    /// next call.
    /// </summary>
    public void SetRequiresUpdate()
    {
        mForceUdpate = true;
    }

    /// <summary>
    /// Inherit from this method, if you need initialize values first.
    /// </summary>
    protected void Init()
    {
        if (!mInitialized)
        {
            mInitialized = true;

            if (root == null)
            {
                root = gameObject;
            }

            UpdateColorTypes(true);
        }
    }

    public void OnEnable()
    {
        UpdateColorTypes();
    }

    /// <summary>
    /// Small method to load known renderers.
    /// </summary>
    public void UpdateColorTypes(bool forceUpdate = false)
    {
        bool init = false;

        if (root == null)
        {
            root = gameObject;
        }

        // Arrays are rebuilt only when forced, so renderers added later stay unknown until
        // UpdateColorTypes(true).
        if (mRenderer == null || forceUpdate == true)
        {
            mRenderer = root.GetComponentsInChildren<SpriteRenderer>(true);
            mRendererColor = new Color[mRenderer.Length];
            mRendererColorizeTypes = new ColorizeType[mRenderer.Length];
            init = true;
        }

        Color? customGrassColor = null;
        Color? customStoneColor = null;
        EnvironmentsManager envManager = GlobalGameObjects.EnvironmentsManager;

        if (envManager != null)
        {
            customGrassColor = envManager.GetCurrentEnvironmentData().grassColor;
            customStoneColor = envManager.GetCurrentEnvironmentData().stoneColor;
        }

        for (int i = 0; i < mRenderer.Length; i++)
        {
            if (mRenderer[i] != null)
            {
                Sprite sprite = mRenderer[i].sprite;

                if (sprite != null)
                {
                    // update ColorizeManager Types (nullcheck and sprite undefined check)
                    if (mRendererColorizeTypes[i] == ColorizeType.kColorizeUndefined 
                        && GlobalGameObjects.ColorizeManager != null)
                    {
                        if (GlobalGameObjects.ColorizeManager.IsGrass(sprite))
                        {
                            mRendererColorizeTypes[i] = ColorizeType.kColorizeGrass;
                        }
                        else if (GlobalGameObjects.ColorizeManager.IsStone(sprite))
                        {
                            mRendererColorizeTypes[i] = ColorizeType.kColorizeStone;
                        }
                        else
                        {
                            mRendererColorizeTypes[i] = ColorizeType.kColorizeDefault;
                        }

                        init = true;
                    }

                    if (customGrassColor != null
                        && mRendererColorizeTypes[i] == ColorizeType.kColorizeGrass)
                    {
                        mRenderer[i].color = customGrassColor.Value;

                        // if colorized, there must not be a special shader for that object
                        if (!init)
                        {
                            mRendererColor[i] = mRenderer[i].color;
                        }
                    }
                    else if (customStoneColor != null
                        && mRendererColorizeTypes[i] == ColorizeType.kColorizeStone)
                    {
                        mRenderer[i].color = customStoneColor.Value;

                        // if colorized, there must not be a special shader for that object
                        if (!init)
                        {
                            mRendererColor[i] = mRenderer[i].color;
                        }
                    }
                }

                // update renderer default colors
                if (init)
                {
                    mRendererColor[i] = mRenderer[i].color;
                }
            }
        }
    }

    /// <summary>
    /// Sets a shadow color to the specific ShadowObject.
    /// If the shadowSource was added before, the color is just updated.
    /// If the new color is 1 (white) nothing's done.
    /// </summary>
    /// <param name="shadowSource">Originator of shadow.</param>
    /// <param name="brightness">Brightness value in range [0; 1]</param>
    public void SetShadow(GameObject shadowSource, float brightness)
    {
        // The list is sorted darkest first, so First holds the effective brightness, and 1 when no
        // shadow is present.
        float oldVal = mShadowSources.Count > 0 ? mShadowSources.First.Value.Value : 1;
        bool isAdded = false;

        // iterate through all values but with the last brightness.
        // sorting the list to easy check for the lowest brightness
        LinkedListNode<KeyValuePair<GameObject, float>> cur = mShadowSources.Last;
        while (cur != null)
        {
            // if new shadow is brighter, just add it at the current position and re-sort the list
            if (brightness > cur.Value.Value && !isAdded && brightness < 0.999f)
            {
                mShadowSources.AddAfter(cur, new KeyValuePair<GameObject, float>(shadowSource, brightness));
                isAdded = true;
            }

            // now check for existing shadow object
            if (shadowSource == cur.Value.Key)
            {
                // remove object and optionally update brightness in next round (if it was not added, yet)
                LinkedListNode<KeyValuePair<GameObject, float>> remove = cur;
                cur = cur.Previous;
                mShadowSources.Remove(remove);
            }
            else
            {
                cur = cur.Previous;
            }
        }

        // in case it was the darkest yet
        if (!isAdded && brightness < 0.999f)
        {
            mShadowSources.AddFirst(new KeyValuePair<GameObject, float>(shadowSource, brightness));
        }

        float newVal = mShadowSources.Count > 0 ? mShadowSources.First.Value.Value : 1;

        // mShadowColor changes only when the darkest value changes; UpdateColor must still be
        // called to show it.
        if (newVal != oldVal)
        {
            mShadowColor = new Color(newVal, newVal, newVal, 1);
        }
    }

    /// <summary>
    /// Sets light color to Sprite or Mesh.
    /// Works with black or white as a default color.
    /// Intesity is influenced by willingness of sheep.
    /// Some lamps have only higher intensity (less affected by willingness)
    /// </summary>
    /// <param name="color">Color of light source.</param>
    /// <param name="intensity">Intensity range [0-1].</param>
    public void SetLight(Color color, float intensity)
    {
        // on a new frame, just set lightColor
        if (Time.frameCount > mLastLight)
        {
            mLightColor = color;
            mLightIntensity = intensity;
            mLastLight = Time.frameCount;
        }
        // if not, there may be more than one light source, so check for max
        else
        {
            Color target;
            target.r = Mathf.Max(mLightColor.r, color.r);
            target.g = Mathf.Max(mLightColor.g, color.g);
            target.b = Mathf.Max(mLightColor.b, color.b);
            target.a = 1;
            mLightColor = target;
            mLightIntensity = Mathf.Min(mLightIntensity, intensity);
        }
    }

    /// <summary>
    /// Moving Objects may let objects legacy.
    /// Update color of an object if position has changed.
    /// </summary>
    public bool RequiresUpdate()
    {
        // Evaluated once per frame, so every zone calling it that frame gets the same answer.
        if (Time.frameCount > mLastUpdateCheck)
        {
            mLastUpdateCheck = Time.frameCount;
            mRequiresUpdate = mLastPosition != gameObject.transform.position || mForceUdpate == true;
            mLastPosition = gameObject.transform.position;
            mForceUdpate = false;
        }

        return mRequiresUpdate;
    }

    /// <summary>
    /// Temporary func for updating the color via heat (for instance sheeps).
    /// </summary>
    public virtual void UpdateHeat(float heatChange)
    {

    }

    /// <summary>
    /// Update coloring of this object.
    /// </summary>
    public virtual void UpdateColor(bool forceUpdate)
    {
        if (this != null)
        {
            Color defaultColor = mDefaultColor * mShadowColor + mLightColor;
            defaultColor.a = mLightIntensity;

            // update renderer colors
            if (mRenderer != null && mRenderer.Length > 0)
            {
                for (int i = 0; i < mRenderer.Length; i++)
                {
                    SpriteRenderer rend = mRenderer[i];

                    if (rend != null)
                    {
                        // Multiplying with the stored per-renderer base keeps each sprite's own
                        // tint under shadow and light.
                        rend.color = defaultColor * mRendererColor[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reset colorization mechanism to default values.
    /// </summary>
    public void Reset()
    {
        mShadowColor = Color.white;
        mLightColor = Color.black;
        mLightIntensity = 1;
        mShadowSources.Clear();
        // Shadow sources are cleared, so zones must call SetShadow again to reapply their shadow.
        UpdateColor(true);
    }
}
