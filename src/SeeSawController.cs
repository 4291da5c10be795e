/*
 * Runs a two-seat seesaw toy that sheep sit on and the player taps to keep it rocking. SetUser
 * seats or removes a sheep on the side its position falls on, then starts the UpdateSeesaw
 * coroutine, which tilts the beam between -10 and +10 degrees and moves riders, shadows and the
 * sun graphic with it. OnTapped kicks the beam only while it rests on one end, and judges a tap
 * against the riders' timing. The coroutine and OnTapped share the force, velocity, timer and
 * jump-modifier fields, and the loop ends only once both seats are empty and the beam has landed.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class SeeSawController : Toy, Highlightable, IResetable
{
	private const float TOUCH_INPUT_FACTOR = 10.0f;
	private const float MIN_SHADOW_OPACITY = 0.5f;
	private const float MAX_SHADOW_OPACITY = 1.0f;

	private const float MAX_ANGLE = 10.0f;
	private const float MAX_VELOCITY = 180.0f;
	private const float FORCE = 50.0f;
	private const float DEFAULT_DURATION = 20.0f;
	private const float MAX_DURATION = 30.0f;
	private const float MOVEMENT_DELAY_WITHOUT_INPUT = 1.5f;
	private const float MOVEMENT_DELAY_WITH_INPUT = 0.25f;

	public const float MODIFIER_WITHOUT_PRESS = 0.1f;
	public const float MODIFIER_PRESS_MAX = 2.5f;
	public const float MODIFIER_PRESS_MIN = 1.25f;

	public Collider colliderLeft;
	public Collider colliderRight;

	private StateUseSeeSaw mUserLeft;
	private StateUseSeeSaw mUserRight;
	/// <summary>
	/// Tap-strength multiplier. Successful taps raise it within 1.25 to 2.5, and missed or absent
	/// taps lower it toward the 0.1 floor.
	/// </summary>
	private float mJumpModifier = 1.0f;
	private LongPressable mLongPressable;

	private Transform mAnchorLeft;
	private Transform mAnchorRight;
	private Transform mRoot;
	private Transform mSun;

	/// <summary>
	/// Handle of the running UpdateSeesaw loop. It is null whenever no loop runs, so SetUser and
	/// OnTapped start at most one at a time.
	/// </summary>
	private IEnumerator mUpdateAction;
	private IEnumerator mBounceAction;

	private State mState;

	private float mForce;
	private float mAcceleration;
	private float mVelocity;
	/// <summary>
	/// mTimer counts resting time on the ground, and the beam is pushed back once it passes mDelay.
	/// </summary>
	private float mTimer;
	private float mDelay;
	private float mDuration;
	/// <summary>
	/// Seconds of riding since the last sheep sat down. The ride ends for a rider once this reaches
	/// mDuration.
	/// </summary>
	private float mTimeUsed;
	/// <summary>
	/// Last non-zero velocity, used to detect a change of direction for the sound cue.
	/// </summary>
	private float mLastVelocity;

	/// <summary>
	/// Set by a tap and cleared on each landing, so an untapped rest lowers the jump modifier.
	/// </summary>
	private bool mPressed;

	enum State
	{
		kIdle,
		kMoveLeftUp,
		kMoveRightUp,
	}

	private ShadowMeshGenerator mShadowLeft;
	private ShadowMeshGenerator mShadowRight;

	void Awake()
	{
		PastureLimitCheck limitCheck = GetComponent<PastureLimitCheck>();
		if(limitCheck != null)
		{
			limitCheck.OnUnlock += OnUnlock;
		}
	}

	void OnUnlock()
	{
		TutorialSystem.GetInstance().ShowTutorial<TutorialSeesaw>(gameObject);
	}

	protected override void Start()
	{
		base.Start();
		mLongPressable = GetComponent<LongPressable>();

		mRoot = transform.Find("Root/Center");
		mSun = transform.Find("Root/Front/seesaw_sun");

		colliderLeft.enabled = false;
		colliderRight.enabled = false;

		// Doing this in the editor will break all the prefab instances
		mRoot.localRotation = Quaternion.Euler(0.0f, 0.0f, MAX_ANGLE);
		mSun.localRotation = mRoot.localRotation;

		ShadowMeshGenerator[] shadows = GetComponentsInChildren<ShadowMeshGenerator>();
		if(shadows != null && shadows.Length > 0)
		{
			for(int i = 0; i < shadows.Length; ++i)
			{
				if(shadows[i].name.Equals("shadow_left"))
				{
					mShadowLeft = shadows[i];
					mShadowLeft.SetDefaultOpacity(MAX_SHADOW_OPACITY);
					mShadowLeft.SetDirty();
				}
				else if(shadows[i].name.Equals("shadow_right"))
				{
					mShadowRight = shadows[i];
					mShadowRight.SetDefaultOpacity(MIN_SHADOW_OPACITY);
					mShadowRight.SetDirty();
				}
			}
		}
	}

	/// <summary>
	/// A position left of the toy's centre selects the left seat, otherwise the right. Passing a
	/// null user empties that seat, and once both are empty the usage time is reported to the decay
	/// handler, e.g. 15 s used gives 15 / 30 = 0.5.
	/// </summary>
	public void SetUser(StateUseSeeSaw user, Vector3 position)
	{
		// Something went wrong on player side.
		// Simple and brute fix...
		if(user != null)
		{
			if(position.x < transform.position.x && mUserLeft != null)
			{
				position.x = transform.position.x + 1.0f;
			}
			else if(position.x >= transform.position.x && mUserRight != null)
			{
				position.x = transform.position.x - 1.0f;
			}
		}

		if(position.x < transform.position.x)
		{
			mUserLeft = user;

			if(user != null)
			{
				mTimeUsed = 0.0f;
				mAnchorLeft = user.GetComponent<BaseAnimationController>().isBaby ? transform.Find("Root/Center/SheepAnchorLeftBaby") : transform.Find("Root/Center/SheepAnchorLeftAdult");
				user.transform.position = mAnchorLeft.position;
				colliderLeft.enabled = true;

				// For the adults we can safely assume that they should look to the left.
				if(user.transform.localScale.x > 0.0f)
				{
					user.GetComponent<SheepMover>().TurnAround(true, false);
				}
			}
			else
			{
				colliderLeft.enabled = false;
			}
		}
		else
		{
			mUserRight = user;

			if(user != null)
			{
				mTimeUsed = 0.0f;
				mAnchorRight = user.GetComponent<BaseAnimationController>().isBaby ? transform.Find("Root/Center/SheepAnchorRightBaby") : transform.Find("Root/Center/SheepAnchorRightAdult");
				user.transform.position = mAnchorRight.position;
				colliderRight.enabled = true;

				// For the adults we can safely assume that they should look to the right.
				if(user.transform.localScale.x < 0.0f)
				{
					user.GetComponent<SheepMover>().TurnAround(false, false);
				}
			}
			else
			{
				colliderRight.enabled = false;
			}
		}

		if(mUserLeft != null || mUserRight != null)
		{
			mLongPressable.EnableLongpress(false);
			if(mUpdateAction == null)
			{
				mUpdateAction = UpdateSeesaw();
				StartCoroutine(mUpdateAction);
			}
		}
		else if(mUserLeft == null && mUserRight == null)
		{
			mLongPressable.EnableLongpress(true);

			if(decayHandler != null)
			{
				// MAX_DURATION (30 s) scales the usage time to a 0 to 1 fraction.
				decayHandler.OnObjectUse(mTimeUsed / MAX_DURATION);
			}
		}
	}

	/// <summary>
	/// Runs once per frame until the seesaw is empty and grounded.
	/// </summary>
	private IEnumerator UpdateSeesaw()
	{
		Vector3 eulerAngles = mRoot.localRotation.eulerAngles;
		float currentAngle = eulerAngles.z;
		// Euler z is 0 to 360, so angles of 180 or more are mapped to negative ones, e.g. 350
		// becomes -10.
		currentAngle = (currentAngle >= MAX_VELOCITY) ? currentAngle - 360.0f : currentAngle;

		mTimer = 0.0f;
		mDuration = DEFAULT_DURATION;

		bool isGrounded = true;
		bool done = false;

		// Just in case...
		if(mVelocity != 0.0f)
		{
			mLastVelocity = mVelocity;
		}

		float timer = 0.0f;
		while(!done)
		{
			timer += Time.deltaTime;

			if(mUserRight != null || mUserLeft != null)
			{
				mLongPressable.EnableLongpress(false);
			}

			mTimeUsed += Time.deltaTime;

			// With only one rider, their weight keeps pushing the beam down on their own side.
			if(mUserLeft == null && mUserRight != null)
			{
				mForce = -FORCE;
			}
			else if(mUserLeft != null && mUserRight == null)
			{
				mForce = FORCE;
			}

			if(mVelocity != 0.0f)
			{
				mLastVelocity = mVelocity;
			}

			mAcceleration = mForce;
			mVelocity = Mathf.Clamp(mVelocity + mAcceleration * Time.deltaTime, -MAX_VELOCITY, MAX_VELOCITY);

			// The same mapping as progress, taken before this frame's move, so shadows are updated
			// only when the angle changed.
			float lastTickProgress = (currentAngle + MAX_ANGLE) / DEFAULT_DURATION;
			currentAngle += mVelocity * Time.deltaTime;

			bool wasGrounded = isGrounded;

			// Reaching either end clamps the angle, stops the beam and marks it idle, which is the
			// only state in which taps kick.
			if(currentAngle <= -MAX_ANGLE || currentAngle >= MAX_ANGLE)
			{
				currentAngle = Mathf.Clamp(currentAngle, -MAX_ANGLE, MAX_ANGLE);
				mVelocity = 0.0f;
				isGrounded = true;
				mState = State.kIdle;
			}
			else
			{
				isGrounded = false;
				mState = (mForce < 0.0f) ? State.kMoveLeftUp : State.kMoveRightUp;
			}

			mRoot.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, currentAngle));
			mSun.localRotation = mRoot.localRotation;

			// Dividing by 20 maps -10..10 degrees onto 0..1. The right rider's height follows
			// progress and the left rider's follows its inverse.
			float progress = (currentAngle + MAX_ANGLE) / DEFAULT_DURATION;
			if(mUserLeft != null)
			{
				mUserLeft.transform.rotation = mAnchorLeft.rotation;
				mUserLeft.SetHeight(1.0f - progress);
			}

			if(mUserRight != null)
			{
				mUserRight.transform.rotation = mAnchorRight.rotation;
				mUserRight.SetHeight(progress);
			}

			// Extra cost, but better visuals to the player if we change the opacity while the slope is moving
			if(mShadowLeft != null && lastTickProgress != progress)
			{
				mShadowLeft.SetDefaultOpacity(Mathf.Lerp(MIN_SHADOW_OPACITY, MAX_SHADOW_OPACITY, progress));
				mShadowLeft.SetDirty();
			}

			if(mShadowRight != null && lastTickProgress != progress)
			{
				mShadowRight.SetDefaultOpacity(Mathf.Lerp(MIN_SHADOW_OPACITY, MAX_SHADOW_OPACITY, 1.0f - progress));
				mShadowRight.SetDirty();
			}

			if(isGrounded)
			{
				// Landing happens on the first grounded frame after being in the air.
				if(!wasGrounded)
				{
					if(mUserLeft != null && mUserRight != null)
					{
						CaptureAnalyticsState();
					}
					MasterAudio.PlaySound3DAtVector3AndForget("SeesawLand", transform.position);
					mPressed = false;
				}

				// The challenge counts only if the session outlasted the minimum and both seats
				// are now empty. This is the loop's only exit.
				if(timer > ChallengePlaySeesaw.GetMinimumDuration() && mUserLeft == null && mUserRight == null)
				{
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePlaySeesaw>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0.0f, 1.0f, 0.0f));
					done = true;
				}
				else
				{
					mTimer += Time.deltaTime;
					if(mTimeUsed >= mDuration)
					{
						// At a positive angle the left rider, whose height is 0, is the one told
						// to finish.
						if(currentAngle > 0.0f)
						{
							if(mUserLeft != null)
							{
								mUserLeft.FinishState();
							}
						}
						else
						{
							if(mUserRight != null)
							{
								mUserRight.FinishState();
							}
						}
					}

					// After resting longer than mDelay, the beam is pushed toward the other end.
					// Later rests wait 1.5 s, and an untapped rest drops the modifier to 0.1.
					if(mTimer > mDelay)
					{
						mForce = (currentAngle > 0.0f) ? -FORCE : FORCE;
						mTimer = 0.0f;
						mDelay = MOVEMENT_DELAY_WITHOUT_INPUT;

						if(!mPressed)
						{
							mJumpModifier = MODIFIER_WITHOUT_PRESS;
						}
					}
				}
			}

			// Play a sound when direction has changed
			if(mVelocity != 0.0f && Mathf.Sign(mVelocity) != Mathf.Sign(mLastVelocity))
			{
				if(mVelocity < 0.0f)
				{
					MasterAudio.PlaySound3DAtVector3AndForget("SeesawDownRight", transform.position);
				}
				else
				{
					MasterAudio.PlaySound3DAtVector3AndForget("SeesawDownLeft", transform.position);
				}
			}

			yield return null;
		}

		mForce = 0.0f;
		mAcceleration = 0.0f;
		mVelocity = 0.0f;

		// Clearing the handle lets SetUser or OnTapped start a new loop.
		mUpdateAction = null;
	}

	public void StateEnded(bool success)
	{
		// Analytics are logged only after the last rider leaves, and `!success` is passed as the
		// second argument.
		if(mUserLeft == null && mUserRight == null)
		{
			// All users finished. Log to analytics.
			LogAnalyticsEvents("TOY_SEESAW", !success);
		}
	}

	/// <summary>
	/// Every tap bounces the sun and counts as pressed. Only a resting beam is kicked, always away
	/// from the end it rests on.
	/// </summary>
	public void OnTapped(Vector3 screenPosition, bool isGamePadInput = false)
	{
		mPressed = true;
		if(mBounceAction != null)
		{
			StopCoroutine(mBounceAction);
		}
		mBounceAction = Bounce();
		StartCoroutine(mBounceAction);

		bool success = false;

		// Kick
		if(mState == State.kIdle)
		{
			Vector3 eulerAngles = mRoot.localRotation.eulerAngles;
			float currentAngle = eulerAngles.z;
			// Same 0 to 360 angle unwrapping as in UpdateSeesaw.
			currentAngle = (currentAngle >= MAX_VELOCITY) ? currentAngle - 360.0f : currentAngle;

			if(isGamePadInput)
			{
				// Gamepad kicks use half force (25) and take effect at once.
				mForce = Mathf.Sign(currentAngle) * -FORCE * 0.5f;
				mVelocity = mForce;
			}
			else
			{
				// Touch force is 50 × 10 × at least 1.25, so 625 to 1250, and the loop later
				// clamps velocity to ±180.
				mForce = Mathf.Sign(currentAngle) * -FORCE * TOUCH_INPUT_FACTOR * Mathf.Max(mJumpModifier, MODIFIER_PRESS_MIN);
				int activeCounter = 0;
				activeCounter += (mUserLeft != null) ? 1 : 0;
				activeCounter += (mUserRight != null) ? 1 : 0;

				// Workaround for the sine player
				if(activeCounter <= 1)
				{
					mVelocity = mForce * 0.5f;
				}
			}

			// Check if we are visiting the seesaw and if the tap was correct.
			if(mUserLeft != null && mUserRight != null && mTimeUsed < mDuration)
			{
				// A tap on the negative side is judged by the left rider, and on the positive side
				// by the right rider. A modifier already at the 0.1 floor also counts as success.
				if(currentAngle < 0.0f && (mUserLeft.SuccessfulTap() || mJumpModifier <= MODIFIER_WITHOUT_PRESS))
				{
					OnSuccessfulTap(mAnchorLeft.position);
					SetTapState(Toy.TapState.kSuccess);
					success = true;
				}
				else if(currentAngle > 0.0f && (mUserRight.SuccessfulTap() || mJumpModifier <= MODIFIER_WITHOUT_PRESS))
				{
					OnSuccessfulTap(mAnchorRight.position);
					SetTapState(Toy.TapState.kSuccess);
					success = true;
				}
				else
				{
					// A badly timed tap lowers the modifier by 0.25, but not below 0.1.
					mJumpModifier = Mathf.Max(mJumpModifier - MOVEMENT_DELAY_WITH_INPUT, MODIFIER_WITHOUT_PRESS);
				}
			}

			mTimer = 0.0f;
			if(mUpdateAction == null)
			{
				mUpdateAction = UpdateSeesaw();
				StartCoroutine(mUpdateAction);
			}
		}

		// With both seats filled, any unsuccessful tap, including one while the beam moves, shows
		// negative particles and a fail state.
		if(!success && mUserLeft != null && mUserRight != null)
		{
			// Create negative feedback.
			Vector3 position = Helper.ProjectScreenToWorldPositionWithFixedZ(screenPosition, transform.position.z);
			GameObject fb = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kParticleHitFeedbackNegative, 0, false, true, position);
			fb.GetComponent<ParticleSystem>().Emit(25);

			SetTapState(Toy.TapState.kFail);
		}
	}

	/// <summary>
	/// Anchors are assigned only in SetUser, so a side needs a seated sheep first.
	/// </summary>
	public Vector3 GetAnchorPosition(float posX)
	{
		return posX < transform.position.x ? mAnchorLeft.position : mAnchorRight.position;
	}

	private void OnSuccessfulTap(Vector3 position)
	{
		// Each success adds 0.5 s of ride time, up to 30 s. The modifier rises by 0.1825, e.g.
		// from 1.25 to 1.4325, and a modifier of 0.1 jumps straight to 1.25.
		mDuration = Mathf.Min(mDuration + 0.5f, MAX_DURATION);
		mJumpModifier = Mathf.Clamp(mJumpModifier + 0.1825f, MODIFIER_PRESS_MIN, MODIFIER_PRESS_MAX);

		GameObject fb = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kParticleHitFeedback, 0, false, true, position);
		fb.GetComponent<ParticleSystem>().Emit(25);

		TutorialSystem.GetInstance().FinishTutorial<TutorialSeesaw>(0, true, position);
		MasterAudio.PlaySound3DAtVector3AndForget("SwingStar", transform.position);
	}

	public float GetJumpModifier()
	{
		return mJumpModifier;
	}

	/// <summary>
	/// Scales the sun by 1 + 0.25·sin(πt) over about 0.25 s, peaking at 1.25 halfway through.
	/// </summary>
	private IEnumerator Bounce()
	{
		float timer = 0.0f;
		while(timer <= 1.0f)
		{
			timer += Time.deltaTime / MOVEMENT_DELAY_WITH_INPUT;
			mSun.transform.localScale = Vector3.one * (1.0f + Mathf.Sin(timer * Mathf.PI) * MOVEMENT_DELAY_WITH_INPUT);
			yield return null;
		}

		mBounceAction = null;
	}

	public override bool CanBeUsed(Vector3 position)
	{
		// The toy is available while at least one seat is free.
		return base.CanBeUsed(position) && (mUserLeft == null || mUserRight == null);
	}

	public override Vector2 GetOffset(bool isBaby)
	{
		return new Vector2(isBaby ? 1.7f : 1.3f, 0.35f);
	}

	public override Vector3 GetPositionToPlay(Vector3 userPosition)
	{
		Vector3 pos = transform.position;
		// A user left of the centre goes 1.65 units to the left only if that seat is free,
		// otherwise to the right. z is offset 0.35 toward the user's side and y snaps to the
		// ground.
		pos.x = (userPosition.x < transform.position.x && mUserLeft == null) ? pos.x - 1.65f : pos.x + 1.65f;
		pos.z = (userPosition.z < pos.z) ? pos.z - 0.35f : pos.z + 0.35f;

		pos.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(pos);

		return pos;
	}

	public void Reset()
	{
		// Stops only the motion loop, and clears its handle so the next SetUser or tap starts a
		// fresh one.
		if(mUpdateAction != null)
		{
			StopCoroutine(mUpdateAction);
			mUpdateAction = null;
		}
	}

	public int GetHighlightMask()
	{
		// No highlight while disabled, with both seats taken, or when decayed.
		if(!enabled || ((mUserLeft != null && mUserRight != null) || (decayHandler != null && decayHandler.isDecayed)))
		{
			return 0;
		}
		return HighlightProperties.HIGHLIGHT_TOYS;
	}
}
