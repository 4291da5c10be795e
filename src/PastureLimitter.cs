/*
 * Widens a fenced pasture to the left and right in purchasable steps, each step moving one world
 * edge by pastureIncrease and raising the flock cap by flockIncrease. Fences are rows of prefab
 * instances built under one named root at both x edges, and tap signs stand at the edges while
 * further steps remain. A purchase runs from OpenPastureIncreasePopup through
 * CheckResourcesToIncreasePasture and IncreasePastureSize to IncreasePasture, which either
 * rebuilds the fences at once or starts a coroutine that scrolls the camera and hops the fence
 * pieces outward. Bought step indices are kept per environment in a saved dictionary, and
 * UpdatePastureLimits walks the applied indices to match it after loading or an environment
 * change. mIsUpdatingPasture blocks further steps while an update or animation runs.
 */
using UnityEngine;
using System.Collections;
using galrerel;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// The two [SaveGameValue] properties are the persisted state: the per-environment step indices,
/// and whether any sign existed.
/// </summary>
public class PastureLimitter : MonoBehaviour, ISavegameSerializeable 
{
	/// <summary>
	/// LimitPasture creates the fence root under this name, and RemovePastureLimits and the
	/// animation find it again with GameObject.Find, so those lookups rely on no other object in
	/// the scene having this name.
	/// </summary>
	private const string PASTURE_LIMITS_ROOT_NAME = "PastureLimitterRoot";
	
	public GameObject increasePrefab;			// prefab for the sign that allows the increase of pasture
	
	/// <summary>
	/// LimitPasture cycles through these by an index taken modulo the length, so an empty array
	/// makes that modulo throw.
	/// </summary>
	public GameObject[] prefabs;				// all supported prefabs for the spawned fences

	/// <summary>
	/// Written to maxSheep on the first Init, and the base value for
	/// GetNumberOfMaxSheepForMaxPasture.
	/// </summary>
	public int maxFlockSizeOnStart;

	[Serializable]
	public class PastureLimit {
		public float	pastureIncrease;
		public int		flockIncrease;
		public ShopItem.CurrencyPrices[] price;
	}
	
	/// <summary>
	/// Side indices run from -1 (no step bought) up to Length - 1 (fully upgraded).
	/// </summary>
	public 	PastureLimit[]	limitsLeft;		// the var is public for debugging reasons and well maybe we need this at some point later on...
	public 	PastureLimit[]	limitsRight;	// the var is public for debugging reasons and well maybe we need this at some point later on...

	public delegate void LimitsChanged();
	/// <summary>
	/// Raised right after each step in IncreasePasture, before any animation has finished, and at
	/// the end of UpdatePastureLimits.
	/// </summary>
	public LimitsChanged OnLimitsChanged;

	[SaveGameValue]
	public Dictionary<Environments, ActiveLimit> CurrentLimitsPerEnvironment{
		get{ return mCurrentLimitsPerEnvironment; }
		set{ mCurrentLimitsPerEnvironment = value; }
	}

	public class ActiveLimit
	{
		/// <summary>
		/// -1 on either side means no step of that side is bought.
		/// </summary>
		public int left = -1;
		public int right = -1;

		public ActiveLimit()
		{
			left = -1;
			right = -1;
		}
		public ActiveLimit(int _left,int _right)
		{
			left = _left;
			right = _right;
		}
	}

	private Dictionary<Environments,ActiveLimit> mCurrentLimitsPerEnvironment = new Dictionary<Environments,ActiveLimit>();



	/// <summary>
	/// Index of the step currently applied to WorldConstraints and maxSheep; this can differ from
	/// the dictionary entry until UpdatePastureLimits brings it in line.
	/// </summary>
	private int mCurrentLimitLeft  = -1;		// private var for keeping track of our current left limit
	private int mCurrentLimitRight = -1;		// private var for keeping track of our current right limit
	
	public int currentLimitLeft {
		get{ return mCurrentLimitLeft; }
	}
	public int currentLimitRight {
		get{ return mCurrentLimitRight; }
	}


	[SaveGameValue]
	public bool signsVisible {
		set {
			if (value == true) SpawnSigns();
		}
		get {
			return mIncreaseSignRight != null || mIncreaseSignLeft != null;
		}
	}

	private GameObject  mIncreaseSignLeft;		// the left sign that we're going to spawn
	private GameObject  mIncreaseSignRight;		// the right sign that we're going to spawn
	
	private bool 		mIsUpdatingPasture = false;	// when we're increasing our pasture size we need to disable input while doing it (useful when we're using an animated increase)
	private bool		mIsInitialized = false;
	/// <summary>
	/// Kept so UpdatePastureLimits can stop a running animation before it rebuilds the fences.
	/// </summary>
	private	IEnumerator mIncreasePastureAnimation = null;	// the current active animation for increasing the pastures
	
