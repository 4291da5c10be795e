using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Abstract base class for colorized world areas.
/// Handles colorization via triggers.
/// </summary>
[AddComponentMenu("")]
public abstract class ColorZone : MonoBehaviour
{
    private List<ColorizableObject> mObjects = new List<ColorizableObject>();
    private SphereCollider mSphere = null;
    private bool mForceUpdate = false;

    protected bool mIsEnabled = true;
    private bool mDestroyed = false;

    /// <summary>
    /// The colorize factor.
    /// </summary>
    public float heat = 0;

    /// <summary>
    /// Determines whether this area will be colorized with the area's default color.
    /// If this is true, the distance won't count for the colorizing.
    /// </summary>
    public bool forceDefault = false;

    /// <summary>
    /// Abstract implementation with which colorized objects where supposed to react differently.
    /// </summary>
    /// <param name="obj">Object to colorize.</param>
    /// <param name="value">Colorize factor in range [0; 1], 0 if the object left the zone.</param>
    protected abstract void SetColor(ColorizableObject obj, float value);

    private Vector3 mLastPosition = Vector3.zero;
    private float mLastRadius = 1;

    // Use this for initialization
    void Start()
    {
        mSphere = GetComponent<SphereCollider>();
    }

    void OnTriggerEnter(Collider other)
    {
        // if new object, just add it to the color list
        CheckForNewObject(other);
    }

    private void CheckForNewObject(Collider other)
    {
        ColorizableObject colObj = other.GetComponent<ColorizableObject>();

        if (colObj == null)
        {
            return;
        }

        if(mObjects.Contains(colObj))
        {
            return;
        }

        if( ((this.GetType() == typeof(ShadowZone) && colObj.receiveShadows == false)
            || (this.GetType() == typeof(LightZone) && colObj.receiveLight == false)))
        {
            return;
        }

        mObjects.Add(colObj);
    }

    void OnTriggerExit(Collider other)
    {
        ColorizableObject colObj = other.GetComponent<ColorizableObject>();

        if (colObj == null || mObjects.Contains(colObj) == false)
        {
            return;
        }

        // The reset is delayed one frame so objects destroyed this frame are skipped by the null
        // check.
        StartCoroutine(SetColorInNextFrame(colObj, 0.0f));
        mObjects.Remove(colObj);
    }

    void Update()
    {
        if (mDestroyed)
        {
            return;
        }

        // colliders position may change -> could happen even inside a zone
        float radius = mSphere.radius * gameObject.transform.localScale.x;
        // Every object is recolored when the zone moves, resizes, or was toggled through
        // SetEnabled; otherwise only objects that moved themselves are recolored.
        bool zoneChanged = mLastPosition != gameObject.transform.position
            || mLastRadius != radius || mForceUpdate == true;

        for (int i = mObjects.Count - 1; i >= 0; --i)
        {
            ColorizableObject colObj = mObjects[i];

            // Check for destroyed ColorizableObject, remove if necessary.
            if (colObj == null)
            {
                mObjects.Remove(colObj);
                continue;
            }

            // Heat is applied every frame to each object inside, even when its color is left
            // unchanged.
            colObj.UpdateHeat(heat);

            // sheep objects may move themselves around. We need to check for this.
            if (zoneChanged == false && colObj.RequiresUpdate() == false)
            {
                continue;
            }

            // decolorize if distance higher than radius
            float sqrRadius = radius * radius;

            // A zero radius would divide by zero below, so the object keeps its current color.
            if (sqrRadius == 0)
            {
                continue;
            }

            float dist = (gameObject.transform.position - colObj.transform.position).sqrMagnitude;
            // The factor 1.5 makes the effect fade out at about 82% of the radius: at distance 0
            // the value is 1, and at sqrDist/sqrRadius 0.5 it is 0.25.
            dist = Mathf.Clamp01(1.0f - Mathf.Min(dist, sqrRadius) / sqrRadius * 1.5f);
            // A disabled or forceDefault zone pushes 0, the same value an object gets on leaving.
            SetColor(colObj, !mIsEnabled || forceDefault ? 0 : dist);
            colObj.UpdateColor(zoneChanged);
        }

        mLastPosition = gameObject.transform.position;
        mLastRadius = radius;
        mForceUpdate = false;
    }

    private IEnumerator SetColorInNextFrame(ColorizableObject obj, float value)
    {
        // wait for objects that are destroyed this frame (or in this and next frame).
        yield return null;

        // Check for destroyed ColorizableObject, remove if necessary.
        if (obj != null)
        {
            SetColor(obj, value);
            obj.UpdateColor(true);
            obj.SetRequiresUpdate();
        }
    }

    void OnDestroy()
    {
        mDestroyed = true;
    }

    void OnDisable()
    {
        DecolorizeAllObjects();
    }

    void OnEnable()
    {
        // copied from update, check if this zone will colorize things
        if (mIsEnabled)
        {
            // For destroyed objects, which call ontriggerexit before ontriggerenter this is needed
            // to always maintain a correct list
            if (mSphere == null)
            {
                mSphere = GetComponent<SphereCollider>();

                if (mSphere == null)
                {
                    return;
                }
            }

            // Like Update, this radius includes localScale, so the overlap query matches the
            // colored area.
            Collider[] overlaps = Physics.OverlapSphere(transform.position, mSphere.radius * gameObject.transform.localScale.x);

            // check for new objects, must be done manually since they were not added to the trigger collider yet
            foreach (Collider col in overlaps)
            {
                CheckForNewObject(col);
            }
        }
    }

    private void DecolorizeAllObjects()
    {
        for (int i = mObjects.Count - 1; i >= 0; i--)
        {
            ColorizableObject obj = mObjects[i];

            // Check for destroyed ColorizableObject, remove if necessary.
            if (obj != null && obj.isActiveAndEnabled)
            {
                // The coroutine runs on the object, because a disabling zone cannot run its own
                // coroutines; inactive objects are skipped and keep their color.
                obj.StartCoroutine(SetColorInNextFrame(obj, 0));
            }
        }

        mObjects.Clear();
    }

    public void SetEnabled(bool val)
    {
        mIsEnabled = val;
        // Forces the next Update to recolor every object even if the zone did not move.
        mForceUpdate = true;
    }

    protected void OnDrawGizmos()
    {
        Color colorizeDistanceColor = Color.gray;
        colorizeDistanceColor.a = 0.5f;
        Gizmos.color = colorizeDistanceColor;

        // Show maximum shadow/light radius
        SphereCollider zoneTrigger = GetComponent<SphereCollider>();

        if (zoneTrigger != null)
        {
            Gizmos.DrawSphere(zoneTrigger.bounds.center, zoneTrigger.radius * gameObject.transform.localScale.x);
        }
    }
}
