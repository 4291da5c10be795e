using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Handles the decayment of an object
/// </summary>
public abstract class DecayHandler : MonoBehaviour, IActivatableOnTap, IPoolable, ISavegameSerializeable {
	/// <summary>
	/// Particles per unit area of the rebuild mesh
	/// </summary>
	public static float REBUILD_PARTICLE_FACTOR = 20;

	/// <summary>
	/// Duration of fading the decayBar in and out
	/// </summary>
	protected static float FADE_DURATION = 0.25f;

	/// <summary>
	/// Duration of the decaybar being shown after being used or damaged
	/// </summary>
	protected static float SHOW_DURATION = 2.5f;

	/// <summary>
	/// Value of decayment - only use if you know what you're doing
	/// </summary>
	[SaveGameValue]
	public float decayValue {
		get { return _decayValue; }
		set {
			// The previous value is kept so HandleDecayChanged can detect crossing the 0.001
			// threshold in either direction.
			float lastValue = _decayValue;
			_decayValue = value;
			// Every assignment, including setting the same value, refreshes the bar and may start
			// or stop the decayed coroutine.
			HandleDecayChanged(lastValue, value);
		}
	}
	/// <summary>
	/// Starts at 1, meaning fully intact; 0.001 or less counts as decayed.
	/// </summary>
	private float _decayValue = 1; // stores internal data

	/// <summary>
	/// Gameobject to show if undecayed, ie. complete
	/// </summary>
	public GameObject completeObject;

	/// <summary>
	/// Gameobject to show if damaged, ie. broken
	/// </summary>
	public GameObject brokenObject;

	/// <summary>
	/// Particles played when decayment begins
	/// </summary>
	public GameObject decayParticle;

	/// <summary>
	/// particle (papers?) mesh for decay particle system
	/// </summary>
	public Mesh particleMesh;

	/// <summary>
	/// particle (papers?) mesh for rebuild particle system
	/// </summary>
	public Mesh particleMeshRebuild;

	/// <summary>
	/// MonoBehaviours to de/activate when the object is de/decayd
	/// </summary>
	public MonoBehaviour[] completeScripts;

	/// <summary>
	/// Duration until the object is decayd
	/// </summary>
	public float minutesToDecay = 100;

	/// <summary>
	/// Duration until the decayd object is removed
	/// </summary>
	public float minutesToBeRemoved = 24 * 60;

	/// <summary>
	/// Amount to lose per plat interaction
	/// </summary>
	public float durabilityUsePerActivation = 0.005f;

	/// <summary>
	/// Material of the decay bar
	/// </summary>
	public Material decayBarMaterial;

	/// <summary>
	/// Front view of the decay bar
	/// </summary>
	public Sprite decayBarFrontA;

	/// <summary>
	/// Alternative front view of the decay bar
	/// </summary>
	public Sprite decayBarFrontB;

	/// <summary>
	/// Back view of the decay bar
	/// </summary>
	public Sprite decayBarBack;

	protected bool mIsCurrentlyShowingDecayBar = false;

	/// <summary>
	/// Script of the decay bar, controlling the progress bar
	/// </summary>
	protected ProgressBar mDecayProgressBar;

	/// <summary>
	/// Carrier gameobject of decay bar components
	/// </summary>
	protected GameObject mProgressBarCarrier;

	/// <summary>
	/// Non-null while the removal countdown runs; used to avoid starting it twice and to stop it on
	/// repair.
	/// </summary>
	private IEnumerator mDecayedAction = null;

	private ActivateOnTap mActivateOnTap;
	protected bool mDecayOverTime = false;

	/// <summary>
	/// Counter, not a flag: each ShowDecayBar(true) needs a matching HideDecayBar(true) before the
	/// bar can fade out.
	/// </summary>
	private int mForcedDecayBar = 0;

	private float mDecayBarTimer = 0;
	private IEnumerator mBarUpdateAction = null;
	private IEnumerator mBarFadeAction = null;
	private IEnumerator mTimerUpdateAction = null;

	private bool mPopupAllowed = false;
	private bool mIsRebuilding = false;
	private GameObject mRebuildFX = null;

	/// <summary>Called if the amount of decay just lowered to 0.</summary>
	protected abstract void OnObjectDecayed();