	void Start()
	{
		Init();
	}

	/// <summary>
	/// The flag makes repeat calls do nothing, so the flock cap is reset to its start value only
	/// once; fences are then rebuilt at the current world constraints.
	/// </summary>
	void Init()
	{
		if( !mIsInitialized )
		{
			mIsInitialized = true;

			GlobalGameObjects.FlockManager.maxSheep = maxFlockSizeOnStart;

			RemovePastureLimits();
			LimitPasture( GlobalGameObjects.WorldConstraints );
		}
	}

	/// <summary>
	/// Returns null when the right sign was never spawned or has been destroyed, since Unity's !=
	/// treats destroyed objects as null.
	/// </summary>
	public Vector3? GetRightSignWorldPosition()
	{
		if( mIncreaseSignRight != null )
		{
			return mIncreaseSignRight.transform.position;
		}
		return null;
	}



	/// <summary>
	/// Signs appear only once the pasture tutorial is active or finished. Each side gets one only
	/// while a step remains and no sign exists yet, so calling again adds no duplicates.
	/// </summary>
	public void SpawnSigns()
	{
		TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
		if (tutorialSystem.IsTutorialFinished<TutorialIncreasePasture>() || tutorialSystem.IsTutorialActive<TutorialIncreasePasture>())
		{
			if( (mCurrentLimitLeft < limitsLeft.Length - 1) && mIncreaseSignLeft == null )
			{
				mIncreaseSignLeft = Instantiate( increasePrefab, Vector3.zero, Quaternion.identity ) as GameObject;
				// A negative x scale mirrors the left sign; BounceOnTap gets this as its resting
				// scale before SpawnSign shrinks it to zero.
				mIncreaseSignLeft.transform.localScale = new Vector3( -1, 1, 1 );
			
				mIncreaseSignLeft.GetComponent<BounceOnTap>().SetDefaultScale(mIncreaseSignLeft.transform.localScale);
				mIncreaseSignLeft.GetComponent<PastureIncreaseHandler>().side = PastureLimitter.PastureSide.kSideLeft;
				
				// Constraint y values are the extent along world z, so the sign stands at the left
				// x edge, one unit in from the near z border, at ground height.
				Vector3 signPos = new Vector3( GlobalGameObjects.WorldConstraints.worldMin.x, 0, GlobalGameObjects.WorldConstraints.worldMin.y + 1.0f );
				signPos.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(signPos);
				mIncreaseSignLeft.transform.position = signPos;
				
				StartCoroutine(SpawnSign( mIncreaseSignLeft, new Vector3( -1, 1, 1 ) ));
			}
			
			if( (mCurrentLimitRight < limitsRight.Length - 1) && mIncreaseSignRight == null )
			{
				mIncreaseSignRight = Instantiate( increasePrefab, Vector3.zero, Quaternion.identity ) as GameObject;
				mIncreaseSignRight.transform.localScale = new Vector3( 1, 1, 1 );
				
				mIncreaseSignRight.GetComponent<BounceOnTap>().SetDefaultScale(mIncreaseSignRight.transform.localScale);
				mIncreaseSignRight.GetComponent<PastureIncreaseHandler>().side = PastureLimitter.PastureSide.kSideRight;

				Vector3 signPos = new Vector3( GlobalGameObjects.WorldConstraints.worldMax.x, 0, GlobalGameObjects.WorldConstraints.worldMin.y + 1.0f );
				signPos.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(signPos);
				mIncreaseSignRight.transform.position = signPos;

				StartCoroutine(SpawnSign( mIncreaseSignRight, new Vector3(1, 1, 1)));
			}
		}
	}

	/// <summary>
	/// Grows a sign from zero to targetScale over 0.3 s; at 60 fps progress rises by about 0.056
	/// per frame, so it takes roughly 18 frames, and the final assignment snaps to the exact scale
	/// once progress passes 1.
	/// </summary>
	private IEnumerator SpawnSign(GameObject sign, Vector3 targetScale) {
		Vector3 startScale = Vector3.zero;
		float progress = 0f;
		const float TOTAL_TIME = 0.3f;
		
		while(progress <= 1f) {
			progress += Time.deltaTime / TOTAL_TIME;
			
			sign.transform.localScale = Vector3.Lerp(startScale, targetScale, progress);
			
			yield return null;
		}
		
		sign.transform.localScale = targetScale;
	}
	
