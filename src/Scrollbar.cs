/*
 * A vertical scrollbar built from StretchBox meshes. Init creates an invisible frame and a thumb
 * sized to the visible share of the content, adds colliders and input handler components, and
 * starts at value 1. SetValue clamps to 0..1, moves the thumb and reports to the callback unless
 * forced. PositionThumb maps the value onto the track length left over after the thumb.
 */
using UnityEngine;
using System;

public class Scrollbar : MonoBehaviour
{
    protected Sprite mBackgroundSprite;

    protected Mesh mBackgroundMesh;

    protected MeshRenderer mBackgroundMeshRenderer;

    protected MeshFilter mBackgroundMeshFilter;

    private StretchBox sliderFilling;

    private StretchBox sliderThumb;

    private Action<float> mCallback;

    private float mThumbSize;

    private float mHeight;

    private float mWidth;

    private float mBorder;

    [SerializeField]
    private float mValue;

    public void Init(Vector2 boxSize, float textLength, float priority, float border, Sprite backgroundSprite, Vector4 backColor, Sprite thumbSprite, Vector4 thumbColor, Material mat, Action<float> callback)
    {
        mWidth = boxSize.x;
        mHeight = boxSize.y;
        mBorder = border;

        mCallback = callback;

        // Create frame box that is invisible
        StretchBox sliderFrame = new StretchBox(mWidth - 0.5f * border, mHeight - 0.5f * border, border * 5f, backgroundSprite, mat, true);
        sliderFrame.gameObject.transform.parent = gameObject.transform;
        sliderFrame.SetColor(backColor);

        // Thumb height is the bar height times the visible fraction height/textLength, kept
        // between width and height. Height 10 with textLength 40 gives 2.5, and text no longer
        // than the height fills the whole bar.
        mThumbSize = Mathf.Clamp(mHeight * (mHeight / textLength), mWidth, mHeight);
        sliderThumb = new StretchBox(mWidth, mThumbSize, border * 4, thumbSprite, mat, true);
        sliderThumb.gameObject.transform.parent = sliderFrame.gameObject.transform;
        sliderThumb.gameObject.name = "Thumb";
        sliderThumb.gameObject.transform.localPosition = new Vector3(-0.25f * mBorder, 0f, -0.1f);

        // mCallback is already stored, so this reports 1 to the caller during Init.
        SetValue(1, false);

        sliderThumb.gameObject.AddComponent<BoxCollider>();
        sliderThumb.SetColor(thumbColor);

        // This collider covers the whole bar, width by height, so input anywhere on the track
        // reaches the handlers.
        BoxCollider collider = gameObject.AddComponent<BoxCollider>();
        collider.size = new Vector2(mWidth, mHeight);
        collider.center = new Vector3(mWidth * 0.5f, mHeight * 0.5f, transform.position.z);

        ModularInputHandler inputHandler = gameObject.AddComponent<ModularInputHandler>();
        inputHandler.SetPriority(priority);
        gameObject.AddComponent<ScrollbarInputHandler>();
    }

    public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    public void SetValue(float newValue, bool forced = false)
    {
        mValue = Mathf.Clamp(newValue, 0, 1);
        PositionThumb(mValue);
        // With forced true, the thumb moves without a callback, for setting the value from code.
        if (!forced && mCallback != null)
        {
            mCallback(mValue);
        }
    }

    public float GetValue()
    {
        return mValue;
    }

    public float GetThumbSize()
    {
        return mThumbSize;
    }

    public void PositionThumb(float percent)
    {
        Vector3 pos = sliderThumb.gameObject.transform.localPosition;
        // Travel is the height minus the thumb; height 10 and thumb 2.5 put value 1 at local y
        // 7.5, the top. The clamp keeps out-of-range percents on the track.
        float sliderLength = mHeight - mThumbSize;
        float val = Mathf.Clamp(sliderLength * percent, 0, sliderLength);
        sliderThumb.gameObject.transform.localPosition = new Vector3(pos.x, val, pos.z);
    }

    public Bounds GetThumbColliderBounds()
    {
        return sliderThumb.gameObject.GetComponent<Collider>().bounds;
    }
}
