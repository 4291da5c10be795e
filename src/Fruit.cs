/*
 * One fruit slot on a tree; its whole state lives in mNumHarvests. A value of -1 means growing, 0
 * up to maxAmount - 1 means grown with that many harvests already taken, and maxAmount or more
 * means harvested. Grow shows the final sprite and sets a random wait before the sway animation;
 * Harvest counts one pick and, once the slot is used up, either resets it to growing or hides the
 * sprite. Init restores a saved count through these same methods.
 */
using UnityEngine;
using System;

[Serializable]
public class Fruit 
{
	public enum FruitState
	{
		kGrowing,
		kGrown,
		kHarvested
	}

	[SerializeField]
	private SpriteRenderer spriteRenderer;
	[SerializeField]
	private Sprite growing;
	[SerializeField]
	private Sprite final;

	private float mTimer;
	[SerializeField]
	private int maxAmount = 1;
	/// <summary>
	/// -1 means growing; see GetState for the ranges.
	/// </summary>
	private int mNumHarvests = -1;

    public Vector3 position
    {
        get
        {
            if(spriteRenderer == null)
            {
                return Vector3.zero;
            }

            return spriteRenderer.transform.position;
        }
    }
	
	/// <summary>
	/// Example with maxAmount 3: -1 is growing, 0, 1 and 2 are grown, and 3 is harvested.
	/// </summary>
	public FruitState GetState()
	{
		if(mNumHarvests < 0)
		{
			return FruitState.kGrowing;
		}
		
		if(mNumHarvests < maxAmount)
		{
			return FruitState.kGrown;
		}
		
		return FruitState.kHarvested;
	}

	/// <summary>
	/// With no count given, the slot starts growing. A used-up count goes through Harvest, which
	/// does not raise the count any further and then regrows or hides the slot.
	/// </summary>
	public void Init(bool animateParent, bool regrow, int numHarvests = -1)
	{
		mNumHarvests = numHarvests;

		if(numHarvests < 0)
		{
			spriteRenderer.enabled = true;
			spriteRenderer.sprite = growing;
		}
		else if(numHarvests < maxAmount)
		{
			// Grow keeps the restored count, since it only raises values below 0 up to 0.
			this.Grow(0.01f);
		}
		else
		{
			Harvest(animateParent, regrow);
		}
	}
	
	public void UpdateAnimation(float dt, bool animateParent, float maxRotation)
	{
		// A negative mTimer is the wait and runs at real speed; from 0 the timer runs 1 / 0.15
		// times faster, so the 0 to 6 sway takes 0.9 seconds, and each wait of 3 to 5 seconds
		// comes from GetAnimationDelay.
		float timeScale = mTimer >= 0.0f ? 0.15f : 1.0f;
		mTimer += dt / timeScale;
		
		if(mTimer >= 0.0f)
		{
			float rotation = 0.0f;
			if(mTimer >= 6.0f)
			{
				// Wait for animation delay
				mTimer = GetAnimationDelay();
			}
			else if(mTimer < 1.0f || mTimer > 5.0f)
			{
				// Both formulas give -1 at t = 1 and t = 5, so the swing is continuous. The
				// envelope (1 - cos(t * pi / 3)) / 2 rises from 0 at t = 0 to 1 at t = 3 and falls
				// back to 0 at 6; at t = 3 the rotation is -maxRotation degrees.
				rotation = (Mathf.Cos(mTimer * Mathf.PI) - 1) / 2;
			}
			else
			{
				rotation = Mathf.Cos(mTimer * Mathf.PI);
			}
		
			rotation *= maxRotation * (1.0f - Mathf.Cos(mTimer * Mathf.PI / 3.0f)) / 2.0f;
		
			if(animateParent)
			{
				spriteRenderer.transform.parent.localRotation = Quaternion.Euler(0.0f, 0.0f, rotation);
			}
			else
			{
				spriteRenderer.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, rotation);
			}
		}
	}
	
	private float GetAnimationDelay()
	{
		return UnityEngine.Random.Range(-5.0f, -3.0f);
	}
	
	public void Grow(float depth)
	{
		spriteRenderer.enabled = true;
		spriteRenderer.sprite = final;
		mTimer = GetAnimationDelay();
		mNumHarvests = Mathf.Max(0, mNumHarvests);
		
		Vector3 localPosition = spriteRenderer.transform.localPosition;
		// The z depth set here is put back to 0 by Harvest once the slot is used up.
		localPosition.z = depth;
		spriteRenderer.transform.localPosition = localPosition;
	}
	
	/// <summary>
	/// Returns true only when this pick uses up the slot. Example with maxAmount 2: 0 to 1 returns
	/// false, then 1 to 2 returns true and resets the slot or hides it, along with its rotation and
	/// depth.
	/// </summary>
	public bool Harvest(bool animateParent, bool regrow)
	{
		if (mNumHarvests < maxAmount)
		{
			mNumHarvests++;
		}

		if(mNumHarvests >= maxAmount)
		{
			if(regrow)
			{
				spriteRenderer.sprite = growing;
				mNumHarvests = -1;
			}
			else
			{
				spriteRenderer.enabled = false;
			}
		
			if(animateParent)
			{
				spriteRenderer.transform.parent.localRotation = Quaternion.identity;
			}
			else
			{
				spriteRenderer.transform.localRotation = Quaternion.identity;
			}

			Vector3 localPosition = spriteRenderer.transform.localPosition;
			localPosition.z = 0.0f;
			spriteRenderer.transform.localPosition = localPosition;
			return true;
		}

		return false;
	}
	
	public int GetNumHarvests()
	{
		return mNumHarvests;
	}
	
	public int GetMaxAmount()
	{
		return maxAmount;
	}
}
