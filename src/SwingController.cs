/*
 * Simulates a swing as a pendulum, with one coroutine that rotates the swing root about its z axis
 * each frame and pins the current sheep to a seat anchor. SetUser starts that coroutine or speeds
 * up a swing already in motion. OnTapped turns a tap into a boost or a brake, depending on the
 * swing's phase, by setting mBoostForce and mBoostTimer, which the loop then applies and drains.
 * When no user is left, the loop raises mStopSwinging, damps the motion to rest near zero angle
 * and clears its own state. Reset instead stops the coroutine at once.
 */
using UnityEngine;
using System.Collections;

public class SwingController : Toy, Highlightable, IResetable
{
	/// <summary>
	/// Peak extra force of a tap. The brake value is negative, so a mistimed tap slows the swing.
	/// </summary>
	const float MAX_BOOST_POWER = 350;
	const float MAX_BREAK_POWER = -350;
	/// <summary>
	/// mBoostTimer drains from 1 to 0 over this many seconds; at 60 fps each frame removes about
	/// 0.067.
	/// </summary>
	const float BOOST_DURATION = 0.25f;
	/// <summary>
	/// Angular speed limits in degrees per second. After each turning point, mMaxVelocity is pulled
	/// back inside them.
	/// </summary>
	const float MIN_VELOCITY = 120;
	const float MAX_VELOCITY = 280;
	/// <summary>
	/// Above this angle, passive damping applies. If the last turning point was no wider than this,
	/// a wrong-phase tap brakes with zero force.
	/// </summary>
	const float DEFAULT_ANGLE = 50;
	
	StateUseSwing mUser;
	LongPressable mLongPressable;
	
	bool mStopSwinging = false;
	Transform mSwingRoot;
	Transform mAnchorLeft;
	Transform mAnchorRight;
	Transform mAnchorBaby;
	Transform mUsedAnchor;
	
	ShadowMeshGenerator mShadow;
	
	/// <summary>
	/// Signed angle at the last turning point; OnTapped divides by it to judge how far through the
	/// swing a tap lands.
	/// </summary>
	float mMaxAngle = 0;
	float mBoostForce = 0;
	float mBoostTimer = 0;
	float mMaxVelocity = MIN_VELOCITY;
	bool mIsLooping = false;
	/// <summary>
	/// Counts turning points, so analytics are captured only from the second one onward.
	/// </summary>
	int mNumberOfDirectionChanges = 0;
	
	float mForce = 0;
	float mAcceleration = 0;
	float mVelocity = 0;
	
	/// <summary>
	/// Handle of the running motion coroutine; null means the swing is at rest, which decides
	/// between starting it and adjusting velocity.
	/// </summary>
	IEnumerator mSwingAction; 
	
	void Awake()
    {
		PastureLimitCheck check = GetComponent<PastureLimitCheck>();
        if (check != null)
        {
            check.OnUnlock += OnUnlock;
        }
    }
	
	void OnUnlock()
	{
		TutorialSystem.GetInstance().ShowTutorial<TutorialSwing>(gameObject);
	}

	/// <summary>
	/// The anchors are looked up under the swing root, so they inherit its rotation and carry the
	/// sheep with the seat.
	/// </summary>
	protected override void Start()
	{
		base.Start ();
		mLongPressable = GetComponent<LongPressable>();
		mShadow = GetComponentInChildren<ShadowMeshGenerator>();
		mSwingRoot = transform.Find("Root/SwingRoot");
		mAnchorLeft = mSwingRoot.transform.Find("Swing/SheepAnchorLeft");
		mAnchorRight = mSwingRoot.transform.Find("Swing/SheepAnchorRight");
		mAnchorBaby = mSwingRoot.transform.Find("Swing/SheepAnchorBaby");
	}
	
	public override bool CanBeUsed(Vector3 position)
	{
		// Only one sheep may use the swing at a time.
		return base.CanBeUsed(position) && mUser == null;
	}
	
