/*
 * Builds an on/off switch from three stretch boxes (a background, a filling, and a thumb carrying
 * an icon), plus a box collider and input handler components. Init must run before anything else.
 * SetValue then resizes the filling, slides the thumb to the matching end, calls the callback with
 * the new state and plays the Button sound.
 */
using UnityEngine;



using System;


using DarkTonic.MasterAudio;
public class Toggle : MonoBehaviour
{
    protected Vector3 mPosition;
    protected Vector2 mSize;

    protected Sprite mBackgroundSprite = null;
    protected Mesh mBackgroundMesh = null;
    protected MeshRenderer mBackgroundMeshRenderer = null;
    protected MeshFilter mBackgroundMeshFilter = null;

    protected Vector3 mForegroundSize;
    protected Sprite mForegroundSprite = null;
    protected Mesh mForegroundMesh = null;
    protected MeshRenderer mForegroundMeshRenderer = null;
    protected MeshFilter mForegroundMeshFilter = null;

    StretchBox sliderFilling;
    StretchBox sliderThumb;
    SpriteRenderer mIconRenderer;
    float mHeight;
    float mWidth;
    float mBorder;
    bool value;
    Vector4 mForegroundColor;
    Vector2 thumbSize;

    Action<bool> mCallback;
    
 
	public void Init(Vector3 position, Vector2 size, float priority, float border, 
                            Sprite backgroundSprite, Vector4 backColor,
                            Sprite foregroundSprite, Vector4 frontColor,
                            Sprite thumbSprite, Vector4 thumbColor, Sprite thumbIcon,
                            bool startValue, Material mat, Action<bool> callback)
    {
        mWidth = size.x;
        mHeight = size.y;
        mBorder = border;
        mSize = size;
        value = startValue;
        mForegroundColor = frontColor;
        // The thumb is 60% of the toggle's width and 40% taller than it.
        thumbSize = new Vector2(size.x * 0.6f, size.y * 1.4f);
        mCallback = callback;

        // Background Box      
        StretchBox backBox = new StretchBox(size.x, size.y, border, backgroundSprite, mat);
        backBox.gameObject.transform.parent = this.gameObject.transform;
        backBox.gameObject.transform.localPosition = position;
        backBox.SetColor(backColor);

        // Foreground Box
        sliderFilling = new StretchBox(size.x, size.y, border, foregroundSprite, mat);
        sliderFilling.gameObject.transform.parent = backBox.gameObject.transform;
        sliderFilling.gameObject.name = "Filling";
        sliderFilling.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);
        sliderFilling.SetColor(frontColor);

        // Thumb    
        sliderThumb = new StretchBox(thumbSize.x, thumbSize.y, border * 7f, thumbSprite, mat);
        sliderThumb.gameObject.transform.parent = backBox.gameObject.transform;
        sliderThumb.gameObject.name = "Thumb";
        // Centres the thumb vertically on the track, nudged down by a quarter border: with height
        // 1, border 0.1 and thumb height 1.4, it sits at y = −0.225.
        sliderThumb.gameObject.transform.localPosition = new Vector3(0.0f, -0.5f * thumbSize.y + size.y * 0.5f - border * 0.25f, -0.1f);
        sliderThumb.SetColor(thumbColor);

        // start
        SetValue(startValue);


        // Icon
        var icon = new GameObject("Icon");
        icon.transform.parent = sliderThumb.gameObject.transform;
        mIconRenderer = icon.AddComponent<SpriteRenderer>();
        mIconRenderer.sprite = thumbIcon;
        icon.transform.localPosition = new Vector3(0.5f * thumbSize.x, 0.55f * thumbSize.y, -0.1f);
        // Scales the icon so its larger side equals the thumb height minus three borders.
        icon.transform.localScale = Vector3.one * (thumbSize.y - 3f * border) / Mathf.Max(mIconRenderer.bounds.size.x, mIconRenderer.bounds.size.y);

        // Add collider
        
        BoxCollider col = gameObject.AddComponent<BoxCollider>();
        // The hit area spans the full width and the thumb's height.
        col.size = new Vector2(size.x, thumbSize.y);
        col.center = new Vector3(position.x + 0.5f * size.x, position.y + 0.5f * size.y, position.z);

        // Add input handler
        var inputHandler = this.gameObject.AddComponent<ModularInputHandler>();
        inputHandler.SetPriority(priority);
        this.gameObject.AddComponent<ToggleInputHandler>();

    }

    public void SetScale(Vector3 scale)
    {
        gameObject.transform.localScale = scale;
    }

    public bool GetValue()
    {
        return value;
    }

    public void SetValue(bool newValue)
    {
        value = newValue;
        // When on, the filling spans the full width; when off, it shrinks to just its two borders.
        sliderFilling.SetSize(value ? mWidth : 2f * mBorder, mHeight);
        sliderFilling.RecalculateMesh();
        sliderFilling.SetColor(mForegroundColor);
        PositionThumb();
        mCallback(value);

        MasterAudio.PlaySound("Button");
    }

    public void PositionThumb()
    {
        Vector3 thumbPosition = sliderThumb.gameObject.transform.localPosition;
        // Off aims at minus half a thumb and on aims at width minus half a thumb, but the clamp
        // keeps x between −0.01 and width minus 0.95 thumb widths. With width 4 and thumb 2.4,
        // that gives −0.024 when off and 1.72 when on.
        float newx = Mathf.Clamp(-0.5f * thumbSize.x + mWidth * (value ? 1f : 0f),
            thumbSize.x * -0.01f, mWidth - 0.95f * thumbSize.x);
        sliderThumb.gameObject.transform.localPosition = new Vector3(newx, thumbPosition.y, thumbPosition.z);
    }

    public Vector3 GetSize()
    {
        // mSize holds the size passed to Init.
        return mSize;
    }

    public void ReplaceToggleSprite(Sprite icon)
    {
        mIconRenderer.sprite = icon;
    }
}
