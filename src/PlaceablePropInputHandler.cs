/*
 * While a prop is being dragged into place, either bought in the shop or moved in the pasture
 * editor, this component is attached to it and drives the placement, then removes itself.
 * CreateObject adds it and calls Init, which claims exclusive input, pauses every non-permitted
 * behaviour on the prop, and builds the accept, cancel and optional centre buttons, the ground
 * range marker, the blocked-state icon and a wobbling overlay. Mouse, touch and gamepad moves, and
 * LateUpdate whenever no input is claimed, all feed InputUpdate. InputUpdate moves the prop to
 * GetTargetPosition, tests overlaps and sets mCanBeUsed, which accept checks. The cancel and
 * dust-bin paths end in FinishDrag, which restores the prop's normal input handler and destroys
 * this component, so OnDestroy then removes the buttons and icon.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Type = System.Type;

/**
 *	Input handler for prop objects spawned in the shop and during the pasture editor
 **/
[RegisterButtonCombination("T_CONTROLS_CANCEL", new int[] { 2 })]
[RegisterButtonCombination("T_GAMEPAD_HINT_DELETE", "HasDustBinButton", new int[] { 32 })]
[RegisterButtonCombination("T_CONTROLS_CONFIRM", new int[] { 1 })]
[RegisterButtonCombination("T_GAMEPAD_HINT_RANDOMIZE_PROP", "HasRandomizeButton", new int[] { 32 })]
public class PlaceablePropInputHandler  : PlaceableObjectInputHandler, IBackButtonReceiver
{
	// The accept callback receives this handler as its sender; the cancel and dust-bin callbacks
	// take no arguments.
	public delegate void AcceptButtonClicked(InputHandler sender);
	public delegate void CancelButtonClicked();
	public delegate void DustBinButtonClicked();

	// Only behaviours whose exact runtime type is in this list keep running during the drag,
	// because EnableComponents compares with GetType(); a subclass of a listed type is still
	// disabled.
	public static readonly List<Type> PERMITED_TYPES = new List<Type>()
	{
		typeof(PlaceableObjectData),
		typeof(ColorizableObject),
		typeof(ColorizableMesh),
		typeof(LightZone),
		typeof(LightMeshGenerator),
		typeof(ShadowMeshGenerator),
		typeof(PlaceablePropInputHandler),
		typeof(ModularInputHandler),
		typeof(AbsorbShadow),
		typeof(SaveGameObjectPool),
		typeof(WellController),
		typeof(MoveToGround)
	};

	// Init adds to these with +=, so several subscribers can be chained, and each one runs when
	// the matching button completes.
	public AcceptButtonClicked	OnAcceptButtonClicked;
	public CancelButtonClicked	OnCancelButtonClicked;
	public DustBinButtonClicked	OnDustBinButtonClicked;

	private PlaceableObjectData mObjectData;

	private ShadowMeshGenerator[]	mShadows;
	private GameObject				mRangeObject;
	private GameObject				mBtnAccept;
	private GameObject				mBtnCancel;
	private GameObject				mBtnCenter;
	private Camera mUiCamera;
	// Consumables under the footprint that have been shaded to 0.5; they must be shaded back to 1
	// when they leave the footprint or when the drag ends.
	private List<Consumable> mConsumablesInRange = new List<Consumable>();
	private float mButtonWidth;
	// Instance IDs of the prop's own colliders, which the overlap test skips so the prop never
	// blocks itself.
	private List<int> mOmittedColliderIds = new List<int>();
	private Vector3 mLastScreenPosition = Vector3.zero;
	// Screen-space distance between the pointer and the prop's projected pivot at the moment of
	// grabbing, subtracted on every update so the prop keeps its grab point.
	private Vector3 mInputOffset = Vector3.zero;
	private Vector3 mInputStart = Vector3.zero;
	private bool mScrollCamera;
	private bool mClampInPastureBounds = true;
	private bool mCheckCollisions = true;
	// Starts false, so the first press after creation leaves mInputOffset at zero and the prop
	// jumps under the pointer; every press after that, or after SaveOffset, keeps the grab offset.
	private bool mGetOffset;
	// False when the data asks to activate on release; then InputEnd places the prop directly and
	// no buttons are built.
	private bool mHasButtons;
	private bool mClampHeight;
	// Last movement reported by mouse, touch or gamepad; GetTargetPosition reads its x part to
	// decide whether to hold the prop's x.
	private Vector3 mDelta = Vector3.zero;
	// Children hidden while the blocked icon is shown, so they can be shown again afterwards.
	private List<GameObject> mDisabledChildren = new List<GameObject>();
	private Vector3 mDefaultButtonSize = Vector3.zero;
	private GameObject mIcon;
	// Position restored by cancel and dust bin; captured by SaveStartPosition after CreateObject
	// has set the first placement.
	private Vector3 mStartPosition = Vector3.zero;
	// Set once this instance has been handed back to the ObjectPool, so a later cancel does not
	// move the pooled object back to its start.
	private bool mIsPooled;
	private ConsumablesSpawnManager mConsumableSpawnManager;
	private RandomizableObject mRandomizableObject;
	// Previous frame's analog right-trigger state, used to fire the centre button only on the
	// frame the trigger crosses the press threshold.
	private bool mRightTriggerWasPressed;
	// Scratch list rebuilt on every InputUpdate with the consumables that overlap this frame;
	// entries of mConsumablesInRange missing from it are un-shaded.
	private List<Consumable>	mHandledConsumables			= new List<Consumable>();
	private float				mButtonPositionY;
	private GameObject			mOverlay;
	// Exactly the behaviours that EnableComponents(false) switched off, so EnableComponents(true)
	// turns back on only those and leaves ones that were already off.
	private List<MonoBehaviour>	mComponents					= new List<MonoBehaviour>();

	public float factorA = 0.6f;
	public float factorB = 1f;
	
	// Takes an instance of the given type and variation from the ObjectPool and passes it to the
	// GameObject overload.
	public static PlaceablePropInputHandler	CreateObject ( ObjectPool.ObjectType objectType, int variation, AcceptButtonClicked confirmCallback, CancelButtonClicked cancelCallback, DustBinButtonClicked dustBinCallback, ShopItem item, bool addDustBinButton, Vector3? screenPosition = null )
	{
		GameObject go = ObjectPool.GetInstance().GetObject(objectType, variation, false, false);
		return CreateObject(go, confirmCallback, cancelCallback, dustBinCallback, item, addDustBinButton, screenPosition);
	}
	