	/// <summary>
	/// Initial call
	/// </summary>
	protected virtual void Init() {
		// Must run before decay reaches zero, since UpdateDecayed registers with mActivateOnTap
		// without a null check.
		mActivateOnTap = GetComponent<ActivateOnTap>();
		CreateDecayBar();
	}

	public virtual void OnBuild() {
		StartCoroutine(PlayRebuildAnimation());
	}

	/// <summary>
	/// Coroutine to dispose the object
	/// </summary>
	private IEnumerator UpdateDecayed() {
		mPopupAllowed = false;

		GameObject particle = null;
		if (decayParticle != null) {
			particle = Instantiate(decayParticle, transform.position + Vector3.back * 0.05f, Quaternion.identity) as GameObject;

			MeshFilter particleMeshfilter = particle.GetComponent<MeshFilter>();
			if (particleMeshfilter != null) {
				particleMeshfilter.mesh = particleMesh;
			}
		}

		// The broken visual is swapped in after the particles have had 0.3 seconds to cover the
		// change.
		yield return new WaitForSeconds(0.3f);
		UpdateVisual();
		if (particle != null) {
			particle.GetComponent<ParticleEmitter>().emit = false;
		}

		// Registering makes the broken object tappable so the rebuild popup can be requested.
		mActivateOnTap.RegisterActivatable(this);

		InputHandler handler = GetComponent<InputHandler>();

		// minutesToBeRemoved is in minutes; the default 24 * 60 gives 86400 seconds of countdown.
		float timer = minutesToBeRemoved * 60;
		while (timer > 0) {
			// Blocks the popup during the first second, so the tap that caused the decay does not
			// also open it.
			mPopupAllowed = timer < (minutesToBeRemoved * 60 - 1);

			// A rebuild in progress cancels removal; PlayRebuildAnimation takes over from here.
			if(mIsRebuilding) {
				yield break;
			}

			if(handler == null) {
				handler = GetComponent<InputHandler>();
			}

			// do not decay, if there still is some input
			if (handler == null || (!handler.HasUserInput() && !(handler is PlaceablePropInputHandler))) {
                timer -= Time.deltaTime;
			}

			yield return null;
		}

		// tutorial step
		TutorialSystem.GetInstance().OnObjectRemoved(gameObject);

		// Subclasses get their last hook before Die shrinks the object and pools or destroys it.
		OnWillBeRemoved();
		gameObject.AddComponent<Die>();
	}

	protected abstract void OnWillBeRemoved();

	/// <summary>
	/// Update the content of the gameobject 
	/// </summary>
	private void UpdateVisual() {
		// Objects without both visuals keep their appearance; completeScripts are then also left
		// untouched.
		if (completeObject == null || brokenObject == null) {
			return;
		}

		if (isDecayed) {
			brokenObject.SetActive(true);
			completeObject.SetActive(false);
			for (int i = 0; i < completeScripts.Length; i++) {
				completeScripts[i].enabled = false;
			}

		} else {
			brokenObject.SetActive(false);
			completeObject.SetActive(true);
			for (int i = 0; i < completeScripts.Length; i++) {
				completeScripts[i].enabled = true;
			}
		}
	}

	/// <summary>
	/// Handles the event about changing damage level. Called internally
	/// </summary>
	private void HandleDecayChanged(float oldDecay, float newDecay) {
		// The bar value is refreshed only while the bar's display countdown is running.
		if (mDecayBarTimer > 0) {
			UpdateProgressBar();
		}

		// newly decayd
		if (oldDecay > 0.001f && newDecay <= 0.001f) {
			// tutorial step
			TutorialSystem.GetInstance().OnObjectRemoved(gameObject);

			OnObjectDecayed();

			// Guards against a second removal coroutine if the value dips below the threshold
			// again before a repair.
			if (mDecayedAction == null) {
				mDecayedAction = UpdateDecayed();
				StartCoroutine(mDecayedAction);
			}

		// newly repaired
		} else if (oldDecay <= 0.001f && newDecay > 0.001f) {
			// tutorial step
			TutorialSystem.GetInstance().OnObjectRemoved(gameObject);

			UpdateVisual();
			// Repairing stops the pending removal so the object is not destroyed after being
			// rebuilt.
			if (mDecayedAction != null) {
				StopCoroutine(mDecayedAction);
				mDecayedAction = null;
			}
		}
	}