	/// <summary>
	/// Applies one step on a side: bump the index, raise maxSheep, store the index for the current
	/// environment, then move the shared WorldConstraints edge. Nothing is applied when the side is
	/// fully upgraded or an update is in progress, but the unlock check at the end still runs.
	/// </summary>
	public void IncreasePasture( PastureLimitter.PastureSide side, bool animated = true )
	{
		Environments envType = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
		if( (int)side == (int)PastureLimitter.PastureSide.kSideLeft ) {
			if( mCurrentLimitLeft < limitsLeft.Length - 1 && mIsUpdatingPasture == false ) {
				mCurrentLimitLeft ++;
				
				// Negated because the left edge grows toward smaller x; for example
				// pastureIncrease 5 moves worldMin.x from -10 to -15.
				float offset =  - limitsLeft[mCurrentLimitLeft].pastureIncrease;
				GlobalGameObjects.FlockManager.maxSheep += limitsLeft[mCurrentLimitLeft].flockIncrease;
				
				mCurrentLimitsPerEnvironment[envType].left= mCurrentLimitLeft;


				WorldConstraints cons = GlobalGameObjects.WorldConstraints;
				cons.worldMin.x += offset;

				if(OnLimitsChanged != null){OnLimitsChanged();}

				// The animated path leaves the existing fences in place for the coroutine to move,
				// while the other path destroys them and builds new ones at the new edges.
				if( animated == true ) {
					mIsUpdatingPasture			= true;
					mIncreasePastureAnimation 	= IncreasePastureAnimated( PastureLimitter.PastureSide.kSideLeft, offset );
					StartCoroutine (mIncreasePastureAnimation);
				} else {
					RemovePastureLimits();
					LimitPasture( cons );
				}
			}	
		} else {
			if( mCurrentLimitRight < limitsRight.Length - 1 && mIsUpdatingPasture == false ) {
				mCurrentLimitRight ++;

				float offset = limitsRight[mCurrentLimitRight].pastureIncrease;
				GlobalGameObjects.FlockManager.maxSheep += limitsRight[mCurrentLimitRight].flockIncrease;
				mCurrentLimitsPerEnvironment[envType].right= mCurrentLimitRight;

				WorldConstraints cons = GlobalGameObjects.WorldConstraints;
				cons.worldMax.x += offset;

				if(OnLimitsChanged != null){OnLimitsChanged();}

				if( animated == true ) {
					mIsUpdatingPasture			= true;
					mIncreasePastureAnimation 	= IncreasePastureAnimated( PastureLimitter.PastureSide.kSideRight, offset );
					StartCoroutine (mIncreasePastureAnimation);
				} else {
					RemovePastureLimits();
					LimitPasture( cons );
				} 
				}
		}

		// Shows one message with an icon for each item that CheckUnlocks reports, such as items
		// newly allowed by the larger flock cap.
		List<IIconSupplier> unlockedItems = new List<IIconSupplier>();
		unlockedItems.AddRange(GlobalGameObjects.ShopItemHolder.CheckUnlocks());
		if (unlockedItems.Count > 0)
		{
			List<GameObject> icons = new List<GameObject>();
			for (int i = 0; i < unlockedItems.Count; ++i)
			{
				icons.Add(unlockedItems[i].SupplyIcon());
			}
			MessageSystem.ShowMessage<ItemUnlockMessage>(icons);
		}
	}
	
	/// <summary>
	/// Sums every step of both sides on top of the start size, regardless of what is bought; start
	/// 10 with left increases {2, 3} and right {4} gives 19.
	/// </summary>
	public int GetNumberOfMaxSheepForMaxPasture() {
		int maxSheep = maxFlockSizeOnStart;
		
		for( int i = 0; i < limitsRight.Length; i++ ) {
			maxSheep += limitsRight[i].flockIncrease;
		}
		for( int i = 0; i < limitsLeft.Length; i++ ) {
			maxSheep += limitsLeft[i].flockIncrease;
		}
		return maxSheep;
	}
	
	/// <summary>
	/// True while either side still has a step left.
	/// </summary>
	public bool CanIncreasePasture() {
		return (mCurrentLimitLeft < limitsLeft.Length - 1) || (mCurrentLimitRight < limitsRight.Length - 1);
	}
	
	public int GetCurrentLimitLeft() {
		return mCurrentLimitLeft;
	}
	
	public int GetCurrentLimitRight() {
		return mCurrentLimitRight;
	}
	
	/// <summary>
	/// Returns 0 when the given side has no next step.
	/// </summary>
	public int GetFlockIncreaseOfNextUpgrade(PastureLimitter.PastureSide side) {
		if( (int)side == (int)PastureLimitter.PastureSide.kSideLeft && limitsLeft.Length > mCurrentLimitLeft + 1 ) {
			return limitsLeft[mCurrentLimitLeft + 1].flockIncrease;	
		} else if( side == PastureLimitter.PastureSide.kSideRight && limitsRight.Length > mCurrentLimitRight + 1 ) {
			return limitsRight[mCurrentLimitRight + 1].flockIncrease;
		}
		return 0;
	}
	
