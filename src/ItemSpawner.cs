using UnityEngine;
using System.Collections;

/// <summary>
/// Add this to an object to act like a "resource spawner".
/// Upon Click/tap/swipe item will be spawned out of the center of the gameobject.
/// The item to spawn must be pooled with the ObjectPool.
/// </summary>
public class ItemSpawner : IInputModule, IPoolable, ISavegameSerializeable
{
	private InputHandler _inputHandler;
	private InputHandler mInputHandler {
		get {
			// Searches this object and its parents and caches the first InputHandler found; later
			// calls reuse it.
			for (Transform tr = transform; _inputHandler == null && tr != null; tr = tr.parent)
				_inputHandler = tr.GetComponent<InputHandler>();
			return _inputHandler;
		}
	}

	public delegate void ItemSpawnedCallback ();


	/// Taps required to make the item spawn.
	public int tapsPerEmission = 1;
	/// Emissions before the spawner counts as harvested.
	public int initialAmount = 3;
	/// Used charges
	int _usedCharges;

	[SaveGameValue]
	public int usedCharges {
		get {
			return this._usedCharges;
		}
		set {
			_usedCharges = value;
		}
	}
	///Items spawned on tap per fully charged.
	public int itemsPerCharge;
	/// Minimum interval to "re-harvest" spawner.
	public float minHarvestInterval;
	/// Max. interval to "re-harvest" spawner.
	public float maxHarvestInterval;
	public bool destroyOnHarvest;
	/// Item of which instances will be spawned. Must be pooled.
	public ObjectPool.ObjectType itemType;
	/// Particle System to add on this.
	public GameObject particleSystemGameObject;
	/// Dust effect.
	public GameObject dustParticleSystem;
	/// Is spawner paused (by default not)?
	public bool paused;
	/// Time to glitter.
	private float _timeToGlitter = 1f;
	[SaveGameValue]
	public float timeUntilAvailable {
		get {
			return _timeToGlitter;
		}
		set {
			_timeToGlitter = value;
		}
	}

	public Mesh particleMesh;
	private bool mIsGlittering;
	private ParticleEmitter mParticleInstance;

	/*
	 * Everything about Input and Collecting
	 */
	private Vector3 mInputLocation = Vector3.zero;
	public ItemSpawnedCallback OnItemSpawned;
	public bool canBeHarvested { get; protected set; }

	private float mTimeInputBegan;
	private int mTapped = 0;
	private float mTimeToResetTaps;

	public override bool WantsToClaim ()
	{
		return true;
	}

	float GetDurationToGlitter ()
	{
		// Picks a uniform random wait, e.g. min 10 and max 20 gives anything from 10 to 20
		// seconds.
		return minHarvestInterval + (maxHarvestInterval - minHarvestInterval) * Random.value;
	}

	/// <summary>
	/// Sets the timer.
	/// </summary>
	/// <param name="time">Time until spawner can be harvested.</param>
	public void SetTimer (float time)
	{
		timeUntilAvailable = time;
	}

	void CheckGlitterTimer ()
	{
		if (timeUntilAvailable <= 0f) {
			AllowResourceHarvest ();

			// Puts a 3-second retry on the timer if harvesting was allowed but glitter did not
			// start.
			if (!mIsGlittering) {
				timeUntilAvailable = 3f;
			}
		}
	}

	void Update ()
	{
		if (paused) {
			return;
		}

		// If we're not glittering, we're just waiting until the next harvest time
		if (!mIsGlittering) {
			timeUntilAvailable -= Time.deltaTime;
			CheckGlitterTimer ();
		} else if ((mTimeToResetTaps > 0) && (mTapped < tapsPerEmission)) {
			mTimeToResetTaps -= Time.deltaTime;
			if (mTimeToResetTaps <= 0) {
				mTapped = 0;
				mTimeToResetTaps = 0;
			}
		}
	}

	/// <summary>
	/// Adds the glitter effect.
	/// </summary>
	public virtual void AllowResourceHarvest ()
	{
		AddGlitterEffect ();
		canBeHarvested = true;
	}

	public void AddGlitterEffect ()
	{
		if (!mIsGlittering) {
			mIsGlittering = true;
			StartCoroutine ("HandleGlitterEffect");

			// Raises input priority while harvestable; RemoveGlitterEffect restores it to 100.
			mInputHandler.SetPriority (1000);
		}
	}

	/// <summary>
	/// Removes the glitter effect.
	/// </summary>
	public void RemoveGlitterEffect ()
	{
		mIsGlittering = false;

		if (mParticleInstance != null) {
			mParticleInstance.maxEmission = 0;
			mParticleInstance.minEmission = 0;
		}

		// Stopped by name, which only works because it was started by name.
		StopCoroutine ("HandleGlitterEffect");
		mInputHandler.SetPriority (100);
	}