	// currentlyPlaced is assigned before the checks, so it holds go even when this returns null
	// for a null object or a consumable shop item.
	public static PlaceablePropInputHandler	CreateObject ( GameObject go, AcceptButtonClicked confirmCallback, CancelButtonClicked cancelCallback, DustBinButtonClicked dustBinCallback, ShopItem item, bool addDustBinButton, Vector3? screenPosition = null )
	{
		GlobalGameObjects.PlaceableObjectManager.currentlyPlaced = go;
		if ( go == null )
		{
			return null;
		}
		if ( item != null && item.itemType == ShopItem.ShopItemType.kTypeConsumableItem ) 
		{
			return null;
		}

		GameObject	child = go;
		
		PlaceablePropInputHandler inputHandler = child.AddComponent<PlaceablePropInputHandler>();
		
		PlaceableObjectData data = child.GetComponent<PlaceableObjectData>();
		
		// Init runs before the optional screen position is applied because it sets
		// mClampInPastureBounds and mClampHeight, which GetTargetPosition reads; a given screen
		// position overrides the front or centre placement Init chose.
		inputHandler.Init(confirmCallback, cancelCallback, dustBinCallback, data, item, addDustBinButton);
		
		if ( screenPosition.HasValue )
		{
			child.transform.position = inputHandler.GetTargetPosition(screenPosition.Value);
		}
		
		// Recorded only after the final placement, so cancel and dust bin return to where the drag
		// began and not to the pool's position.
		inputHandler.SaveStartPosition();
		
		return inputHandler;
	}

	public void SaveStartPosition ()
	{
		mStartPosition = transform.position;
	}

	// Shadow meshes are repositioned after the jump because they are refreshed only when
	// UpdatePosition is called.
	private void SetToStartPosition ()
	{
		transform.position = mStartPosition;
		if ( mShadows != null && mShadows.Length > 0 )
		{
			for( int i = 0; i < mShadows.Length; i++ )
			{
				mShadows[i].UpdatePosition();
			}
		}
	}
	
	// Disabling gathers active-child MonoBehaviours that are enabled, not of a permitted type and
	// not on the UI layer; enabling re-enables exactly that list and skips entries destroyed in
	// the meantime. A second disable clears the list before refilling it.
	private void EnableComponents ( bool enable )
	{
		if ( !enable )
		{
			int uiLayer = LayerMask.NameToLayer("UI");
			mComponents.Clear();
			Component[] components = GetComponentsInChildren<MonoBehaviour>();
			foreach ( MonoBehaviour component in components )
			{
				if ( !PERMITED_TYPES.Contains(component.GetType()) && component.gameObject.layer != uiLayer && component.enabled )
				{
					component.enabled = false;
					mComponents.Add(component);
				}
			} 
		}
		else
		{
			foreach ( MonoBehaviour component in mComponents )
			{
				if ( component != null )
				{
					component.enabled = true;
				}
			}
		}
	}	
	
	// Makes the next MouseBegin or TouchBegin keep the grab offset instead of snapping the prop
	// under the pointer.
	public void		SaveOffset() 
	{
		mGetOffset = true;
	}
	
	public void Init (AcceptButtonClicked acceptCallback, CancelButtonClicked cancelCallback, DustBinButtonClicked dustbinCallback, PlaceableObjectData data, ShopItem item, bool addDustBinButton)
	{
		base.Init(item);
		
		// Appended rather than assigned, so callbacks from earlier subscribers stay attached.
		OnAcceptButtonClicked += acceptCallback;
		OnCancelButtonClicked += cancelCallback;
		OnDustBinButtonClicked += dustbinCallback;

		Init(addDustBinButton, data);
	}
	// Order matters here: input is claimed and the prop is quieted first, colliders are collected
	// before the icon gets its own collider, and the placement at front or centre happens before
	// the decay bar and overlay are sized from the prop's current position.
	private void Init ( bool addDustBinButton, PlaceableObjectData data )
	{
		GlobalGameObjects.InputMaster.RegisterInputHandler(this);
		GlobalGameObjects.InputMaster.SetExclusiveHandler(this);

		mUiCamera = GlobalGameObjects.UICamera;

		Vector3 scale = gameObject.transform.localScale;

		bool startAtPastureFront = true;
		
		// Defaults that the PlaceableObjectData fields below override.
		mHasButtons = true;
		mClampInPastureBounds = true;
		mClampHeight = false;
		mCheckCollisions =  true;

		mConsumableSpawnManager = GlobalGameObjects.ConsumablesSpawnManager;
		// The prop's usual input handler is removed for the drag; FinishDrag adds a fresh
		// ModularInputHandler and routes the InputColliders back to it.
		Destroy(GetComponent<ModularInputHandler>());
		EnableComponents(false);
		// Every InputCollider, inactive ones included, now reports to this handler so touching any
		// part of the prop continues the drag.
		InputCollider[] inputColliders = GetComponentsInChildren<InputCollider>(true);
		foreach ( InputCollider c in inputColliders )
		{
			c.handler = this;
		}

		// Inactive colliders are included so that re-enabled or randomized parts of the prop are
		// also ignored by the overlap test.
		Collider[] colliders = GetComponentsInChildren<Collider>(true);
		foreach ( Collider col in colliders )
		{
			AddOmittedColliderId(col.GetInstanceID());
		}

		this.mObjectData = data;

		if ( data != null )
		{
			startAtPastureFront = data.startAtPasutreFront;
			
			// Props that activate on release get no buttons; releasing the pointer places them.
			mHasButtons = !data.activateOnRelease;
			
			mClampInPastureBounds = data.clampInPastureBounds;
			
			mClampHeight = data.clampHeight;

			mCheckCollisions = data.checkCollisions;

			// Sorting order 10 draws the prop's sprites above neighbours with a lower order.
			if ( data.renderOnTop )
			{
				SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
				for( int i = 0; i < sprites.Length; i++ )
				{
					if ( sprites[i] != null )
					{
						sprites[i].sortingOrder = 10;
					}
				}
			}
		}

		// Saturation 1 means full colour; InputUpdate later lowers it on the accept and randomize
		// buttons through Renderer.material, which in Unity gives each renderer its own copy, so
		// the buttons fade independently.
		Material material = new Material(GlobalGameObjects.ShopItemHolder.desaturatedMaterial);
		material.SetFloat("_Saturation", 1f);
		
		mIcon = data.GetShopItem().SupplyIcon();
		Vector2 iconSize = mIcon.GetComponentInChildren<SpriteRenderer>().bounds.size;
		mIcon.transform.parent = transform;
		float maxDimension = Mathf.Max(iconSize.x, iconSize.y);
		// The inverse of the prop's local scale cancels the parent scale, and dividing by the
		// larger sprite side normalises it; for example a 0.5-unit sprite on a prop scaled 2 gets
		// local scale 0.35, so its larger side is about 0.35 world units.
		mIcon.transform.localScale = new Vector3(1f / scale.x, 1f / scale.y, 1f / scale.z) * 0.35f * (1f / maxDimension);
		// The collider and InputCollider let the player keep dragging by the icon while the prop's
		// own children are hidden.
		mIcon.AddComponent<BoxCollider>();
		mIcon.AddComponent<InputCollider>().handler = this;
		// Hidden until InputUpdate finds an overlap with a CollisionObject3D collider.
		mIcon.SetActive(false);
		if ( mHasButtons )
		{
			// Same inverse-scale trick as the icon, so the buttons keep one size on props of any
			// scale.
			Vector3 buttonScale = new Vector3(1f / scale.x, 1f / scale.y, 1f / scale.z) * 0.25f;
			mBtnAccept = BasicButton.CreateButton("Button_Accept", GlobalGameObjects.ShopItemHolder.btnAccept, new ButtonInputHandler.InputEndDelegate(OnAcceptClicked), transform, PRIORITY_INGAME_UI, true);
			mBtnAccept.transform.localScale = buttonScale;
			mBtnAccept.GetComponent<Renderer>().sharedMaterial = material;
			mBtnAccept.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);
			mDefaultButtonSize = mBtnAccept.GetComponent<Renderer>().bounds.size;

			mBtnCancel = BasicButton.CreateButton("Button_Cancel", GlobalGameObjects.ShopItemHolder.btnCancel, new ButtonInputHandler.InputEndDelegate(OnCancelClicked), transform, PRIORITY_INGAME_UI, true);
			mBtnCancel.transform.localScale = buttonScale;
			mBtnCancel.GetComponent<Renderer>().sharedMaterial = material;
			mBtnCancel.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);

