/*
 * Draws a cloud's ground shadow whose look follows the cloud's height and the time of day, and
 * gives the shadow a gameplay zone. Init runs the base setup, records the starting size and
 * attaches a ShadowZone to the collider object. UpdateUvs then recomputes UVs, vertex colors and
 * the next shadowSize from the cloud's height relative to the cloud layer. SetSize resets both the
 * current and the base size. The activate and deactivate pair either toggles the zone or, before
 * Init has created it, records the wanted start state.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/CloudShadowMeshGenerator")]
public class CloudShadowMeshGenerator : ShadowMeshGenerator
{
    protected WorldConstraints mConstraints;

    private ShadowZone mShadowZone;

    /// <summary>
    /// Base size set by Init or SetSize; each UpdateUvs derives shadowSize from it, so the shadow
    /// does not grow on its own previous size frame after frame.
    /// </summary>
    private Vector2 mOriginSize = Vector2.zero;

    /// <summary>
    /// Holds a zone toggle requested before Init created the zone; Init applies it.
    /// </summary>
    private bool mShadowZoneActiveOnStart = true;

    public float maximumShadowSizeModificator = 2.0f;

    protected override void Init()
    {
        mConstraints = GlobalGameObjects.WorldConstraints;
        base.Init();
        mOriginSize = shadowSize;
        mShadowZone = mColliderObj.AddComponent<ShadowZone>();
        mShadowZone.shadowColor = Color.gray;
        mShadowZone.heat = -0.5f;
        if (!mShadowZoneActiveOnStart)
        {
            DeactivateShadowZone();
        }
        // NameToLayer returns -1 if the project defines no layer with this name.
        mColliderObj.layer = LayerMask.NameToLayer("ColorZone");
    }


    protected override void UpdateUvs(Vector3 position, float height)
    {
        Vector3[] vertices = mCachedMesh.vertices;
        Vector2[] uv = mCachedMesh.uv;
        Vector2[] uv2 = mCachedMesh.uv2;
        Color[] colors = mCachedMesh.colors;

        // alpha is the cloud's height as a fraction of the cloud layer height at its depth.
        // Mathf.Lerp clamps it, so scale runs from 1 at the ground up to
        // maximumShadowSizeModificator at or above the layer; alpha 0.5 with the default 2 gives
        // 1.5.
        float minHeight = mConstraints.GetCloudLayerHeight(transform.position.z);
        float alpha = (transform.position.y) / minHeight;
        var scale = Mathf.Lerp(1.0f, maximumShadowSizeModificator, alpha);
        // Night opacity blends toward full by daytime, then is divided by scale, so a higher cloud
        // casts a fainter shadow.
        var alpha_float = Mathf.Lerp(MAX_SHADOW_OPACITY_NIGHT, 1.0f, DayController.dayTimeValue);
        float resultingAlpha = (alpha_float / scale);
        
        Color shadowColor = new Color(1.0f,1.0f,1.0f, resultingAlpha * mDefaultOpacity * opacityModifier * mOpacitiyModifierByAbsorb);

        // Cloud position relative to the anchor, measured in shadow sizes.
        Vector2 offset = new Vector2((transform.position.x - mAnchorOffset.x) / shadowSize.x, (transform.position.z - mAnchorOffset.z) / shadowSize.y);

        float choffset = shadowSize.x * (shadowAnchor.x - offset.x);
        float cvoffset = shadowSize.y * (shadowAnchor.y - offset.y);

        for (int i = 0; i < uv.Length; i++)
        {
            // Each vertex gets a 0..1 coordinate across the shadow, which is then stretched by
            // scale around the center 0.5. With scale 1.5, cu 0 and 1 become -0.25 and 1.25, so
            // the texture covers less of the mesh.
            float cu = (vertices[i].x + choffset) / shadowSize.x;
            float cv = (vertices[i].z + cvoffset) / shadowSize.y;

            float u = ((cu - 0.5f) * scale) + 0.5f;
            float v = ((cv - 0.5f) * scale) + 0.5f;

            // Remap into the UV sub-rectangle given by mUvBoundsX and mUvBoundsY.
            float uvalue = mUvBoundsX.x + (mUvBoundsX.y - mUvBoundsX.x) * u;
            float vvalue = mUvBoundsY.x + (mUvBoundsY.y - mUvBoundsY.x) * v;

            uv[i] = new Vector2(uvalue, vvalue);
            colors[i] = shadowColor;
            uv2[i] = mClippingBounds;
        }

        mCachedMesh.colors = colors;
        mCachedMesh.uv = uv;
        mCachedMesh.uv2 = uv2;
        // Size shrinks as the cloud rises: with the default modifier, alpha 0 gives twice
        // mOriginSize and alpha 1 gives mOriginSize. The new size only affects UVs on the next
        // call.
        shadowSize = mOriginSize * Mathf.Lerp(1.0f, maximumShadowSizeModificator, 1.0f - alpha);
    }

    /// <summary>
    /// Use this rather than writing shadowSize directly, since UpdateUvs rebuilds shadowSize from
    /// mOriginSize. It also sets the sphere radius to 0.65 of the height.
    /// </summary>
    public void SetSize(Vector2 size)
    {
        shadowSize = size;
        mOriginSize= size;

        if (mSphere != null)
        {
            mSphere.radius =size.y * 0.65f;
        }
        
    }

    /// <summary>
    /// Before Init there is no zone yet, so only the start flag is set.
    /// </summary>
    public void ActivateShadowZone()
    {
        if (mShadowZone != null)
        {
            mShadowZone.enabled = true;
            mShadowZone.SetEnabled(true);
        }
        else
        {
            mShadowZoneActiveOnStart = true;
        }
    }

    public void DeactivateShadowZone()
    {
        if (mShadowZone != null)
        {
            mShadowZone.SetEnabled(false);
            mShadowZone.enabled = false;
        }
        else
        {
            mShadowZoneActiveOnStart = false;
        }
    }
}
