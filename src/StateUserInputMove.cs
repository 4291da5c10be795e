/*
 * While a sheep is carried, tilts its body, legs and ears toward the touch point. The body lags
 * behind horizontal motion and settles with a small damped swing. BeginState caches the sheep
 * parts and the main camera's x rotation, and EndState uses that angle to restore the body's
 * rotation and resets its position. LateUpdate forces StateUserInputLook once the sheep's ground
 * distance is 0.6 or less.
 */
using UnityEngine;

/// <summary>
/// State move user input.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateUserInputMove")]
public class StateUserInputMove : ISheepState
{
	private SheepMover mSheepMover;
	private SheepInputHandler mSheepInputHandler;
	/// <summary>
	/// Starts at the same max-value vector as mDefaultStartVector, so the first LateUpdate skips
	/// tilting until a real previous position exists.
	/// </summary>
	private Vector3 mLastFramesPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
	private Vector3 currentTargetPosition = Vector3.zero;

	private float mCameraRotation;
	private Vector3 mDefaultStartVector;
	private GameObject mSheepPartBody;
	private GameObject mSheepPartLegRightBack;
	private GameObject mSheepPartLegRightFront;
	private GameObject mSheepPartLegLeftBack;
	private GameObject mSheepPartLegLeftFront;
	private GameObject mSheepPartEarLeft;
	private GameObject mSheepPartEarRight;
	private GameObject mSheepPartLegsComplete;

	/// <summary>
	/// Scales the tilt angle applied to legs and ears. The body gets the full angle, clamped to
	/// plus or minus 45 degrees.
	/// </summary>
	public float mLegTiltModifier = 0.8f;
	private float currentWinkelPos;
	private float swingTimeStart;
	private bool wasNegative;

