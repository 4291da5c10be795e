/*
 * Shows or hides a sheep's poison effect object according to the sheep's poison state, and
 * re-evaluates this whenever its animation controller changes animation. The effect is the first
 * SheepPartPoisonFX found among the children, inactive ones included, cached in OnCreated or
 * lazily in Init.
 */
using UnityEngine;

public class PoisonHandler : MonoBehaviour, IPoolable
{
	private FlockSheep mFlockSheep;
	private GameObject mPoisonEffect;
	private bool mIsRegisterToAnimationChangeCallback;

	private void OnAnimationChanged (AnimationData previous, AnimationData next)
	{
		if (mPoisonEffect != null && mFlockSheep != null && mFlockSheep.poison != null)
		{
			// On an animation change the effect also needs the new animation to allow it, whereas
			// OnActivated checks the poison state alone.
			mPoisonEffect.SetActive(mFlockSheep.poison.isPoisoned && next.showPoisonEffect);
		}
	}

	public void OnActivated ()
	{
		if (mPoisonEffect != null && mFlockSheep != null && mFlockSheep.poison != null)
		{
			mPoisonEffect.SetActive(mFlockSheep.poison.isPoisoned);
		}
		RegisterToAnimationChange (true);
	}

	public void OnDeactivated ()
	{
		if (mPoisonEffect != null) 
		{
			mPoisonEffect.SetActive (false);
		}
		RegisterToAnimationChange (false);
	}

	public void OnCreated ()
	{
		mFlockSheep = GetComponent<FlockSheep>();
		var partPoisonFx = GetComponentsInChildren<SheepPartPoisonFX>(true);
		if (partPoisonFx != null && partPoisonFx.Length > 0)
		{
			mPoisonEffect = partPoisonFx[0].gameObject;
		}
		else
		{
			Debug.LogWarning("Couldn't find poison fx in sheep: "+ name);
		}
	}

	private void Init ()
	{
		if (mFlockSheep == null)
		{
			mFlockSheep = GetComponent<FlockSheep>();
		}
		
		if (mPoisonEffect == null)
		{
			var partPoisonFx = GetComponentsInChildren<SheepPartPoisonFX>(true);
			if (partPoisonFx != null && partPoisonFx.Length > 0)
			{
				mPoisonEffect = partPoisonFx[0].gameObject;
			}
			else
			{
				Debug.LogWarning("Couldn't find poison fx in sheep: "+ name);
			}
		}
	}

	public int GetPoolPriority ()
	{
		return 1;
	}

	/// <summary>
	/// Init first fills any missing references; the passed sheep then replaces the cached one. A
	/// null sheep hides the effect and unsubscribes.
	/// </summary>
	public void SetFlockSheep (FlockSheep flockSheep)
	{
		Init ();
		mFlockSheep = flockSheep;
		
		if (flockSheep != null)
		{
			OnActivated();
		}
		else
		{
			OnDeactivated();
		}
	}
	
	private void RegisterToAnimationChange (bool shouldBeRegistered)
	{
		// The flag keeps the handler subscribed at most once, so repeated activation or
		// deactivation never adds or removes it twice.
		if (!mIsRegisterToAnimationChangeCallback && shouldBeRegistered)
		{
			mIsRegisterToAnimationChangeCallback = true;
			GetComponent<BaseAnimationController>().animationChangedCallback += OnAnimationChanged;
		}
		else if(mIsRegisterToAnimationChangeCallback && !shouldBeRegistered)
		{
			mIsRegisterToAnimationChangeCallback = false;
			GetComponent<BaseAnimationController>().animationChangedCallback -= OnAnimationChanged;
		}
	}
}
