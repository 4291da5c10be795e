/*
 * Shows a sheep's wool at one of six sizes by switching which child sprite renderers are enabled.
 * Start gathers front and back overlay renderers per size and body-part renderers from child
 * marker components, disables them all, loads one main-wool sprite per size into a table shared by
 * all instances, then applies the minimum size. SetWoolSize records the target and starts
 * ChangeWoolSize, which, optionally after part of the sheep's full-body animation, swaps the
 * overlays, toggles parts by size and recolours the sheep. The increase and decrease methods step
 * one size within the enum's range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/WoolSizeController")]
public class WoolSizeController : MonoBehaviour, IResetable
{
	/// <summary>
	/// Which overlay slot a child wool sprite fills, front or back.
	/// </summary>
	public enum WoolLayout
	{
		kFront = 0,
		kBack  = 1
	}

	/// <summary>
	/// Child renderers tagged with these parts are switched on or off by size in ChangeWoolSize.
	/// </summary>
	public enum WoolPart
	{
		kPartNeck,
		kPartShoulder,
		kPartLegLeftBackThigh,
		kPartLegLeftFrontThigh,
		kPartWool1,
		kPartWool2,
		kPartWool3,
		kPartWoolMain,
		kPartBody
	}

	/// <summary>
	/// Sizes are ordered by integer value, which ChangeWoolSize compares and the increase and
	/// decrease methods step through.
	/// </summary>
	public enum WoolSize
	{
		kSizeNone    = 0,
		kSizeMinimum = 1,
		kSizeSmall   = 2,
		kSizeMedium  = 3,
		kSizeBig     = 4,
		kSizeMaximum = 5
	}

	/// <summary>
	/// Size currently shown; changes only when ChangeWoolSize applies the target.
	/// </summary>
	private WoolSize mWoolSize;
	/// <summary>
	/// Target size stored by SetWoolSize for the pending ChangeWoolSize; a later call overwrites
	/// it.
	/// </summary>
	private WoolSize mNewWoolSize;
	private SheepAnimationController animationController;

	private Dictionary<WoolPart, SpriteRenderer>  mWoolPart    = new Dictionary<WoolPart,  SpriteRenderer>();
	private Dictionary<WoolSize, WoolRenderer>    mWoolOverlay = new Dictionary<WoolSize, WoolRenderer>();
	/// <summary>
	/// Static, so the main-wool sprite per size is fetched once and shared by every controller.
	/// </summary>
	private static Dictionary<WoolSize, Sprite> sWoolSprites = new  Dictionary<WoolSize, Sprite>();

	protected virtual void Start ()
	{
		foreach (WoolSize t in Enum.GetValues(typeof(WoolSize)))
		{
			// Every size, kSizeNone included, gets a WoolRenderer so lookups by size always find
			// the key.
			this.mWoolOverlay.Add(t, new WoolRenderer());
		}
		foreach (SheepWoolSprite sprite in transform.GetComponentsInChildren<SheepWoolSprite>())
		{
			if (sprite.woolLayout == WoolLayout.kFront)
			{			
				this.mWoolOverlay[sprite.woolSize].mFront = sprite.GetComponent<SpriteRenderer>();
				this.mWoolOverlay[sprite.woolSize].mFront.enabled = false;
				// Big and maximum share the same overlay renderers, so both sizes show the same
				// overlay.
				if (sprite.woolSize == WoolSize.kSizeBig)
				{
					this.mWoolOverlay[WoolSize.kSizeMaximum].mFront = sprite.GetComponent<SpriteRenderer>();
					this.mWoolOverlay[WoolSize.kSizeMaximum].mFront.enabled = false;
				}
			}
			else
			{
				this.mWoolOverlay[sprite.woolSize].mBack = sprite.GetComponent<SpriteRenderer>();
				this.mWoolOverlay[sprite.woolSize].mBack.enabled = false;
				if (sprite.woolSize == WoolSize.kSizeBig)
				{
					this.mWoolOverlay[WoolSize.kSizeMaximum].mBack = sprite.GetComponent<SpriteRenderer>();
					this.mWoolOverlay[WoolSize.kSizeMaximum].mBack.enabled = false;
				}
			}
		}

		foreach (WoolPart t in Enum.GetValues(typeof(WoolPart)))
		{
			// Parts with no child marker remain null.
			this.mWoolPart.Add(t, null);
		}
		foreach (SheepWoolPart woolPart in transform.GetComponentsInChildren<SheepWoolPart>())
		{
			this.mWoolPart[woolPart.woolPart] = woolPart.GetComponent<SpriteRenderer>();
			this.mWoolPart[woolPart.woolPart].enabled = false;
		}
		
		// We take the GameObject of the existing renderer, save a reference to its material and destroy it
		// After that, we create a new renderer, adding it to the GameObject and reassigning the material
		GameObject wool = this.mWoolPart[WoolPart.kPartWoolMain].gameObject;
		// Requires a child marked kPartWoolMain; the replacement renderer keeps the material but
		// has no sprite until ChangeWoolSize assigns one.
		Material mat = mWoolPart[WoolPart.kPartWoolMain].sharedMaterial;
		DestroyImmediate(this.mWoolPart[WoolPart.kPartWoolMain]);
		this.mWoolPart[WoolPart.kPartWoolMain] = wool.AddComponent<SpriteRenderer>();
		this.mWoolPart[WoolPart.kPartWoolMain].sharedMaterial = mat;
		
		// Filled only by the first controller to start; kSizeNone maps to null, so the main wool
		// shows no sprite at that size.
		if (sWoolSprites.Count == 0)
		{
			WoolSpriteProvider woolSpriteProvider = GlobalGameObjects.WoolSpriteProvider;
			sWoolSprites.Add(WoolSize.kSizeNone,  null);
			sWoolSprites.Add(WoolSize.kSizeMinimum, woolSpriteProvider.GetSpriteForWoolSize (WoolSize.kSizeMinimum));
			sWoolSprites.Add(WoolSize.kSizeSmall,   woolSpriteProvider.GetSpriteForWoolSize (WoolSize.kSizeSmall));
			sWoolSprites.Add(WoolSize.kSizeMedium,  woolSpriteProvider.GetSpriteForWoolSize (WoolSize.kSizeMedium));
			sWoolSprites.Add(WoolSize.kSizeBig,     woolSpriteProvider.GetSpriteForWoolSize (WoolSize.kSizeBig));
			sWoolSprites.Add(WoolSize.kSizeMaximum, woolSpriteProvider.GetSpriteForWoolSize (WoolSize.kSizeMaximum));
		}

		this.animationController = GetComponent<SheepAnimationController>();

		// Starting from kSizeNone makes the minimum a real change, so SetWoolSize does not return
		// early and the renderers get their first consistent state.
		this.mWoolSize = WoolSize.kSizeNone;
		this.mNewWoolSize = WoolSize.kSizeNone;
		SetWoolSize(WoolSize.kSizeMinimum, false);
	}

	public virtual float SetWoolSize(WoolSize newSize, bool showAnimation = true)
	{
		// Returns seconds the caller can wait for the change: 0 when the size is unchanged or
		// applied without animation, else the full-body animation's duration.
		if (newSize == this.mWoolSize)
		{
			return 0.0f;
		}
		else
		{
			this.mNewWoolSize = newSize;
			
			if (!showAnimation)
			{
				// StartCoroutine runs ChangeWoolSize up to its first yield at once, so without
				// animation the swap is done before this returns.
				StartCoroutine(this.ChangeWoolSize(false));
				return 0.0f;
			}
			else
			{
				this.animationController.PlayAnimation(Animations.FullBodySize);
				StartCoroutine(this.ChangeWoolSize(true));
				return this.animationController.GetAnimationDuration(Animations.FullBodySize);
			}			
		}
	}

	private IEnumerator ChangeWoolSize (bool playAnimation)
	{
		// The swap waits 55% of the full-body animation, e.g. 0.55 s into a 1 s clip, so it
		// happens mid-animation.
		if (playAnimation)
			yield return new WaitForSeconds(this.animationController.GetAnimationDuration(Animations.FullBodySize) 
			                                * 0.55f);
		// Disabling the old overlay before enabling the new one matters because big and maximum
		// share renderers: from big to maximum the same renderers end enabled. Both sizes need
		// front and back overlay sprites, since all four are dereferenced.
		this.mWoolOverlay[this.mWoolSize].mFront.enabled = false;
		this.mWoolOverlay[this.mWoolSize].mBack.enabled = false;
		this.mWoolOverlay[this.mNewWoolSize].mFront.enabled = true;
		this.mWoolOverlay[this.mNewWoolSize].mBack.enabled = true;

		// Example: kSizeSmall (2) turns neck, shoulder and body off, thighs on, main wool on,
		// extra wool 1 to 3 off; kSizeNone shows bare body and thighs with no main wool; only
		// kSizeMaximum shows the extra wool pieces.
		bool enableNeck = mNewWoolSize == WoolSize.kSizeNone;
		bool enableLegs = (int)mNewWoolSize <= (int)WoolSize.kSizeSmall;
		bool enableWool = (int)mNewWoolSize > (int)WoolSize.kSizeNone;
		bool enableMaximum = mNewWoolSize == WoolSize.kSizeMaximum;
		this.mWoolPart[WoolPart.kPartNeck].enabled = enableNeck;
		this.mWoolPart[WoolPart.kPartShoulder].enabled = enableNeck;
		this.mWoolPart[WoolPart.kPartBody].enabled = enableNeck;
		
		this.mWoolPart[WoolPart.kPartLegLeftBackThigh].enabled = enableLegs;
		this.mWoolPart[WoolPart.kPartLegLeftFrontThigh].enabled = enableLegs;
			
		this.mWoolPart[WoolPart.kPartWoolMain].enabled = enableWool;
		this.mWoolPart[WoolPart.kPartWool1].enabled = enableMaximum;
		this.mWoolPart[WoolPart.kPartWool2].enabled = enableMaximum;
		this.mWoolPart[WoolPart.kPartWool3].enabled = enableMaximum;
		
		this.mWoolPart[WoolPart.kPartWoolMain].sprite = sWoolSprites[mNewWoolSize];

		// Assigned after the renderers change, so GetWoolSize reports the old size until the swap.
		this.mWoolSize = mNewWoolSize;
		this.GetComponent<ColorizableSheep>().UpdateColor(true);
		
		yield return null;
	}

	public float IncreaseWoolsize()
	{		
		WoolSize maximumWoolSize = WoolSize.kSizeMaximum;
		
		int maximum = (int)maximumWoolSize;
        // RoundToInt of an int leaves it unchanged; the cap holds the result at kSizeMaximum, e.g.
        // from maximum 5 + 1 = 6 becomes 5 and SetWoolSize returns 0.
        int clamped = Mathf.RoundToInt((int)this.mWoolSize+1);
	
		WoolSize newWoolSize = (WoolSize)(clamped >= maximum ? maximum : clamped);
		
		return this.SetWoolSize(newWoolSize);
	}

	public float DecreaseWoolsize (bool showAnimation = true)
	{
		WoolSize minimumWoolSize = WoolSize.kSizeNone;
		
		int minimum = (int)minimumWoolSize;
        // The floor holds the result at kSizeNone: from kSizeNone 0 - 1 = -1 becomes 0, an
        // unchanged size that returns 0.
        int clamped = Mathf.RoundToInt((int)this.mWoolSize-1);

		WoolSize newWoolSize = (WoolSize)(clamped <= minimum ?  minimum : clamped);
		
		return SetWoolSize(newWoolSize, showAnimation);
	}

	private void Update()
	{
		// Number keys 1 to 6 set sizes none to maximum instantly, checked every frame.
		if (Input.GetKeyDown(KeyCode.Alpha1))
			SetWoolSize(WoolSize.kSizeNone, false);
		if (Input.GetKeyDown(KeyCode.Alpha2))
			SetWoolSize(WoolSize.kSizeMinimum, false);
		if (Input.GetKeyDown(KeyCode.Alpha3))
			SetWoolSize(WoolSize.kSizeSmall, false);
		if (Input.GetKeyDown(KeyCode.Alpha4))
			SetWoolSize(WoolSize.kSizeMedium, false);
		if (Input.GetKeyDown(KeyCode.Alpha5))
			SetWoolSize(WoolSize.kSizeBig, false);
		if (Input.GetKeyDown(KeyCode.Alpha6))
			SetWoolSize(WoolSize.kSizeMaximum, false);
	}

	public virtual WoolSize GetWoolSize()
	{
		return this.mWoolSize;
	}

	public void Reset()
	{
		// Restores the starting size without animation.
		SetWoolSize(WoolSize.kSizeMinimum, false);
	}
}
