/*
 * Shows a sheep's current need as a thought bubble and rewards the sheep when that need is solved.
 * DisplayMostUrgentNeed keeps the cached need or asks the global SheepNeedManager for a new one,
 * based on the sheep's need list and attention value. It then spawns a bubble that a coroutine
 * keeps on the sheep's head for three seconds before hiding and destroying it. Pool activation
 * registers the handler with the manager; deactivation unregisters it and tears down any live
 * bubble.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SheepNeedHandler : MonoBehaviour , IPoolable
{
    #region Constants
    /// <summary>
    /// Added to the sheep's mood each time the current need is solved.
    /// </summary>
    private const float MOOD_INCREASE_PER_SOLVED_NEED = 25f;
    #endregion

    #region Members
    private ThoughtBubble mThoughtBubble;
    private SheepNeedSolution mCurrentNeed;
    private GameObject mSheepHead;
    private FlockSheep mFlockSheep;
    #endregion

    #region Displaying currently most urgent need
    /// <summary>
    /// Take the most urgent need and create a ThoughtBubble for the sheep.
    /// </summary>
    public void DisplayMostUrgentNeed()
    {
        // get head
        if (mSheepHead == null)
        {
            mSheepHead = GetComponentInChildren<SheepPartHead>().gameObject;
        }
        if (!mFlockSheep)
        {
            mFlockSheep = GetComponent<FlockSheep>();
        }
        
        // Only one bubble exists at a time; once the old bubble is destroyed, Unity's null check
        // on mThoughtBubble reports null again and a new one can be made.
        if (mFlockSheep != null && mThoughtBubble == null)
        {
            //need is denied => get a new one 
            // OR new need is more important then ...
            var needsSortedByImportance = mFlockSheep.GetNeedsByImportance();
            // && binds tighter than ||, so the last test reads: an attention need exists and
            // differs from the cached one. If none of the tests holds, the cached need is kept.
            if (mCurrentNeed == null || needsSortedByImportance == null || !needsSortedByImportance.Contains(mCurrentNeed.need) || mFlockSheep.attentionValue != null && mFlockSheep.attentionValue.need != mCurrentNeed.need)
            {
                mCurrentNeed = GlobalGameObjects.SheepNeedManager.SelectSheepNeed(mFlockSheep);
            }
            
            // create a thought bubble
            CreateThoughtBubble(mCurrentNeed != null?mCurrentNeed.sprite:GlobalGameObjects.SheepNeedManager.GetRandomFallbackIcon());
        }
    }
    #endregion

    #region Need Solved handling
    /// <summary>
    /// Call this to mark a current need as solved, e.g. after use of item on this sheep.
    /// </summary>
    /// <param name="s">S.</param>
    public void OnNeedSolved(SheepNeedSolution.Solution s)
    {
        // A solution for any other need is ignored.
        if (mCurrentNeed != null && mCurrentNeed.solution == s)
        {
            OnCurrentNeedSolved();
        }
    }

    /// <summary>
    /// Mark current sheep need as solved.
    /// Increase the mood of this sheep!
    /// </summary>
    private void OnCurrentNeedSolved()
    {
        mCurrentNeed = null;
        mFlockSheep.mood += MOOD_INCREASE_PER_SOLVED_NEED;

        var challengeController = GlobalGameObjects.ChallengeController;
        challengeController.OnChallengeProgress<ChallengeSheepWish>(1, true, position: this.transform.position + Checkmark.OFFSET_SHEEP);

        var tutorialSystem = TutorialSystem.GetInstance();
        // Finishes the wish tutorial only while it is in its highlight state.
        if (tutorialSystem.GetTutorialState<TutorialSheepWish>() == Tutorial.TutorialState.kStateHighlight)
        {
            tutorialSystem.FinishTutorial<TutorialSheepWish>();
        }
    }
    #endregion

    #region ThoughtBubble
    /// <summary>
    /// Creates a through bubble above this sheep, that shows the current need.
    /// </summary>
    /// <param name="sprite">Sprite to display above this flocksheep.</param>
    private void CreateThoughtBubble (Sprite sprite)
    {
        var prefabTB = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/prefab_thoughtBubbleSheepNeed");
        var go = Object.Instantiate(prefabTB, transform.position, Quaternion.Euler(12f, 0f, 0f)) as GameObject;
        // Parented under the scene object named sheep, with a 12° tilt on x set at spawn.
        go.transform.parent = GameObject.Find("sheep").transform;
    
        mThoughtBubble = go.GetComponent<ThoughtBubble>();
        mThoughtBubble.Init(sprite);
        mThoughtBubble.Show();

        var thoughtBubbleParts = mThoughtBubble.GetComponentsInChildren<Transform>().Where(x => x.name == "Thought").ToArray();
        var bounds = thoughtBubbleParts[0].gameObject.GetComponent<SpriteRenderer>().sprite.bounds;
        var thoughtBubbleSize = bounds.size;
        
        thoughtBubbleSize *= 0.7f;
        // Fits the need sprite into 70% of the bubble sprite and never enlarges it: a 2×1.5 bubble
        // gives 1.4×1.05, so a 2×1 icon gets min(0.7, 1.05) = 0.7.
        mThoughtBubble.thoughtObject.transform.localScale = Vector3.one * Mathf.Clamp01(Mathf.Min(thoughtBubbleSize.x / sprite.bounds.size.x, thoughtBubbleSize.y / sprite.bounds.size.y));
        
        // The sheep's own bubble is hidden and blocked while this one shows; the coroutine or
        // OnDeactivated lifts the block.
        mFlockSheep.SetThoughtBubbleForbidden(true);
        mFlockSheep.SetThoughtBubbleVisibilty(false);
        
        StartCoroutine(AlignAndRemoveThoughtBubble(mThoughtBubble));

        TutorialSystem.GetInstance().FinishTutorial<TutorialLongpressSheep>(position: mThoughtBubble.transform.position);
    }

    /// <summary>
    /// Positions thought bubble.
    /// </summary>
    /// <returns>The and remove need thought bubble.</returns>
    /// <param name="tb">Tb.</param>
    private IEnumerator AlignAndRemoveThoughtBubble (ThoughtBubble tb)
    {      
        float timer = 0;
        float duration = 3f;
        var alarm = false;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            
            // A negative x scale on the sheep means it faces the other way, so the bubble is
            // flipped to match.
            var flip = Mathf.Sign(transform.localScale.x) < 0;
            tb.SetFlip(flip);
            tb.transform.position = mSheepHead.transform.position;
            
            // The alarm turns on when health is below -50 and still falling, and turns off once
            // health is back at -50 or above.
            if (!alarm && mFlockSheep.health.value < mFlockSheep.health.valueInLastFrame && mFlockSheep.health.value < -50f)
            {
                alarm = true;
                tb.SetAlarm(alarm);
            }
            else if (alarm && mFlockSheep.health.value >= -50f)
            {
                alarm = false;
                tb.SetAlarm(alarm);
            }
            
            yield return new WaitForEndOfFrame();
        }

        tb.Hide();
        
        yield return new WaitForSeconds(1f);
        
        GameObject.Destroy(tb.gameObject);
        mFlockSheep.SetThoughtBubbleForbidden(false);
    }
    #endregion
	
	#region IPoolable implementation
	public void OnActivated ()
	{
		GlobalGameObjects.SheepNeedManager.RegisterHandler(this);
	}

	public void OnDeactivated ()
	{
		GlobalGameObjects.SheepNeedManager.RemoveHandler(this);

		if (mThoughtBubble != null)
		{
			// Stops AlignAndRemoveThoughtBubble so it never touches the destroyed bubble, then
			// does that coroutine's cleanup here instead.
			StopAllCoroutines();
			GameObject.Destroy(mThoughtBubble.gameObject);
			mFlockSheep.SetThoughtBubbleForbidden(false);
		}
	}

	public void OnCreated ()
	{
	}

	public int GetPoolPriority ()
	{
		return 1;
	}
	#endregion
}
