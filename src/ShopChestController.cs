using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Note: this script moves the shop chest to the correct location. So don't make any
/// changes in the editor to the shop chest's transform! After moving it like that
/// the common chest also seems to move with the same amount in spite of not having that
/// position set in the editor. Except that one isn't moved.
/// </summary>
class ShopChestController : MonoBehaviour, IActivatableOnTap
{
	private InputHandler mHandler;
	private Vector3 mDefaultScale = Vector3.zero;
	private ShopHud mShopHud;
	private float mWidthOfItemArea;
	private int mAmountOfUnseenItems;
	private Vector3 mChestSize = Vector3.zero;
	private CCText mUnseenText;
	private Dictionary<ShopItem.ShopItemCategory, int> mUnlockedItemsPerCategory;
	private Dictionary<ShopItem.ShopItemCategory, List<HighlightableCategory>> mCategoryToHighlightableCategory;


	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Init()
	{
		mDefaultScale = this.transform.localScale;
		mHandler = gameObject.AddComponent<ModularInputHandler>();
		mShopHud = GlobalGameObjects.ShopHud;
		mUnlockedItemsPerCategory = new Dictionary<ShopItem.ShopItemCategory, int>();
		mCategoryToHighlightableCategory = new Dictionary<ShopItem.ShopItemCategory, List<HighlightableCategory>>();

		mHandler.SetPriority(11000.0f);
		ActivateOnTap tempActivateOnTap = gameObject.AddComponent<ActivateOnTap>();
		tempActivateOnTap.RegisterActivatable(this);
		// Assumes at least one child named "chest_big_"; with none, indexing the empty array
		// throws.
		Transform[] transformArray = GetComponentsInChildren<Transform>(true).Where(x => x.gameObject.name.Contains("chest_big_")).ToArray();
		transformArray[0].gameObject.AddComponent<InputCollider>().handler = mHandler;

		// Scales by screen density before reading the collider bounds below, so the world-space
		// bounds and the resulting position already include that scale.
		transform.localScale = mDefaultScale * ScreenData.densityScale;
		mChestSize = Vector3.zero;
		BoxCollider[] boxColliderArray = this.transform.GetComponentsInChildren<BoxCollider>(true).Where(x => x.gameObject.name.Contains("chest_big_")).ToArray();
		if(boxColliderArray[0] != null)
		{
			mChestSize = boxColliderArray[0].size;
		}

		// shopPosition is expressed in chest sizes, so a value of 2 places the chest two scaled
		// chest widths from the parent origin.
		float tempX = boxColliderArray[0].bounds.size.x * mShopHud.shopPosition.x;
		float tempY = boxColliderArray[0].bounds.size.y * mShopHud.shopPosition.y;
		transform.localPosition = new Vector3(tempX, tempY, 0);
		Transform tempNewItemTransform = GetComponentsInChildren<Transform>(true).Where(x => x.gameObject.name.Contains("newitem_sprite")).ToArray()[0];
		Transform tempParentTransform = tempNewItemTransform;
		// The sprite and all of its ancestors are switched on so the renderer bounds used in
		// UpdateText are valid.
		tempNewItemTransform.gameObject.SetActive(true);
		while(tempParentTransform.parent != null)
		{
			tempParentTransform = tempParentTransform.parent;
			tempParentTransform.gameObject.SetActive(true);
		}

		GameObject tempTextObject = new GameObject("newItemLabel");
		tempTextObject.transform.parent = tempNewItemTransform;
		// Pushed slightly toward the camera so the label draws in front of the sprite.
		tempTextObject.transform.localPosition = Vector3.back * 0.01f;
		tempTextObject.layer = tempNewItemTransform.gameObject.layer;
		mUnseenText = tempTextObject.AddComponent<CCText>();
		mUnseenText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		mUnseenText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		mUnseenText.Alignment = CCText.AlignmentMode.Center;
		mUnseenText.GetComponent<Renderer>().sharedMaterial = GlobalGameObjects.ShopHud.materialChestUnlockedItems;
		mUnseenText.Font = GlobalGameObjects.ShopHud.fontChestUnlockedItems;
		mUnseenText.Color = Color.white;
		mUnseenText.WordWrap = false;
		UpdateText();

		GamePadButtonHint tempHint = gameObject.AddComponent<GamePadButtonHint>();
		tempHint.button = GamePadButton.kButtonX;
		tempHint.spriteOffset = new Vector3(GetChestSize().x * 0.35f, -GetChestSize().y * 0.25f, -0.01f);
		tempHint.scale = Vector3.one * 0.7f;
	}

