/*
 * Runs one shearing pass. It plays a scissors effect tinted with the wool color, uses that clip's
 * length as the state's duration, and removes wool in batches at set points in the clip. Each
 * removed wool step becomes a pooled wool pickup at the sheep, which collects itself shortly
 * after. EndState shears whatever is left, so an early exit still strips the sheep, and it reports
 * success only once the full clip time has run.
 */
using UnityEngine;

/// <summary>
/// State for shearing wool.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateShearWool")]
public class StateShearWool : ISheepState
{
	private float mTimer = 0.0f;
	private float mDuration;
	private float mNextStep;
	private WoolSizeController mWoolSizeController;
	
	public override bool CanBeAborted(AbortType abortType)
	{
		// Aborts by other states or by shop items are refused. Input, forced and any other abort
		// types are allowed.
		return !(abortType == AbortType.kAbortByState || abortType == AbortType.kAbortByShopItem);
	}
	
	/// <summary>
	/// Overrides the begin state function.
	/// </summary>
	protected override void BeginState(ISheepState previousState)
	{
		mWoolSizeController = GetComponent<WoolSizeController>();
		mSheepAnimationController.PlayAnimation(Animations.BodyIdleSeparated);
	}
	
	/// <summary>
	/// Overrides the end state function.
	/// </summary>
	protected override void EndState(ISheepState nextState)
	{
		ShearWool(true);

		GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.shearleader", 1);
		if (mTimer >= mDuration)	
		{
			if (OnStateSucceded != null)
			{
				OnStateSucceded();
			}
		}
		else
		{
			if (OnStateFailed != null)
			{
				OnStateFailed();
			}
		}
	}
	
	/// <summary>
	/// Update each frame.
	/// </summary>
	private void Update()
	{
		// A zero duration means the clip length is not known yet. The effect is started and its
		// animator queried again each frame until it reports the scissors state.
		if (mDuration == 0.0f)
		{
			Color woolColor = GetComponent<BaseAnimationController>().GetWoolColor();
			string[] objectsToReplace = {"fx2_sprite","fx3_sprite","fx4_sprite","fx5_sprite"};
			ItemEffectController itemEffectController = GetComponent<ItemEffectController>();
			itemEffectController.PlayItemEffect("item_scissors",new Vector3(0,0,-0.05f),WoolSizeController.WoolPart.kPartBody,woolColor,objectsToReplace);
				
			GameObject currentEffect = itemEffectController.GetEffectInstance();
			AnimatorStateInfo animationState = currentEffect.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
			if (animationState.IsName("item_scissors"))
			{
				mDuration = animationState.length;
				// Sheep with more than three wool steps get their first cut at 40% of the clip.
				// For example, size 5 cuts 3 there and the remaining 2 at 80%. Smaller sheep get a
				// single cut at 80%.
				if ((int)mWoolSizeController.GetWoolSize() > 3)
				{
					mNextStep = mDuration * 0.4f;
				}
				else
				{
					mNextStep = mDuration * 0.8f;
				}
			}
		}
		else
		{
			mTimer += Time.deltaTime;
			
			if (mTimer >= mNextStep && mWoolSizeController.GetWoolSize() > WoolSizeController.WoolSize.kSizeNone)
			{
				ShearWool(false);
			}
			
			if (mTimer >= mDuration)
			{
				mSheepStateMachine.EndState();
			}
		}
	}
	
	/// <summary>
	/// Shears either all remaining wool or at most three chunks at a time.
	/// </summary>
	private void ShearWool(bool forceShearAll)
	{
		int woolSize = (int)mWoolSizeController.GetWoolSize();

		if (woolSize > 0)
		{
			// Without forceShearAll a call removes at most three steps. woolSize is counted down
			// locally to decide what happens after the loop.
			int steps = forceShearAll ? woolSize : Mathf.Min(woolSize, 3);
			for (int i = 0; i < steps; i++)
			{
				mWoolSizeController.DecreaseWoolsize();
				
				GameObject wool = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceWool);
				wool.transform.position = transform.position;
				
				ResourceInputHandler resourceInputHandler = wool.GetComponent<ResourceInputHandler>();
				if (resourceInputHandler != null)
				{
					resourceInputHandler.autoCollectTimer = 0.1f;
				}
				
				woolSize--;
			}
			
			if (woolSize > 0)
			{
				mNextStep = mDuration * 0.8f;
			}
			else
			{
				// Challenge progress and the scissors need are reported only by the call that
				// takes the wool to zero, never for a sheep that had none.
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeShearAllSheep>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				
				SheepNeedHandler sheepNeedHandler = GetComponent<SheepNeedHandler>();
				if (sheepNeedHandler != null) {
					sheepNeedHandler.OnNeedSolved(SheepNeedSolution.Solution.kScissors);
				}
			}
		}
	}
}