	IEnumerator HandleGlitterEffect ()
	{
		float maxParticlesPerUnit = 20;
		float minParticlesPerUnit = 3.5f;

		BounceOnTap bounceOnTap = null;
		Transform tr = transform;
		while (bounceOnTap == null && tr != null) {
			bounceOnTap = tr.GetComponent<BounceOnTap> ();
			tr = tr.parent;
		}

		float timer = 0;
		float timeToMinParticles = 10;
		float timeBetweenBounces = 5;
		float timeToNextBounce = timeBetweenBounces;

		while (true) {
			timer += Time.deltaTime;
			// Emission fades from 20 to 3.5 particles per unit of mesh area over 10 seconds and
			// then holds.
			float ratio = Mathf.Clamp01 (timer / timeToMinParticles);

			if (mParticleInstance != null) {
				// Needs particleMesh set whenever a particle instance exists, since its bounds
				// size the emission.
				mParticleInstance.maxEmission = particleMesh.bounds.size.x * particleMesh.bounds.size.y * Mathf.Lerp (maxParticlesPerUnit, minParticlesPerUnit, ratio);
				mParticleInstance.minEmission = mParticleInstance.maxEmission * 0.8f;
			}
			// Bounces every 5 seconds while glittering, if a BounceOnTap is on this object or a
			// parent.
			if (timer > timeToNextBounce) {
				timeToNextBounce += timeBetweenBounces;

				if (bounceOnTap != null) {
					if (itemType != ObjectPool.ObjectType.kDefaultResourcePetal) {
						bounceOnTap.TriggerBounce (false, .5f, 1.05f);
					} else {
						bounceOnTap.TriggerBounce (false, 0.25f, 1.1f);
					}
				}
			}

			yield return new WaitForEndOfFrame ();
		}
	}

	/// <summary>
	/// Called when [tapped].
	/// </summary>
	void OnTapped ()
	{
		// Only react if item can be harvested and the input was short enough to count as a tap
		if ((canBeHarvested) && (Time.time - mTimeInputBegan < Config.TapDuration)) {
			// Depth is the z distance from camera to spawner, so the screen point lands on the
			// spawner's plane.
			Vector3 worldPos = Camera.main.ScreenToWorldPoint (new Vector3 (mInputLocation.x, mInputLocation.y, transform.position.z - Camera.main.transform.position.z));
			SpawnDust (worldPos);

			mTapped++;
			// Each counted tap restarts the 5-second window for reaching tapsPerEmission.
			mTimeToResetTaps = 5;

			if (mTapped >= tapsPerEmission) {
				StartSpawningItems (worldPos);
			}
		}

		// Cleanup
		mTimeInputBegan = 0;
	}

	protected virtual void StartSpawningItems (Vector3 position)
	{
		EmitItem (position, 0.1f);
	}

	protected virtual void OnResourceHarvested ()
	{
		timeUntilAvailable = GetDurationToGlitter ();
		RemoveGlitterEffect ();
		canBeHarvested = false;

		if (destroyOnHarvest) {
			gameObject.AddComponent<Die> ();
		}
	}

	public void Reset ()
	{
		// set fields to default values
		if (canBeHarvested) {
			timeUntilAvailable = GetDurationToGlitter ();
			RemoveGlitterEffect ();
			canBeHarvested = false;
		}
	}

	/// <summary>
	/// Emits an item from the object pool.
	/// </summary>
	public void EmitItem (Vector3 position, float collectTimer)
	{
		// Use object pool
		for (int i = itemsPerCharge; i > 0; --i) {
			// Runs itemsPerCharge times; zero or less spawns nothing, but the charge is still
			// used.
			var pooledItem = ObjectPool.GetInstance ().GetObject (itemType, 0, false, true, position);
			JumpOutOfEmitter jumpOut = pooledItem.GetComponent<JumpOutOfEmitter> ();
			// Jump deltas are set only when the component is added here; existing components keep
			// their own.
			if (jumpOut == null) {
				jumpOut = pooledItem.AddComponent<JumpOutOfEmitter> ();
				jumpOut.SetDeltas (new Vector3 (-1.5f, 1f, 1f), new Vector3 (1.5f, 1.5f, 1f));
				jumpOut.OnActivated ();
			}

			var resourceHandler = pooledItem.GetComponent<ResourceInputHandler> ();
			if (resourceHandler != null) {
				resourceHandler.autoCollectTimer = collectTimer;
			}
		}
		if (OnItemSpawned != null) {
			OnItemSpawned ();
		}

		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget ("ResourceSpawned", transform.position);
		mTapped = 0;

		usedCharges++;
		// After initialAmount emissions the charge count restarts and the harvest wait starts
		// again.
		if (usedCharges >= initialAmount) {
			usedCharges = 0;

			OnResourceHarvested ();
		}
	}