	private void OnClick(Vector3 LocationInWorld)
	{
		if(mShopHud.shopVisible)
		{
			mShopHud.CloseShop();
		}
		else
		{
			mShopHud.OpenShop(null);
		}
	}

	/// <summary>
	/// Gets the amount of unseen items.
	/// </summary>
	/// <returns>The amount of unseen items.</returns>
	public int GetAmountOfUnseenItems()
	{
		return mAmountOfUnseenItems;
	}

	/// <summary>
	/// Gets the width of an area that should contain the shop chest, it's label and a tiny empty space around it.
	/// </summary>
	/// <returns>Width of area.</returns>
	public float GetWidthOfItemArea()
	{
		// Computed once and cached, so later scale changes are not reflected; zero means not yet
		// computed.
		if(mWidthOfItemArea == 0.0f)
		{
			mWidthOfItemArea = (1.5f * transform.localScale.x); //1.5f is an educated guess, looks fine.
		}
		return mWidthOfItemArea;
	}

	/// <summary>
	/// Call whenever an item is unlocked. Increments the counter and displays it on the chest.
	/// </summary>
	public void OnItemUnlocked(ShopItem shopItem)
	{
		AddUnlockToCategory(shopItem.category);
	}

	/// <summary>
	/// See <see cref="OnItemUnlocked" /> for more info.
	/// </summary>
	public void OnEnvironmentUnlocked()
	{
		AddUnlockToCategory(ShopItem.ShopItemCategory.kBackground);
	}

	private void AddUnlockToCategory(ShopItem.ShopItemCategory category)
	{
		// Only mAmountOfUnseenItems drives the chest animation and label; the per-category counts
		// below are kept separately, so the two can drift apart.
		mAmountOfUnseenItems++;
		if(mAmountOfUnseenItems > 0)
		{
			mShopHud.GetChest().GetComponent<Animator>().SetBool("newItem", true);
		}
		if(!mUnlockedItemsPerCategory.Keys.Contains(category))
		{
			mUnlockedItemsPerCategory.Add(category, 0);
		}
		// Walks from the item's category up through each parent until kNone, so one unlock raises
		// the count on the category and on every ancestor shown in the shop.
		for(;category != ShopItem.ShopItemCategory.kNone;category = ShopItemCategoryRelations.GetParentCategoryFor(category))
		{
			if(!mUnlockedItemsPerCategory.Keys.Contains(category))
			{
				mUnlockedItemsPerCategory.Add(category, 0);
			}
			mUnlockedItemsPerCategory[category]++;

			// The category buttons are collected again on every step because they can be created
			// after Init; the Contains check keeps a button from being listed twice.
			HighlightableCategory[] tempUnlockArray = GetComponentsInChildren<HighlightableCategory>(true);
			foreach(HighlightableCategory hc in tempUnlockArray)
			{
				if(!mCategoryToHighlightableCategory.ContainsKey(hc.category))
				{
					mCategoryToHighlightableCategory.Add(hc.category, new List<HighlightableCategory>());
				}
				if(!mCategoryToHighlightableCategory[hc.category].Contains(hc))
				{
					mCategoryToHighlightableCategory[hc.category].Add(hc);
				}
			}

			if(mCategoryToHighlightableCategory.ContainsKey(category) && mCategoryToHighlightableCategory[category] != null)
			{
				for(int i = 0; i < mCategoryToHighlightableCategory[category].Count; ++i)
				{
					HighlightableCategory hc = mCategoryToHighlightableCategory[category][i];
					if(hc != null)
					{
						hc.UpdateUnlockDisplay(mUnlockedItemsPerCategory[category]);
					}
				}
			}
		}
		UpdateText();
	}

	/// <summary>
	/// Call whenever an unlocked item has been viewed. Decrements the counter and displays it on the chest.
	/// </summary>
	public void OnUnlockedItemSeen(ShopItem shopItem)
	{
		RemoveUnlockFromCategory(shopItem.category);
	}

	/// <summary>
	/// See <see cref="OnUnlockedItemSeen" /> for more info.
	/// </summary>
	public void OnUnlockedEnvironmentsSeen()
	{
		if(mUnlockedItemsPerCategory.ContainsKey(ShopItem.ShopItemCategory.kBackground))
		{
			// The count is read once before the loop because each RemoveUnlockFromCategory call
			// lowers the stored value, which would shorten the loop if it were re-read.
			int tempCount = mUnlockedItemsPerCategory[ShopItem.ShopItemCategory.kBackground];
			for(int i = 0; i < tempCount; ++i)
			{
				RemoveUnlockFromCategory(ShopItem.ShopItemCategory.kBackground);
			}
		}
	}

