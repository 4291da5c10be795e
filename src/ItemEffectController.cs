/*
 * Plays short animated effects on one child instance of itemFXPrefab attached to a sheep. Start
 * creates and caches the instance and hooks StopItemEffect to the state machine's OnStateChanged
 * event. Each PlayItemEffect overload sets the anchor, offset and facing rule, starts the
 * UpdatePosition coroutine and plays the named animator state, and some overloads also tint parts.
 * UpdatePosition follows the sheep until the animator returns to item_none, then restores the
 * default offset and colors.
 */
using System.Collections;
using UnityEngine;

public class ItemEffectController : MonoBehaviour
{
    public GameObject itemFXPrefab;

    protected GameObject itemFXInstance;
    protected Animator mItemFXAnimator;
    protected Transform mAnchor;
    protected Vector3 mOffset;

    protected bool mResetColor;
    protected ColorizableItemEffect mColorizer = null;

    /// <summary>
    /// Stored as absolute values, so the facing sign that SetScale multiplies in alone decides the
    /// mirroring.
    /// </summary>
    private Vector3 mDefaultScale = Vector3.zero;
    private bool mKeepDirection;

    void Start()
    {
        if (itemFXPrefab == null)
        {
            this.Log(true, "Unable to load ItemFX Prefab, Item Effects wont be visible");
            // Without a prefab the component removes itself instead of creating the instance.
            Destroy(this);
            return;
        }
        itemFXInstance = Instantiate(itemFXPrefab) as GameObject;
        itemFXInstance.transform.parent = transform;
        itemFXInstance.transform.localPosition = Vector3.zero;

        mItemFXAnimator = itemFXInstance.GetComponent<Animator>();
        mColorizer = itemFXInstance.GetComponent<ColorizableItemEffect>();
        mOffset = new Vector3(0f, 0f, -0.05f);

        mDefaultScale = new Vector3(Mathf.Abs(itemFXInstance.transform.localScale.x), Mathf.Abs(itemFXInstance.transform.localScale.y), Mathf.Abs(itemFXInstance.transform.localScale.z));

        // Expects a SheepStateMachine on the same object. Any state change then cuts the current
        // effect.
        GetComponent<SheepStateMachine>().OnStateChanged += StopItemEffect;
    }

    public void PlayItemEffect(string name, Vector3 offset)
    {
        mAnchor = null;
        mOffset = offset;
        mKeepDirection = false; 
        StartCoroutine(UpdatePosition());

        mItemFXAnimator.Play(name);
    }

    public void PlayItemEffect(string name, Vector3 offset, bool keepDirection)
    {
        mAnchor = null;
        mOffset = offset;
        // Only this overload can mirror the effect with the sheep's facing. The other overloads
        // reset keepDirection to false.
        mKeepDirection = keepDirection;
        SetScale();
        StartCoroutine(UpdatePosition());
        mItemFXAnimator.Play(name);
    }

    public void PlayItemEffect(string name, Vector3 offset, WoolSizeController.WoolPart woolPart)
    {
        mAnchor = GetAnchor(woolPart);
        mOffset = offset;
        mKeepDirection = false;
        StartCoroutine(UpdatePosition());
        mItemFXAnimator.Play(name);
    }

    public void PlayItemEffect(string name, Vector3 offset, Color color, string[] parts)
    {
        mAnchor = null;
        mOffset = offset;
        mKeepDirection = false;
        StartCoroutine(UpdatePosition());
        mItemFXAnimator.Play(name);
        // The colors stay overridden until UpdatePosition finishes and mResetColor makes it call
        // ResetColors.
        mColorizer.SetSecondaryColor(color, parts);
        mResetColor = true;
    }

    public void PlayItemEffect(string name, Vector3 offset, WoolSizeController.WoolPart woolPart, Color color, string[] parts)
    {
        mAnchor = GetAnchor(woolPart);
        mOffset = offset;
        mKeepDirection = false;
        StartCoroutine(UpdatePosition());
        mItemFXAnimator.Play(name);
        mColorizer.SetSecondaryColor(color, parts);
        mResetColor = true;
    }

    IEnumerator UpdatePosition()
    {

        float time = 0;
        // The 0.1 second minimum keeps the loop alive while the animator is still in item_none
        // after Play, because Play changes the state only on the animator's next update.
        while (!mItemFXAnimator.GetCurrentAnimatorStateInfo(0).IsName("item_none") || time < 0.1f)
        {
            time += Time.deltaTime;
            // The offset's x is mirrored with the sheep's facing: an offset of (0.2, 0.5, -0.05)
            // on a sheep with x scale -1 puts the effect 0.2 to the left.
            float sign = Mathf.Sign(transform.localScale.x);
            if (itemFXInstance != null)
            {
                SetScale();
                if (mAnchor != null)
                {
                    itemFXInstance.transform.position = mAnchor.position + new Vector3(mOffset.x * sign, mOffset.y, mOffset.z);
                }
                else
                {
                    itemFXInstance.transform.position = transform.position + new Vector3(mOffset.x * sign, mOffset.y, mOffset.z);
                }
            }
            yield return null;
        }
        yield return null;

        itemFXInstance.transform.localPosition = Vector3.zero;
        mOffset = new Vector3(0f, 0f, -0.05f);

        //Reset Override Colors
        if (mResetColor)
        {
            mColorizer.ResetColors();
            mResetColor = false;
        }
    }
    
    void SetScale() {
        if (mKeepDirection)
        {
            itemFXInstance.transform.localScale = new Vector3(mDefaultScale.x * Mathf.Sign(transform.localScale.x), mDefaultScale.y, mDefaultScale.z);
        }
        else
        {
            itemFXInstance.transform.localScale = mDefaultScale;
        }
    }

    public void StopItemEffect()
    {
        if (itemFXInstance.activeSelf)
        {
            // Playing item_none ends the UpdatePosition loop once its 0.1 second minimum has
            // passed.
            mItemFXAnimator.Play("item_none");
        }
    }

    private Transform GetAnchor(System.Type sheepPart)
    {
        Component sheepComponent = GetComponentInChildren(sheepPart);
        if(sheepComponent != null)
        {
            return sheepComponent.transform;
        }
        return null;
    }

    /// <summary>
    /// Returns the first active child SheepWoolPart for that part, or null. With null, the effect
    /// follows the sheep's own position.
    /// </summary>
    private Transform GetAnchor(WoolSizeController.WoolPart woolPart)
    {
        SheepWoolPart[] sheepComponentList = GetComponentsInChildren< SheepWoolPart>();
        foreach(SheepWoolPart sheepWoolPart in sheepComponentList)
        {
            if(sheepWoolPart.woolPart == woolPart)
            {
                return sheepWoolPart.transform;
            }
        }
        return null;
    }

    public GameObject GetEffectInstance()
    {
        return itemFXInstance;
    }

}