	/// <summary>
	/// Waits until no popup is open, then picks the fence pieces on the given side by the sign of
	/// their x position, so a piece at exactly x = 0 is never moved.
	/// </summary>
	private IEnumerator IncreasePastureAnimated( PastureLimitter.PastureSide side, float offset ) {
		mIsUpdatingPasture = true;
		
		while (GlobalGameObjects.PopupManager.IsPopupOpen())
		{
			yield return null;
		}

		Queue<GameObject> objectsToBeMoved = new Queue<GameObject>();
		
		// Needs the root built by LimitPasture; without it the loop below would dereference null.
		GameObject limitterRoot = GameObject.Find( PASTURE_LIMITS_ROOT_NAME );
		for(int childIndex = 0; childIndex < limitterRoot.transform.childCount; childIndex++ ) {
			Transform child = limitterRoot.transform.GetChild( childIndex );
			
			if( ( child.position.x < 0 && (int)side == (int)PastureLimitter.PastureSide.kSideLeft ) || 
				( child.position.x > 0 && side == PastureLimitter.PastureSide.kSideRight ) ) {
				objectsToBeMoved.Enqueue(child.gameObject);
			}
		}
		
		DarkTonic.MasterAudio.MasterAudio.PlaySound("IncreasePasture");
		
		CameraController cam = GlobalGameObjects.CameraController;
		List<AnimatedLimitterObject> movingObjects = new List<AnimatedLimitterObject>();
		
		Vector3 scrollTarget;
		Vector3 objectPosition;
		Vector3 targetPosition;
		
		if( (int)side == (int)PastureLimitter.PastureSide.kSideLeft ) {
			scrollTarget 		= new Vector3( GlobalGameObjects.WorldConstraints.worldMin.x + offset, 0, 0 );
			
			objectPosition 		= Camera.main.WorldToScreenPoint( scrollTarget );
			targetPosition 		= objectPosition;
			// Puts the scroll target at 20% of the screen width for the left side and 80% for the
			// right, so the moving edge stays in view.
			targetPosition.x 	= Screen.width * 0.2f;
			
			if( mIncreaseSignLeft != null ) {
				// If this step was the last one, the sign is destroyed halfway through its
				// animation instead of being moved.
				bool lastIncrease = mCurrentLimitLeft == limitsLeft.Length - 1;
				movingObjects.Add(new AnimatedLimitterObject( mIncreaseSignLeft, offset, lastIncrease ));
			}
		} else {
			scrollTarget 		= new Vector3( GlobalGameObjects.WorldConstraints.worldMax.x + offset, 0, 0 );
			
			objectPosition 		= Camera.main.WorldToScreenPoint( scrollTarget );
			targetPosition 		= objectPosition;
			targetPosition.x 	= Screen.width * 0.8f;
			
			if( mIncreaseSignRight != null ) {
				bool lastIncrease = mCurrentLimitRight == limitsRight.Length - 1;
				movingObjects.Add(new AnimatedLimitterObject( mIncreaseSignRight, offset, lastIncrease ));
			}
		}
			
		cam.ScrollToPoint( scrollTarget, targetPosition, 1.0f );
		
		yield return null;
		
		// The sign, if any, starts at once; fence pieces join one every 0.2 s, so with 12 pieces
		// the last starts about 2.4 s later.
		const float INTERVAL_TIME = 0.2f;
		float timer = INTERVAL_TIME;
		
		while( movingObjects.Count > 0 || objectsToBeMoved.Count > 0 ) {
			if( objectsToBeMoved.Count > 0 ) {
				timer -= Time.deltaTime;
				if( timer <= 0 ) {
					timer = INTERVAL_TIME;
					movingObjects.Add(new AnimatedLimitterObject( objectsToBeMoved.Dequeue(), offset ));
				}
			}
			
			for(int j = movingObjects.Count - 1; j >= 0; j-- ) {
				// Index 0 is the oldest object still animating; while others remain its timer is
				// capped at 1.5, where its scale is zero, so it waits hidden at its new spot until
				// it is the only one left.
				bool dontFadeIn = j == 0 && movingObjects.Count > 1;
				// Walking the list backwards lets RemoveAt drop finished objects without skipping
				// the next entry.
				if( !movingObjects[j].UpdateAnimation( dontFadeIn ) ) {
					movingObjects.RemoveAt( j );
				}
			}
			yield return null;
		}
		
		// Clearing the flag lets IncreasePasture accept the next step.
		mIsUpdatingPasture = false;
		mIncreasePastureAnimation = null;
	}
	
