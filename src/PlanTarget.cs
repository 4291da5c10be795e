/*
 * Picks the state type used when something targets this object. A type named after defaultState's
 * asset is cached and always wins. Otherwise a Consumable leads to eating, drinking or drinking
 * from the bucket according to its values, and anything else leads to investigating.
 */
using System;
using UnityEngine;

public class PlanTarget : MonoBehaviour
{
	public TextAsset defaultState;
	private Type defaultStateType;
	
	public Type GetDefaultAction(bool isBaby)
	{
		if (defaultState != null && defaultStateType == null) { defaultStateType = Type.GetType(defaultState.name); } // Cache Type-Object
		
		if (defaultStateType != null) { return defaultStateType; }
		
		Consumable cons = this as Consumable;
		if (cons != null && cons.forceInvestigate == false)
		{
			if (cons.foodValue > 0f && cons.foodValue > cons.waterValue)
			{
				// For babies, food with a positive loveValue leads to eating only after the
				// TutorialHeart tutorial is finished; otherwise the method falls through to the
				// water check.
				if (!isBaby || cons.loveValue <= 0.0f || TutorialSystem.GetInstance().IsTutorialFinished<TutorialHeart>())
				{
        			return typeof(StateEating);
				}
			}
            if (cons.waterValue > 0f)
            {
				if (cons.poolType == ObjectPool.ObjectType.kDefaultWaterBucket)
				{
					return typeof(StateDrinkFromWaterbucket);
				}
				else
				{
					return typeof(StateDrinking);
				}
            }
		}
		
		return typeof(StateInvestigateObject);
	}
	
	public virtual Vector2 GetOffset(bool isBaby)
	{
		// The baby offset is half the adult x offset.
		return new Vector2(isBaby ? 0.475f : 0.95f, 0.3f);
	}
}
