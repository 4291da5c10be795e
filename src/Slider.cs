/*
 * A horizontal slider made of three StretchBoxes: a frame, a filling whose width follows the
 * value, and a square thumb with an icon inside a container object. Init builds this hierarchy and
 * adds the input components. SetValue clamps the value, resizes the filling, moves the container
 * and always calls the callback. OnInputUpdate and OnInputEnded play the configured sound through
 * MasterAudio, throttled to once a second while dragging.
 */
using UnityEngine;

public class Slider : MonoBehaviour
{
    protected Vector3 mPosition;

    protected Vector3 mSize;

    protected Sprite mBackgroundSprite;

    protected Mesh mBackgroundMesh;

    protected MeshRenderer mBackgroundMeshRenderer;

    protected MeshFilter mBackgroundMeshFilter;

    protected Vector3 mForegroundSize;

    protected Sprite mForegroundSprite;

    protected Mesh mForegroundMesh;

    protected MeshRenderer mForegroundMeshRenderer;

    protected MeshFilter mForegroundMeshFilter;

    private StretchBox sliderFilling;

    private StretchBox sliderThumb;

    private GameObject mSliderContainer;

    private Vector4 mForegroundColor;

    private System.Action<float> mCallback;

    private string mReleaseSound = string.Empty;

    private float mThumbSize;

    private float mHeight;

    private float mWidth;

    private float mBorder;

    private float mMinValue;

    private float mMaxValue;

    /// <summary>
    /// Held between mMinValue and mMaxValue; SetValue and PositionThumb also use it as a 0..1
    /// fraction of the width.
    /// </summary>
    private float value;

    /// <summary>
    /// Real time of the last sound played in OnInputUpdate; 0 lets the next drag play a sound at
    /// once.
    /// </summary>
    private float mTimeOfLastUpdatingSoundEffect;

    public void Init(Vector3 position, Vector2 size, float priority, float border, Sprite backgroundSprite, Vector4 backColor, Sprite foregroundSprite, Vector4 frontColor, Sprite thumbSprite, Vector4 thumbColor, Sprite thumbIcon, float thumbSize, float minValue, float maxValue, float startValue, Material mat, System.Action<float> callback, string soundToPlayOnRelease = "Button")
    {
        mWidth = size.x;
        mHeight = size.y;
        mMinValue = minValue;
        mMaxValue = maxValue;
        mBorder = border;
        value = startValue;
        mForegroundColor = frontColor;
        mThumbSize = thumbSize;

        mCallback = callback;

        mReleaseSound = soundToPlayOnRelease;

        StretchBox sliderFrame = new StretchBox(size.x, size.y, border, backgroundSprite, mat, true);
        sliderFrame.gameObject.transform.parent = gameObject.transform;
        sliderFrame.gameObject.transform.localPosition = position;
        sliderFrame.SetColor(backColor);

        // The filling starts at startValue times the width, so startValue acts as a fraction.
        sliderFilling = new StretchBox(size.x * startValue, size.y, border, foregroundSprite, mat, true);
        sliderFilling.gameObject.transform.parent = sliderFrame.gameObject.transform;
        sliderFilling.gameObject.name = "Filling";
        sliderFilling.gameObject.transform.localPosition = new Vector3(0, 0, -0.05f);
        sliderFilling.SetColor(frontColor);

        // The thumb hangs under this container, offset by half its size, so the container's
        // position and scale act on the thumb's center.
        mSliderContainer = new GameObject("ThumbContainer");
        mSliderContainer.transform.parent = sliderFrame.gameObject.transform;
        mSliderContainer.transform.localPosition = new Vector3(size.x * startValue, size.y * 0.5f, -0.01f);
        sliderThumb = new StretchBox(thumbSize, thumbSize, border * 5, thumbSprite, mat, true);
        sliderThumb.gameObject.transform.parent = mSliderContainer.transform;
        sliderThumb.gameObject.name = "Thumb";
        sliderThumb.gameObject.transform.localPosition = new Vector3(-0.5f * thumbSize, -0.5f * thumbSize, -0.1f);

        sliderThumb.gameObject.AddComponent<BoxCollider>();
        sliderThumb.SetColor(thumbColor);

        GameObject thumbIconObj = new GameObject("Icon");
        thumbIconObj.transform.parent = sliderThumb.gameObject.transform;
        SpriteRenderer thumbIconRenderer = thumbIconObj.AddComponent<SpriteRenderer>();
        thumbIconRenderer.sprite = thumbIcon;
        // The icon sits at the thumb's center, raised slightly (0.525). It is scaled so its larger
        // side fits thumbSize minus 2.5 borders: thumbSize 4, border 0.4 and an icon side of 1.5
        // give a scale of 2.
        thumbIconObj.transform.localPosition = new Vector3(0.5f * thumbSize, 0.525f * thumbSize, -0.1f);
        thumbIconObj.transform.localScale = Vector3.one * ((thumbSize - 2.5f * border) / (Mathf.Max(thumbIconRenderer.bounds.size.x, thumbIconRenderer.bounds.size.y)));

        BoxCollider collider = gameObject.AddComponent<BoxCollider>();
        // The collider spans the full width but is only thumbSize tall, centered on the frame.
        collider.size = new Vector2(size.x, thumbSize);
        collider.center = new Vector3(position.x + 0.5f * size.x, position.y + 0.5f * size.y, position.z);

        ModularInputHandler inputHandler = gameObject.AddComponent<ModularInputHandler>();
        inputHandler.SetPriority(priority);
        gameObject.AddComponent<SliderInputHandler>();
    }