	/// <summary>
	/// Shows the decay bar for a duration
	/// </summary>
	/// <param name="duration">Duration the decay bar should show</param>
	public void ShowDecayBar(float duration) {
		UpdateProgressBar();

		// Keeps the longer of the remaining and requested times, so a short request never cuts a
		// longer display.
		mDecayBarTimer = Mathf.Max(mDecayBarTimer, duration);
		if (mTimerUpdateAction == null) {
			mTimerUpdateAction = UpdateDecayTimer();
			StartCoroutine(mTimerUpdateAction);
		}

		if (!mIsCurrentlyShowingDecayBar) {
			if (mBarFadeAction != null) {
				StopCoroutine(mBarFadeAction);
			}
			mBarFadeAction = ActivateDecayBar();
			StartCoroutine(mBarFadeAction);

			if (mBarUpdateAction == null) {
				mBarUpdateAction = UpdateDecayBarPosition();
				StartCoroutine(mBarUpdateAction);
			}
		}
	}

	/// <summary>
	///  Shows the decay bar indefinitely until hidden with HideDecayBar()
	/// </summary>
	/// <param name="stayOpen">If set to true stay open.</param>
	public void ShowDecayBar(bool stayOpen = false) {
		UpdateProgressBar();

		if (stayOpen) {
			mForcedDecayBar++;
		}

		if (!mIsCurrentlyShowingDecayBar) {
			if (mBarFadeAction != null) {
				StopCoroutine(mBarFadeAction);
			}
			mBarFadeAction = ActivateDecayBar();
			StartCoroutine(mBarFadeAction);

			if (mBarUpdateAction == null) {
				mBarUpdateAction = UpdateDecayBarPosition();
				StartCoroutine(mBarUpdateAction);
			}
		}
	}

	/// <summary>
	/// Countdown until the decay bar will be hidden
	/// </summary>
	private IEnumerator UpdateDecayTimer() {
		// Ends once the timer goes below zero, then hides the bar unless it is held open by the
		// counter.
		while (mDecayBarTimer >= 0) {
			mDecayBarTimer -= Time.deltaTime;
			yield return null;
		}

		HideDecayBar();
		mTimerUpdateAction = null;
	}

	/// <summary>
	/// Activates the decay bar - show bar fading in
	/// </summary>
	protected IEnumerator ActivateDecayBar() {
		mIsCurrentlyShowingDecayBar = true;
		if (!mProgressBarCarrier.activeSelf) {
			mProgressBarCarrier.SetActive(true);
		}

		mProgressBarCarrier.SetActive(true);
		// Resumes from the current scale, so interrupting a fade-out continues smoothly instead of
		// jumping to 0.
		float percentage = mProgressBarCarrier.transform.localScale.x;
		while (percentage < 1) {
			percentage += Time.deltaTime / FADE_DURATION;
			mProgressBarCarrier.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, percentage);

			// With FADE_DURATION 0.25, about 15 frames at 60 fps reach full scale.
			yield return new WaitForEndOfFrame();
		}

		mProgressBarCarrier.transform.localScale = Vector3.one;
		yield return null;

