/*
 * Drives a well that produces an item when its bucket animation completes. A spawn request starts
 * one coroutine, which plays the animation and sound and polls the tagged bucket child. When the
 * bucket first goes inactive, the coroutine emits one item, reports the challenge, tutorial and
 * decay use, and then ends. A long press cancels the run.
 */
using UnityEngine;
using System.Collections;

public class WellSpawner : ItemSpawner
{
    private Animator mAnimator;
    /// <summary>
    /// Holds the running coroutine. When it is non-null, new spawn requests are ignored.
    /// </summary>
    private IEnumerator mUpdateAction = null;

    private DecayHandler mDecayHandler;

    protected override void Start()
    {
        base.Start();
        mAnimator = GetComponent<Animator>();

        mDecayHandler = GetComponent<DecayHandler>();

        // Subscribed here and removed in OnDestroy so the callback does not outlive the object.
        GetComponent<LongPressable>().callbackSuccess += OnLongPress;
    }
    
    void OnDestroy()
    {
        GetComponent<LongPressable>().callbackSuccess -= OnLongPress;
    }

    protected override void StartSpawningItems(Vector3 position)
    {
        // Only one animation run may be active at a time.
        if(mUpdateAction == null)
        {
            mUpdateAction = UpdateWhileAnimating();
            StartCoroutine(mUpdateAction);
        }
    }
    
    public override void AllowResourceHarvest()
    {
        base.AllowResourceHarvest();
        TutorialSystem.GetInstance().ShowTutorial<TutorialWell>(gameObject);
    }

    private IEnumerator UpdateWhileAnimating()
    {
        mAnimator.SetTrigger("GetWater");

        GameObject bucket = transform.GetChildWithTag("AnimatedObject").gameObject;
        bool isActive = true;
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("Well", transform.position);
        while(true)
        {
            // The first frame with the bucket inactive emits the item and clears isActive. The
            // next inactive frame ends the loop, so each run emits at most once.
            if(!bucket.activeSelf && isActive)
            {
                isActive = false;
                EmitItem(bucket.transform.position, 30);
                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeFetchWater>(1, true, position: transform.position + new Vector3(0, 1f, 0));
                
                TutorialSystem.GetInstance().FinishTutorial<TutorialWell>(0, false, transform.position + Checkmark.OFFSET_SHEEP);

                if(mDecayHandler != null)
                {
                    mDecayHandler.OnObjectUse();
                }
            }
            else if(!bucket.activeSelf && !isActive)
            {
                break;
            }

            yield return null;
        }

        // Clearing the handle lets the next spawn request start a new run.
        mUpdateAction = null;
    }

    void OnLongPress(Vector3 screenPosition)
    {
        // Stopping before the bucket goes inactive cancels the item for this run. Clearing the
        // handle allows a new run to start.
        if(mUpdateAction != null)
        {
            StopCoroutine(mUpdateAction);
            mUpdateAction = null;
        }
    }
}