	/// <summary>
	/// Returns true if the state can be aborted in general.
	/// </summary>
	public override bool CanBeAborted(AbortType abortType)
	{
		switch (abortType)
		{
			case AbortType.kAbortByState:
			case AbortType.kAbortByInput:
			case AbortType.kAbortByShopItem:
				return false;
			case AbortType.kAbortForced:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Overrides the begin state function.
	/// </summary>
	protected override void BeginState(ISheepState previousState)
	{
		mSheepMover = GetComponent<SheepMover>();
		mSheepInputHandler = GetComponent<SheepInputHandler>();

		mSheepAnimationController.ForcePlayAnimation(Animations.BodyCarry);

		mSheepPartLegRightBack = GetSheepPart<SheepPartLegRightBack>();
		mSheepPartLegRightFront = GetSheepPart<SheepPartLegRightFront>();
		mSheepPartLegLeftBack = GetSheepPart<SheepPartLegLeftBack>();
		mSheepPartLegLeftFront = GetSheepPart<SheepPartLegLeftFront>();
		
		mSheepPartEarLeft = GetSheepPart<SheepPartEarLeft>();
		mSheepPartEarRight = GetSheepPart<SheepPartEarRight>();

		mSheepPartBody = GetSheepPart<SheepPartBody>();

		if (mSheepAnimationController.isBaby)
		{
			// For babies, the legs' common parent is moved and rotated with the body each frame
			// and reset in EndState.
			mSheepPartLegsComplete = mSheepPartLegLeftBack.transform.parent.gameObject;
		}

		mCameraRotation = Camera.main.transform.rotation.eulerAngles.x;
		mDefaultStartVector = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
	}
	
	/// <summary>
	/// Overrides the end state function.
	/// </summary>
	protected override void EndState(ISheepState nextState)
	{
		mSheepPartBody.transform.localRotation = Quaternion.Euler(new Vector3(mCameraRotation, 0, 0));
		mSheepPartBody.transform.localPosition = Vector3.zero;

		if (mSheepPartLegsComplete != null)
		{
			mSheepPartLegsComplete.SetEulerRotation(0, 0, 0);
		}

		mSheepPartBody = null;
	
		if (OnStateSucceded != null)
		{
			OnStateSucceded();
		}
	}

	/// <summary>
	/// Keep looking in the direction of the cursor.
	/// </summary>
	private void LateUpdate()
	{
		if (HasEnded())
			return;

		if(mSheepMover.groundDistance <= 0.6f)
		{
			StateUserInputLook state = base.gameObject.AddComponent<StateUserInputLook>();
			mSheepStateMachine.ForceState(state);
		}

		// EndState nulls the body. If forcing the look state has already ended this state, the
		// rest of the frame is skipped.
		if(mSheepPartBody == null)
			return;

		float change = mLastFramesPosition.x - transform.position.x;
		float angle = 0;

		if (mLastFramesPosition != mDefaultStartVector)
		{
			Vector3 targetPosition = currentTargetPosition + transform.position;
			Vector2 inputPosition =  new Vector2(mSheepInputHandler.touchPosition.x, mSheepInputHandler.touchPosition.y);
			if (mSheepInputHandler.inputIsGamePad)
				inputPosition = transform.position + new Vector3(0, 5, 0);
			
			// Subtracting 90 makes a touch straight above the body give 0. A touch straight to its
			// right gives -90, which is -72 on legs and ears with the 0.8 modifier and -45 on the
			// body.
			angle = Mathf.Atan2(inputPosition.y - targetPosition.y, inputPosition.x - targetPosition.x) * Mathf.Rad2Deg - 90;
			
			// The offset is a local position, so the sign of the frame's movement is flipped when
			// the sheep is mirrored. Moving right by 0.1 while unmirrored shifts the body by -0.1,
			// so it trails behind.
			if (transform.lossyScale.x < 0)
			{
				currentTargetPosition -= new Vector3(change, 0, 0);
			}
			else
			{
				currentTargetPosition += new Vector3(change, 0, 0);
			}
			
			mSheepPartLegRightBack.SetEulerRotation(0, 0, angle * mLegTiltModifier);
			mSheepPartLegRightFront.SetEulerRotation(0, 0, angle * mLegTiltModifier);
			mSheepPartLegLeftBack.SetEulerRotation(0, 0, angle * mLegTiltModifier);
			mSheepPartLegLeftFront.SetEulerRotation(0, 0, angle * mLegTiltModifier);
			
			mSheepPartEarLeft.SetEulerRotation(0, 0, angle * mLegTiltModifier);
			mSheepPartEarRight.SetEulerRotation(0, 0, angle * mLegTiltModifier);

			float xRotation = mSheepAnimationController.isBaby ? 0 : 12;
			
			mSheepPartBody.SetEulerRotation(xRotation, 0, Mathf.Clamp(angle, -45, 45));
		}

		// The lag decays toward zero; at 0.02 s per frame it shrinks by 10% each frame.
		currentTargetPosition = Vector3.Lerp(currentTargetPosition, Vector3.zero, Time.deltaTime * 5);
		
		if (currentTargetPosition.x < 2 && currentTargetPosition.x > -2)
		{
			float delta = 0.5f;
			// A damped oscillation that equals 0.01 at the start of a swing and shrinks by a
			// factor of 1.5 to the power of minus twice the elapsed seconds. Its direction depends
			// on the side the offset was on when it last stood 2 or more from zero.
			currentWinkelPos = 0.01f * Mathf.Pow(1.5f, -delta * ((Time.timeSinceLevelLoad - swingTimeStart) * 4.0f)) * (Mathf.Sin(Mathf.Sqrt(1f - delta) * ((Time.timeSinceLevelLoad - swingTimeStart) * 4.0f) + Mathf.Acos(delta)) / Mathf.Sin(Mathf.Acos(delta)));
			if (wasNegative)
			{
				currentTargetPosition += new Vector3(currentWinkelPos, 0, 0);
			}
			else
			{
				currentTargetPosition -= new Vector3(currentWinkelPos, 0, 0);
			}
		}
		else
		{
			// While the offset is 2 or more away from zero, the swing clock restarts and the side
			// is recorded.
			swingTimeStart = Time.timeSinceLevelLoad;
			wasNegative = currentTargetPosition.x < 0;
		}
			
		mSheepPartBody.transform.localPosition = currentTargetPosition;
		mLastFramesPosition = transform.position;

		if (mSheepPartLegsComplete != null)
		{
			mSheepPartLegsComplete.transform.position = mSheepPartBody.transform.position;
			mSheepPartLegsComplete.SetEulerRotation(0, 0, angle);
		}

		UpdateHeadAnimation();
	}

	public override bool AllowThoughtBubble()
	{
		return false;
	}

	public override bool CanBeCrashed()
	{
		return false;
	}

	public override bool BounceOffTrampoline()
	{
		return false;
	}
}