	/// <summary>
	/// Returns null when the side is fully upgraded; otherwise the prices of the next step, index +
	/// 1.
	/// </summary>
	public ShopItem.CurrencyPrices[] GetPriceForUpgrade(PastureLimitter.PastureSide side) {
		if( side == PastureLimitter.PastureSide.kSideLeft ) {
			if( mCurrentLimitLeft == limitsLeft.Length - 1 ) {
				return null;
			} else {
				return limitsLeft[mCurrentLimitLeft + 1].price;
			}
		} else {
			if( mCurrentLimitRight == limitsRight.Length - 1 ) {
				return null;
			} else {
				return limitsRight[mCurrentLimitRight + 1].price;
			}
		}
	}

	/// <summary>
	/// Builds a new root without removing an old one, so callers call RemovePastureLimits first.
	/// One piece goes every 1.66 units along z, and the loop runs to objectCount inclusive: width
	/// 20 gives floor(12.05) = 12, so 13 pieces per side from minY to minY + 19.92.
	/// </summary>
	public void LimitPasture (WorldConstraints worldConstraints) {
		float width = worldConstraints.worldMax.y - worldConstraints.worldMin.y;
		GameObject limitterRoot	= new GameObject();
		limitterRoot.name = PASTURE_LIMITS_ROOT_NAME;
		limitterRoot.transform.position = Vector3.zero;

		WorldGenerator worldGenerator = GlobalGameObjects.WorldGenerator;

		const float SPACE_TO_FILL = 1.66f;

		int objectCount = Mathf.FloorToInt( width / SPACE_TO_FILL );
		
		int prefabIndex = 0;
		int prefabCounter = 0;

		for(int i = 0; i < 2; i++) {
			// 0 = one side of the fence (left); 1 = other side of the fence (right)
			float sidePos;
			
			if( i % 2 == 0 ) {
				sidePos = worldConstraints.worldMin.x;
			} else {
				sidePos = worldConstraints.worldMax.x;
			}
			
 			for(int j = 0; j <= objectCount; j++ ) {
				float pos = j * SPACE_TO_FILL + worldConstraints.worldMin.y;

				// The counter alternates 1, 0, 1, 0, so the index advances by 2, 1, 2, 1 and
				// carries on across both sides; with 4 prefabs the sequence is 2, 3, 1, 2, 0, 1,
				// and so on.
				prefabIndex ++;
				prefabCounter ++;
				prefabCounter = prefabCounter % 2;
				
				prefabIndex += prefabCounter;
				
				prefabIndex = prefabIndex % prefabs.Length;
				
				GameObject newLimiterObject = Instantiate( prefabs[prefabIndex] ) as GameObject;
				// DestroyImmediate removes these interaction components at once rather than at the
				// end of the frame; the InputHandler stays and gets priority 100.
				DestroyImmediate(newLimiterObject.GetComponent<LongPressable>());
				DestroyImmediate(newLimiterObject.GetComponent<MoveCamera>());
				DestroyImmediate(newLimiterObject.GetComponent<Dragable>());
				newLimiterObject.transform.name = "PastureLimitter";
				newLimiterObject.layer = LayerMask.GetMask( "Default" );
				// Jitters each piece up to 0.25 units along x so the fence line is not perfectly
				// straight.
				float posX = sidePos + UnityEngine.Random.Range( -0.25f, 0.25f );
				newLimiterObject.transform.position = new Vector3( posX, worldGenerator.GetGroundHeight(posX, pos), pos );
		        newLimiterObject.transform.parent = limitterRoot.transform;

				newLimiterObject.GetComponent<InputHandler>().SetPriority( 100 );
			}
		}
		
		// Existing signs move to the new edges, or are destroyed once their side has no step left.
		if( mIncreaseSignLeft != null ) {
			if( mCurrentLimitLeft < limitsLeft.Length - 1 ) {
				Vector3 signPos = new Vector3( worldConstraints.worldMin.x, 0, worldConstraints.worldMin.y + 1.0f );
				signPos.y = worldGenerator.GetGroundHeight(signPos);
				mIncreaseSignLeft.transform.position = signPos;
			} else {
				Destroy( mIncreaseSignLeft );
			}
		}
		
		if( mIncreaseSignRight != null ) {
			if( mCurrentLimitRight < limitsRight.Length - 1 ) {
				Vector3 signPos = new Vector3( worldConstraints.worldMax.x, 0, worldConstraints.worldMin.y + 1.0f );
				signPos.y = worldGenerator.GetGroundHeight(signPos);
				mIncreaseSignRight.transform.position = signPos;
			} else {
				Destroy( mIncreaseSignRight );
			}
		}
	}
	