	public void SetUser(StateUseSwing user)
	{
		StateUseSwing wasUsed = mUser;
		mUser = user;
		if(user != null)
		{
			mLongPressable.EnableLongpress(false);
			
			// Babies sit on the central anchor. Adults pick the left or right anchor from the sign
			// of their x scale.
			if(mUser.GetComponent<BaseAnimationController>().isBaby)
			{
				mUsedAnchor = mAnchorBaby;
			}
			else
			{
				mUsedAnchor = mUser.transform.localScale.x < 0 ? mAnchorLeft : mAnchorRight;
			}
			
			mStopSwinging = false;
			mNumberOfDirectionChanges = 0;
			if(mSwingAction == null)
			{
				mSwingAction = UpdateWithUser(MIN_VELOCITY);
				StartCoroutine(mSwingAction);
			}
			else
			{
				// The swing is already moving, for example after a tap with no user, so speed is
				// only raised to at least MIN_VELOCITY in its current direction: -40 becomes -120
				// and 200 stays 200.
				mVelocity = mVelocity < 0 ? Mathf.Min(mVelocity, -MIN_VELOCITY) : Mathf.Max(mVelocity, MIN_VELOCITY);
			}
		}
		else
		{
			mLongPressable.EnableLongpress(true);
			
			if(decayHandler != null && wasUsed != null)
			{
				// Wear is charged as the finished use duration divided by 30.
				decayHandler.OnObjectUse(wasUsed.GetCurrentDuration() /  30);
			}
		}
	}
	
	public void OnTapped(bool showHitFeedback = true)
	{
		Quaternion rotation = mSwingRoot.localRotation;
		Vector3 euler = rotation.eulerAngles;
		float currentAngle = Mathf.Abs(euler.z);
		// Folds the angle into (-180, 180], so 350 becomes -10.
		currentAngle = currentAngle > 180 ? currentAngle - 360 : currentAngle;
		
		if(mUser != null && !mStopSwinging)
		{
			// Same sign means the seat is moving away from the center toward a turning point,
			// which counts as a failed tap. Near the center the brake is strongest: with angle 15
			// and last turning point 60, the brake is Lerp(-350, 0, 0.25) = -262.5.
			if(Mathf.Sign(currentAngle) == Mathf.Sign(mVelocity))
			{
				if(Mathf.Abs(mMaxAngle) > DEFAULT_ANGLE)
				{
					mBoostForce = Mathf.Lerp(MAX_BREAK_POWER, 0, Mathf.Abs(currentAngle) / Mathf.Abs(mMaxAngle));
				}
				else
				{
					mBoostForce = 0;
				}
				
				mUser.OnTapped(false);
				SetTapState(TapState.kFail);
				
				if(showHitFeedback)
				{
					ObjectPool objectPool = ObjectPool.GetInstance();
					GameObject particleHitFeedbackFail = objectPool.GetObject(ObjectPool
							.ObjectType.kParticleHitFeedbackNegative, 0, false, true, mUser.transform.position);
					particleHitFeedbackFail.GetComponent<ParticleSystem>().Emit(25);
				}
			}
			else
			{
				// Opposite sign means the seat is falling back toward the center. The boost grows
				// with distance from it: angle 30 against a turning point of 60 gives 175.
				mBoostForce = Mathf.Lerp(0, MAX_BOOST_POWER, currentAngle / mMaxAngle);
				
				if(showHitFeedback)
				{
					ObjectPool objectPool = ObjectPool.GetInstance();
					GameObject particleHitFeedback = objectPool.GetObject(ObjectPool
							.ObjectType.kParticleHitFeedback, 0, false, true, mUser.transform.position);
					particleHitFeedback.GetComponent<ParticleSystem>().Emit(Mathf.CeilToInt(25 * (currentAngle / mMaxAngle)));
				
					TutorialSystem.GetInstance().FinishTutorial<TutorialSwing>(0, true, transform.position + Checkmark.OFFSET_SHEEP);
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("SwingStar", transform.position);
				}

				mUser.OnTapped(true);
				SetTapState(TapState.kSuccess);
			}
			
			// Opens the boost window that UpdateWithUser drains over BOOST_DURATION.
			mBoostTimer = 1;
		}
		else if(mSwingAction == null)
		{
			// With no user, a tap gives the empty swing a small push.
			mSwingAction = UpdateWithUser(40);
			StartCoroutine(mSwingAction);
		}
		else
		{
			// Re-aims a moving empty swing toward the other side at 40 degrees per second.
			mVelocity = currentAngle < 0 ? 40 : -40;
		}
	}
	