			// The centre slot holds a dust-bin button when requested, otherwise a randomize button
			// if the prop has a RandomizableObject; mRandomizableObject is set only in that second
			// case, which the HasDustBinButton and HasRandomizeButton checks rely on.
			if ( addDustBinButton )
			{
				mBtnCenter = BasicButton.CreateButton("Button_DustBin", GlobalGameObjects.ShopItemHolder.btnDustBin, new ButtonInputHandler.InputEndDelegate(OnDustBinClicked), transform, PRIORITY_INGAME_UI, true);
				mBtnCenter.transform.localScale = buttonScale;
				mBtnCenter.GetComponent<Renderer>().sharedMaterial = material;
				mBtnCenter.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);
			}
			else if ( GetComponent<RandomizableObject>() != null )
			{
				mRandomizableObject = GetComponent<RandomizableObject>();
				mBtnCenter = BasicButton.CreateButton("Button_Randomize", GlobalGameObjects.ShopItemHolder.btnRandomize, new ButtonInputHandler.InputEndDelegate(OnRandomizeClicked), transform, PRIORITY_INGAME_UI, true);
				mBtnCenter.transform.localScale = buttonScale;
				mBtnCenter.GetComponent<Renderer>().sharedMaterial = material;
				mBtnCenter.GetComponent<InputHandler>().SetPriority(PRIORITY_INGAME_UI);
			}
			// Projecting the world origin and the button's bounds size as a point and taking the x
			// difference gives the button's width in UI-camera screen pixels, which
			// UpdateButtonPositions uses for spacing.
			Vector3 s1 = GlobalGameObjects.UICamera.WorldToScreenPoint(Vector3.zero);
			Vector3 s2 = GlobalGameObjects.UICamera.WorldToScreenPoint(mBtnAccept.GetComponent<Renderer>().bounds.size);
			mButtonWidth = s2.x - s1.x;
			UpdateButtonPositions();
		}

		GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/prefPlaceObjectParticle");
		mRangeObject = Instantiate(prefab, Vector3.zero, Quaternion.Euler(90f, 0f, 0f)) as GameObject;
		// Rotated 90 degrees about x so the marker lies flat; its x and y scale come from the
		// footprint size, which InputUpdate also uses for collisions.
		mRangeObject.transform.localScale = new Vector3(data.size.x / transform.localScale.x, data.size.y / transform.localScale.z, 1f);

		mShadows = gameObject.GetComponentsInChildren<ShadowMeshGenerator>();
		
		// With a shop item the prop is a new purchase: it starts at the pasture front or centre
		// and is excluded from saving until FinishDrag finds it in the pasture; without one it is
		// an existing prop whose position is stored and released at the end.
		if ( mItem != null )
		{
			if ( startAtPastureFront )
			{
				PlaceAtPastureFront();
			}
			else
			{
				PlaceInPastureCenter();
			}

			SaveGameObjectPool poolObject = GetComponent<SaveGameObjectPool>();
			if ( poolObject != null )
			{
				poolObject.save = false;
			}
		}
		else
		{
			// If no item with a shop price is selected, every placed object can be moved freely.
			// Therefore set their position.
			PlaceableObject placeAble = GetComponent<PlaceableObject>();
			if ( placeAble != null )
			{
				placeAble.StoreCurrentPosition();
			}
		}
		
		// Show the grass around the prop at the final position
		StartCoroutine(ShowDekoGrassAtFinalPosition());

		// Pause, back-button handling and the screenshot button are blocked here and given back in
		// FinishDrag.
		GlobalGameObjects.PauseButtonController.DisablePauseButton();

		GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);

		// Only existing props show their decay bar while moving; FinishDrag hides it again.
		if ( mItem == null )
		{
			DecayHandler dh = GetComponent<DecayHandler>();
			if ( dh != null )
			{
				dh.ShowDecayBar(true);
			}
		}

		// RecalculateColliderSize and the overlay setup run between SetState(true) and RevertState
		// on the prop's hierarchy.
		GameObjectActivator ga = new GameObjectActivator(gameObject);
		ga.SetState(true);
		
		RecalculateColliderSize();

		// Half the larger collider dimension plus 0.15 world units; colliderSize (2, 1) gives
		// 1.15. The two projections at the front depth turn this into UI-camera units, which size
		// the overlay's Hole.
		float offset = Mathf.Max(colliderSize.x, colliderSize.y) * 0.5f + 0.15f;

		// Buttons sit at least 0.5 units above the pivot, even for very flat colliders.
		mButtonPositionY = Mathf.Max(maxColliderDimensions.y, 0.5f);
		Vector3 pos = new Vector3(transform.position.x, transform.position.y, GlobalGameObjects.WorldConstraints.worldMin.y);
		Vector3 p1 = Camera.main.WorldToScreenPoint(pos);
		Vector3 p2 = Camera.main.WorldToScreenPoint(pos + new Vector3(0f, offset, 0f));
		p1 = GlobalGameObjects.UICamera.ScreenToWorldPoint(p1);
		p2 = GlobalGameObjects.UICamera.ScreenToWorldPoint(p2);
		offset = p2.y - p1.y;

		mOverlay = Hole.Create(64, offset, offset + 0.05f, 10f, Color.black, ShopItemHolder.GetInstance().moveObjectOverlayMaterial).gameObject;
		mOverlay.layer = LayerMask.NameToLayer("UI");
		// Runs until FinishDrag stops all coroutines.
		StartCoroutine(OverlayWobble(Vector3.one, Vector3.one * 1.1f));
		
		ga.RevertState();

		GlobalGameObjects.ScreenshotDisplay.DisableButton();
	}

	// Each frame the overlay follows the projected collider centre at UI depth 2.25. Its depth
	// factor is 0.975 at worldMin.y and 0.625 at worldMax.y; halfway gives 1 - sin(pi/4) = 0.293,
	// so about 0.727. A sine with a two-second period swings the scale between 1 and 1.1 times
	// that factor.
	IEnumerator OverlayWobble (Vector3 startScale, Vector3 targetScale)
	{
		float t = 0f;
		float min = GlobalGameObjects.WorldConstraints.worldMin.y + 0.5f;
		float max = GlobalGameObjects.WorldConstraints.worldMax.y - 0.5f;
		while ( true )
		{
			t += Time.deltaTime;

			Vector3 position = Camera.main.WorldToScreenPoint(transform.position + averageColliderCenter);
			position.z = 2.25f;

			mOverlay.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(position);

			float scaleByPosition = Mathf.Lerp(0.625f, 0.975f, 1f - Mathf.Sin(Mathf.PI * 0.5f * ((transform.position.z - min) / (max - min))));

			mOverlay.transform.localScale = Vector3.Lerp(startScale * scaleByPosition, targetScale * scaleByPosition, Mathf.Sin(t * Mathf.PI) * 0.5f + 0.5f);
			yield return null;
		}
	}

	// Waits until the end of the frame so the placement done in Init and CreateObject is in effect
	// before the grass overlap query.
	IEnumerator ShowDekoGrassAtFinalPosition ()
	{
		yield return new WaitForEndOfFrame();
		HandleGrassInRange(true);
	}

	protected override void MouseBegin (int button)
	{
		if ( mGetOffset )
		{
			// Offset between the pointer and the prop's projected pivot, kept only from the second
			// grab on, as mGetOffset explains.
			mInputOffset = (Input.mousePosition - Camera.main.WorldToScreenPoint(transform.position));
		}
		mGetOffset = true;
		// Used by ApplyCameraScrolling as the reference for edge scrolling.
		mInputStart = Input.mousePosition;
		mDelta = Vector3.zero;
		base.MouseBegin(button);
	}

	protected override void MouseUpdate (int button, Vector3 delta)
	{
		mDelta = delta;
		InputUpdate(Input.mousePosition - mInputOffset);
	}

	protected override void TouchBegin (int fingerId)
	{
		if ( mGetOffset )
		{
			// touch starts as the first touch and is replaced by the one matching fingerId; unlike
			// the mouse path, mInputStart is set here only when an offset is taken.
			Touch touch = Input.touches[0];
			Helper.GetTouchByFingerId(fingerId, out touch);
			mInputOffset = new Vector3 (touch.position.x, touch.position.y, 0)  - Camera.main.WorldToScreenPoint(transform.position);
			mInputStart = touch.position;
		}
		mGetOffset = true;
		mDelta = Vector3.zero;
		base.TouchBegin(fingerId);		
	}

	protected override void TouchUpdate (int fingerId, Vector3 movement, Touch touch)
	{
		mDelta = movement;
		InputUpdate(new Vector3 (touch.position.x, touch.position.y, 0) - mInputOffset);
	}

	// Camera scrolling follows the pointer from press until InputEnd clears the flag.
	protected override void InputBegin ()
	{
		mScrollCamera = true;
	}

	// Moves the prop to the target for a screen position, drops the range marker onto the ground,
	// then works out mCanBeUsed: it starts true and any x-edge or blocking-overlap check clears
	// it. It also shades overlapping consumables, swaps to the icon on CollisionObject3D overlaps,
	// and fades the buttons.
	protected override void InputUpdate (Vector3 screenPosition, Vector3? movement = null )
	{
		WorldConstraints constraints = GlobalGameObjects.WorldConstraints;
		Vector3 target = GetTargetPosition(screenPosition);

		// With a movement that has almost no horizontal part and a target depth whose magnitude is
		// within 0.01 of, or below, that of either depth limit, x is held at the current position.
		if ( movement != null && Mathf.Abs(movement.Value.x) < 0.01f )
		{
			if ( Mathf.Abs(target.z) - Mathf.Abs(constraints.worldMin.y) < 0.01f || Mathf.Abs(target.z) - Mathf.Abs(constraints.worldMax.y) < 0.01f )
			{
				target.x = transform.position.x;
			}
		}

		Vector3 rangePosition = target;
		rangePosition.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(rangePosition);
		// The prop may float above the terrain but is never placed below it.
		target.y = System.Math.Max(target.y, rangePosition.y);

		Vector3 offset = Vector3.zero;
		if ( mObjectData != null )
		{
			offset = mObjectData.offset;
		}
		// The marker sits 0.05 above the ground, shifted by the data's footprint offset.
		mRangeObject.transform.position = rangePosition + Vector3.up * 0.05f + offset;

		mCanBeUsed = true;

		// mClampHeight keeps the prop on the ground; otherwise a target within 1 unit of the x
		// limits counts as not placeable.
		if( mClampHeight )
		{
			transform.position = rangePosition;
		}
		else
		{
			transform.position = target;
			if ( target.x < GlobalGameObjects.WorldConstraints.worldMin.x + 1f || target.x > GlobalGameObjects.WorldConstraints.worldMax.x - 1f)
			{
				mCanBeUsed = false;
			}
		}

		if ( !mClampInPastureBounds )
		{
			float offSet = 1f;
			if ( target.x < GlobalGameObjects.WorldConstraints.worldMin.x + offSet || target.x > GlobalGameObjects.WorldConstraints.worldMax.x - offSet )
			{
				mCanBeUsed = false;
			}
		}
		
		Collider[] colliders;
		bool overlappingWithHighOrderCollider = false;
			// With collision checks the query radius is the larger footprint size, otherwise the
			// larger horizontal collider extent, falling back to 1; the sphere is only a coarse
			// filter for the box test below.
			float radius = 1f;
			
			if ( mCheckCollisions )
			{
				radius = Mathf.Max(mObjectData.size.x, mObjectData.size.y);
			}
			else
			{
				Collider col = GetComponent<Collider>();
				if ( col != null )
				{
					radius = Mathf.Max(col.bounds.extents.x, col.bounds.extents.z);
				}
			}

			colliders = Physics.OverlapSphere(rangePosition + offset, radius, LayerMask.GetMask("CollideWithSheep", "Items", "CollisionObject3D"));
		mHandledConsumables.Clear();
		foreach ( Collider collider in colliders )
		{
			if ( collider == null )
			{
				continue;
			}

			if ( collider == GetComponent<Collider>() )
			{
				// Do not collide with yourself
				continue;
			}

			if ( collider.CompareTag("Sheep") )
			{
				// Ignore the Sheep collider. It will be pushed away when placing the object.
				continue;
			}

			if ( mOmittedColliderIds.Contains(collider.GetInstanceID() ))
			{
				continue;
			}

			// The footprint box treats size as half-extents, hence the doubling; size (1, 2) gives
			// a 2 by 4 box in x and z around the offset position.
			if ( !CheckBoundCollision(transform.position + mObjectData.offset, new Vector3(mObjectData.size.x * 2f, 1f, mObjectData.size.y * 2f), collider.transform.position, collider.bounds.size) )
			{
				continue;
			}
			{
				// Check if the object the collision object belongs to has the collide layer in its' hierarchy
				if ( collider.gameObject.layer == LayerMask.NameToLayer("CollisionObject3D") )
				{
					overlappingWithHighOrderCollider = true;
				}
				else if ( gameObject.layer == LayerMask.NameToLayer("CollisionObject3D") && collider.gameObject.layer == LayerMask.NameToLayer("CollideWithSheep") )
				{
					overlappingWithHighOrderCollider = true;
				}

				// A consumable is found on the collider itself or through an ItemCollider whose
				// item is a strict subclass of Consumable.
				Consumable consumable = collider.GetComponent<Consumable>();
				if ( consumable == null )
				{
					ItemCollider itemCollider = collider.GetComponent<ItemCollider>();
					if ( itemCollider != null && itemCollider.item != null && itemCollider.item.GetType().IsSubclassOf(typeof(Consumable)) )
					{
						consumable = (Consumable)(itemCollider.item);
					}
				}

				// Consumables never block placement; with collision checks each new one is shaded
				// to 0.5 once and recorded. Any other overlapping collider blocks accept.
				if ( consumable != null )
				{
					if ( mCheckCollisions )
					{
						if ( !mConsumablesInRange.Contains(consumable) )
						{
							mConsumablesInRange.Add(consumable);
						
							ColorizableObject[] co = collider.GetComponentsInChildren<ColorizableObject>();
							for( int i = 0; i < co.Length; ++i )
							{
								co[i].SetShadow(this.gameObject, 0.5f);
								co[i].UpdateColor(true);
							}
						}
						mHandledConsumables.Add(consumable);
					}
				}
				else
				{
					mCanBeUsed = false;
				}
			}
		}

		// Walks backwards so RemoveAt does not skip entries; consumables that left the footprint
		// are shaded back to 1, and destroyed ones are dropped without shading.
		for( int i = mConsumablesInRange.Count - 1; i >= 0; i-- )
		{
			if ( !mHandledConsumables.Contains(mConsumablesInRange[i]) )
			{
				// The consumable is destroyed. we can ignore it.
				if ( mConsumablesInRange[i] != null )
				{
					// Remove shadow from object
					ColorizableObject[] co = mConsumablesInRange[i].GetComponentsInChildren<ColorizableObject>();
					for( int j = 0; j < co.Length; ++j )
					{
						co[j].SetShadow(this.gameObject, 1f);
						co[j].UpdateColor(true);
					}
				}

				mConsumablesInRange.RemoveAt(i);
			}
		}
		
		// The randomize button fades out while blocked and back in otherwise, at 10 saturation
		// units per second, so a full fade takes 0.1 seconds.
		if ( overlappingWithHighOrderCollider )
		{
			if ( HasRandomizeButton() )
			{
				float saturation = mBtnCenter.GetComponent<Renderer>().material.GetFloat("_Saturation");
				saturation = Mathf.Max(0f, saturation - Time.deltaTime / 0.1f);
				mBtnCenter.GetComponent<Renderer>().material.SetFloat("_Saturation", saturation);
			}
			if ( !mIcon.activeSelf )
			{
				// Only active non-UI children are hidden and recorded, so the UI-layer buttons and
				// children that were already hidden are untouched.
				for( int i = 0; i < transform.childCount; i++ )
				{
					GameObject go = transform.GetChild(i).gameObject;
					if ( go.layer != LayerMask.NameToLayer("UI") &&	go.activeSelf)
					{
						go.SetActive(false);
						mDisabledChildren.Add(go);
					}
					
				}
				mIcon.SetActive(true);
				
				if ( mOverlay != null )
				{
					mOverlay.SetActive(true);
				}
			}
		}	
		else
		{
			if ( HasRandomizeButton() )
			{
				float saturation = mBtnCenter.GetComponent<Renderer>().material.GetFloat("_Saturation");
				saturation = Mathf.Min(1f, saturation + Time.deltaTime / 0.1f);
				mBtnCenter.GetComponent<Renderer>().material.SetFloat("_Saturation", saturation);
			}
			if ( mIcon.activeSelf )
			{
				for( int i = 0; i < mDisabledChildren.Count; i++ )
				{
					mDisabledChildren[i].SetActive(true);
				}
				mDisabledChildren.Clear();
				mIcon.SetActive(false);
			}
		}


		// The accept button fades by Time.deltaTime / 0.1 per update; at 60 frames per second that
		// is about 0.167 per frame, so 1 reaches 0 in six frames.
		if ( mHasButtons )
		{
			float saturation = mBtnAccept.GetComponent<Renderer>().material.GetFloat("_Saturation");
			if ( mCanBeUsed )
			{
				saturation = Mathf.Min(1f, saturation + Time.deltaTime / 0.1f);
			}
			else
			{
				saturation = Mathf.Max(0f, saturation - Time.deltaTime / 0.1f);
			}
			mBtnAccept.GetComponent<Renderer>().material.SetFloat("_Saturation", saturation);
		}
		else
		{
			// Without buttons the feedback is instant: the prop's sprite goes grey and the range
			// marker disappears while blocked.
			SpriteRenderer spriteRenderer = GetComponentInChildren<SpriteRenderer>();
			if ( spriteRenderer != null )
			{
				if ( mCanBeUsed )
				{
					spriteRenderer.material.SetFloat("_Saturation", 1f);

					mRangeObject.SetActive(true);
				}
				else 
				{
					spriteRenderer.material.SetFloat("_Saturation", 0f);
					
					mRangeObject.SetActive(false);
				}
			}	
		}

		if ( mScrollCamera )
		{
			ApplyCameraScrolling(screenPosition, mInputStart, true, true);
		}
		
		// Stored for LateUpdate, which replays it when no input is held.
		mLastScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
	}
	
	// Axis-aligned overlap test on x and z only, with s1 and s2 as full sizes. Touching edges
	// count as overlapping: p1.x 0 with s1.x 2 ends at 1, and p2.x 1.5 with s2.x 1 starts at 1, so
	// true.
	bool CheckBoundCollision (Vector3 p1, Vector3 s1, Vector3 p2, Vector3 s2)
	{
		if (p1.x + s1.x * 0.5f < p2.x - s2.x * 0.5f)
		{
			return false;
		}
		if (p1.x - s1.x * 0.5f > p2.x + s2.x * 0.5f)
		{
			return false;
		}
		if (p1.z + s1.z * 0.5f < p2.z - s2.z * 0.5f)
		{
			return false;
		}
		if (p1.z - s1.z * 0.5f > p2.z + s2.z * 0.5f)
		{
			return false;
		}

		return true;
	}


	// When no touch, mouse or controller input is claimed, InputUpdate is replayed every frame so
	// the prop follows camera movement and stays clear of the shop HUD; buttons and shadows are
	// refreshed every frame regardless.
	protected override void LateUpdate ()
	{
		Vector3 mPosition = Camera.main.WorldToScreenPoint(transform.position);
		Vector3 movement = mPosition - mLastScreenPosition;
		if ( mClaimedTouches.Count == 0
		 	 && mClaimedMouseInputs.Count == 0
		 	 && mClaimedControllerInput.Count == 0 )
		{
			float radius = mObjectData != null ? mObjectData.size.x : 1f;
			Vector3 left = UnityEngine.Camera.main.WorldToScreenPoint(transform.position - new Vector3(radius, 0f, 0f));
			Vector3 right = UnityEngine.Camera.main.WorldToScreenPoint(transform.position + new Vector3(radius, 0f, 0f));
			
			float width = GlobalGameObjects.ShopHud.GetCurrentWidth();
			
			// If the prop's projected left edge is under the HUD, its screen x is pushed to HUD
			// width plus half its projected width; width 300, centre 280 and right edge 330 give
			// 300 + 50 = 350.
			if ( left.x < width )
			{
				float dif = right.x - mPosition.x;
				mLastScreenPosition.x = width + dif;
				InputUpdate(mLastScreenPosition);
			}
			else if ( left.x < width && movement.x < 0f )
			{
				InputUpdate(mLastScreenPosition);
			}
			else if ( right.x > Screen.width && movement.x > 0f )
			{
				InputUpdate(mLastScreenPosition);
			}
			else
			{
				mLastScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
				InputUpdate(mLastScreenPosition);
			}
		}

		if ( mHasButtons ) {
			UpdateButtonPositions();
		}

		if ( mShadows != null && mShadows.Length > 0 )
		{
			for( int i = 0; i < mShadows.Length; i++ )
			{
				mShadows[i].UpdatePosition();
			}
		}
	}
	
	// Without buttons, releasing places the prop: a usable shop item is snapped to the ground and
	// activated, an ItemPlaceable finishing through FinishDrag in both of its callbacks; anything
	// else just ends the drag where it is.
	protected override void InputEnd ()
	{
		mScrollCamera = false;
		if ( !mHasButtons )
		{
			if ( mItem != null && mCanBeUsed )
			{
				Vector3 pos = transform.position;
				pos.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(pos);
				transform.position = pos;
				
				ItemPlaceable itemPlaceable = mItem as ItemPlaceable;
				if ( itemPlaceable != null )
				{
					itemPlaceable.ActivateItem(this, FinishDrag, FinishDrag);
				}
				else
				{
					mItem.ActivateItem(this, false);
					FinishDrag();
				}
			}
			else
			{
				FinishDrag();
			}
		}
	}

	protected override void GamePadBegin (int index)
	{
		// Gamepad dragging has no pointer, so the prop's own screen position is the scroll
		// reference.
		mInputStart = Camera.main.WorldToScreenPoint(transform.position);
		mDelta = Vector3.zero;
		base.GamePadBegin (index);
	}

	protected override void GamePadUpdate (GamePad mCurController, Vector3 movement = default(Vector3))
	{
		mDelta = movement;
		base.GamePadUpdate(mCurController, movement);

		if ( mCurController.GetButtonDown(GamePadButton.kButtonA) )
		{
			OnAcceptClicked();
		}

		// X acts as back only when there is no centre button.
		if ( mCurController.GetButtonDown(GamePadButton.kButtonX) && HasShopButton() )
		{
			OnBackButtonPressed();
		}
		
		// Right shoulder, or the trigger crossing Config.AxisPressedRatio since the last frame,
		// fires the centre button once per press instead of every frame it is held.
		if ( mCurController.GetButtonDown(GamePadButton.kButtonRightShoulderUpper) || ( !mRightTriggerWasPressed && Mathf.Abs(mCurController.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio ) )
		{
			if ( mBtnCenter != null )
			{
				if ( HasDustBinButton() )
				{
					OnDustBinClicked();
				}
				else 
				{
					OnRandomizeClicked();
				}
			}
		}
		mRightTriggerWasPressed = Mathf.Abs(mCurController.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio;

		// The camera scrolls only while the gamepad cursor is near a screen edge.
		mScrollCamera = mCameraController.PointIsCloseToScreenEdge(mCurController.GetCursorScreenPosition(false));
	}
	
	protected override bool AllowResourceShopToBeOpened ()
	{
		return true;
	}

	protected override bool AllowScreenshot ()
	{
		return false;
	}

	// Casts from the clamped screen point onto terrain up to 100 units. Hits at or beyond
	// worldMax.y - 1 in depth, and misses, use the ray's crossing of that depth instead, t =
	// (zPlane - origin.z) / direction.z; origin z -10, direction z 0.5 and plane 9 give t = 38.
	// The result is then clamped to the pasture and screen.
	public override Vector3 GetTargetPosition (Vector3 screenPosition )
	{
		screenPosition.x = Mathf.Clamp(screenPosition.x, 0f, Screen.width);
		screenPosition.y = Mathf.Clamp(screenPosition.y, 5f, Screen.height); // The height should not be 0 - this can cause a floating object
		
		Vector3	target = Vector3.zero;
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		RaycastHit hit	= new RaycastHit();
		
		Vector2	worldMin = GlobalGameObjects.WorldConstraints.worldMin;
		Vector2	worldMax = GlobalGameObjects.WorldConstraints.worldMax;
		
		// Try to raycast terrain first.
		bool result = Physics.Raycast(ray, out hit, 100f, LayerMask.GetMask("Terrain"));
		if ( result )
		{
			if( hit.point.z < GlobalGameObjects.WorldConstraints.worldMax.y - 1f)
			{
				target = hit.point;
			}
			else
			{
				float distanceerr = worldMax.y - 1f;
				float ray01 = (distanceerr - ray.origin.z) / ray.direction.z;
				
				target = ray.origin + ray01 * ray.direction;
			}
		}
		else
		{
			float distanceerr = worldMax.y - 1f;
			float ray01 = (distanceerr - ray.origin.z) / ray.direction.z;
			
			target = ray.origin + ray01 * ray.direction;
		}
		
		float padding = 1f;
		
		if ( mClampInPastureBounds )
		{
			// Keeps 1 unit of padding inside the pasture's x limits.
			target.x = Mathf.Clamp(target.x, worldMin.x + padding, worldMax.x - padding);
		}
		
		if ( mClampHeight )
		{
			target.z = System.Math.Min(target.z, worldMax.y);
		}
		
		// The front depth limit is always enforced; the back limit only with mClampHeight.
		target.z = Mathf.Max(target.z, worldMin.y);
		
		// When the target lies beyond the depth limits and the last move was almost purely
		// vertical, x is held so the prop does not slide sideways along the edge.
		if ( target.z < worldMin.y || target.z > worldMax.y )
		{
			if ( Mathf.Abs(mDelta.x) < 0.1f )
			{
				target.x = transform.position.x;
			}
		}

		target = ClampInScreenBounds(target, true, true);

		return target;
	}
	
	// Lays out the buttons in UI-camera space. While the icon shows, it is placed under the prop
	// at UI depth 2, and the buttons sit in a row above the icon. Otherwise they sit
	// mButtonPositionY above the pivot, raised by 0.6 of a button height, the data's buttonOffset
	// and 0.05. Three buttons are spaced 1.1 widths apart; two use 0.55 each side.
	private void	UpdateButtonPositions()
	{
		float z = 2f;
		if ( mIcon.activeSelf )
		{
			float buttonHeight =  Mathf.Max(maxColliderDimensions.y, 0.5f);
			float x = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * buttonHeight).x;
			float y = Camera.main.WorldToScreenPoint(transform.position).y;
			mIcon.transform.position = mUiCamera.ScreenToWorldPoint(new Vector3(x, y, z));
			float width = mDefaultButtonSize.x;
			float height = mIcon.GetComponent<Renderer>().bounds.extents.y + mDefaultButtonSize.y * 0.5f + 0.075f;

			if ( mBtnCenter != null )
			{
				mIcon.transform.position += new Vector3(0f, mIcon.GetComponent<Renderer>().bounds.extents.y + 0.025f, 0f);
				mBtnAccept.transform.position = mIcon.transform.position + new Vector3(width * 1.1f, height, 0f);
				mBtnCenter.transform.position = mIcon.transform.position + new Vector3(0f, height, 0f);
				mBtnCancel.transform.position = mIcon.transform.position + new Vector3(-width * 1.1f, height, 0f);
			}
			else
			{
				mIcon.transform.position += new Vector3(0f, mIcon.GetComponent<Renderer>().bounds.extents.y * 0.9f, 0f);
				mBtnAccept.transform.position = mIcon.transform.position + new Vector3(width * 0.55f, height, 0f);
				mBtnCancel.transform.position = mIcon.transform.position + new Vector3(-width * 0.55f, height, 0f);
			}
		}
		else
		{
			Vector3 pos1 = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * mButtonPositionY);

			pos1.z = 0f;
			
			Vector3 offset = new Vector3(0f, mDefaultButtonSize.y * 0.6f + mObjectData.buttonOffset + 0.05f, 0f);
			
			if ( mBtnCenter != null )
			{
				mBtnAccept.transform.position = mUiCamera.ScreenToWorldPoint(pos1 + new Vector3(mButtonWidth * 1.1f, 0f, z)) + offset;
				mBtnCenter.transform.position = mUiCamera.ScreenToWorldPoint(pos1 + new Vector3(0f, 0f, z)) + offset;
				mBtnCancel.transform.position = mUiCamera.ScreenToWorldPoint(pos1 + new Vector3(-mButtonWidth * 1.1f, 0f, z)) + offset;
			}
			else
			{
				mBtnAccept.transform.position = mUiCamera.ScreenToWorldPoint(pos1 + new Vector3(mButtonWidth * 0.55f, 0f, z)) + offset;
				mBtnCancel.transform.position = mUiCamera.ScreenToWorldPoint(pos1 + new Vector3(-mButtonWidth * 0.55f, 0f, z)) + offset;
			}
		}
	}
	
	// Refreshes the layout first so the icon's position is current before the bar is placed above
	// it.
	public override Vector3 GetPositionForDecayBar ()
	{
		UpdateButtonPositions();
		if ( mIcon.activeSelf )
		{
			return mIcon.transform.position + new Vector3(0f, mIcon.GetComponent<Renderer>().bounds.extents.y, 0f);
		}
		return base.GetPositionForDecayBar();
	}
	
	// Ignored while blocked or while a popup is open. An ItemPlaceable is handed OnSuccess and
	// OnCancelClicked as its callbacks; another item is activated and finishes through FinishDrag
	// without OnSuccess; with no item the move is confirmed at once.
	private void 	OnAcceptClicked()
	{
		if ( !mCanBeUsed || GlobalGameObjects.PopupManager.IsPopupOpen())
		{
			return;
		}

		if ( mItem != null )
		{
			ItemPlaceable itemPlaceable = mItem as ItemPlaceable;
			if ( itemPlaceable != null )
			{
				itemPlaceable.ActivateItem(this, OnSuccess, OnCancelClicked);
			}
			else
			{
				mItem.ActivateItem(this, false);
				FinishDrag();
			}
		}
		else
		{
			OnSuccess();
		}
	}
	
	// Raises the accept callbacks first, then replaces each consumable under the footprint with a
	// respawn nearby. An existing prop finishes the move tutorial; a shop instance is returned to
	// the pool.
	private void OnSuccess()
	{
		if ( OnAcceptButtonClicked != null )
		{
			OnAcceptButtonClicked(this);
		}

		if ( mCheckCollisions )
		{
			for( int i = mConsumablesInRange.Count - 1; i >= 0; i-- )
			{
				SpawnConsumableClose(mConsumablesInRange[i]);
				Destroy(mConsumablesInRange[i].gameObject);
				mConsumablesInRange.RemoveAt(i);
			}
		}

		if ( mItem == null )
		{
			TutorialSystem system = TutorialSystem.GetInstance();
			system.FinishTutorial<TutorialMoveObjects>(0, false, transform.position + Checkmark.OFFSET_SHEEP);
		}
		else
		{
			ObjectPool.GetInstance().PoolObject(gameObject, mItem.poolType, mItem.poolVariation);
			mIsPooled = true;
		}
		FinishDrag();
	}

	// Checks run in order and the first match wins: a consumable with food, love and mood all
	// above 0 respawns as a flower, not a clover. One matching none, such as all factors zero, is
	// not respawned.
	protected void SpawnConsumableClose ( Consumable c )
	{
		if ( c.poisonFactor > 0f )
		{
			mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.mushrooms, c.transform.position, false);
		}
		else if ( c.healthFactor > 0f && c.poisonFactor < 0f )
		{
			mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.herbs, c.transform.position, false);
		}
		else if ( c.foodFactor > 0f && c.loveFactor > 0f )
		{
			mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.flowers, c.transform.position, false);
		}
		else if ( c.foodFactor > 0f && c.moodFactor > 0f )
		{
			mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.clovers, c.transform.position, false);
		}
		else if ( c.foodFactor > 0f )
		{
			mConsumableSpawnManager.SpawnAtClosePosition(ref mConsumableSpawnManager.grass, c.transform.position, false);
		}
	}

	// If the shop's selection handler is still holding this prop it is released and input goes
	// back to the shop's gamepad handler. FinishDrag only schedules this component's destruction,
	// so the pooling after it still runs.
	private void OnCancelClicked()
	{				
		ItemSelectionInputHandler handler = GlobalGameObjects.ShopHud.GetCurrentItemSelectionInputHandler();
		if ( handler != null && handler.GetPlacedProp() == gameObject )
		{
			handler.SetPlacingGameObject(null);
			GiveInputsToHandler(GlobalGameObjects.ShopHud.GetGamePadInputHandler());
		}

		if ( OnCancelButtonClicked != null )
		{
			OnCancelButtonClicked();
		}

		if ( !mIsPooled )
		{
			SetToStartPosition();
		}
		
		FinishDrag();

		if ( mItem != null )
		{
			ObjectPool.GetInstance().PoolObject(gameObject, mItem.poolType, mItem.poolVariation);
			mIsPooled = true;
		}
	}

	// The callback runs after FinishDrag, so the prop already has its position and normal
	// components back when subscribers see it.
	private void OnDustBinClicked()
	{
		SetToStartPosition();
		
		FinishDrag();

		if ( OnDustBinButtonClicked != null )
		{
			OnDustBinButtonClicked.Invoke();
		}
	}

	// Randomizing is refused while blocked; the shadow list is rebuilt because the active
	// variant's shadow generators change.
	private void OnRandomizeClicked()
	{
		if ( mIcon.activeSelf )
		{
			return;
		}

		mRandomizableObject.ActivateNextObject();
		mShadows = GetComponentsInChildren<ShadowMeshGenerator>();
	}

	// Releases everything Init claimed. Coroutines stop first, which ends the overlay wobble and
	// any pending grass display.
	private void	FinishDrag()
	{
		GlobalGameObjects.PlaceableObjectManager.currentlyPlaced = null;
		StopAllCoroutines();

		if ( mOverlay != null )
		{
			Destroy(mOverlay);
		}

		GlobalGameObjects.PauseButtonController.EnablePauseButton();

		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);

		// Every shaded consumable is returned to full shade before the list is cleared.
		if ( mCheckCollisions )
		{
			for( int i = mConsumablesInRange.Count - 1; i >= 0; i-- )
			{
				ColorizableObject[] co = mConsumablesInRange[i].GetComponentsInChildren<ColorizableObject>();
				for( int j = 0; j < co.Length; ++j )
				{
					co[j].SetShadow(this.gameObject, 1f);
					co[j].UpdateColor(true);
				}
				mConsumablesInRange.RemoveAt(i);
			}
		}

		GlobalGameObjects.InputMaster.SetExclusiveHandler(null);
		
		if ( mDisabledChildren.Count > 0 )
		{
			for( int i = 0; i < mDisabledChildren.Count; i++ )
			{
				mDisabledChildren[i].SetActive(true);
			}
		}
		
		// The new ModularInputHandler is added before the paused behaviours are re-enabled, and
		// searches for its input modules only after that.
		ModularInputHandler mih = gameObject.AddComponent<ModularInputHandler>();
		EnableComponents(true);
		mih.FindInputModules();


		if ( mItem == null )
		{
			DecayHandler dh = GetComponent<DecayHandler>();
			if ( dh != null )
			{
				dh.HideDecayBar(true);
			}
		}
				
		// Inactive colliders are included, matching Init, so every part of the prop reports to the
		// restored handler.
		InputCollider[] inputColliders = GetComponentsInChildren<InputCollider>(true);
		foreach ( InputCollider c in inputColliders )
		{
			c.handler = mih;
		}
		
		if ( mRangeObject != null )
		{
			Destroy(mRangeObject);
		}

		// Saving is re-enabled only if the pool lists this object among those in the pasture, so a
		// cancelled purchase stays unsaved.
		SaveGameObjectPool poolObject = GetComponent<SaveGameObjectPool>();
		if ( poolObject != null && ObjectPool.GetInstance().GetObjectsInPasture(poolObject.type).Contains(gameObject) )
		{
			poolObject.save = true;
		}

		PlaceableObject placeAble = GetComponent<PlaceableObject>();
		if ( placeAble != null )
		{
			placeAble.ReleaseStoredPosition();
		}

		GlobalGameObjects.ScreenshotDisplay.EnableButton();

		HandleGrassInRange(false);

		ReleaseAllInputs(false);

		// Removes only this component; OnDestroy then deletes the buttons and icon, which would
		// otherwise stay as children of the prop.
		Destroy(this);
	}

	// Lets other code exclude further colliders from the overlap test in InputUpdate.
	public void AddOmittedColliderId ( int index )
	{
		mOmittedColliderIds.Add(index);
	}


	// Queries all layers in a sphere around the pivot with the larger footprint size as radius,
	// falling back to 1, and shows or hides any DekoGrass found.
	private void HandleGrassInRange ( bool enable )
	{
		float radius = mObjectData != null ? Mathf.Max(mObjectData.size.x, mObjectData.size.y) : 1f;
		Collider[]  colliders = Physics.OverlapSphere(transform.position, radius);

		foreach ( Collider c in colliders)
		{
			DekoGrass grass = c.GetComponent<DekoGrass>();
			if ( grass != null )
			{
				if ( enable )
				{
					grass.Show();
				}
				else
				{
					grass.Hide();
				}
			}
		}
	}

	// Skipped on application quit; otherwise the back-button registration is dropped and the UI
	// children created in Init are removed from the prop, which outlives this component.
	protected override void OnDestroy ()
	{
		if ( !Config.applicationHasQuit )
		{
			if ( GlobalGameObjects.InputMaster != null )
			{
				GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
			}

			if ( mBtnAccept != null )
			{
				Destroy(mBtnAccept);
			}
			
			if ( mBtnCancel != null )
			{
				Destroy(mBtnCancel);
			}
			
			if ( mBtnCenter != null )
			{
				Destroy(mBtnCenter);
			}

			if ( mIcon != null )
			{
				Destroy(mIcon);
			}
		}
	}

	public void OnBackButtonPressed ()
	{
			// Cancel is scheduled through Helper.CallAtEndOfFrame rather than called directly, and
			// is also what the gamepad X button triggers.
			Helper.CallAtEndOfFrame(OnCancelClicked, this);
	}

	private bool HasDustBinButton ()
	{
		// The centre button is a dust bin exactly when Init created it without a
		// RandomizableObject.
		return mBtnCenter != null && mRandomizableObject == null;
	}

	private bool HasRandomizeButton ()
	{
		return mBtnCenter != null && mRandomizableObject != null;
	}

	private bool HasShopButton ()
	{
		// True when no centre button exists; GamePadUpdate then lets X act as back.
		return mBtnCenter == null;
	}
	
	public int GetBackButtonPriority()
	{
		// Fixed priority 4, passed to the InputMaster when it ranks back-button receivers.
		return 4;
	}
}