	void SpawnDust (Vector3 position)
	{
		Instantiate (dustParticleSystem, position, Quaternion.identity);
	}


	#region Input
	public override bool MouseBegin (int mouseBtn)
	{
		mInputLocation = Input.mousePosition;
		mTimeInputBegan = Time.time;
		return false;
	}

	public override bool TouchBegin (int fingerId)
	{
		Touch t;
		if (Helper.GetTouchByFingerId (fingerId, out t)) {
			mInputLocation = t.position;
			mTimeInputBegan = Time.time;
		}
		return false;
	}

	public override bool GamePadUpdate (GamePad gamePad, Vector3 movement)
	{
		base.GamePadUpdate (gamePad, movement);

		if (gamePad.GetButtonDown (GamePadButton.kButtonA)) {
			mTimeInputBegan = Time.time;
		}

		if (gamePad.GetButtonUp (GamePadButton.kButtonA)) {
			// Trigger input with random position on sprite

			Collider collider = transform.GetComponent<Collider> ();
			if (collider == null) {
				collider = transform.GetComponentInChildren<Collider> ();
			}
			// Random point across the collider width and up its height, relative to the pivot;
			// needs a collider on this object or a child.
			Vector3 randomPos = new Vector3 (collider.bounds.size.x * Random.value - collider.bounds.size.x * 0.5f, collider.bounds.size.y * Random.value, 0);
			mInputLocation = GlobalGameObjects.CameraController.GetComponent<Camera> ().WorldToScreenPoint (transform.position + randomPos);

			OnTapped ();
		}

		return false;
	}

	public override bool MouseEnded (int mouseBtn, bool justCleanUp)
	{
		// Check whether inputs are close to each other
		Vector3 startPos = Helper.ProjectScreenToWorldPositionWithFixedZ (mInputLocation, this.transform.position.z);
		Vector3 endPos = Helper.ProjectScreenToWorldPositionWithFixedZ (Input.mousePosition, this.transform.position.z);
		// Counts as a tap only if the release is within 0.2 world units of the press on the
		// spawner's plane.
		if ((endPos - startPos).sqrMagnitude < 0.2f * 0.2f) {
			mInputLocation = Input.mousePosition;
			OnTapped ();
		}

		return false;
	}

	public override bool TouchEnded (int fingerId, Touch t, bool justCleanUp)
	{
		// Check whether inputs are close to each other
		Vector3 startPos = Helper.ProjectScreenToWorldPositionWithFixedZ (mInputLocation, this.transform.position.z);
		Vector3 endPos = Helper.ProjectScreenToWorldPositionWithFixedZ (t.position, this.transform.position.z);
		if ((endPos - startPos).sqrMagnitude < 0.2f * 0.2f) {
			mInputLocation = t.position;
			OnTapped ();
		}

		return false;
	}

	public override void HitControllerInput (int number)
	{
		base.HitControllerInput (number);

		mInputLocation = GamePadController.GetGamePad (number).GetCursorScreenPosition (false);
		OnTapped ();
	}

	public override void HitTouch (int fingerId)
	{
		base.HitTouch (fingerId);
		Touch touch;
		// Return value ignored; if the finger is not found, the default touch position is used.
		Helper.GetTouchByFingerId (fingerId, out touch);
		mInputLocation = touch.position;

		OnTapped ();
	}

	public override void HitMouseInput (int buttonNumber)
	{
		base.HitMouseInput (buttonNumber);
		mInputLocation = Input.mousePosition;
		OnTapped ();
	}

	#endregion

	#region Pooling
	public void OnLoad ()
	{
	}

	public void OnActivated ()
	{
		// Each pool activation starts a new random wait.
		timeUntilAvailable = GetDurationToGlitter ();
	}

	public void OnDeactivated ()
	{
		RemoveGlitterEffect ();
	}

	/// <summary>
	/// Call to initialize this object after creation.
	/// </summary>
	public void OnCreated ()
	{
		if (particleSystemGameObject != null) {
			GameObject particle = Instantiate (particleSystemGameObject) as GameObject;
			particle.name = "GlitterParticle";
			MeshFilter meshFilter = particle.AddComponent<MeshFilter> ();
			meshFilter.mesh = particleMesh;
			particle.transform.parent = this.gameObject.transform;
			particle.transform.localPosition = Vector3.zero;
			// The particle prefab must hold a ParticleEmitter; emission starts at zero until
			// glitter begins.
			mParticleInstance = particle.GetComponent<ParticleEmitter> ();
			mParticleInstance.minEmission = 0f;
			mParticleInstance.maxEmission = 0f;
		}
	}

	public int GetPoolPriority ()
	{
		return 1;
	}
	#endregion
}