	public void StopSwinging()
	{
		mStopSwinging = true;
	}
	
	/// <summary>
	/// Restoring force has a constant magnitude of 150 toward zero: euler z above 180 means the
	/// negative side, so the force is positive. Velocity is integrated, then boosted, clamped and
	/// damped, and the angle is integrated from it. The loop ends when the component is disabled,
	/// or once stopping has slowed the swing to rest within one degree of zero.
	/// </summary>
	IEnumerator UpdateWithUser(float startVelocity)
	{
		mSwingRoot.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		float damping = 0.1f;
		bool damp = true;
		
		float maxVelocityThisSwing = 0; 
		
		
		mStopSwinging = false;
		mIsLooping = false;
		bool done = false;
		mMaxVelocity = Mathf.Max(startVelocity, MIN_VELOCITY);
		mVelocity = startVelocity;
		mForce = 150;
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("SwingMove", transform.position);
		float timer = 0;
		
		while(!done)
		{
			if(mUser != null)
			{
				mLongPressable.EnableLongpress(false);
			}
			
			mShadow.SetDirty();
			
			float currentVelocity = mVelocity;
			Quaternion rotation = mSwingRoot.localRotation;
			Vector3 euler = rotation.eulerAngles;
			float currentAngle = euler.z;
			float clampedAngle = currentAngle > 180 ? currentAngle - 360 : currentAngle;
			
			float force = currentAngle > 180 ? mForce : -mForce;
			
			timer += Time.deltaTime;
			
			mAcceleration = force;
			mVelocity += mAcceleration * Time.deltaTime;
			if(mBoostTimer > 0)
			{
				mBoostTimer = Mathf.Max(0, mBoostTimer - Time.deltaTime / BOOST_DURATION);
				damp = false;
				// The boost is added along the direction of motion, so a negative mBoostForce
				// brakes. It applies only above the start speed, or when the boost is positive.
				if(Mathf.Abs(mVelocity) > startVelocity || mBoostForce > 0)
				{
					mVelocity += mBoostForce * mBoostTimer * Time.deltaTime * Mathf.Sign(mVelocity);
				}
			}
			else
			{
				damp = clampedAngle > DEFAULT_ANGLE;
			}
						
			mVelocity = Mathf.Clamp(mVelocity, -mMaxVelocity, mMaxVelocity);
			
			maxVelocityThisSwing = Mathf.Max(maxVelocityThisSwing, Mathf.Abs(mVelocity));
			
			if(mStopSwinging)
			{
				// Stopping damping ramps from 0.1 by 0.5 per second up to 1, so it passes 0.9
				// after 1.6 seconds of stopping.
				damping = Mathf.Min(damping + Time.deltaTime * 0.5f, 1);
				mVelocity -= mVelocity * damping * Time.deltaTime;
				
				if(Mathf.Sign(currentVelocity) != Mathf.Sign(mVelocity) && Mathf.Abs(clampedAngle) > 10)
				{
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("SwingMove", transform.position);
				}
			}
			else
			{
				damping = 0.1f;
				
				// A sign flip of the velocity marks a turning point.
				if(Mathf.Sign(currentVelocity) != Mathf.Sign(mVelocity))
				{
					mMaxAngle = clampedAngle;
					// The next swing's speed limit is this swing's peak plus 15, kept within 120
					// to 280: a peak of 200 gives 215, a peak of 90 gives 120, and a peak of 270
					// gives 280.
					mMaxVelocity = Mathf.Clamp(maxVelocityThisSwing + 15, -MAX_VELOCITY, MAX_VELOCITY);
					
					if(mMaxVelocity < 0 && mMaxVelocity > -MIN_VELOCITY)
					{
						mMaxVelocity = -MIN_VELOCITY;
					}
					
					if(mMaxVelocity > 0 && mMaxVelocity < MIN_VELOCITY)
					{
						mMaxVelocity = MIN_VELOCITY;
					}
					
					maxVelocityThisSwing = 0;
					
					
					mIsLooping = false;
					DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("SwingMove", transform.position);
					
					if(mNumberOfDirectionChanges > 0)
					{
						CaptureAnalyticsState();
					}
					++mNumberOfDirectionChanges;
				}
				
				mVelocity -= damp ? mVelocity * damping * Time.deltaTime : 0;
			}
				
			
			currentAngle += mVelocity * Time.deltaTime;
			mSwingRoot.localRotation = Quaternion.Euler(new Vector3(0, 0, currentAngle));
			
			float newClampedAngle = currentAngle > 180 ? currentAngle - 360 : currentAngle;
			
			// Jumping from below -90 to above 90 in one frame, or back, means the seat passed over
			// the top. The reward fires once until the next turning point resets mIsLooping.
			if((clampedAngle < -90 && newClampedAngle > 90) || (clampedAngle > 90 && newClampedAngle < -90))
			{
				CaptureAnalyticsState();
				
				if(!mIsLooping)
				{
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeFullLoop>(
							1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0, 1, 0));
					GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.woolylooping", 1);
					mIsLooping = true;
				}
			}
			
			if(!enabled || (mStopSwinging && damping >= 0.9f && Mathf.Abs(mVelocity) * Time.deltaTime < 0.1f && (currentAngle > 359 || currentAngle < 1)))
			{
				done = true;
			}
			
			if(!mIsLooping && mUser != null)
			{
				// Maps -90..90 degrees to a 0..1 animation blend; 45 degrees gives 0.75.
				float blendValue = (Mathf.Clamp(clampedAngle, -90, 90) + 90) / 180;
				mUser.SetAnimationBlending(blendValue);
			}
			
			if(mUser != null)
			{
				mUser.transform.position = mUsedAnchor.position;
				mUser.transform.rotation = mUsedAnchor.rotation;
			}
			else if(!mStopSwinging)
			{
				mStopSwinging = true;
				
				// The play challenge counts only if the session outlasted its minimum duration.
				if(timer > ChallengePlaySwing.GetMinimumDuration())
				{
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePlaySwing>(
							1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0, 1, 0));
				}
			}
			
