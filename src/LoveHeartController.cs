/*
 * Drives a pooled heart that rises until it reaches the cloud-layer height for its depth, then
 * waits there for a cloud to reach it. While the player is giving input, the heart pulls the
 * nearest drifting cloud toward itself. A cloud touching it under the right conditions makes that
 * cloud give birth and marks the sheep as spawned. Otherwise a countdown removes the heart with a
 * shrink animation and drops petals. Pool callbacks rearm the countdown and target height on
 * reuse, and Reset clears per-use state.
 */
using UnityEngine;
using System.Collections;

public class LoveHeartController : MonoBehaviour, IResetable, IPoolable, ISavegameSerializeable
{
	#region Types
	#endregion

	#region Constants
	/// <summary>
	/// Seconds to wait before searching again after a search found no cloud.
	/// </summary>
	public float timeBetweenTwoCheckForCloud = 0.5f;
	/// <summary>
	/// Petals spawned when the heart dissolves without producing a sheep.
	/// </summary>
	private static int PETALS_ON_DISSOLVE = 5;
	/// <summary>
	/// Radius in world units for the cloud search, the attraction falloff and the birth contact
	/// check; it is squared wherever distances are compared.
	/// </summary>
	private static float MAX_ATTRACTION_DISTANCE = 4f;
	private static float ATTRACTION_FACTOR = 1f;
	#endregion
	
	#region Fields
	public float ascendingVelocity = 1f;
	public float timeToDissolve = 3f;
	public bool autoRemove = true;