		mBarFadeAction = null;
	}

	/// <summary>
	/// Hides the decay bar if stay open wasnt set to true by ShowDecayBar(fals)
	/// </summary>
	/// <param name="stayOpen">If set to true stay open.</param>
	public void HideDecayBar(bool stayOpen = false) {
		if (stayOpen) {
			mForcedDecayBar = Mathf.Max(mForcedDecayBar - 1, 0);
		}

		if (mForcedDecayBar == 0 && mIsCurrentlyShowingDecayBar) {
			if (mBarFadeAction != null) {
				StopCoroutine(mBarFadeAction);
			}
			mBarFadeAction = RemoveDecayBar();
			StartCoroutine(mBarFadeAction);
		}
	}

	/// <summary>
	/// Fades the progress bar out
	/// </summary>
	protected IEnumerator RemoveDecayBar() {
		mIsCurrentlyShowingDecayBar = false;
		// Mirrors ActivateDecayBar: a bar at scale 0.6 starts at 0.4 progress and needs only the
		// remaining 0.15 seconds.
		float percentage = 1 - mProgressBarCarrier.transform.localScale.x;
		while (percentage < 1) {
			percentage += Time.deltaTime / FADE_DURATION;
			mProgressBarCarrier.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, percentage);

			yield return new WaitForEndOfFrame();
		}

		mProgressBarCarrier.transform.localScale = Vector3.zero;
		if (mProgressBarCarrier.activeSelf) {
			mProgressBarCarrier.SetActive(false);
		}

		yield return null;

		mBarFadeAction = null;
		// Position tracking stops only after the bar is fully hidden.
		if (mBarUpdateAction != null) {
			StopCoroutine(mBarUpdateAction);
			mBarUpdateAction = null;
		}
	}

	/// <summary>
	/// Description of the popup
	/// </summary>
	protected virtual string GetPopupDescription() {
		return galrerel.Language.Get("T_POPUP_REBUILD_OBJECT");
	}

	/// <summary>
	/// Gets the cost of the object
	/// </summary>
	protected virtual List<ShopItem.CurrencyPrices> GetObjectPrice() {
		PlaceableObjectData d = GetComponent<PlaceableObjectData>();
		if ((d != null) && (d.GetShopItem() != null)) {
			// Zero-amount prices are dropped so the popup and payment see only currencies actually
			// charged.
			return d.GetShopItem().itemPrice.Where(x => x.amount > 0).ToList();
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Show the popup which includes possible purchase of the object
	/// </summary>
	protected virtual void RequestRebuild(Vector3 screenPosition) {
		if (mPopupAllowed && !mIsRebuilding) {
			string title = GetPopupDescription();
			List<ShopItem.CurrencyPrices> prices = GetObjectPrice();
			// Objects without a shop item are rebuilt for free via a plain yes/no popup.
			if(prices == null) {
				PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters() {
					Title                   = title,
					CallbackConfirm         = OnRebuildAccepted,
					ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
					AddBackgroundPlane      = true
				});
			} else {
				PopupQueue.CreatePopup<PopupYesNoPrice>(new PopupQueue.PopupYesNoPriceParameters() {
					Title                   = title,
					Prices                  = prices.ToArray(),
					CallbackConfirm         = OnRebuildAccepted,
					ResourceDisplayVisibility = PopupQueue.Visibility.kOpen,
					AddBackgroundPlane      = true
				});
			}

			GoogleAnalyticsHandler.LogView("REBUILD_OBJECT_POPUP");
		}
	}

	/// <summary>
	/// Called when the popup was confirmed
	/// </summary>
	private void OnRebuildAccepted() {
		List<ShopItem.CurrencyPrices> prices = GetObjectPrice();
		if(prices != null) {
			// check for each individual resource
			bool isEnoughResources = true;			
			// Stops at the first resource the player lacks.
			for(int i=0; i<prices.Count && isEnoughResources; i++) {
				if(!GlobalGameObjects.ResourceManager.HasResource(prices[i].resource, prices[i].amount)) {
					isEnoughResources = false;
				}
			}
			
			if(isEnoughResources) {
				PayAndRebuild();
			} else {
				// Missing resources can be covered with gems; PayAndRebuild is run only after that
				// popup confirms.
				int gemsCost = ResourceManager.GetGemCostForMissingResources(prices);
				ShopItem.CurrencyPrices[] missingPrices = ResourceManager.GetMissingResources(prices);
				ResourceManager.CreatePayWithGemsPopup(PayAndRebuild, null, gemsCost, missingPrices);
			}
		} else {
			OnRebuild();
			mIsRebuilding = true;
		}
	}

	private void PayAndRebuild() {
		ResourceManager resourceManager = GlobalGameObjects.ResourceManager;
		List<ShopItem.CurrencyPrices> prices = GetObjectPrice();
		int gemsCost = ResourceManager.GetGemCostForMissingResources(prices);
		for(int i=0; i<prices.Count; i++) {
			// Takes at most what the player owns, so the gem-covered shortfall is not charged
			// again as resources.
			resourceManager.UseResource(prices[i].resource, Mathf.Min(prices[i].amount, resourceManager.ResourceAmounts[prices[i].resource]));
			// Per-resource spending is logged only when no gems were involved; otherwise one gem
			// event is logged.
			if(gemsCost == 0 && prices[i].amount > 0) {
				GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + prices[i].resource.ToString().ToUpper(), "rebuild " + name, prices[i].amount);
			}
		}

		if(gemsCost > 0) {
			GoogleAnalyticsHandler.LogEvent("SPENT_RESOURCE_" + Resource.Gem.ToString().ToUpper(), "rebuild " + name, gemsCost);
		}

		OnRebuild();
		// Set after OnRebuild starts the animation; UpdateDecayed sees it on its next frame and
		// stops the removal.
		mIsRebuilding = true;
	}

	/// <summary>
	/// Resets the decay value
	/// </summary>
	protected virtual void OnRebuild() {
		PlaceableObjectData d = GetComponent<PlaceableObjectData>();
		if((d != null) && (d.GetShopItem() != null)) {
			d.GetShopItem().UpdateChallenges(1, gameObject);
		}

		StartCoroutine(PlayRebuildAnimation());

		MasterAudio.PlaySound3DAtTransform("ObjectRebuild", transform, 1, null, 0.05f, null, false, false);
	}

	/// <summary>
	/// Shows blinking for a duration with fx particles and enables the object afterwards
	/// </summary>
	protected virtual IEnumerator PlayRebuildAnimation(){
		GameObject prefab	= GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/Props/prefBuildFX");
		mRebuildFX	= Instantiate(prefab, transform.position, Quaternion.identity) as GameObject;
		mRebuildFX.transform.parent	= transform;
		Animator toolAnimator	= mRebuildFX.GetComponent<Animator>();
		Transform toolParent	= mRebuildFX.transform.GetChild(0);
		Transform toolSaw	= toolParent.FindChild("saw_transform");
		Transform toolHammer= toolParent.FindChild("hammer_transform");

		// set particle fx mesh
		MeshFilter particleMeshfilter = mRebuildFX.GetComponent<MeshFilter>();
		if(particleMeshfilter != null) {
			particleMeshfilter.mesh = particleMeshRebuild;
		}

		// setup particle-count
		Bounds meshBounds = particleMeshRebuild.bounds;
		// Particle count scales with the front area: a 2 x 1.5 mesh gives floor(2 * 1.5 * 20) = 60
		// particles.
		int particleAmount = Mathf.FloorToInt(meshBounds.size.x * meshBounds.size.y * REBUILD_PARTICLE_FACTOR);
		ParticleEmitter pe = mRebuildFX.GetComponent<ParticleEmitter>();
		pe.minEmission = particleAmount;
		pe.maxEmission = particleAmount;

		// switch visual state on half way through
		bool showingCompleteObject = false;
		float timer = 0;
		float duration = 3;

		// move particlesystem to center
		mRebuildFX.transform.localPosition = new Vector3(0, 0.3f, - meshBounds.size.z / 2);

		// The first tool switch comes 1.49 seconds in, then every 1.5 seconds, so a 3 second
		// rebuild shows the hammer, the saw, then the hammer again.
		float toolTimer = 1.45f + 0.04f;
		bool isHammer = true;
		toolSaw.gameObject.SetActive(false);
		toolHammer.gameObject.SetActive(false);
		toolAnimator.SetBool("useHammer", true);

		while(timer < duration) {
			timer += Time.deltaTime;

			toolTimer -= Time.deltaTime;
			if(toolTimer <= 0) {
				// switch tools
				if (isHammer){
					toolAnimator.SetBool("useHammer", false);
					toolHammer.gameObject.SetActive(false);
					toolSaw.gameObject.SetActive(true);
					isHammer = false;
				}else{
					toolAnimator.SetBool("useHammer", true);
					toolHammer.gameObject.SetActive(true);
					toolSaw.gameObject.SetActive(false);
					isHammer = true;
				}
				toolParent.localPosition	= RandomPositionInBounds(meshBounds, toolParent.localPosition);
				toolTimer = 1.5f;
			}

			// The hammer appears after 0.15 seconds; until then the complete object cannot be
			// swapped in, since this branch takes precedence.
			if (timer > 0.15f && !toolHammer.gameObject.activeSelf && isHammer){
				toolHammer.gameObject.SetActive(true);
			}else if(!showingCompleteObject && timer > duration / 2) {
				// visual updates
				if(brokenObject != null && brokenObject.activeSelf) {
					brokenObject.SetActive(false);
				}

				if(completeObject != null && !completeObject.activeSelf) {
					completeObject.SetActive(true);
				}

				StartCoroutine(ItemPlaceable.Bounce(gameObject, false));

				showingCompleteObject = true;
			}

			yield return new WaitForEndOfFrame();
		}
		// extra impact for the appearance of the object ;)
		StartCoroutine(ItemPlaceable.Bounce(gameObject, false));

		ItemPlaceable.SpawnHappyStars(completeObject, particleMesh);
		mRebuildFX.GetComponent<ParticleEmitter>().emit = false;

		// Resetting decay triggers the repaired branch of HandleDecayChanged, which also stops any
		// removal coroutine.
		decayValue = 1;
		mActivateOnTap.UnregisterActivatable(this);

		mPopupAllowed = false;

		OnBuildDone();

		// The effect object stays 5 seconds so its emitted particles can finish before being
		// destroyed.
		yield return new WaitForSeconds(5);

		Destroy(mRebuildFX);
		mRebuildFX = null;

		// Cleared only at the very end, so the popup stays blocked during the whole effect.
		mIsRebuilding = false;

		yield return null;
	}

	private Vector3 RandomPositionInBounds(Bounds bounds, Vector3 position) {
		float x = 0;
		if(position.x > bounds.center.x) {
			// Picks the opposite half of the bounds from the tool's current x, so each switch
			// moves the tool across, keeping 0.5 from the edge.
			x	= Random.Range(bounds.min.x + 0.5f, bounds.center.x);
		}else{
			x	= Random.Range(bounds.center.x, bounds.max.x - 0.5f);
		}
		Vector3 newPosition	= new Vector3(
			x,
			Random.Range(bounds.min.y + 0.5f, bounds.max.y - 0.5f),	// height
			-0.5f
		);
		return newPosition;
	}

	/// <summary>
	/// Hook-function to indicate that the object has been loaded / rebuild
	/// </summary>
	protected virtual void OnBuildDone() {
	}

	/// <summary>
	/// Decays the object over time if enabled
	/// </summary>
	private void Update() {
		if (mDecayOverTime && !isDecayed) {
			OnObjectActive(Time.deltaTime);
		}
	}

	/// <summary>
	/// Creates the bar for showing the decayment value
	/// </summary>
	protected virtual void CreateDecayBar() {
		// create overview
		mProgressBarCarrier = new GameObject("decayBarCarrier");
		// Parented under a shared root rather than this object, so the bar is not scaled or hidden
		// with the object.
		mProgressBarCarrier.transform.parent = ProgressBar.progressbarRoot.transform;

		// create progress bar
		mDecayProgressBar = ProgressBar.Create(Vector3.zero, new Vector3(0.48f, 0.075f), decayBarBack, decayBarFrontA, decayBarFrontB, 0, 1, decayValue, decayBarMaterial);
		mDecayProgressBar.gameObject.transform.parent = mProgressBarCarrier.transform;
		mDecayProgressBar.transform.localPosition = Vector3.zero;

		// configure progress bar
		mProgressBarCarrier.transform.localScale = Vector3.zero;
		mDecayProgressBar.SetLayer(LayerMask.NameToLayer("UI"));

		mProgressBarCarrier.SetActive(false);
	}

	/// <summary>
	/// Adjusts the progress bar position upwards
	/// </summary>
	private IEnumerator UpdateDecayBarPosition() {
		InputHandler inputHandler = GetComponent<InputHandler>();
		while (true) {
			if (inputHandler == null) {
				inputHandler = GetComponent<InputHandler>();
			}

			// Repositioned every frame so the bar follows the object while it is moved.
			mProgressBarCarrier.transform.position = inputHandler.GetPositionForDecayBar();

			yield return null;
		}
	}

	/// <summary>
	/// Sets the progress bar value
	/// </summary>
	private void UpdateProgressBar() {
		if (mDecayProgressBar != null) {
			mDecayProgressBar.SetValue(decayValue);
		}
	}

	#region public usage

	/// <summary>
	/// Call if the player actively used the object
	/// </summary>
	public virtual void OnObjectUse() {
		decayValue -= durabilityUsePerActivation;
		// Uses the timed overload, so the bar hides again after 5 seconds.
		ShowDecayBar(5);
	} 

	/// <summary>
	/// Called if this object spans for a short time ie. event due to player walking away - invokes only if valid object
	/// </summary>
	/// <param name="timeActive">Alteration of value with respect to time</param>
	protected virtual void OnObjectActive(float timeActive) {
		float secondsPerMinute = 60f;
		float minutes = timeActive/secondsPerMinute;
		if(!isDecayed) {
			// With minutesToDecay 100, one minute of activity removes 0.01 of decay value.
			decayValue -= minutes/minutesToDecay;
		}
	}

	/// <summary>
	/// Reduces the objects maximum durability by 'durability'
	/// </summary>
	/// <param name="durability">Damage the object receives</param>
	public virtual void ObjectLostDurability(float durability) {
		decayValue -= durability;
	}
	#endregion
	#region MonoBehaviour functions

	/// <summary>
	/// Unregister activatable
	/// </summary>
	public virtual void OnDestroy(){
		if (mActivateOnTap != null){
			mActivateOnTap.UnregisterActivatable(this);
			mPopupAllowed = false;
		}
	}
	#endregion

	#region IActivatableOnTap implementation
	
	/// <summary>
	/// Enables decayment, changing visual appearance
	/// </summary>
	public virtual void OnActivated() {
		mPopupAllowed = false;
		decayValue = 1;
	}

	/// <summary>
	/// Disables decayment
	/// </summary>
	public virtual void OnDeactivated() {
		// Deactivation, such as returning to a pool, stops all coroutines; mProgressBarCarrier
		// must exist at this point.
		mProgressBarCarrier.SetActive(false);
		mIsCurrentlyShowingDecayBar = false;
		
		if (mDecayedAction != null) {
			StopCoroutine(mDecayedAction);
			mDecayedAction = null;
		}
		
		if (mBarFadeAction != null) {
			StopCoroutine(mBarFadeAction);
			mBarFadeAction = null;
		}
		
		if (mBarUpdateAction != null) {
			StopCoroutine(mBarUpdateAction);
			mBarUpdateAction = null;
		}
		
		if (mTimerUpdateAction != null) {
			StopCoroutine(mTimerUpdateAction);
			mTimerUpdateAction = null;
		}
		
		if (mRebuildFX != null) {
			Destroy(mRebuildFX);
			mRebuildFX = null;
		}
		
		// An interrupted rebuild is completed instantly so the object is not left broken after it
		// was paid for.
		if (mIsRebuilding) {
			mIsRebuilding = false;
			if (brokenObject != null){
				brokenObject.SetActive(false);
			}
			if (completeObject != null){
				completeObject.SetActive(true);
			}
			StartCoroutine(ItemPlaceable.Bounce(gameObject, false));
			decayValue = 1;
			mActivateOnTap.UnregisterActivatable(this);
			
			mPopupAllowed = false;
			
			OnBuildDone();
		}
		
		mIsCurrentlyShowingDecayBar = false;
		if(mProgressBarCarrier != null) { mProgressBarCarrier.SetActive(false); }
	}

	#endregion

	#region IPoolable

	/// <summary>
	/// Sets up the decay bar
	/// </summary>
	public virtual void OnCreated(){
		Init();
	}
	
	public int GetPoolPriority() {
		return 1;
	}

	#endregion

	#region ISavegameSerializeable

	// do nothing -> isSerializable is not getting checked anywhere
	public void OnLoad() {}

	#endregion

	#region IActivatableOnTap

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod) {
		return false; // no hold to repair
	}
	
	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod) {
		if(!justCleanUp) {
			// A cleanup tap does not open the rebuild popup.
			RequestRebuild(screenPosition);
		}

		return false; // never unregister
	}
	
	public int GetPriority() {
		return 0;
	}
	
	public bool ReceiveHitEvents() {
		return true;
	}
	#endregion
	
	public bool isDecayed { get { return decayValue <= 0.001f; } }

}