	private void RemoveUnlockFromCategory(ShopItem.ShopItemCategory category)
	{
		// The total is decremented even when the category was never counted, so it can go below
		// zero; the check further down treats any value at or below zero as nothing unseen.
		mAmountOfUnseenItems--;
		// A category with no recorded unlocks is skipped, so seeing an item that was never counted
		// leaves the category displays untouched.
		if(mUnlockedItemsPerCategory.Keys.Contains(category))
		{
			for(;category != ShopItem.ShopItemCategory.kNone; category = ShopItemCategoryRelations.GetParentCategoryFor(category))
			{
				if(!mUnlockedItemsPerCategory.Keys.Contains(category))
				{
					mUnlockedItemsPerCategory.Add(category, 0);
				}
				mUnlockedItemsPerCategory[category]--;
				if(mCategoryToHighlightableCategory.ContainsKey(category))
				{
					// At zero or below the badge is removed rather than showing a zero or negative
					// number.
					if(mUnlockedItemsPerCategory[category] <= 0)
					{
						for(int i = 0; i < mCategoryToHighlightableCategory[category].Count; ++i)
						{
							mCategoryToHighlightableCategory[category][i].RemoveUnlockDisplay();
						}
					}
					else
					{
						for(int i = 0; i < mCategoryToHighlightableCategory[category].Count; ++i)
						{
							HighlightableCategory hc = mCategoryToHighlightableCategory[category][i];
							if(hc != null)
							{
								hc.UpdateUnlockDisplay(mUnlockedItemsPerCategory[category]);
							}
						}
					}
				}
			}
		}
		//sometimes mAmountOfUnseenItems has become -1 or so. This should fix that
		if(mAmountOfUnseenItems <= 0)
		{
			mShopHud.GetChest().GetComponent<Animator>().SetBool("newItem", false);
		}
		UpdateText();
	}

	private void UpdateText()
	{
		// Resets to a wide width so the text never wraps before its size is measured.
		mUnseenText.Width = 5; // an arbitrary large width to avoid wrapping
		// Counts of 10 or more show as "9+" to keep the label within the sprite.
		mUnseenText.Text = mAmountOfUnseenItems > 9 ? "9+" : mAmountOfUnseenItems.ToString();
		float padding = 0.7f;
		mUnseenText.mesh.RecalculateBounds();
		Vector3 textSize = mUnseenText.GetComponent<Renderer>().bounds.size;
		Vector2 desiredSize = (Vector2)mUnseenText.gameObject.transform.parent.gameObject.GetComponent<Renderer>().bounds.size * padding;
		// Multiplies the current scale, so the text is fitted to 70% of the sprite in both
		// directions. For example, text that is twice as wide as desired is halved.
		mUnseenText.transform.localScale *= Mathf.Min(desiredSize.x / textSize.x, desiredSize.y / textSize.y);
	}

	public Vector3 GetChestSize()
	{
		return mChestSize;
	}
	
	public bool OnTapBegan( Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod )
	{
		return false;
	}
	
	public bool OnTapSuccess( Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod )
	{
		if ( ! justCleanUp )
		{
			OnClick(screenPosition);
			if (inputMethod == ActivateOnTap.ActivatedByInputMethod.kGamePad)
			{
				// Hands the input of both gamepads to the shop's handler, so whichever player
				// opened the shop can navigate it.
				for (int playerNo = 0; playerNo < 2; ++playerNo)
				{
					InputHandler tTempClaimee = GamePadController.GetGamePad(playerNo).GetClaimee();
					if ( tTempClaimee != null )
					{
						tTempClaimee.GiveInputsToHandler( mShopHud.GetGamePadInputHandler() );
					}
				}
			}
		}
		// Returning false here and in OnTapBegan means the tap is not reported as consumed.
		return false;
	}

	public int GetPriority()
	{
		return 0;
	}
	
	public bool ReceiveHitEvents()
	{
		return true;
	}

	public void Reset()
	{
		// Clears the counts but does not reset the chest animation, the label or the category
		// badges; those are refreshed on the next unlock or seen event.
		mCategoryToHighlightableCategory.Clear();
		mUnlockedItemsPerCategory.Clear();
		mAmountOfUnseenItems = 0;
	}
}
