/*
 * Relays the bubble animator's progressBarValue to the experience bar each late frame, and lets
 * the display resume normal bar updates.
 */
using UnityEngine;

public class ExperienceDisplayAnimation : MonoBehaviour
{
    private ExperienceDisplay mExperienceDisplay;
    private Animator mAnimator;

    public float progressBarValue = 0;

    public void Init(ExperienceDisplay experienceDisplay)
    {
        mExperienceDisplay = experienceDisplay;
        mAnimator = GetComponent<Animator>();
    }

    public void SetTrigger(string trigger)
    {
        mAnimator.SetTrigger(trigger);
    }

    public void SetFloat(string name, float value)
    {
        mAnimator.SetFloat(name, value);
    }

    void LateUpdate()
    {
        // Values at or below -1 leave the bar alone. Negative values above -1 scale the live
        // progress; for example, -0.5 with progress 0.8 gives 0.4.
        if(mExperienceDisplay != null && progressBarValue > -1f)
        {
            if(progressBarValue >= 0)
            {
                mExperienceDisplay.SetProgressBarValue(progressBarValue);
            }
            else
            {
                float progress = GlobalGameObjects.PlayerStats.GetLevelProgress();
                mExperienceDisplay.SetProgressBarValue(Mathf.Lerp(0f, progress, -progressBarValue));
            }

            // Any value below 1 refreshes the level text and lifts the full-bar hold set on level
            // up.
            if(progressBarValue < 1f)
            {
                mExperienceDisplay.UpdateLevelText();
                mExperienceDisplay.ReleaseProgressbar();
            }
        }
    }
}
