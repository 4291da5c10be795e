/*
 * Animates a trampoline whose surface is an ellipse mesh. Landing sheep press it down through
 * SetHeight, and Bounce plays a fixed spring-back sequence that also launches airborne sheep
 * standing on it. Player taps come in through ActivateOnTap and OnTapSuccess to OnTapped, which
 * reports the tap to the current user and runs MoveSurface: a short dip of the surface and tilt of
 * the poles that starts a bounce halfway through. SetHeight and Bounce share mHeight, while
 * mIsBouncing and mBounceAction keep at most one bounce running. SetUser tracks a single user and
 * charges wear when that user leaves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrampolineController : Toy, Highlightable, IActivatableOnTap
{
	public float bonusOnTimedTap;
	public float lossOnBadTap;
	public float defaultLoss;
	
	Ellipse mEllipse;
	int mFrame = 0;
	/// <summary>
	/// Backing value of mHeight, the surface offset passed to the ellipse mesh.
	/// </summary>
	float _mHeight = 0;
	
	/// <summary>
	/// Set when a pressed surface is released, so each release starts only one rebound.
	/// </summary>
	bool mFlying = false;
	
	private float mHeight 
	{ 
		get {return _mHeight;}
		set 
		{ 
			// Within one frame, the lowest written height wins: sheep writing -0.1 and then -0.05
			// leave -0.1. The first write in a new frame replaces the old value.
			if (Time.frameCount > mFrame)
			{
				mFrame = Time.frameCount;
				_mHeight = value;
			}
			else
				_mHeight = Mathf.Min(_mHeight, value);
		} 
	} 
	
	StateUseTrampoline mUser;	
	bool mIsBouncing = false;
	IEnumerator mBounceAction = null;
	bool mHasUserInput = false;
	
	LongPressable mLongPressable;
	Vector3 mSurfaceDefaultPosition = Vector3.zero;

	/// <summary>
	/// Time of the last bounce or tap sound. Bounce stays silent if one played within the last 0.5
	/// seconds.
	/// </summary>
	float mLastSoundPlayed = 0f;
	
	void Awake()
	{
		mEllipse = GetComponentInChildren<Ellipse>();
		
		// The mesh collider of a cylinder is to weird, so we create a simple cylinder mesh that we use instead of the collider.
		Mesh cylinderMesh = Cylinder.CreateCylinder(8, mEllipse.radiusX * 1.1f, mEllipse.radiusY * 1.1f, mEllipse.transform.localPosition.y * 1.1f);
		// The replacement cylinder has 8 sides and is 10% larger than the ellipse. It is applied
		// to every child mesh collider, inactive ones included.
		MeshCollider[] colliders = GetComponentsInChildren<MeshCollider>(true);
		for(int i = 0; i < colliders.Length; ++i)
		{
			colliders[i].sharedMesh = cylinderMesh;
		}
		
		// Saved before MoveSurface offsets the surface, so it can restore it afterwards.
		mSurfaceDefaultPosition = mEllipse.transform.localPosition;
		
		CreateInputMesh(cylinderMesh);
		
		PastureLimitCheck check = GetComponent<PastureLimitCheck>();
        if (check != null)
        {
            check.OnUnlock += OnUnlock;
        }
	}
	
	/// <summary>
	/// Adds a convex trigger collider on the RaycastOnly layer that forwards input to this object's
	/// InputHandler.
	/// </summary>
	void CreateInputMesh(Mesh cylinderMesh)
	{
		GameObject meshObject = new GameObject("InputMesh");
		meshObject.layer = LayerMask.NameToLayer("RaycastOnly");
		
		meshObject.transform.parent = transform;
		meshObject.transform.localPosition = Vector3.zero;
		meshObject.transform.localScale = Vector3.one;
		
		MeshCollider meshCollider = meshObject.AddComponent<MeshCollider>();
		meshCollider.convex = true;
		meshCollider.isTrigger = true;
		meshCollider.sharedMesh = cylinderMesh;
		
		InputCollider inputCollider = meshObject.AddComponent<InputCollider>();
		inputCollider.handler = GetComponent<InputHandler>();
	}
	
	void OnUnlock()
	{
		TutorialSystem.GetInstance().ShowTutorial<TutorialTrampoline>(gameObject);
	}
	
	protected override void Start()
	{
		base.Start();
		mLongPressable = GetComponent<LongPressable>();
		
		// Registration routes taps to OnTapSuccess; OnDestroy undoes it.
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if(activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}
	}
	
	
	void OnDestroy()
	{
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if(activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
		}
	}
	
	
	public void SetHeight(float height)
	{
		// Height is measured relative to the surface and limited to -0.2..0.1. A sheep at 0.85
		// over a surface at 1.0 gives -0.15.
		float rHeight = height - mEllipse.transform.position.y;
		rHeight = Mathf.Clamp(rHeight, -0.2f, 0.1f);

		// A lower contact cancels any bounce and holds the surface pressed.
		if(rHeight < mHeight)
		{
			if(mBounceAction != null)
			{
				StopCoroutine(mBounceAction);
				mBounceAction = null;
			}
			
			mHeight = rHeight;
			mFlying = false;
			mEllipse.UpdateMesh(mHeight);
			mIsBouncing = true;
		}
		else if (!mFlying)
		{
			// Contact has lifted, so one rebound starts. The press branch had set mIsBouncing, so
			// it is cleared here first, otherwise Bounce would exit at once.
			mIsBouncing = false;	
			mFlying = true;
			mBounceAction = Bounce(0.3f);
			StartCoroutine(mBounceAction);
		}
	}
	
	public void StartBounce()
	{
		if(!mIsBouncing)
		{
			mBounceAction = Bounce(0);
			StartCoroutine(mBounceAction);
		}
	}
	
	IEnumerator Bounce(float delay)
	{
		// Keeps a second bounce from overlapping the running one.
		if(mIsBouncing)
		{
			yield break;
		}
		
		mIsBouncing = true;

		if (Time.timeSinceLevelLoad-0.5f > mLastSoundPlayed)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("TrampolineBounce", transform.position);
			mLastSoundPlayed = Time.timeSinceLevelLoad;
		}
		
		// Four eased segments, 0.45 seconds in all: up to 0.1, down to -0.15, up to 0.075, then
		// back to rest at 0.
		BounceHelper[] bounce = 
		{
			new BounceHelper(0.15f, mHeight, 0.1f),
			new BounceHelper(0.12f, 0.1f, -0.15f),
			new BounceHelper(0.1f, -0.15f, 0.075f),
			new BounceHelper(0.08f, 0.075f, 0)
		};
		
		BounceOffSheep();
		
		for(int i = 0; i < bounce.Length; ++i)
		{
			float timer = 0;
			float t = 0;
			
			while(timer < 1)
			{
				timer += Time.deltaTime / bounce[i].duration;
				// Eases in and out: timer 0 gives t 0, timer 0.5 gives 0.5, and timer 1 gives 1.
				t = Mathf.Sin(3.0f * Mathf.PI / 2 + timer * Mathf.PI) * 0.5f + 0.5f;
				
				mHeight = Mathf.Lerp(bounce[i].start, bounce[i].end, t);
				mEllipse.UpdateMesh(mHeight);
				
				yield return null;
			}
		}
		
		mIsBouncing = false;
		mBounceAction = null;
	}

	void BounceOffSheep()
	{
		// Searches at surface height within 95% of the larger radius, then keeps only tagged sheep
		// inside the ellipse that have no user input, are airborne and whose state allows a
		// bounce.
		Collider[] colliders = Physics.OverlapSphere(
			transform.position + Vector3.up * mHeight, Mathf.Max(mEllipse.radiusX, mEllipse.radiusY) * 0.95f, LayerMask.GetMask ("CollideWithSheep"));
		
		for(int i = 0; i < colliders.Length; ++i)
		{
			if(colliders[i].CompareTag("Sheep") && Helper.CheckEllipse(transform.position, 
					new Vector2(mEllipse.radiusX, mEllipse.radiusY), colliders[i].transform.position))
			{
				ModularInputHandler inputHandler = colliders[i].GetComponent<ModularInputHandler>();
				if(inputHandler != null && !inputHandler.HasUserInput())
				{
					SheepMover sheepMover = colliders[i].GetComponent<SheepMover>();
					if(sheepMover != null && !sheepMover.isGrounded)
					{
						SheepStateMachine stateMachine = colliders[i].GetComponent<SheepStateMachine>();
						ISheepState state = stateMachine != null ? stateMachine.GetCurrentState() : null;
						
						if(stateMachine != null)
						{
							if(state == null || state.BounceOffTrampoline())
							{
								StateFalling fallState = stateMachine.gameObject.AddComponent<StateFalling>();
								
								float x = Mathf.Clamp(stateMachine.transform.position.x - transform.position.x, -mEllipse.radiusX, mEllipse.radiusX);
								float z = Mathf.Clamp(stateMachine.transform.position.z - transform.position.z, -mEllipse.radiusY, mEllipse.radiusY);
								// Lift shrinks with the sum of the x and z offsets, capped at 1.
								// With radii 1 and 1, an offset of (0.3, 0.2) gives force (0.6, 4,
								// 0.4), and an offset of (0.9, 0.8) gives (1.8, 1.2, 1.6).
								float y = Mathf.Min(mEllipse.radiusX + mEllipse.radiusY - (Mathf.Abs(x) + Mathf.Abs(z)), 1);
								
								fallState.force = new Vector3(x * 2, y * 4, z * 2);
								stateMachine.ForceState(fallState);
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Over 0.25 seconds the surface dips by up to 0.03 and returns, deepest at t = 0.5.
	/// mHasUserInput blocks further taps until it finishes.
	/// </summary>
	IEnumerator MoveSurface()
	{
		mHasUserInput = true;
		
		bool startedBounce = false;
		float t = 0;
		float length = 0.25f;
		
		List<Transform> poles = new List<Transform>(); 
		
		FindPoles(transform, ref poles);
		
		while(t < 1)
		{
			t += Time.deltaTime / length;
			
			mEllipse.transform.localPosition = mSurfaceDefaultPosition + Vector3.up * Mathf.Sin(Mathf.PI + Mathf.PI * t) * 0.03f;
			
			for(int i = 0; i < poles.Count; ++i)
			{
				Transform pole = poles[i];
				Vector3 rotation = pole.localRotation.eulerAngles;
				
				// Each pole leans by an amount scaled by its offset from the center, around a base
				// x tilt of 12 degrees.
				rotation.x = 12 + Mathf.Sin(Mathf.PI + Mathf.PI * t) * (transform.position.z - pole.position.z) * -12;
				rotation.z = Mathf.Sin(Mathf.PI + Mathf.PI * t) * (transform.position.x - pole.position.x) * 4;

				pole.localRotation = Quaternion.Euler(rotation);
			}
			
			// The bounce starts once, at the deepest point of the dip.
			if(t >= 0.5f)
			{
				if(!startedBounce)
				{
					startedBounce = true;
					if(!mIsBouncing)
					{
						mBounceAction = Bounce(0);
						StartCoroutine(mBounceAction);
					}
				}
			}
			
			yield return null;
		}
		
		mEllipse.transform.localPosition = mSurfaceDefaultPosition;
		mHasUserInput = false;
	}
	
	/// <summary>
	/// Depth-first search that skips inactive subtrees entirely and collects the transforms tagged
	/// AnimatedObject.
	/// </summary>
	void FindPoles(Transform t, ref List<Transform> poles)
	{
		if(t.gameObject.activeSelf)
		{
			if(t.CompareTag("AnimatedObject"))
			{
				poles.Add(t);
			}
			
			for(int i = 0; i < t.childCount; ++i)
			{
				FindPoles(t.GetChild(i), ref poles);
			}
		}
	}
	
	public void SetUser(StateUseTrampoline user)
	{
		StateUseTrampoline wasUsed = mUser;
		mUser = user;
		
		if(user != null)
		{
			mLongPressable.EnableLongpress(false);
			// The loop below ends by itself once mUser becomes null.
			StartCoroutine(UpdateWithUser());
		}
		else
		{
			mLongPressable.EnableLongpress(true);
			
			if(decayHandler != null && wasUsed != null)
			{
				// Wear is charged as the finished use duration divided by 20.
				decayHandler.OnObjectUse(wasUsed.GetCurrentDuration() /  20);
			}
		}
	}
	
	IEnumerator UpdateWithUser()
	{
		while(mUser != null)
		{
			// Disables long press again every frame while in use, in case something else
			// re-enabled it.
			mLongPressable.EnableLongpress(false);
			yield return new WaitForEndOfFrame();
		}
		
		mLongPressable.EnableLongpress(true);
	}
	
	public void JumpEnded()
	{
		CaptureAnalyticsState();
	}
	
	public void StateEnded(bool success = false)
	{
		LogAnalyticsEvents("TOY_TRAMPOLINE", !success);
	}
	
	void OnTapped()
	{
		// Ignored while a MoveSurface dip is still running.
		if(!mHasUserInput)
		{
			bool success = false;
			
			if(mUser != null)
			{
				success = mUser.OnTrampolineTapped();
			}
			
			if(success)
			{
				DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("TouchedTrampolineTimed", transform.position);
				
				if(mUser != null)
				{
					// The tap state is set only when a sheep is on the trampoline.
					SetTapState(TapState.kSuccess);
				}
			}
			else
			{
				DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("TouchedTrampoline", transform.position);
				
				if(mUser != null)
				{
					SetTapState(TapState.kFail);
				}
			}
			
			// Marks the tap sound as just played, so the bounce that MoveSurface starts 0.125
			// seconds later stays silent.
			mLastSoundPlayed = Time.timeSinceLevelLoad;

			
			StartCoroutine(MoveSurface());
		}
	}
	
	public override bool CanBeUsed(Vector3 position)
	{
		return base.CanBeUsed(position) && mUser == null;
	}
	
	public override Vector2 GetOffset (bool isBaby)
	{
		return new Vector2(isBaby ? 2.2f : 2.7f, 0.05f);
	}

	public override Vector3 GetPositionToPlay (Vector3 userPosition)
	{
		Vector3 direction = userPosition - transform.position;
		float angle = Mathf.Atan2(direction.z, direction.x);
		
		Vector3 position = transform.position;
		
		// Starts from the ellipse rim toward the user and steps 0.9 further out. A user straight
		// along +x with radiusX 1.5 gets an x offset of 2.4.
		position += new Vector3(Mathf.Cos(angle) * mEllipse.radiusX, 0, Mathf.Sin(angle) * mEllipse.radiusY);
		position += direction.normalized * 0.9f;
		
		position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
		
		return position;
	}
	
	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// Taps have no effect when they begin; only completed taps act.
		return false;
	}
	
	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// A cleanup call only finishes the tap, without triggering the trampoline.
		if(!justCleanUp)
		{
			OnTapped();
		}
		
		return false;
	}
	
	public int GetPriority()
	{
		return 0;
	}
	
	public bool ReceiveHitEvents()
	{
		return false;
	}
	
	public int GetHighlightMask()
	{
		if(!enabled || mUser != null || (decayHandler != null && decayHandler.isDecayed))
		{
			return 0;
		}
		
		return HighlightProperties.HIGHLIGHT_TOYS;
	}
	
	/// <summary>
	/// One eased segment of the bounce: its length in seconds and its start and end heights.
	/// </summary>
	private class BounceHelper
	{
		public BounceHelper(float _duration, float _start, float _end)
		{
			duration = _duration;
			start = _start;
			end = _end;
		}
		
		public float duration
		{
			get;
			private set;
		}
		
		public float start
		{
			get;
			private set;
		}
		
		public float end
		{
			get;
			private set;
		}
	}
}
