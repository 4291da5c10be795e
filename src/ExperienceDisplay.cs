/*
 * Draws the experience bar and level bubble pinned to the top centre of the UI camera's view, and
 * slides the whole display on and off screen. Init builds the bar and bubble once, whether it is
 * reached from Start or from MoveOutOfScreen, and subscribes to ad visibility events so the
 * position can be recomputed around an ad strip. PlayerStats drives OnExperienceChanged, which
 * bumps a wiggle timer that Update decays and feeds to the bubble's animator. After a level up,
 * the bar is held full until the bubble animation calls ReleaseProgressbar.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;

public class ExperienceDisplay : MonoBehaviour
{
    public float ExperienceBarHeight = 0.1f;
    public Sprite ExperienceBarFrontA;
    public Sprite ExperienceBarFrontB;
    public Sprite ExperienceBarBack;
    public Sprite ExperienceBubbleWithShadow;
    public Material Material;
    public GameObject bubblePrefab;
    public Sprite expParticles;

    private ProgressBar mProgressBar;
    private ExperienceDisplayAnimation mBubble;
    private CCText mLevelText;
    
    private float mCollectedTimer = 0;
    
    private bool mBlockProgressbar;
    private Vector3 mDefaultPosition;
    private float mAdHeight;
    private Vector3 mDefaultExpBarPosition;
    private Vector3 mBubbleSize = Vector3.zero;
    private bool mIsOutOfScreen;
    private bool mInitialized;

    private void Init()
    {
        // Start and MoveOutOfScreen both call Init, so this guard keeps the density scaling and
        // the ad event subscriptions from being applied twice.
        if (mInitialized)
        {
            return;
        }
        mInitialized = true;

        // World position of the top centre of the screen; every on-screen and off-screen target is
        // measured from it.
        mDefaultPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height, 0f));
        transform.position = mDefaultPosition;

        ExperienceBarHeight *= ScreenData.densityScale;

        mAdHeight = Config.GetAdHeight(false);

        // mBubbleSize is still zero here, so this first position uses only the 0.15 margin.
        // OnAdsVisibilityChanged later recomputes it with the measured bubble size.
        Vector3 expBarPosition = GetExpBarPosition(); 
        Vector3 size = new Vector3(1f, ExperienceBarHeight, 0f);
        mProgressBar = ProgressBar.Create(expBarPosition, size, ExperienceBarBack, ExperienceBarFrontA, ExperienceBarFrontB, 0f, 1f, 0, Material, false, false, new Vector3(0,0.005f,0));

        mProgressBar.transform.parent = transform;
        mProgressBar.SetDepth(0f, 0.1f, 0.05f);
        mProgressBar.SetLayer(LayerMask.NameToLayer("UI"));

        GameObject bubble = (GameObject)Object.Instantiate(bubblePrefab);
        bubble.transform.parent = transform;

        mBubble = bubble.GetComponent<ExperienceDisplayAnimation>();

        mLevelText = mBubble.GetComponentInChildren<CCText>();

        mBubble.Init(this);
        mBubbleSize = bubble.transform.FindChild("ExpBubbleFront").GetComponent<SpriteRenderer>().bounds.size;
        // Puts the bubble on the left end of the bar, half the bar width left of its centre and
        // 0.5 closer to the camera.
        bubble.transform.position = expBarPosition + new Vector3(-(size.x / 2.0f), 0f, -0.5f);

        mProgressBar.transform.position = expBarPosition;
        mDefaultExpBarPosition = expBarPosition;

        OnExperienceChanged(false);

        Config.OnAdsDisabled += OnAdsVisibilityChanged;
        Config.OnAdsEnabled += OnAdsVisibilityChanged;
    }

    private void Start()
    {
        Init();
    }

    private void OnAdsVisibilityChanged()
    {
        mAdHeight = Config.GetAdHeight(true);
        mDefaultExpBarPosition = GetExpBarPosition();
        
        // A hidden display snaps straight to its off-screen spot; a visible one is animated to the
        // new ad-adjusted target.
        if (mIsOutOfScreen)
            transform.position = mDefaultPosition + Vector3.up * 0.5f;
        else
            MoveOutOfScreen(false); //move exp display to its new position depending on ad height
    }

    public float GetExpBarLowestPosition()
    {
        // Bottom edge of the bubble, measured from the screen's lower-left corner. For example,
        // bar y 4, bubble height 1 and corner y -5 give 4 - 0.5 + 5 = 8.5.
        return mDefaultExpBarPosition.y - (mBubbleSize.y / 2.0f) - ScreenHelper.GetScreenLowerLeftCorner().y;
    }

    public void OnExperienceChanged(bool levelUp = false)
    {
        BubbleWiggle();
        // The full-bar hold is only armed once the bubble exists, because the animation that lifts
        // the hold lives on the bubble.
        if(mBubble != null && levelUp)
        {
            mBlockProgressbar = true;
        }

        if(mBlockProgressbar)
            mProgressBar.SetValue(1f);
        else
            mProgressBar.SetValue(GlobalGameObjects.PlayerStats.GetLevelProgress());
    }

    public void TriggerLevelUpAnimation()
    {
        mBubble.SetTrigger("LevelUp");

        MasterAudio.PlaySound3DAtVector3("LevelUp", Camera.main.transform.position);
    }

    public void SetProgressBarValue(float value)
    {
        mProgressBar.SetValue(value);
    }

    public void UpdateLevelText()
    {
        mLevelText.Text = GlobalGameObjects.PlayerStats.Level.ToString();
    }

    private Vector3 GetExpBarPosition()
    {
        const float size = 0.15f;
        Vector3 pos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height, -0.75f)) + new Vector3(mBubbleSize.x * 0.25f, -((mBubbleSize.y * 0.5f) + size), 0.0f);
        return pos;
    }

    public void ReleaseProgressbar()
    {
        mBlockProgressbar = false;
    }
    
    private void BubbleWiggle()
    {
        mCollectedTimer += 0.66f;
        // Each gain adds 0.66 up to a cap of 2, so three quick gains give 1.98 and a fourth stops
        // at 2.0.
        mCollectedTimer = Mathf.Min(mCollectedTimer, 2.0f);
    }

    public Vector3 GetBubblePosition()
    {
        return mBubble != null ? mBubble.transform.position : Vector3.zero;
    }

    public Vector3 GetBubbleSize()
    {
        return mBubbleSize;
    }

    void Update()
    {
        if(mBubble != null)
        {
            mCollectedTimer = Mathf.Max(mCollectedTimer - RealTimesystem.RealDeltaTime, -0.01f);
            mBubble.SetFloat("CollectedTimer", mCollectedTimer);
        }
        // While an ad height is still stored but ads are off, the layout is recomputed each frame,
        // so the stored height and bar position follow the change.
        if (mAdHeight > 0 && !Config.HasAds)
        {
            OnAdsVisibilityChanged(); //recalculate
        }
    }

    public void MoveOutOfScreen(bool outOfScreen)
    {
        Init(); //make sure to initialize before starting coroutine
        StartCoroutine(MoveCoroutine(outOfScreen));
    }

    private IEnumerator MoveCoroutine(bool outOfScreen)
    {
        float timer = 0f;
        float duration = 0.25f;
        Vector3 currentPos = transform.position;
        Vector3 offset = Vector3.up * 0.5f;
        mIsOutOfScreen = outOfScreen;

        Vector3 target;
        if (mAdHeight > 0)
        {
            Vector3 adOffset = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height - mAdHeight, 0)) 
                - GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height, 0));
            
            // adOffset points down by the ad's height in world units, so the visible target sits
            // below the ad strip while the hidden target ignores it.
            target = mDefaultPosition + (outOfScreen ?  offset : adOffset);
            duration *= offset.y - adOffset.y / offset.y;
        }
        else
        {
            target = mDefaultPosition + (outOfScreen ? offset : Vector3.zero);
        }

        // Lerps from the position held when the coroutine started, stepping by
        // RealTimesystem.RealDeltaTime; the final assignment below lands exactly on the target.
        while (timer < duration)
        {
            timer += RealTimesystem.RealDeltaTime;
            transform.position = Vector3.Lerp(currentPos, target, timer / duration);
            yield return new WaitForEndOfFrame();
        }
        transform.position = target;
        yield return null;
    }
}