    public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    public Vector3 GetThumbScale()
    {
        // Reads the container's scale, so the thumb scales around its center.
        return sliderThumb.gameObject.transform.parent.transform.localScale;
    }

    public void SetThumbScale(Vector3 scale)
    {
        sliderThumb.gameObject.transform.parent.transform.localScale = scale;
    }

    public float GetValue()
    {
        return value;
    }

    public void SetValue(float newValue)
    {
        value = Mathf.Clamp(newValue, mMinValue, mMaxValue);
        // The filling never drops below mMinValue plus 1.5 borders of fraction; with min 0 and
        // border 0.2, it stays at least 0.3 times the width.
        var clampedValue = Mathf.Clamp(value, mMinValue + mBorder * 1.5f, mMaxValue);
        sliderFilling.SetSize(clampedValue * mWidth, mHeight);
        sliderFilling.RecalculateMesh();
        sliderFilling.SetColor(mForegroundColor);
        PositionThumb(value);
        // Called with no null check, so Init must have received a callback.
        mCallback(  value );
    }

    public void PositionThumb(float percent)
    {
        Vector3 pos = mSliderContainer.transform.localPosition;
        // Center x runs from half the thumb at 0 to half the thumb plus width minus 0.9 thumb at
        // 1; width 10 and thumb 2 give 1 and 9.2.
        float val = mThumbSize * 0.5f + (mWidth - mThumbSize * 0.9f) * percent;

        mSliderContainer.transform.localPosition = new Vector3(val, pos.y, pos.z);     
    }

    public Vector3 GetSize()
    {
        return mSize;
    }

    public Bounds GetThumbColliderBounds()
    {
        return sliderThumb.gameObject.GetComponent<Collider>().bounds;
    }

    public void OnInputUpdate()
    {
        // Real time ignores Time.timeScale, so the throttle still works while the game is paused.
        if (Time.realtimeSinceStartup - mTimeOfLastUpdatingSoundEffect > 1f)
        {
            if (string.IsNullOrEmpty(mReleaseSound))
            {
                return;
            }
            // The music slider sound plays at the playlist master volume; any other sound plays at
            // full volume.
            float volume = mReleaseSound == "MusicSliderSound" ? DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume : 1f;
            DarkTonic.MasterAudio.MasterAudio.PlaySound(mReleaseSound, volume);
            mTimeOfLastUpdatingSoundEffect = Time.realtimeSinceStartup;
        }     
    }

    public void OnInputEnded()
    {
        if (string.IsNullOrEmpty(mReleaseSound))
        {
            return;
        }
        float volume = mReleaseSound == "MusicSliderSound" ? DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume : 1f;
        DarkTonic.MasterAudio.MasterAudio.PlaySound(mReleaseSound, volume);
        // Clearing the timestamp lets the next drag play its sound immediately.
        mTimeOfLastUpdatingSoundEffect = 0;
    }

}
