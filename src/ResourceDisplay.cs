/*
 * Builds and animates the on-screen panels for five resources, each with an icon, an amount label,
 * a progress bar and a plus icon, and slides them in from the right edge of the UI camera. Start
 * creates the panels once and subscribes to ResourceManager change events and to the shop HUD.
 * ShowResource refreshes a panel and starts the UpdateResourceDisplayPosition coroutine, which
 * moves the panel each frame and counts down its fade timer until the panel leaves again. Slots,
 * reassigned at most once per frame by DefineResourceDisplaySlot, set the vertical stacking of the
 * visible panels. Force counts keep a panel on screen while the shop is open or while its storage
 * is full.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ResourceManager))]
public class ResourceDisplay : MonoBehaviour {

	#region DATA

	/// <summary>
	/// Per-resource display state, shared between ShowResource, the position coroutine and the
	/// force and hide methods.
	/// </summary>
	public class ResourceDisplayData {

		public bool displayStarted;
		/// <summary>
		/// Vertical stacking index. -1 marks a panel that is sliding out or hidden, and
		/// DefineResourceDisplaySlot skips it. ShowResource sets 100 only so the panel counts as
		/// visible until it is renumbered.
		/// </summary>
		public int slot;
		public int order;
		/// <summary>
		/// Seconds left on screen. It starts at DISPLAY_DURATION and counts down to -1, so a panel
		/// stays about 4 seconds after its last show.
		/// </summary>
		public float fadeOutTimer;
		/// <summary>
		/// Number of outstanding "forever" show requests. While it is above zero the fade timer is
		/// frozen, unless all resources are hidden.
		/// </summary>
		public int numForces;
		/// <summary>
		/// Last limit state seen by CheckIfStorageIsFull, so that only a change of state adds or
		/// releases a force.
		/// </summary>
		public bool isAtLimit;
		/// <summary>
		/// Set while a position coroutine runs for this resource, so a second coroutine exits at
		/// once.
		/// </summary>
		public bool isAnimated;
		/// <summary>
		/// When false the panel never fades out, whatever the force count.
		/// </summary>
		public bool allowHide;

		public ResourceDisplayData(int _order) {
			order = _order;
			displayStarted = false;
			slot = 0;
			fadeOutTimer = 0.0f;
			numForces = 0;
			isAtLimit = false;
			allowHide = true;
		}

	}

	#endregion

	#region GRAPHICS

	[System.Serializable]
	public class ResourceGraphics {
		public Resource type;
		public Sprite barFront;
		public Sprite barBack;
		public Sprite plus;
		public Sprite simpleIcon;
		public Sprite IconWithshadow;
		public Sprite decoIcon;
		public Sprite close;
		public Vector3 iconOffset;
		public Color textColor;
		public Color outlineColor;
		public Color popupColor;
		public Color buttonColor;
		public Color decoColor;
		public Color backgroundColor;
		public string popupTitle;
		public string storageTitle;
		public GameObject resourceDisplayPrefab;
		public GameObject resourceObjectPrefab;
		public Material textMaterial;
		public Material textMaterialBig;
		public Material amountMaterial;
		public CCFont amountFont;
		public Material displayMaterial;
		public Material displayShadowMaterial;
		public CCFont displayFont;
		public Material priceMaterial;
		public CCFont priceFont;
	}

	#endregion

	#region PRIVATATE_MEMBERS

	/// <summary>
	/// World z given to every panel position.
	/// </summary>
	private const float DEPTH = -2f;
	private const float DISPLAY_DURATION = 3f;

	[SerializeField] private Material mProgressbarMaterial;
	[SerializeField] private Material backgroundMaterial;
	public ResourceGraphics[] resourceGraphics;

	private ResourceManager mResourceManager;
	private Camera mCamera;

	/// <summary>
	/// Every dictionary here is keyed by Resource. Start fills this one with fixed orders 0 to 4
	/// that follow mResources.
	/// </summary>
	private Dictionary<Resource, ResourceDisplayData> mResourceData = new Dictionary<Resource, ResourceDisplayData>(new ResourceComparer());
	private Dictionary<Resource, GameObject> mResourceDisplays;
	private Dictionary<Resource, CCText> mResourceTexts = new Dictionary<Resource, CCText>(new ResourceComparer());
	private Dictionary<Resource, ProgressBar> mResourceProgressbars = new Dictionary<Resource, ProgressBar>(new ResourceComparer());
	private GameObject mResourceDisplayCarrier;

	private ShopHud mShopHud;

	[HideInInspector] public Vector2 mResourceDisplaySize;
	private Vector3 mResourceScale;

	private GamePadButtonHint mGamePadButtonHint;

	/// <summary>
	/// Fixed iteration order for all loops. It also decides stacking, because slots are handed out
	/// in this order.
	/// </summary>
	private readonly Resource[] mResources = {
		Resource.Gem,
		Resource.HappyStars,
		Resource.Wool,
		Resource.Wood,
		Resource.Petal
	};

	/// <summary>
	/// Set by HideAllResources. While true, panels fade even if they are forced.
	/// </summary>
	private bool mResourcesAreHidden;

	#endregion

	#region PUBLIC_MEMBERS

	public Material materialGrayscaleSprites;
	public Material materialGrayscaleText;
	public Material materialButtonTitle;

	#endregion

	#region ENUMS

	public enum ResourceAnimation {
		kBigSmile,
		kSurprise,
		kSad,
		kSmile,
		kFull
	}

	#endregion

	#region MONO_BEHAVIOUR

	private void Start() {

		// Panel size in world units before densityScale is applied.
		mResourceDisplaySize = new Vector2(0.52325f, 0.1495f);
		mResourceDisplays = new Dictionary<Resource, GameObject>();

		mResourceManager = gameObject.GetComponent<ResourceManager>();
		mCamera = GlobalGameObjects.UICamera;

		// These entries must exist before CreateResourceDisplays runs, because it reads slot
		// values from them.
		mResourceData.Add(Resource.Gem, new ResourceDisplayData(0));
		mResourceData.Add(Resource.HappyStars, new ResourceDisplayData(1));
		mResourceData.Add(Resource.Wool, new ResourceDisplayData(2));
		mResourceData.Add(Resource.Wood, new ResourceDisplayData(3));
		mResourceData.Add(Resource.Petal, new ResourceDisplayData(4));

		CreateResourceDisplays();

		// Both handlers run on every resource change: one refreshes and shows the panel, the other
		// tracks the full-storage state.
		mResourceManager.OnResourceChanged += ShowResource;
		mResourceManager.OnResourceChanged += CheckIfStorageIsFull;

		mShopHud = GlobalGameObjects.ShopHud;
		mShopHud.shopOpenStateChangedCallback += OnShopOpenStateChanged;

	    // Sets the initial full-storage state, so resources that start at their limit are forced
	    // visible from the start.
	    for (int i = 0; i < mResources.Length; i++) {
	        CheckIfStorageIsFull(mResources[i]);
		}
	}

	public Dictionary<Resource, int> GetResourceDisplayOrder() {
		// Gives each resource the fixed order value set in Start, not its current slot.
		return mResourceData.ToDictionary(x => x.Key, y => y.Value.order);
	}

	public float GetResourceDisplayWidth() {
		return mResourceDisplaySize.x * ScreenData.densityScale;
	}

	public float GetResourceDisplayHeight() {
		return mResourceDisplaySize.y * ScreenData.densityScale;
	}

	public float GetCurrentWidth() {
		Camera cam = GlobalGameObjects.UICamera;
		// An orthographic camera shows orthographicSize * 2 world units vertically, so this
		// converts the world width into pixels. It returns 0 while no panel is shown.
		float width = GetResourceDisplayWidth()/(cam.orthographicSize * 2f) * Screen.height;
		return IsVisible() ? width : 0f;
	}

	public Vector3 GetResourceDisplayPosition(Resource resourceType) {
		return mResourceDisplays[resourceType].transform.position;
	}

	#endregion

	#region SETUP

	/// <summary>
	/// Renumbers the slots of visible panels consecutively in mResources order. For example, slots
	/// Gem -1, HappyStars 100, Wool 2, Wood -1, Petal 0 become HappyStars 0, Wool 1, Petal 2.
	/// </summary>
	public void DefineResourceDisplaySlot() {
		// lastFrame is static, so across all instances the renumbering runs at most once per
		// frame, even when several coroutines call it.
		if (lastFrame == Time.frameCount) {
			return;
		}
		lastFrame = Time.frameCount;

		int displaySlotCounter = -1;
		for (int i = 0; i < mResources.Length; i++) {
			ResourceDisplayData rdd = mResourceData[mResources[i]];
			if (rdd.slot == -1) {
				continue;
			}

			displaySlotCounter++;
			rdd.slot = displaySlotCounter;
		}
	}

	private static int lastFrame = -1;

	/// <summary>
	/// Builds the five panel hierarchies under one carrier object and parks them just off the right
	/// edge of the screen.
	/// </summary>
	private void CreateResourceDisplays() {

		mResourceScale = Vector3.one * ScreenData.densityScale;

		if (mResourceDisplayCarrier == null) {
			mResourceDisplayCarrier = new GameObject("resource_display");
			mResourceDisplayCarrier.layer = LayerMask.NameToLayer("UI");
		}

		// With no graphics configured, no panels are built and mResourceDisplays stays empty.
		if (resourceGraphics.Count() <= 0)
			return;

		// At this point every slot is still 0, so the resources get slots 0 to 4.
		DefineResourceDisplaySlot();

		// base display

		for (int i = 0; i < mResources.Length; i++) {

			// Each panel gets an icon prefab under a scaling helper, a text label, a progress bar
			// and a plus icon as children.
			var currentResource = mResources[i];
			var ressourceObject = new GameObject("ResourceAmountDisplay_" + currentResource);
			ressourceObject.transform.parent = mResourceDisplayCarrier.transform;

			// Throws if no entry in resourceGraphics matches this resource.
			var resGraphics = resourceGraphics.Where(x => x.type == currentResource).ToArray()[0];

			var iconDummy = new GameObject("resource_icon_scaling_helper");

			var iconCarrier = (GameObject)Instantiate(resGraphics.resourceDisplayPrefab, ressourceObject.transform.position, Quaternion.identity);
			iconCarrier.transform.parent = iconDummy.transform;
			iconDummy.transform.parent = ressourceObject.transform;

			iconCarrier.transform.localPosition = Vector3.zero;

			iconCarrier.GetComponent<Animator>().enabled = true;

			var textCarrier = new GameObject("textBoxCarrier");
			textCarrier.transform.parent = ressourceObject.transform;

			var ccText = textCarrier.AddComponent<CCText>();
			ccText.Alignment = CCText.AlignmentMode.Center;
			ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
			ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			ccText.Text = mResourceManager.ResourceAmounts[currentResource].ToString();

			ccText.GetComponent<Renderer>().sharedMaterial = resGraphics.displayMaterial;
			ccText.Font = resGraphics.displayFont;
			ccText.Color = Color.white;
			ccText.Width = 4f;
			// Scales the label so its rendered height equals the panel height.
			ccText.transform.localScale = Vector3.one * mResourceDisplaySize.y / ccText.GetComponent<Renderer>().bounds.size.y;

			mResourceTexts.Add(currentResource, ccText);

			var progressBar = ProgressBar.Create(Vector3.zero, mResourceDisplaySize, resGraphics.barBack, resGraphics.barFront, 0f, 1f, GetResourceRatio(currentResource), mProgressbarMaterial, true, true, new Vector3(-0.001f, 0.005f, 0f));
			progressBar.transform.parent = ressourceObject.transform;
			mResourceProgressbars.Add(currentResource, progressBar);

			var plusIcon = new GameObject("plusIcon");
			plusIcon.transform.parent = ressourceObject.transform;
			var sprRendererPlus = plusIcon.AddComponent<SpriteRenderer>();
			sprRendererPlus.sprite = resGraphics.plus;

			ressourceObject.layer = LayerMask.NameToLayer("UI");

			// Moves every descendant, including the prefab's own children, onto the UI layer.
			var utilChildren = ressourceObject.GetComponentsInChildren<Transform>();
			for (int c = 0; c < utilChildren.Length; c++) {
				utilChildren[c].gameObject.layer = LayerMask.NameToLayer("UI");
			}

			ressourceObject.transform.position = mCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height)) + new Vector3(0, 0, -10);

			PositionChildren(iconDummy, textCarrier, plusIcon, mResourceDisplaySize, resGraphics.iconOffset);

			// The shadow is a second CCText under the label. ShowResource later updates the text
			// of both labels.
			var shadow = Helper.CreateTextShadow(textCarrier, resGraphics.displayShadowMaterial, new Vector2(3f/1000f, -3f/1000f), -0.2f, resGraphics.outlineColor);
			shadow.GetComponent<CCText>().Font = resGraphics.displayFont;
			shadow.GetComponent<CCText>().Width = 4;

			var collider = ressourceObject.AddComponent<BoxCollider>();
			// The touch area is 20% larger than the drawn panel.
			collider.size = mResourceDisplaySize*1.2f;

            ressourceObject.AddComponent<ModularInputHandler>();
            ressourceObject.AddComponent<ResourceDisplayInputHandler>().resource = currentResource;
		    ressourceObject.AddComponent<ActivateOnTap>();

			mResourceDisplays.Add(currentResource, ressourceObject);

			// Stacks by slot: a 0.05 top margin, half a panel, then one panel plus 0.025 gap per
			// slot. With densityScale 1 and slot 1: 0.05 + 0.07475 + 0.1745 = 0.29925.
			var height = (0.05f + mResourceDisplaySize.y/2f + (0.025f + mResourceDisplaySize.y)*mResourceData[currentResource].slot) * ScreenData.densityScale;
			var width = (mResourceDisplaySize.x / 2f + 0.05f) * ScreenData.densityScale;
			var topRightScreenAbsolute = ScreenHelper.GetScreenUpperRightCorner(false);
			var topRightScreen = ScreenHelper.GetScreenUpperRightCorner(true);
			// Adding the width to the absolute right edge puts the panel fully outside the screen,
			// ready to slide in.
			ressourceObject.transform.position = new Vector3(topRightScreenAbsolute.x + width, topRightScreen.y - height, DEPTH);

			var rigidbody = ressourceObject.AddComponent<Rigidbody>();
			rigidbody.isKinematic = true;
			rigidbody.useGravity = false;
			ressourceObject.transform.localScale = mResourceScale;

			PlayResourceAnimation(currentResource, ResourceAnimation.kSmile);

			// Starting at -1 means the panels count as expired until a show call resets the timer.
			mResourceData[currentResource].fadeOutTimer = -1f;

		}

		mGamePadButtonHint = mResourceDisplayCarrier.AddComponent<GamePadButtonHint>();
		mGamePadButtonHint.button = GamePadButton.kButtonY;
		mGamePadButtonHint.spriteOffset = Vector3.zero;
		// Scales the Y-button hint to 80% of the panel height.
		mGamePadButtonHint.scale = Vector3.one * 0.8f * (mResourceDisplaySize.y / GlobalGameObjects.GamePadHints.GetSpriteForButton(GamePadButton.kButtonY).bounds.size.y);
	}

	private void PositionChildren(GameObject iconCarrier, GameObject textCarrier, GameObject plusIcon, Vector2 size, Vector3 iconOffset)
	{
		// Scales the icon so that a height of 0.6 fits the panel height.
		iconCarrier.transform.localScale = Vector3.one * (size.y/0.6f);
		iconCarrier.transform.localPosition = new Vector3(0f, 0f, -0.1f) + iconOffset;

		// Scales the plus sprite to half the panel height, using its bounds as measured at this
		// moment.
		plusIcon.transform.localScale = Vector3.one * 0.5f * (size.y / plusIcon.GetComponent<Renderer>().bounds.size.y);
		// Puts the plus icon against the panel's left edge with a 0.015 margin. The negative z
		// values place the icon, plus and label in front of the bar.
		plusIcon.transform.localPosition = new Vector3(-size.x / 2f + plusIcon.GetComponent<Renderer>().bounds.size.x / 2f + 0.015f, 0.005f, -0.1f);

		textCarrier.transform.localPosition = new Vector3(plusIcon.transform.localPosition.x+ 0.19f, 0.0075f, -0.15f);
	}

	#endregion

	#region PUBLIC_FUNCS

	public void ShowResource(Resource resource) {
		ShowResource(resource, false);
	}

	/// <summary>
	/// The force count rises even when the game is not in the Game state, where the call returns
	/// before anything is shown.
	/// </summary>
	public void ShowResource(Resource resource, bool forever) {
		if (forever) {
			mResourceData[resource].numForces++;
		}

		if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Game)
			return;

		GameObject ressourceDisplay = mResourceDisplays[resource];

		mResourceData[resource].fadeOutTimer = DISPLAY_DURATION;
		// Any value other than -1 marks the panel as visible. The next DefineResourceDisplaySlot
		// call replaces it with a real stacking index.
		mResourceData[resource].slot = 100;

		string currentString = mResourceManager.ResourceAmounts[resource].ToString();
		CCText[] cctexts = ressourceDisplay.GetComponentsInChildren<CCText>();
		for (int i = 0; i < cctexts.Length; i++) {
			cctexts[i].Text = currentString;
		}

		UpdateResourceDisplay();

		// If a coroutine is already running it picks up the new timer and slot by itself, so none
		// is started.
		if (!mResourceData[resource].displayStarted) {
			StartCoroutine(UpdateResourceDisplayPosition(resource));
		}
	}

	public void SetResourceCanBeHidden(Resource resource, bool allowHide) {
		mResourceData[resource].allowHide = allowHide;
	}

	/// <summary>
	/// Slides one panel toward its target slot at 2 world units per real second. It ends only once
	/// the panel has gone back off screen with slot -1 and reached that position.
	/// </summary>
	private IEnumerator UpdateResourceDisplayPosition(Resource resource) {
	    var display = mResourceDisplays[resource];
		var resourceData = mResourceData[resource];

        if (resourceData.isAnimated)
            yield break;

        if (GlobalGameObjects.StateHandler.GetState () == StateHandler.State.Menu || GlobalGameObjects.StateHandler.GetState () == StateHandler.State.Transition)
            yield break;

        resourceData.isAnimated = true;
        resourceData.displayStarted = true;

        Vector3 topRightAbsolute;
        Vector3 topRightCurrent;
        ScreenHelper.GetUpperRightScreenCorner(out topRightAbsolute, out topRightCurrent);

        // The target is on screen when the fade timer is positive and off screen otherwise.
        float height = (0.1f + mResourceDisplaySize.y *0.5f + (0.025f+mResourceDisplaySize.y)*resourceData.slot);
        float width = (mResourceDisplaySize.x/2f + 0.05f) * ScreenData.densityScale + (topRightAbsolute.x - topRightCurrent.x);
        float flockSizeHeight = GlobalGameObjects.FlockSizeDisplay.GetHeight();

        var targetPosition = new Vector3(topRightAbsolute.x + width * (resourceData.fadeOutTimer > 0.0f ? -1 : 1), topRightCurrent.y - height - flockSizeHeight, DEPTH);

	    int displaySlot = resourceData.slot;
        mGamePadButtonHint.spriteOffset = targetPosition + new Vector3(-width, height * 0.175f, -0.05f);

		// The loop keeps running after the panel arrives, so that slot changes and the fade
		// countdown are still handled.
		while (display != null && ((display.transform.position - targetPosition).sqrMagnitude > 0f || resourceData.slot != -1)) {

			yield return null;

			// Other panels appearing or leaving shift this panel's slot, which triggers the target
			// recalculation below.
			DefineResourceDisplaySlot();

			if (displaySlot != resourceData.slot)
			{

				ScreenHelper.GetUpperRightScreenCorner(out topRightAbsolute, out topRightCurrent);

				height = (Config.GetPaddingForZPosition(0f) + 0.12f + mResourceDisplaySize.y*0.5f + (0.025f+mResourceDisplaySize.y)*resourceData.slot) * ScreenData.densityScale;
				targetPosition = new Vector3(topRightAbsolute.x - width, topRightCurrent.y - height - flockSizeHeight, DEPTH);

				displaySlot = resourceData.slot;
			}

			if ((display.transform.position - targetPosition).sqrMagnitude > 0f)
			{
				var directional = (targetPosition - display.transform.position);
				var newPosition = display.transform.position;

				// Moving to the right (sliding out) is horizontal only, and moving down or up is
				// vertical only. So a panel first settles its height, then slides in leftward
				// along a straight line.
				var movement = directional.normalized*RealTimesystem.RealDeltaTime*2f;
				// Clamping to the remaining distance prevents overshooting the target.
				if (Mathf.Abs(movement.x) > Mathf.Abs(directional.x) || Mathf.Abs(movement.y) > Mathf.Abs(directional.y))
				{
					movement = directional;
				}

				if (directional.x > 0f)
				{
					movement.y = 0f;
					movement.x = Mathf.Clamp(Mathf.Sign(directional.x)*RealTimesystem.RealDeltaTime*2f, -Mathf.Abs(directional.x), Mathf.Abs(directional.x));
					directional.y = 0f;
				}
				else if (Mathf.Abs(directional.y) > Mathf.Epsilon)
				{
					// The movement is clamped so the panel never passes the target height.
					movement.x = 0f;
					movement.y = Mathf.Clamp(Mathf.Sign(directional.y)*RealTimesystem.RealDeltaTime*2f, -Mathf.Abs(directional.y), Mathf.Abs(directional.y));
				}

				newPosition += movement;
				display.transform.position = newPosition;

				// The gamepad hint follows only the top panel.
				if (resourceData.slot == 0)
				{
					mGamePadButtonHint.spriteOffset = newPosition + new Vector3(-width, height * 0.175f, -0.05f);
				}
			}

			// The timer counts in real time. From DISPLAY_DURATION 3 it reaches -1 after 4
			// seconds, and only then is the panel sent out.
			if (resourceData.allowHide) {
				if (resourceData.numForces <= 0 || mResourcesAreHidden) {
					resourceData.fadeOutTimer-= RealTimesystem.RealDeltaTime;
					if (resourceData.fadeOutTimer <= -1.0f) {
						bool wasOnTop = resourceData.slot == 0;
						// A slot of -1 lets the loop finish once the panel reaches its off-screen
						// target, and removes the panel from the next renumbering.
						resourceData.slot = -1;

						ScreenHelper.GetUpperRightScreenCorner(out topRightAbsolute, out topRightCurrent);

						height = (Config.GetPaddingForZPosition(0f) + 0.05f + mResourceDisplaySize.y*0.5f + (0.025f+mResourceDisplaySize.y)*resourceData.slot) * ScreenData.densityScale;
						targetPosition = new Vector3(topRightAbsolute.x + width, topRightCurrent.y - height, DEPTH);

						if (wasOnTop) {
							mGamePadButtonHint.spriteOffset = targetPosition;
						}
					}
				}
			}
		}
		yield return null;

		// Snaps the panel exactly onto the target after the loop, then clears the flags so a later
		// show can start a new coroutine.
		display.transform.position = targetPosition;

		resourceData.displayStarted = false;
		resourceData.isAnimated = false;

	}

	/// <summary>
	/// Expires every timer, so running coroutines send their panels out on the next frame, forced
	/// or not, except where allowHide is false.
	/// </summary>
	public void HideAllResources() {

	    mResourcesAreHidden = true;
		for (int i = 0; i < mResources.Length; i++) {
			Resource resource = mResources[i];
			mResourceData[resource].fadeOutTimer = -1f;
			mResourceData[resource].displayStarted = false;
		}
	}

	/// <summary>
	/// Only clears the flag. Panels reappear only through later show calls.
	/// </summary>
	public void UnhideResources() {

	    mResourcesAreHidden = false;
	}

	public void ReleaseAllResources() {
		for (int i = 0; i < mResources.Length; i++) {
			ReleaseResource(mResources[i]);
		}
	}

	/// <summary>
	/// Never goes below zero, so extra releases are harmless.
	/// </summary>
	public void ReleaseResource(Resource resource) {
		if (mResourceData[resource].numForces > 0) {
			mResourceData[resource].numForces--;
		}
	}

	public bool IsResourceForced(Resource resource) {
		return (mResourceData[resource].numForces > 0);
	}

	/// <summary>
	/// True while at least one panel has an active display run.
	/// </summary>
	public bool IsVisible() {
		for (int i = 0; i < mResources.Length; i++) {
			if (mResourceData[mResources[i]].displayStarted) {
				return true;
			}
		}
		return false;
	}

	public void ShowTutorial(Resource res) {
		TutorialSystem.GetInstance().ShowTutorial<TutorialIncreaseStorage>(mResourceDisplays[res]);
	}

	public void PlayResourceAnimation(Resource res, ResourceAnimation resAnim) {
		// Guards against calls made before Start has created the dictionary.
		if (mResourceDisplays == null) {
			return;
		}
		string currentAnim;
		switch(resAnim) {
		case ResourceAnimation.kBigSmile:
			currentAnim = "big_smile";
			break;
		case ResourceAnimation.kFull:
			currentAnim = "full";
			break;
		case ResourceAnimation.kSad:
			currentAnim = "sad";
			break;
		case ResourceAnimation.kSmile:
			currentAnim = "smile";
			break;
		case ResourceAnimation.kSurprise:
			currentAnim = "surprise";
			break;
		default:
			currentAnim = string.Empty;
			break;
		}

		mResourceDisplays[res].GetComponentInChildren<Animator>().Play(currentAnim);
	}

	public void UpdateResourceDisplay() {
		for (int i = 0; i < mResources.Length; i++) {
			Resource resource = mResources[i];
			// Unlimited resources show a full bar. The label is rewritten only when the bar value
			// changes.
			var newValue = mResourceManager.IsResourceUnlimited(resource) ? 1F : GetResourceRatio(resource);
			if (mResourceProgressbars[resource].value != newValue)
			{
				mResourceProgressbars[resource].SetValue(newValue);
				mResourceTexts[resource].Text = mResourceManager.ResourceAmounts[resource].ToString();
			}
		}
	}

	/// <summary>
	/// With forever set, each shown resource gains one force, which must be balanced by one
	/// ReleaseResource.
	/// </summary>
	public void ShowAllResources(bool forever = false) {
		for (int i = 0; i < mResources.Length; i++) {
			Resource resource = mResources[i];
			if (mResourceData[resource].fadeOutTimer <= DISPLAY_DURATION) {
				ShowResource(resource, forever);

			    // Skips the smile for full resources so their full animation is kept.
			    if (!mResourceManager.IsAtResourceLimit(resource))
			    {
					PlayResourceAnimation(resource, ResourceAnimation.kSmile);
				}
			}
		}
	}

	public void ShowFullResources() {
		for (int i = 0; i < mResources.Length; i++) {
			Resource resource = mResources[i];
			if (mResourceData[resource].fadeOutTimer <= DISPLAY_DURATION && mResourceManager.IsAtResourceLimit(resource)) {
				ShowResource(resource);
			}
		}
	}

    #endregion

    #region HELPERS

    /// <summary>
    /// This is float division, so a maximum of 0 gives Infinity or NaN rather than an exception.
    /// </summary>
    private float GetResourceRatio(Resource r) {
        return (float)mResourceManager.ResourceAmounts[r] / (float)mResourceManager.ResourceMax[r];
    }

	public ResourceGraphics GetGraphicsForResource(Resource r) {
		return resourceGraphics.Where(x => x.type == r).ToArray()[0];
	}

	/// <summary>
	/// Acts only on changes of state. Becoming full adds one force and plays the full animation.
	/// Leaving full removes one force.
	/// </summary>
	private void CheckIfStorageIsFull(Resource currentResource) {
	    var resourceDisplayData = mResourceData[currentResource];
        var isAtLimit = mResourceManager.IsAtResourceLimit (currentResource);

        // check if resource is at its max
        if (mResourceDisplays.ContainsKey(currentResource))
        {
			if (!resourceDisplayData.isAtLimit && isAtLimit)
			{
				resourceDisplayData.isAtLimit = true;
				ShowResource(currentResource, true);
				PlayResourceAnimation(currentResource, ResourceAnimation.kFull);
			}
			else if (resourceDisplayData.isAtLimit && !isAtLimit)
			{
				resourceDisplayData.isAtLimit = false;
				ReleaseResource(currentResource);
			}
		}
	}

	/// <summary>
	/// Opening the shop forces every panel visible, and closing it releases one force from each.
	/// </summary>
	private void OnShopOpenStateChanged() {
		if (!mShopHud.shopVisible) {
			ReleaseAllResources();
		} else {
			ShowAllResources(true);
		}
	}

	public GameObject[] GetResourceDisplays() {
		return mResourceDisplays.Select(x => x.Value).ToArray();
	}

	public GameObject GetResourceDisplay(Resource resource)
	{
		// Throws if no panel was built for the resource.
		return mResourceDisplays.Where(x => x.Key == resource).Select(x => x.Value).ToArray()[0];
	}

	/// <summary>
	/// Compares Resource values directly and hashes them by their integer value.
	/// </summary>
	public class ResourceComparer : IEqualityComparer<Resource> {

		public bool Equals(Resource x, Resource y)
		{
			return x == y;
		}

		public int GetHashCode(Resource x)
		{
			return (int)x;
		}
	}

	#endregion

}
