using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DarkTonic.MasterAudio;
using HudItemSelectionModuleNames = System.String;


/// <summary>
/// handles the input for the category selection
/// </summary>
public class CategorySelectionInputHandler : InputHandler, IInputModuleDispatcher, ILongPressFilter
{	
	public Sprite categoryBgBig;
	public Sprite categoryBgBigForeground;
	public Sprite categoryBgSmall;
	
	public static Vector3 CategoryTabSize = new Vector3(227, 227, 0) / 1000f;	// invisible border around category tabs (not the backbutton though)
	
	private bool mInitialized = false;
	
	protected BoxCollider mBoxCollider;
	
	/// <summary>
	/// the list of bottons that exist
	/// indexed by the category they cover
	/// </summary>
	private Dictionary< int, CategoryTab > mCategoryTabs;
	
	/// <summary>
	/// the back button at the bottom of the main list
	/// </summary>
	private GameObject mBackButton;
	
	/// <summary>
	/// the shop hud because we search it all the time. better dirty search than search!!!
	/// </summary>
	protected ShopHud mShopHud;
	
	/// <summary>
	/// the category currently selected.
	/// </summary>
	private ShopItem.ShopItemCategory mCurrentCategory = ShopItem.ShopItemCategory.kNone;
	
	/*data structures for input*/
	/// <summary>
	/// array the categories that are shown at the moment
	/// </summary>
	private List<CategoryTab> mCurrentlyDisplayedCategories;
	/// <summary>
	/// dictionary to find a visible raw button
	/// </summary>
	private Dictionary< ShopItem.ShopItemCategory, CategoryTab > mShopItemCategoryToCategoryTab;
	/// <summary>
	/// the currently selected and highlighted category
	/// </summary>
	private ShopItem.ShopItemCategory mCurrentlyHighlightedCategory = ShopItem.ShopItemCategory.kNone;
	/// <summary>
	/// the category tab associated with the back button
	/// </summary>
	private CategoryTab mBackButtonCategoryTab;
	/// <summary>
	/// modules to handle several kinds of input
	/// </summary>
	private List<IInputModule> mInputModules;
	/// <summary>
	/// when architecture is to much like shrubbery, having longpress here saves some methods..
	/// </summary>
	private ItemDescription mLongPressedItem = null;
	/// <summary>
	/// we tell the modules the time of input beginning with this
	/// </summary>
	private float mTimeOfBeginningInput = 0f;
	
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		// Init can be reached through UpdateCategoryTabSelection, so it must run only once to
		// avoid subscribing to events twice and adding a second collider.
		if(mInitialized)
			return;	
		
		mInputModules = new List<IInputModule>();
		
		mInitialized = true;
		
		mPriority = InputHandler.PRIORITY_HUD_SHOP;
	
		mShopItemCategoryToCategoryTab = new Dictionary<ShopItem.ShopItemCategory, CategoryTab>();
		
		InitializeCategoryTabs();
		
		mBoxCollider = gameObject.AddComponent<BoxCollider>();
		
		if(mShopHud == null)
			mShopHud = GlobalGameObjects.ShopHud;
		
		mShopHud.onCategoryChanged += UpdateCategoryTabSelection;
		mShopHud.shopOpenStateChangedCallback += OnShopOpenStateChanged;
		
		LongPressable lp = gameObject.AddComponent<LongPressable>();
		lp.callbackSuccess += Longpressed;
		lp.callbackInputEnd += LongpressGone;
		
		GlobalGameObjects.Cheats.cheatActivationStateChanged += OnCheatsChanged;
		
		mCurrentlyDisplayedCategories = new List<CategoryTab> ();
		