	/// <summary>
	/// Only active children are destroyed one by one; destroying the root then takes any inactive
	/// children with it. DestroyImmediate keeps the old root from being found again by a Find or
	/// rebuild in the same frame.
	/// </summary>
	public void RemovePastureLimits() {
		GameObject limitterRoot = GameObject.Find( PASTURE_LIMITS_ROOT_NAME );
		if( limitterRoot != null ) {
			Transform transform = limitterRoot.transform;
			for( int i = transform.childCount - 1; i >= 0; i-- ) {
				if( transform.GetChild(i).gameObject.activeSelf ) {
					DestroyImmediate( transform.GetChild(i).gameObject );
				}
			}
			
			DestroyImmediate( limitterRoot);
		}
	}

	public bool PastureGetsUpdated() {
		return mIsUpdatingPasture;
	}
	
	/// <summary>
	/// With a follow transform it opens the too-small popup that tracks that transform and does not
	/// pause; otherwise it opens the plain increase popup. Either one returns early if a popup of
	/// the same parameter type is already open, and both confirm through
	/// CheckResourcesToIncreasePasture.
	/// </summary>
	public void OpenPastureIncreasePopup( PastureLimitter.PastureSide side, Transform follow = null ) {
		ShopItem.CurrencyPrices[] prices = GetPriceForUpgrade( side );
		string title = galrerel.Language.Get("T_POPUP_INCREASE_PASTURE");
		
		int flockIncrease = GetFlockIncreaseOfNextUpgrade( side );
		
		if (follow != null)
		{
			// prevent same popup being spawned more than once
			if(PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupPastureTooSmallParameters)
			{
				return;
			}
			PopupQueue.PopupPastureTooSmallParameters popupParameters = new PopupQueue.PopupPastureTooSmallParameters();
			popupParameters.Title = title;
			popupParameters.FlockSizeIncrease = flockIncrease;
			popupParameters.Prices = prices;
			popupParameters.ShouldPause = false;
			popupParameters.CallbackConfirm = () => {
				CheckResourcesToIncreasePasture(side);
			};
			popupParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
			popupParameters.FlockSizeVisibility = PopupQueue.Visibility.kShow;
			popupParameters.FollowedTransform = follow;
			popupParameters.AddBackgroundPlane = true;
			PopupQueue.CreatePopup<PopupPastureTooSmall>(popupParameters);
		}
		else
		{
			// prevent same popup being spawned more than once
			if(PopupQueue.currentlyOpenPopupParameters is PopupQueue.PopupIncreasePastureParameters)
			{
				return;
			}
			PopupQueue.PopupIncreasePastureParameters popupParameters = new PopupQueue.PopupIncreasePastureParameters();
			popupParameters.Title = title;
			popupParameters.FlockSizeIncrease = flockIncrease;
			popupParameters.Prices = prices;
			popupParameters.CallbackConfirm = () => {
				CheckResourcesToIncreasePasture(side);
			};
			popupParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kOpen;
			popupParameters.FlockSizeVisibility = PopupQueue.Visibility.kShow;
			popupParameters.AddBackgroundPlane = true;
			PopupQueue.CreatePopup<PopupIncreasePasture>(popupParameters);
		}
	}

	/// <summary>
	/// Every price must be covered for a direct purchase; if any falls short, the gem popup is
	/// offered for the missing part, and its confirm goes straight to IncreasePastureSize.
	/// </summary>
	private void CheckResourcesToIncreasePasture( PastureLimitter.PastureSide side ) {
		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
		bool hasEnoughResources = true;

		// Requires a step to remain on this side, since GetPriceForUpgrade returns null otherwise.
		List<ShopItem.CurrencyPrices> prices = GetPriceForUpgrade( side ).ToList();
		foreach( ShopItem.CurrencyPrices price in prices ) {
			hasEnoughResources = hasEnoughResources && resourceManager.HasResource(price.resource, price.amount);
		}
		if( hasEnoughResources ) {
			IncreasePastureSize( side );
		} else {

			int gemCostForMissingResources = ResourceManager.GetGemCostForMissingResources(prices);
			ShopItem.CurrencyPrices[] missingResources = ResourceManager.GetMissingResources(prices);
			
			
			ResourceManager.CreatePayWithGemsPopup(() => { IncreasePastureSize( side ); }, null, gemCostForMissingResources, missingResources);
		}
	}

	/// <summary>
	/// Spends each price capped at the amount held, so a price of 50 with only 30 held spends 30
	/// and logs 30, while totalCost still adds the full 50.
	/// </summary>
	private void IncreasePastureSize( PastureLimitter.PastureSide side ) {
		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;

		int totalCost = 0;
		foreach( ShopItem.CurrencyPrices price in GetPriceForUpgrade( side ) ) {
			int resourceAmount = Mathf.Min(price.amount, resourceManager.ResourceAmounts[price.resource]);
			resourceManager.UseResource( price.resource, resourceAmount );
			if (resourceAmount > 0)
			{
				GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + price.resource.ToString().ToUpper(), "increase pasture", resourceAmount);
			}
			totalCost += price.amount;
		}