			yield return null;
		}
		
		mLongPressable.EnableLongpress(true);
		
		// Restores rest values so the next UpdateWithUser starts clean.
		mSwingRoot.localRotation = Quaternion.identity;
		mForce = 150;
		mAcceleration = 0;
		mVelocity = 0;
		mSwingAction = null;
	}
	
	public override Vector2 GetOffset (bool isBaby)
	{
		return new Vector2(isBaby ? 1.7f : 2.1f, 0.85f);
	}

	public override Vector3 GetPositionToPlay (Vector3 userPosition)
	{
		Vector3 position = transform.position;
		// The play spot is 0.35 units in front of or behind the swing, on the side the sheep
		// approaches from.
		position.z = userPosition.z < position.z ? position.z - 0.35f : position.z + 0.35f;
		
		position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
		
		return position;
	}
	
	public void StateEnded(bool success)
	{
		LogAnalyticsEvents("TOY_SWING", !success);
	}

	/// <summary>
	/// Returns a force of magnitude 5 along the seat's current up direction: (0, 5) at rest and (5,
	/// 0) at 90 degrees.
	/// </summary>
	public Vector3 GetForce ()
	{
		float angle = mSwingRoot.localRotation.eulerAngles.z;
		angle *= Mathf.Deg2Rad;
		
		Vector2 standardForce = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
		standardForce = standardForce.normalized * 5;
		
		return new Vector3(standardForce.x, standardForce.y, 0);
	}
	
	public int GetHighlightMask()
	{
		// Not highlighted while disabled, occupied or decayed.
		if(!enabled || mUser != null || (decayHandler != null && decayHandler.isDecayed))
		{
			return 0;
		}
		
		return HighlightProperties.HIGHLIGHT_TOYS;
	}
	
	/// <summary>
	/// Stops motion immediately, without the loop's cleanup, so the velocity fields keep their
	/// values until the next UpdateWithUser reinitializes them. The null checks allow a call before
	/// Start has run.
	/// </summary>
	public void Reset()
	{
		if(mSwingAction != null)
		{
			StopCoroutine(mSwingAction);
			mSwingAction = null;
		}
		
		if(mLongPressable != null)
		{
			mLongPressable.EnableLongpress(true);
		}
		
		if(mSwingRoot != null)
		{
			mSwingRoot.localRotation = Quaternion.identity;
		}
	}
}