		// The first refresh runs only after all event hooks and lists exist, because
		// UpdateCategoryTabSelection uses mCurrentlyDisplayedCategories.
		UpdateCategoryTabSelection();
	}

	/// <summary>
	/// Handles a change of the shop open state.
	/// </summary>
	private void OnShopOpenStateChanged()
	{
		ReleaseAllInputs(false);
		UpdateCategoryTabSelection();		
	}
	
	public HighlightableShopObject GetCurrentCategoryTab()
	{
		return GetCategoryTabForCategory( GetCategoryInDirection(0) );
	}
	
	protected override void OnDestroy()
	{
		if (Config.applicationHasQuit) {
			return;
		}
		
		base.OnDestroy();
		
		if(GlobalGameObjects.Cheats != null)
		{
			GlobalGameObjects.Cheats.cheatActivationStateChanged -= OnCheatsChanged;
		}
		
		if(mShopHud != null)
		{
			mShopHud.onCategoryChanged -= UpdateCategoryTabSelection;
			mShopHud.shopOpenStateChangedCallback -= OnShopOpenStateChanged;
		}
	}
	
	/// <summary>
	/// initialize the category tabs
	/// destroy them, if they exist
	/// create the category tabs and the back buttons by hand - they are flexible quantity
	/// </summary>
	public void InitializeCategoryTabs()
	{
		if(mCategoryTabs != null)
		{
			foreach(KeyValuePair<int, CategoryTab> pair in mCategoryTabs)
			{
				// DestroyImmediate removes the old tabs in this frame, before new ones with the
				// same names are created. The old back button is not destroyed here.
				DestroyImmediate(pair.Value.gameObject);
			}
		}
		// Init creates this dictionary before calling this method, so it must be called after
		// Init.
		mShopItemCategoryToCategoryTab.Clear();
		
		/*read all the categories from shopitemholder - this way there cannot be any missing*/
		List<ShopItemHolder.CategoryIcon> categoryIcons = GlobalGameObjects.ShopItemHolder.categoryIcons;
		
		List<ShopItem.ShopItemCategory> categories = new List<ShopItem.ShopItemCategory>();
		
		for(int i = 0; i < categoryIcons.Count; i++)
		{
			if(categoryIcons[i].category == ShopItem.ShopItemCategory.kNone)
				continue;
			
			// The cheat tab is left out while cheats are off; OnCheatsChanged adds and removes it
			// afterwards.
			if( !GlobalGameObjects.Cheats.CheatsEnabled() && categoryIcons[i].category == ShopItem.ShopItemCategory.kCheat )
				continue;
			
			categories.Add( categoryIcons[i].category );
		}
		/*instantiate the categorytabs*/
		mCategoryTabs = new Dictionary< int, CategoryTab>();
		foreach(ShopItem.ShopItemCategory c in categories)
		{
			CategoryTab tab = CreateCategoryTab(c);
			mCategoryTabs.Add((int)c, tab);
			mShopItemCategoryToCategoryTab.Add(c, tab);
			
			//set the textual description
			
			ItemDescription description = tab.gameObject.AddComponent<ItemDescription>();
			description.headline = GlobalGameObjects.ShopItemHolder.GetCategoryHeadline(c);
			description.description = GlobalGameObjects.ShopItemHolder.GetCategoryContent(c);
			description.layer = gameObject.layer;
		}
		/*manually add the back button*/
		mBackButton = new GameObject("Back_Button");
		mBackButtonCategoryTab = mBackButton.AddComponent<CategoryTab>();
		mBackButtonCategoryTab.categoryBigBackground = categoryBgBig;
		mBackButtonCategoryTab.categoryBigForeground = categoryBgBigForeground;
		mBackButtonCategoryTab.categorySmall = categoryBgSmall;
		// The back icon starts as the one for kSheepItem and is replaced in
		// UpdateCategoryTabSelection with the icon of the actual parent.
		mBackButtonCategoryTab.backIcon = GlobalGameObjects.ShopItemHolder.GetBackIcon(ShopItem.ShopItemCategory.kSheepItem);
		mBackButtonCategoryTab.categoryTabSize = CategoryTabSize;
		mBackButtonCategoryTab.isBackButton = true;
		mBackButtonCategoryTab.category = ShopItem.ShopItemCategory.kNone;
		
		
		mBackButton.layer = LayerMask.NameToLayer("UI");
		mBackButton.transform.parent = transform;
		mBackButton.transform.localPosition = Vector3.zero;	
	}
	
	private CategoryTab CreateCategoryTab(ShopItem.ShopItemCategory category)
	{
		GameObject go = new GameObject("_CategoryTab_"+category.ToString());
		CategoryTab tab = go.AddComponent<CategoryTab>();
		tab.categoryBigBackground = categoryBgBig;
		tab.categoryBigForeground = categoryBgBigForeground;
		tab.categorySmall = categoryBgSmall;
		tab.category = category;
		tab.categoryTabSize = CategoryTabSize;
		
		go.layer = LayerMask.NameToLayer("UI");
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		
		return tab;
	}
	
	private void OnCheatsChanged()
	{
		if(GlobalGameObjects.Cheats.CheatsEnabled())
		{
			// The cheat tab is added to mCategoryTabs and mShopItemCategoryToCategoryTab, but gets
			// no ItemDescription. Adding it again while it already
			// exists throws on the duplicate key.
			CategoryTab cheatTab = CreateCategoryTab(ShopItem.ShopItemCategory.kCheat);
			mCategoryTabs.Add(ShopItem.ShopItemCategory.kCheat.GetHashCode(), cheatTab );
			mShopItemCategoryToCategoryTab.Add(ShopItem.ShopItemCategory.kCheat, cheatTab);
		}
		else
		{
			if( mCategoryTabs.ContainsKey(ShopItem.ShopItemCategory.kCheat.GetHashCode() ) )
			{
				Destroy(mCategoryTabs[ShopItem.ShopItemCategory.kCheat.GetHashCode()].gameObject);
				mCategoryTabs.Remove(ShopItem.ShopItemCategory.kCheat.GetHashCode());
				mShopItemCategoryToCategoryTab.Remove(ShopItem.ShopItemCategory.kCheat);
				// After the cheat tab is removed the shop falls back to kSheepItem, so the current
				// category never points at a destroyed tab.
				mShopHud.ChangeCategory(ShopItem.ShopItemCategory.kSheepItem);
			}
		}
		
		// Called directly, the coroutine method only builds an iterator and runs none of its body;
		// the layout is refreshed through UpdateCategoryTabSelection, which starts it as a
		// coroutine.
		UpdateCategoryLayout();
		UpdateCategoryTabSelection();
	}
	
	/// <summary>
	/// call this method to update the hud and the categories
	/// </summary>
	void UpdateCategoryTabSelection()
	{
		//inits
		if(!mInitialized)
			Init();
		
		//no longer highlight previous category
		CategoryTab t = GetCategoryTabForCategory(mCurrentCategory);
		if(t != null)
			t.UnSelect();
		
		//get new current category
		mCurrentCategory = mShopHud.GetCurrentlyShownCategory();
		// A negative category means nothing is shown; the previous tab is already unselected, and
		// visibility and layout are left unchanged.
		if(mCurrentCategory < 0)
			return;
		
		//highlight it
		t = GetCategoryTabForCategory(mCurrentCategory);
		if(t != null)
			t.Select();
		
		//set the visibility settings
		ShopItem.ShopItemCategory visibleParentCategory = ShopItemCategoryRelations.GetParentCategoryFor(mCurrentCategory);
		bool backButtonIsDisplayed = (visibleParentCategory != ShopItem.ShopItemCategory.kNone);
		if(backButtonIsDisplayed)
		{
			mBackButton.SetActive(true);
			mBackButton.GetComponent<CategoryTab>().backIcon = GlobalGameObjects.ShopItemHolder.GetBackIcon(visibleParentCategory);
		}
		else
		{
			mBackButton.SetActive(false);
		}
		
		mCurrentlyDisplayedCategories.Clear();
		foreach(KeyValuePair< int, CategoryTab > tab in mCategoryTabs)
		{
			// A tab is shown only if it shares the parent of the current category; inside a
			// subcategory (parent not kNone) only the current tab itself is shown, with the back
			// button below it.
			if(ShopItemCategoryRelations.GetParentCategoryFor(tab.Value.category) == visibleParentCategory &&
				(visibleParentCategory == ShopItem.ShopItemCategory.kNone|| tab.Value.category == mCurrentCategory) )
			{
				tab.Value.gameObject.SetActive(true);
				mCurrentlyDisplayedCategories.Add(tab.Value);
			}
			else
			{
				tab.Value.gameObject.SetActive(false);
			}
		}
		
		//layout the category tabs again
		if(gameObject.activeSelf && gameObject.activeInHierarchy)
		{
			StartCoroutine(UpdateCategoryLayout());
		}
	}
	
	/// <summary>
	/// Lets the gamepad know.
	/// </summary>
	public void AddHighlightToCategory(ShopItem.ShopItemCategory cat)
	{
		GetCategoryTabForCategory(cat).AddHighlight();
		
		mCurrentlyHighlightedCategory = cat;
	}
	
	/// <summary>
	/// Lets the gamepad know.
	/// </summary>
	public void AddHighlightToCurrentCategory()
	{
		AddHighlightToCategory(mCurrentCategory);
	}
	
	/// <summary>
	/// Direction means:
	/// -1 = above , 0 = current, 1 = one below
	/// 0 is used for direct access but something else results in a category if there is a displayed one in the specified direction
	/// </summary>
	public ShopItem.ShopItemCategory GetCategoryInDirection(int direction)
	{
		int i = 0;
		bool currCatFound = false;
		foreach(CategoryTab t in mCurrentlyDisplayedCategories)
		{
			if(t.category == mCurrentCategory)
			{
				currCatFound = true;
				break;
			}
			++i;
		}
		// If the current category is not displayed, i ends one past the last index, so direction 0
		// falls through and -1 lands on the last displayed tab.
		if(!currCatFound) ++i;
		
		if(i+direction >= 0 && i + direction < mCurrentlyDisplayedCategories.Count )
		{
			return mCurrentlyDisplayedCategories[i+direction].category;
		}
		else
		{
			// Moving below the last tab inside a subcategory selects the back button, which
			// GetCategoryTabForCategory maps from kNone.
			if(i+direction >= mCurrentlyDisplayedCategories.Count && ShopItemCategoryRelations.GetParentCategoryFor(mCurrentCategory) != ShopItem.ShopItemCategory.kNone)
			{
				return ShopItem.ShopItemCategory.kNone;
			}
		}
		
		return mCurrentCategory;
	}
	
	/// <summary>
	/// Repositions the category tabs for a short while.
	/// </summary>
	private IEnumerator UpdateCategoryLayout()
	{
		float timer = 0f;
		float duration = 0.2f;
		
		while(timer < duration)
		{
			timer += Time.deltaTime;
			
			UpdateCategoryPositions();
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	void OnEnable()
	{
		if(!mInitialized)
			return;
		
		StartCoroutine(UpdateCategoryLayout());
	}
	
	/// <summary>
	/// manually moves the category tabs according to the content length
	/// </summary>
	protected void UpdateCategoryPositions()
	{
		/*currently all text boxes are of uniform height - so we dont need to 
		 * return the size. this should be added again as soon as text areas have dynamic 
		 * size*/
		
		float currentPosition = 0f;
		int tabIndex = 0;
		float padding = 50f/1000f; //we need some padding between the boxes - also in world units
		int tabNum = mCurrentlyDisplayedCategories.Count;
		
		ShopItem.ShopItemCategory visibleParentCategory = ShopItemCategoryRelations.GetParentCategoryFor(mCurrentCategory);
		
		// The column is shifted right by 0.375 of a tab width, about 0.085 world units for the
		// 0.227 tab size.
		float pushRight = CategoryTabSize.x * 0.375f;
		foreach(CategoryTab value in mCurrentlyDisplayedCategories)
		{
			// Tabs are stacked downward from y = 0 with 0.05 world units of padding. With 0.227
			// tall tabs, the centres fall at -0.1135, -0.3905 and so on, one step of 0.277 per
			// tab.
			value.transform.localPosition = new Vector3(pushRight, currentPosition - value.GetSize().y / 2f,0) ;
			currentPosition -= value.GetSize().y + padding;
			value.MoveShadowToIndex(tabIndex,tabNum);
			++tabIndex;
		}
		
		if(visibleParentCategory != ShopItem.ShopItemCategory.kNone)
		{
			float backButtonHeight = mBackButton.GetComponent<CategoryTab>().GetSize().y;
			mBackButton.transform.localPosition = new Vector3(pushRight, currentPosition - backButtonHeight / 2f,0) ;
			currentPosition -= backButtonHeight + padding;
		}
		
		//resize the collider
		mBoxCollider.size = new Vector3(CategoryTabSize.x ,-currentPosition , 0);
		mBoxCollider.center = new Vector3(CategoryTabSize.x / 2f, currentPosition / 2f, 0 );	
	}
	
	private void ProcessInput(Vector2 screenPosition)
	{
		ShopItem.ShopItemCategory currentlyShownCategory = mShopHud.GetCurrentlyShownCategory();
		ShopItem.ShopItemCategory category = GetInputSelectedTab(screenPosition);
		
		if(category != ShopItem.ShopItemCategory.kNone)
		{	
			MasterAudio.PlaySound("Button");
			
			// A release after Config.LongPressDuration counts as a long press and does not change
			// category; the sound still plays.
			if(Time.time - mTimeOfBeginningInput < Config.LongPressDuration)
			{
				//change category
				if(category == ShopItem.ShopItemCategory.kBackground)
					mShopHud.OpenEnvironmentSelection();
				else
				{
					mShopHud.ChangeCategory(category);
	
					//scroll top if already scrolled down
					if(currentlyShownCategory == category)
					{
						mShopHud.GetCurrentItemSelectionInputHandler().ScrollToTop();
					}
				}
			}
		}
		
		//END EFFECT IF ACTIVATED
		if(mShopItemCategoryToCategoryTab.ContainsKey(mShopHud.GetCurrentlyShownCategory()))
			if(mShopItemCategoryToCategoryTab[mShopHud.GetCurrentlyShownCategory()].IsScaledUp())
		{
			if(currentlyShownCategory == category || category == ShopItem.ShopItemCategory.kNone)
				mShopItemCategoryToCategoryTab[mShopHud.GetCurrentlyShownCategory()].BounceDown();
		}
		if(mBackButtonCategoryTab.IsScaledUp())
		{
			if(category == ShopItemCategoryRelations.GetParentCategoryFor(currentlyShownCategory) || category == ShopItem.ShopItemCategory.kNone)
				mBackButtonCategoryTab.BounceDown();
		}
	}
	
	/// <summary>
	/// Inputs the begin.
	/// </summary>
	/// <param name='screenPosition'>
	/// Screen position.
	/// </param>
	private void InputBegin(Vector3 screenPosition)
	{
		ShopItem.ShopItemCategory currentlyShownCategory = mShopHud.GetCurrentlyShownCategory();
		ShopItem.ShopItemCategory category = GetInputSelectedTab(screenPosition);
		
		if(currentlyShownCategory == category)
		{
			// Assumes the shown category has a tab in the lookup; a shown category with no tab in
			// mShopItemCategoryToCategoryTab would throw here.
			mShopItemCategoryToCategoryTab[category].BounceUp();
		}
		else if(category == ShopItemCategoryRelations.GetParentCategoryFor(mCurrentCategory))
		{
			mBackButtonCategoryTab.BounceUp();
		}
	}
	
	public CategoryTab GetCategoryTabForCategory(ShopItem.ShopItemCategory c)
	{
		if(c == ShopItem.ShopItemCategory.kNone)
			return mBackButtonCategoryTab;
		
		// Tabs are keyed by the enum's hash code, which for an enum equals its integer value, so
		// this matches the (int)c keys added in InitializeCategoryTabs.
		if(mCategoryTabs.ContainsKey(c.GetHashCode()))
			return mCategoryTabs[c.GetHashCode()];
		
		return null;		
	}
	
	private ShopItem.ShopItemCategory GetInputSelectedTab(Vector2 screenPosition)
	{
		Camera camera = GetReferenceCamera ();
		Vector3 position = camera.ScreenToWorldPoint (screenPosition);
	
		int currentIndex = 0; //we use currentindex as key for what was clicked
		bool found = false;
		for(; currentIndex < mCurrentlyDisplayedCategories.Count; currentIndex++)
		{
			CategoryTab tab = mCurrentlyDisplayedCategories[currentIndex] ;
			
			if(tab == null)
				continue;
			
			Vector3 categoryTabPosition = tab.transform.position;
			if(Mathf.Abs(categoryTabPosition.y - position.y) < tab.GetSize().y / 2f)
			{		
				if(Mathf.Abs(categoryTabPosition.x - position.x) < tab.GetSize().x / 2f)
				{
					found = true;
					break;
				}
			}
		}
		
		if(!found)
		{
			if(mBackButton.gameObject.activeSelf)
			if(Mathf.Abs(mBackButton.transform.position.y - position.y) < mBackButton.GetComponentInChildren<SpriteRenderer>().bounds.size.y /2f)
			{
				// The back button reports the parent category, not kNone, so callers compare
				// against the parent to detect a back press. Only its vertical extent is checked
				// here.
				return ShopItemCategoryRelations.GetParentCategoryFor(mCurrentCategory);
			}
			
			return ShopItem.ShopItemCategory.kNone;
		}	 
		
		return mCurrentlyDisplayedCategories[currentIndex].category;
	}
	
	/// <summary>
	/// Gets the size of the input box.
	/// set the position of contents to 0 before calling this function!
	/// </summary>
	/// <returns>
	/// The size.
	/// </returns>
	public Vector2 GetSize()
	{		
		// This refreshes the visible tab list first, so the sizes reflect the current category; it
		// also restarts the layout coroutine.
		UpdateCategoryTabSelection();//to make sure we get right sizes
		
		//take the widest width and sum up the heights of all current tabs
		float width = 0;
		float height = 0;
		for(int i = 0; i < mCurrentlyDisplayedCategories.Count; i++)
		{
			width = Mathf.Max(width, mCurrentlyDisplayedCategories[i].GetSize().x);
			height += mCurrentlyDisplayedCategories[i].GetSize().y;
		}
		return new Vector2( width, height);
	}
	
	#region from InputHandler
	
	public override Camera GetReferenceCamera ()
	{
		return GlobalGameObjects.UICamera;
	}

	public override bool WantsToClaim ()
	{
		return true;
	}
	
	/// <summary>
	/// Gets the input value associated with this screen position
	/// </summary>
	/// <returns>
	/// 0 if the position is not associated with the c
	/// ategory selection, clearly greater 0 otherwise
	/// 
	/// </returns>
	protected override float GetInputValue (Vector3 screenPosition)
	{
		//we process input if something is hit
		return 1f;
	}
	
	/// <summary>
	/// Gets the current active category tabs
	/// </summary>
	/// <returns>
	/// The categories.
	/// </returns>
	public List<CategoryTab> GetDisplayedCategories()
	{
		return mCurrentlyDisplayedCategories;
	}
	#endregion
	
	#region handling input
	
	protected override void GamePadBegin (int index)
	{
		base.GamePadBegin (index);
		
		foreach(IInputModule module  in mInputModules)
		{
			if(module.GamePadBegin(index))
				break;
		}
	}
	protected override void GamePadUpdate (GamePad gamePad, Vector3 movement)
	{
		base.GamePadUpdate (gamePad, movement);
		
		// The press time is stored first so that a later A release can be measured against
		// Config.LongPressDuration.
		if(gamePad.GetButtonDown(GamePadButton.kButtonA))
			mTimeOfBeginningInput = Time.time;
		
		if(gamePad.GetButtonDown(GamePadButton.kButtonA))
			InputBegin(GlobalGameObjects.UICamera.WorldToScreenPoint(GetCategoryTabForCategory(mCurrentlyHighlightedCategory).transform.position) );
				
		if(gamePad.GetButtonUp(GamePadButton.kButtonA) )
		{
			ProcessInput( (Vector2) GlobalGameObjects.UICamera.WorldToScreenPoint(GetCategoryTabForCategory(mCurrentlyHighlightedCategory).transform.position) );
		
			// Only a short press moves gamepad focus into the item list; either way, control is
			// handed back to the shop's gamepad handler.
			if(Time.time - mTimeOfBeginningInput < Config.LongPressDuration)
			{
				mShopHud.GetGamePadInputHandler().SetIsItemSelection(true);
			}
			
			GiveInputsToHandler(mShopHud.GetGamePadInputHandler());
			mShopHud.GetGamePadInputHandler().ClaimControllerInput(gamePad.GetIndex());
		}
		
		foreach(IInputModule module  in mInputModules)
		{
			module.GamePadUpdate(gamePad, movement);
		}
	}
	
	protected override void GamePadEnd (int index)
	{
		bool passOnEvent = false;
		foreach(IInputModule module  in mInputModules)
		{
			// Once a module reports that it handled the end event, later modules receive true so
			// they know the event was already consumed.
			passOnEvent |= module.GamePadEnd(index, passOnEvent);
		}
	}
	
	protected override void TouchBegin (int fingerId)
	{
		mTimeOfBeginningInput = Time.time;
		
		// Touch or mouse input clears any gamepad highlight so that only one input method shows a
		// selection at a time.
		mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
		
		foreach(IInputModule module  in mInputModules)
		{
			module.TouchBegin(fingerId);
		}
		
		Touch touch;
		Helper.GetTouchByFingerId(fingerId,out touch);
		InputBegin(touch.position);		
	}
	
	protected override void TouchUpdate (int fingerId, Vector3 movement, Touch touch)
	{
		foreach(IInputModule module  in mInputModules)
		{
			module.TouchUpdate(fingerId, movement, touch);
		}
	}
	
	protected override void TouchEnded (int fingerId, Touch t)
	{
		//adding multi input should be kind of handled by the invoker I think
		IEnumerable<Touch> touchQuery = from touch in Input.touches where touch.fingerId == fingerId select touch; 
		
		// The touch may already be missing from Input.touches when it ends; in that case no tab is
		// activated, but the modules are still told.
		if(touchQuery.Any())
		{			
			Touch touch = touchQuery.ToArray()[0];
						
			ProcessInput(touch.position);
		}
		
		bool passOnEvent = false;
		foreach(IInputModule module  in mInputModules)
		{
			passOnEvent |= module.TouchEnded(fingerId, t, passOnEvent);
		}
	}
	
	protected override void MouseBegin (int mouseBtn)
	{
		mTimeOfBeginningInput = Time.time;
	
		mShopHud.GetGamePadInputHandler().RemoveAllHighlights();
		
		foreach(IInputModule module  in mInputModules)
		{
			module.MouseBegin(mouseBtn);
		}

		InputBegin(Input.mousePosition);
	}
	
	protected override void MouseUpdate (int btnId, Vector3 movement)
	{
		foreach(IInputModule module  in mInputModules)
		{
			module.MouseUpdate(btnId, movement);
		}
	}
	
	protected override void MouseEnded (int mouseBtn)
	{
		if(Input.mousePresent)
		{
			ProcessInput(Input.mousePosition);
		}
		
		bool passOnEvent = false;
		foreach(IInputModule module  in mInputModules)
		{
			passOnEvent |= module.MouseEnded(mouseBtn, passOnEvent);
		}
	}
	
	
	void Longpressed(Vector3 screenPosition)
	{
		//if we are too far into the category, we dont have a longpressedItem
		//so do nothing then
		ShopItem.ShopItemCategory cat = GetInputSelectedTab(screenPosition);
		// Only real tabs carry an ItemDescription; the back button and kNone are not keys here, so
		// nothing is shown for them.
		if(mCategoryTabs.ContainsKey(cat.GetHashCode()))
		{
			mLongPressedItem = mCategoryTabs[cat.GetHashCode()].GetComponent<ItemDescription>();
			
			if(mLongPressedItem != null)
				mLongPressedItem.OnLongPress();
		}
	}
	void LongpressGone()
	{
		if(mLongPressedItem != null)
		{
			mLongPressedItem.OnLongPressEnded();
			mLongPressedItem = null;
		}
	}
	#endregion
	
	#region IInputModuleDispatcher implementation

	public void AddInputModule (IInputModule module)
	{
		// Duplicates are ignored, so a module is never called twice for the same event.
		if(mInputModules.Contains(module))
			return;
		
		mInputModules.Add(module);
	}

	public void RemoveInputModule (IInputModule module)
	{
		mInputModules.Remove(module);
	}

	public List<IInputModule> GetModules ()
	{
		return mInputModules;
	}

	public void SortModules ()
	{
		mInputModules.Sort();
	}
	
	#endregion
	#region ILongPressFilter implementation
	public bool IsValidLongpressLocation (Vector3 screenPosition)
	{
		ShopItem.ShopItemCategory cat = GetInputSelectedTab(screenPosition) ;
		// Long presses on the back button or on empty space are rejected.
		return cat != ShopItemCategoryRelations.GetParentCategoryFor(mCurrentCategory) && cat != ShopItem.ShopItemCategory.kNone;
	}
	#endregion
}