		// Reports challenge progress and finishes the pasture tutorial before applying the step.
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeIncreasePasture>(1, true, ItemEnum.PlaceHolder, transform.position + Vector3.up);
		TutorialSystem.GetInstance().FinishTutorial<TutorialIncreasePasture>(0, false, transform.position + Vector3.up);

		// Applied before logging, so the event name carries the new step index.
		IncreasePasture( side );
		GoogleAnalyticsHandler.LogEvent("INCREASE_PASTURE", "INCREASE_PASTURE_" + (side == PastureLimitter.PastureSide.kSideLeft ? mCurrentLimitLeft : mCurrentLimitRight), totalCost);

	}
	
	/// <summary>
	/// Draws editor boxes for the right side only: one per remaining step, each shifted by the
	/// running sum of increases, so with worldMax.x 10 and remaining increases 5 and 3 the boxes
	/// sit at x 15 and 18. Their x size is zero, so each is a flat plane spanning the z extent and
	/// world height.
	/// </summary>
	void OnDrawGizmosSelected () {
		WorldConstraints worldConstraints = FindObjectOfType<WorldConstraints>();
		if(worldConstraints != null){
			Vector3 size = new Vector3(0,worldConstraints.worldHeight,worldConstraints.worldMax.y-worldConstraints.worldMin.y);
			Vector3 cent = new Vector3(0,worldConstraints.worldHeight*0.5f,(worldConstraints.worldMax.y+worldConstraints.worldMin.y)*0.5f);
			float accu = 0;
			for(int i = mCurrentLimitRight+1;i<limitsRight.Length;i++){
				accu += limitsRight[i].pastureIncrease;
				Gizmos.color = new Color(1,0,0,1);
				Gizmos.DrawWireCube(cent+new Vector3(worldConstraints.worldMax.x+accu,0,0),size);
				Gizmos.color = new Color(1,0,0,0.15f);
				Gizmos.DrawCube(cent+new Vector3(worldConstraints.worldMax.x+accu,0,0),size);
			}
		}
		Gizmos.color = Color.white;
	}

	public void OnLoad()
	{
		//We want to make sure that all environments are in the default values of -1 and 0
		Environments[] envs= (Environments[])Enum.GetValues(typeof(Environments));
		for(int i = 0; i < envs.Length;i++)
		{
			// Missing environments get default limits. kFarm starts at (-1, -1). All other
			// environments start at (-1, 0), so the first right entry counts as already applied
			// when limits are restored.
			if(envs[i]!=Environments.kUndefined&&!mCurrentLimitsPerEnvironment.ContainsKey(envs[i]))
			{
				if(envs[i]==Environments.kFarm)
				{
					mCurrentLimitsPerEnvironment.Add(envs[i],new ActiveLimit());
				}else{
					mCurrentLimitsPerEnvironment.Add(envs[i],new ActiveLimit(-1,0));
				}
			}
		}

		// When a save manager exists, the limits are applied after loading finishes; otherwise
		// they are applied at once. They are applied again after every environment change.
		if(GlobalGameObjects.SaveGameManager != null) {
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += UpdatePastureLimits;
		} else {
			UpdatePastureLimits();
		}
		GlobalGameObjects.EnvironmentsManager.OnEnvironmentChanged += UpdatePastureLimits;
	}
	/// <summary>
	/// Stops any running step animation, then adds or removes one step at a time until the applied
	/// indices match the stored ones. For example, applied left 2 and stored 0 removes steps 2 and
	/// then 1, taking back their flock increases and moving worldMin.x back toward the centre.
	/// </summary>
	private void UpdatePastureLimits()
	{
		mIsUpdatingPasture = true;		
		if (mIncreasePastureAnimation != null)
		{
			StopCoroutine (mIncreasePastureAnimation);
			mIncreasePastureAnimation = null;
		}

		//Apply Changes so we're at the right amount
		WorldConstraints cons = GlobalGameObjects.WorldConstraints;
		Environments envType = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
		int left = mCurrentLimitsPerEnvironment[envType].left;
		int right = mCurrentLimitsPerEnvironment[envType].right;
		// Going up increments before applying the new entry; going down undoes the current entry
		// before decrementing, so each entry is added or removed exactly once.
		while(mCurrentLimitLeft != left)
		{
			if(mCurrentLimitLeft < left)
			{
				mCurrentLimitLeft++;
				GlobalGameObjects.FlockManager.maxSheep += limitsLeft[mCurrentLimitLeft].flockIncrease;
				cons.worldMin.x -= limitsLeft[mCurrentLimitLeft].pastureIncrease;
			}else{
				GlobalGameObjects.FlockManager.maxSheep -= limitsLeft[mCurrentLimitLeft].flockIncrease;
				cons.worldMin.x += limitsLeft[mCurrentLimitLeft].pastureIncrease;
				mCurrentLimitLeft--;
			}
		}
		while(mCurrentLimitRight != right)
		{
			if(mCurrentLimitRight < right)
			{
				mCurrentLimitRight++;
				GlobalGameObjects.FlockManager.maxSheep += limitsRight[mCurrentLimitRight].flockIncrease;
				cons.worldMax.x += limitsRight[mCurrentLimitRight].pastureIncrease;
			}else{
				GlobalGameObjects.FlockManager.maxSheep -= limitsRight[mCurrentLimitRight].flockIncrease;
				cons.worldMax.x -= limitsRight[mCurrentLimitRight].pastureIncrease;
				mCurrentLimitRight--;
			}
		}

		//Remove Existing Signs and enforce limits
		SpawnSigns();
		RemovePastureLimits();
		LimitPasture(GlobalGameObjects.WorldConstraints);

		if(OnLimitsChanged != null){OnLimitsChanged();}

		mIsUpdatingPasture = false;
	}
	/// <summary>
	/// Hop animation driven by a timer from 0 to 3. Below 1 and above 2 the timer moves fast (0.33
	/// s per unit) with a small bounce of up to 0.2; between 1 and 2 it moves slowly (0.75 s per
	/// unit) with scale 1 + sin(πt), which shrinks to zero at 1.5 and regrows by 2.
	/// </summary>
	private class AnimatedLimitterObject {
		private GameObject mGameObject;
		private ShadowMeshGenerator mShadow;
		private float mOffset;
		private float mTimer;
		private bool mSetPosition;
		private bool mDestroy;
		
		private Vector3 mDefaultScale = Vector3.one;
		private Vector2 mDefaultShadowScale = Vector3.one;
		
		/// <summary>
		/// With _destroy set, the object is destroyed at the halfway point instead of being moved.
		/// </summary>
		public AnimatedLimitterObject( GameObject _gameObject, float _offset, bool _destroy = false ) {
			mGameObject = _gameObject;
			mOffset = _offset;
			mDefaultScale = mGameObject.transform.localScale;
			mDestroy = _destroy;

			mShadow = mGameObject.GetComponent<ShadowMeshGenerator>();
			if( mShadow != null ) {
				mDefaultShadowScale = mShadow.shadowSize;
			}
		}
		
		public bool UpdateAnimation( bool dontFadeIn = false) {
			float scale = 0.0f;
			
			// first empty part of the curve
			if( mTimer < 1.0f || mTimer > 2.0f ) {
				const float TRAVEL_TIME = 0.33f;
				mTimer += Time.deltaTime / TRAVEL_TIME;

				scale = 1.0f + Mathf.Sin( Mathf.PI * mTimer ) * 0.2f;
			} else {
				const float TRAVEL_TIME = 0.75f;
				mTimer += Time.deltaTime / TRAVEL_TIME;

				scale = 1.0f + Mathf.Sin( Mathf.PI * mTimer );
			}
			if( dontFadeIn ) {
				mTimer = Mathf.Min( mTimer, 1.5f);
			}
			
			mGameObject.transform.localScale = mDefaultScale * scale;
			
			if( mShadow != null ) {
				mShadow.shadowSize = mDefaultShadowScale * scale;
				// The shadow is marked static only once the timer reaches 2 and the object has
				// settled in its new place.
				mShadow.isStatic = mTimer >= 2.0f;
				mShadow.SetDirty();
			}
			
			// At 1.5 the scale is zero, so the object is moved by the offset along x, out of
			// sight, and dropped to ground height; mSetPosition makes this happen only once.
			if( mTimer >= 1.5f && !mSetPosition ) {
				if( mDestroy ) {
					Destroy(mGameObject);
					return false;
				}
				
				mSetPosition = true;
				Vector3 offset = new Vector3(mOffset,0,0);
				Vector3 position = mGameObject.transform.position + offset;
				position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
				mGameObject.transform.position = position;
			}
			
			// Once the timer passes 3, the scale is reset to its default, because the last frame's
			// sine value need not give exactly 1.
			if( mTimer <= 3.0f ) {
				return true;
			}

			mGameObject.transform.localScale = mDefaultScale;
			return false; // everything is finished -> remove from update loop
		}
	}

	/// <summary>
	/// Callers compare this both directly and through int casts; IncreasePasture and
	/// GetPriceForUpgrade treat any value other than kSideLeft as the right side.
	/// </summary>
	public enum PastureSide{
		kSideLeft,
		kSideRight
	}
	
}
