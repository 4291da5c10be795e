using UnityEngine;

/// <summary>
/// Colorization of a sheep and its wool.
/// </summary>
public class ColorizableSheep : ColorizableObject
{
    private SheepSprite[] mSheepSprites = null;
    private FlockSheep mFlockSheep;

    private Color mWoolColor = Color.white;
    private float mTimeOfLastFireContact = 0;
    private float mTimeInFire = 0;

    protected override void Start()
    {
        base.Start();
        mFlockSheep = GetComponent<FlockSheep>();
        UpdateSprites();
    }

    /// <summary>
    /// Adds heat if sheep is nearby fire.
    /// </summary>
    /// <param name="heatChange"></param>
    public override void UpdateHeat(float heatChange)
    {
        // if entering, reset timer
        if(Time.time - mTimeOfLastFireContact > 0.5f)
        {
            mTimeInFire = 0;
        }
        // if already in fire, increase timer
        else
        {
            mTimeInFire += Time.deltaTime;
        }

        mTimeOfLastFireContact = Time.time;
        
        // if in fire more then 1 second, sheep dies
        if (mTimeInFire > 1.0f)
        {
            SheepNeedHandler need = GetComponent<SheepNeedHandler>();

            if (need != null && heatChange > 0)
            {
                need.OnNeedSolved(SheepNeedSolution.Solution.kFire);
            }
        }

        if (mFlockSheep != null)
        {
            // Heat is scaled by deltaTime, so heatChange is a per-second rate.
            mFlockSheep.heat.value += heatChange * Time.deltaTime;
        }
    }

    /// <summary>
    /// Update coloring of this sheep.
    /// </summary>
    public override void UpdateColor(bool forceUpdate)
    {
        if (this != null)
        {
            // UpdateColor can run before Start, so sprites are loaded on demand.
            if(mSheepSprites == null)
            {
                UpdateSprites();
            }

            Color defaultColor = mDefaultColor * mShadowColor + mLightColor;
            Color woolColor = mWoolColor * mShadowColor + mLightColor;
            defaultColor.a = mLightIntensity;
            woolColor.a = mLightIntensity;

            for (int i = 0; i < mSheepSprites.Length; i++)
            {
                SheepSprite sheepSprite = mSheepSprites[i];

                if (sheepSprite == null)
                {
                    continue;
                }

                if (sheepSprite.spriteType == SheepSprite.SheepSpriteType.kDefault)
                {
                    sheepSprite.spriteRenderer.color = defaultColor;
                }
                else
                {
                    sheepSprite.spriteRenderer.color = woolColor;
                }
            }
        }
    }

    /// <summary>
    /// Small method to load all sprites of this sheeps hierarchie and initiate ColorizeType.
    /// </summary>
    public void UpdateSprites()
    {
        // Includes inactive children so sprites switched on later are still colored.
        mSheepSprites = GetComponentsInChildren<SheepSprite>(true);
    }

    /// <summary>
    /// Callback for changed wool color.
    /// </summary>
    public void WoolColorChanged(Color woolColor)
    {
        mWoolColor = woolColor;
        UpdateColor(true);
    }
}