	[SaveGameValue]
	public Vector3 position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}
	[SaveGameValue]
	public float destinationHeight
	{
		get {return mDestinationHeight;}
		set {mDestinationHeight = value; }
	}
	/// <summary>
	/// Exposes the live countdown mTimeToDissolve, not the configured timeToDissolve.
	/// </summary>
	[SaveGameValue]
	public float timeToRemove
	{
		get {return mTimeToDissolve;}
		set {mTimeToDissolve = value; }
	}
	[SaveGameValue]
	public bool shouldAutoRemove
	{
		get {return autoRemove;}
		set {autoRemove = value;}
	}

	private float mDestinationHeight;
	/// <summary>
	/// Set once a cloud gives birth from this heart; until Reset it blocks attraction, countdown
	/// removal, petals and further births.
	/// </summary>
	private bool mSpawnedSheep;

	private GameObject mClosestCloud;
	private float mTimeToCheckForClosestCloud;

	private ShadowMeshGenerator mShadow;
	private InputHandler mInputHandler;

	private bool mIsInSky;
	private bool mGrantedPetals;

	private float mTimeToDissolve;
	#endregion
	
	#region Events
	// Use this for initialization
	void Start ()
	{
		// The target height depends on z, so it is read here from the starting depth and again on each reuse.
		mDestinationHeight = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(transform.position.z);
		mShadow = GetComponent<ShadowMeshGenerator>();
		mInputHandler = GetComponent<InputHandler>();
	}

	// Update is called once per frame
	void Update ()
	{
		// Rising phase at ascendingVelocity units per second; attraction and the countdown live in
		// the other branch, so they never run mid-ascent.
		if (transform.position.y < mDestinationHeight)
		{
			var pos = this.transform.position;
			pos.y += Time.deltaTime * ascendingVelocity;
				
			this.transform.position = pos;

			CheckSortingOrder();
		}
		else
		{
			if (!mSpawnedSheep && mInputHandler.HasUserInput())
			{
				AttractCloud();
			}

			if (autoRemove)
			{
				mTimeToDissolve -= Time.deltaTime;
				if (!mSpawnedSheep && mTimeToDissolve < 0f)
				{
					// Cleared before removal so the countdown cannot start a second AnimateOut on
					// later frames.
					autoRemove = false;
					RemoveAnimated();
				}
			}
		}
		
		if (mShadow != null)
		{
			mShadow.SetDirty();
		}
	}
	#endregion

	#region Cloud movement

	private void RemoveAnimated ()
	{
		// Removal always animates; petals come only when no sheep was spawned, and mGrantedPetals
		// stops a second grant.
		StartCoroutine(AnimateOut());

		if (!mGrantedPetals && !mSpawnedSheep)
		{
			mGrantedPetals = true;

			var dist = 0.1f;
			var pos = 0.1f;

			for (int i = 0; i < PETALS_ON_DISSOLVE; i++)
			{
				// Each petal lands up to ±0.1 from the heart on x and y.
				ResourceManager.SpawnResources(Resource.Petal, 1, transform.position + new Vector3(dist * Random.Range(-1f, 1f), pos * Random.Range(-1f, 1f)), 5f);
			}
		}
	}
	
	private IEnumerator AnimateOut ()
	{
		// Turns off saving for this object before it shrinks, so a heart being removed is not
		// written to a save.
		GetComponent<SaveGameObjectPool>().save = false;
		float duration = 0.2f;
		float timer = 0f;
		
		while (timer < duration)
		{
			yield return null;
			
			timer += Time.deltaTime;
			// Scale falls linearly from 1 to 0 over 0.2 s, e.g. 0.5 after 0.1 s; Reset restores it
			// to one on reuse.
			transform.localScale = Vector3.one * Mathf.Lerp(1f, 0f, timer / duration);
		}
		
		ObjectPool.GetInstance().PoolObject(this.gameObject, ObjectPool.ObjectType.kSheepHeart, 0, true);
	}

	private void AttractCloud ()
	{
		// A search runs only once the timer has run out. A failed search pushes the timer forward
		// by timeBetweenTwoCheckForCloud, while a found cloud leaves it at or below zero, so the
		// next search after losing that cloud happens at once.
		if (mClosestCloud == null)
		{
			mTimeToCheckForClosestCloud -= Time.deltaTime;
			if (mTimeToCheckForClosestCloud <= 0f)
			{
				mClosestCloud = FindClosestCloud();
				if (mClosestCloud == null)
				{
					mTimeToCheckForClosestCloud += timeBetweenTwoCheckForCloud;
					return;
				}
			}
			else
			{
				return;
			}
		}
		
		var toHeart = this.transform.position - mClosestCloud.transform.position;

		// Falls off with squared distance: at 2 units the factor is 1 - 4/16 = 0.75, and at 4
		// units it is 0. Beyond that it is negative and the cloud is dropped.
		var factor = 1f - toHeart.sqrMagnitude / (MAX_ATTRACTION_DISTANCE * MAX_ATTRACTION_DISTANCE);
		if (factor < 0f)
		{
			mClosestCloud = null;
			return;
		}
		
		var delta = Time.deltaTime * ATTRACTION_FACTOR * factor;
		
		// toHeart points from cloud to heart, so the cloud moves toward the heart, more slowly the
		// farther away it is.
		mClosestCloud.transform.position += toHeart.normalized * delta;
		
		var drift = mClosestCloud.GetComponent<Cloud.CloudDrifting>();
		drift.ForceStop();
		
		var shadow = mClosestCloud.GetComponent<ShadowMeshGenerator>();
		shadow.SetDirty();
	}
	#endregion

	#region Collision
	private void OnCollisionStay(Collision other)
	{
		if (mSpawnedSheep)
		{
			return;
		}
		
		var cloudData = other.gameObject.GetComponent<Cloud.CloudData>();

		// lets setup a new farm
		if (!mSpawnedSheep && (cloudData.userControlled || mInputHandler.HasUserInput()))
		{
			var sqrDist = MAX_ATTRACTION_DISTANCE * MAX_ATTRACTION_DISTANCE;
			// A cloud already giving birth, or one outside the attraction radius, cannot start a
			// birth here.
			if (!cloudData.givingBirth && Vector3.SqrMagnitude(cloudData.transform.position - this.transform.position) < sqrDist)
			{
				// A sheep is allowed when the flock accepts one or while the heart tutorial is
				// unfinished.
				if (GlobalGameObjects.FlockManager.IsNewSheepAllowed() || !TutorialSystem.GetInstance().IsTutorialFinished<TutorialHeart>())
				{	
					// Set before RemoveAnimated so that this removal grants no petals.
					mSpawnedSheep = true;
						
					RemoveAnimated();

					var sizeController = other.gameObject.GetComponent<Cloud.CloudSizeController>();
					sizeController.OnBirth(0.4f);

					TutorialSystem.GetInstance().FinishTutorial<TutorialHeart>(position: this.transform.position + Checkmark.OFFSET_SHEEP);

					var position = this.transform.position;
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("BirthBabyAppears", position);
				}
				else
				{
					GlobalGameObjects.FlockManager.ShowTooManySheepPopup();
				}
			}
		}
	}
	#endregion

	#region Private methods

	private GameObject FindClosestCloud ()
	{
		var mask = LayerMask.GetMask("Clouds");
		var colliders = Physics.OverlapSphere(transform.position, MAX_ATTRACTION_DISTANCE, mask);

		var sqrMagnitudeClosest = float.MaxValue;
		GameObject closestCloud = null;

		foreach (var c in colliders)
		{
			var toCloud = c.transform.position - this.transform.position;

			var sqrMagnitude = toCloud.sqrMagnitude;

			// Skips a collider at exactly the heart's position and any without CloudDrifting,
			// which AttractCloud needs in order to stop the drift.
			if (sqrMagnitude < sqrMagnitudeClosest && sqrMagnitude > 0f && c.transform.GetComponent<Cloud.CloudDrifting>())
			{
				sqrMagnitudeClosest = sqrMagnitude;
				closestCloud = c.transform.gameObject;
			}
		}

		return closestCloud;
	}

	private void CheckSortingOrder ()
	{
		// Counts as in the sky from half a unit below the cloud-layer height.
		var sorted = transform.position.y > GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(transform.position.z) - 0.5f;

		if (sorted != mIsInSky)
		{
			// mIsInSky still holds the old state here: entering the sky moves the renderer to the
			// cloud sorting layer, and leaving it returns it to the default layer with order 0.
			GetComponent<Renderer>().sortingLayerName = mIsInSky ? "default" : Cloud.CloudMaster.SORTING_LAYER_CLOUD_NAME;
			GetComponent<Renderer>().sortingOrder = mIsInSky ? 0 : Cloud.CloudMaster.SORTING_LAYER_CLOUD_ORDER;

			mIsInSky = sorted;
		}
	}
	#endregion

	public void OnLoad ()
	{
	}

	public void OnActivated ()
	{
		mGrantedPetals = false;
		// Rearms the countdown and recomputes the target height for the current depth on each
		// reuse.
		mTimeToDissolve = timeToDissolve;
		autoRemove = true;
		mDestinationHeight = GlobalGameObjects.WorldConstraints.GetCloudLayerHeight(transform.position.z);
	}

	public void OnDeactivated ()
	{
	}

	public void OnCreated ()
	{
	}

	public int GetPoolPriority ()
	{
		return 1;
	}

	/// <summary>
	/// Clears per-use flags; the countdown and autoRemove are rearmed in OnActivated instead.
	/// </summary>
	public void Reset()
	{
		transform.localScale = Vector3.one;
		mSpawnedSheep = false;
		mClosestCloud = null;
		mGrantedPetals = false;
		mIsInSky = false;
	}
}
