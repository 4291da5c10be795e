/*
 * Shows a sprite hint for one gamepad button as a child of this object while at least one of two
 * gamepads is active, and enlarges it while that button is held. Start subscribes to both pads'
 * activity callbacks and counts pads that are already active, and that counter decides when the
 * carrier object is created, shown or hidden. The carrier is built once and afterwards only
 * toggled with SetActive. OnDestroy removes the same callbacks from the same two pads.
 */
using UnityEngine;

public class GamePadButtonHint : MonoBehaviour
{
    public GamePadButton button;

    /// <summary>
    /// Number of active pads, changed only by the two callbacks and starting at 0, so a pad that
    /// goes inactive without having counted as active can push it below zero.
    /// </summary>
    private int mActiveGamepadCount;
    private GameObject mSpriteCarrier;


    private Vector3 _scale = Vector3.one;
    private Vector3 _offset;


    public Vector3 spriteOffset
    {
        get { return _offset; }
        // Both setters update an existing carrier at once; before the carrier exists the stored
        // value is applied when AddGamePadButton builds it.
        set { _offset = value; if (mSpriteCarrier != null) { mSpriteCarrier.transform.localPosition = value; } }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { if (mSpriteCarrier != null) { mSpriteCarrier.transform.localScale = value; } _scale = value; }
    }

    void Start()
    {
        for (int i = 0; i < 2; ++i)
        {
            GamePadController.GetGamePad(i).becomeActiveCallback += OnGamePadBecameActive;
            GamePadController.GetGamePad(i).becomeInactiveCallback += OnGamePadBecameInactive;
            // A pad already active when the hint is made is counted as if it had just become so.
            if (GamePadController.GetGamePad(i).IsActive())
            {
                OnGamePadBecameActive();
            }
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < 2; ++i)
        {
            GamePadController.GetGamePad(i).becomeActiveCallback -= OnGamePadBecameActive;
            GamePadController.GetGamePad(i).becomeInactiveCallback -= OnGamePadBecameInactive;
        }
    }

    void OnGamePadBecameActive()
    {
        // Only the first active pad shows the sprite. With both pads active the count is 2; if one
        // goes inactive it drops to 1 and the sprite stays.
        if (mActiveGamepadCount <= 0)
        {
            AddGamePadButton();
        }
        mActiveGamepadCount++;
    }

    void OnGamePadBecameInactive()
    {
        mActiveGamepadCount--;
        // The sprite is hidden only when no counted pad remains active.
        if (mActiveGamepadCount <= 0)
        {
            RemoveGamePadButton();
        }
    }

    void AddGamePadButton()
    {
        // The carrier is built on first use and reused afterwards, so its sprite is chosen from
        // the button value at that moment.
        if (mSpriteCarrier == null)
        {
            mSpriteCarrier = new GameObject("gamepad_button_hint_carrier");
            SpriteRenderer spriteRender = mSpriteCarrier.AddComponent<SpriteRenderer>();
            spriteRender.sprite = GlobalGameObjects.GamePadHints.GetSpriteForButton(button);
            mSpriteCarrier.transform.parent = gameObject.transform;
            mSpriteCarrier.transform.localScale = scale;
            mSpriteCarrier.transform.localPosition = spriteOffset;
            mSpriteCarrier.layer = gameObject.layer;
        }
        else
        {
            mSpriteCarrier.SetActive(true);
        }
    }

    void RemoveGamePadButton()
    {
        if (mSpriteCarrier != null)
        {
            mSpriteCarrier.SetActive(false);
        }
    }

    void Update()
    {
        // GetPressedButtons is treated as a bitmask, and ANDing it with the button's int value
        // tests that button's bit.
        if (((GamePadController.GetPressedButtons()) & (int)button) != 0)
        {
            if (mSpriteCarrier != null)
            {
                // This is recomputed from the stored scale every frame, so a stored scale of
                // (1,1,1) gives 1.2 while held and returns to 1 on release.
                mSpriteCarrier.transform.localScale = scale * 1.2f;
            }
        }
        else
        {
            if (mSpriteCarrier != null)
            {
                mSpriteCarrier.transform.localScale = scale;
            }
        }
    }
}
