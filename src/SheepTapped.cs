/*
 * Turns a tap on a grounded sheep into a turn-around after 0.25 s, followed by a short random walk
 * away from the way it faces. It registers with the sibling ActivateOnTap and handles taps in
 * OnTapSuccess; a new tap, mouse press, touch or gamepad A press during the delay cancels the
 * pending turn. Tutorial-talk and flashed states block the turn both at tap time and when the
 * delay ends.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SheepMover))]
[RequireComponent(typeof(ActivateOnTap))]
public class SheepTapped : IInputModule, IActivatableOnTap
{
	private SheepStateMachine mStateMachine;

	private SheepMover mMover;

	private SheepPartHead mHead;

	private IEnumerator mDelayCoroutine;

	protected override void Start()
	{
		base.Start();
		mStateMachine = GetComponent<SheepStateMachine>();
		mMover = GetComponent<SheepMover>();
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}
		mHead = GetComponentInChildren<SheepPartHead>();
	}

	private void OnDestroy()
	{
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
		}
	}

	private bool OnSheepTapped(Vector3 screenPosition)
	{
		// The sheep counts as grounded when it is less than 0.01 above the ground.
		bool isGrounded = mMover.groundDistance < 0.01f;
		if (mStateMachine.GetCurrentState() is StateUserInputRoll)
		{
			mStateMachine.ForceState(base.gameObject.AddComponent<StateUserInputLook>());
		}
		if (isGrounded && !IsBlockedByState())
		{
			mDelayCoroutine = StartTurnStateWithDelay(0.25f);
			StartCoroutine(mDelayCoroutine);
			return true;
		}
		return false;
	}

	private bool IsBlockedByState()
	{
		ISheepState currentState = mStateMachine.GetCurrentState();
		// Exact type comparison, so subclasses of these states do not block.
		return currentState != null && (currentState.GetType() == typeof(StateTutorialTalk) || currentState.GetType() == typeof(StateFlashed));
	}

	private IEnumerator StartTurnStateWithDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		if (!IsBlockedByState())
		{
			StateTurnAround stateTurnAround = base.gameObject.AddComponent<StateTurnAround>();
			// The walk starts only if the turn state reports success.
			stateTurnAround.OnStateSucceded += MoveSheep;
			mStateMachine.ForceState(stateTurnAround);
			// Challenge feedback appears at the head when one is found, otherwise at the sheep's
			// origin.
			Vector3 feedbackPosition = ((!(mHead != null)) ? base.transform.position : mHead.transform.position);
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeTurnSheep>(1, true, ItemEnum.PlaceHolder, feedbackPosition);
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeTurnSheepSingle>(1, true, ItemEnum.PlaceHolder, feedbackPosition);
		}
		mDelayCoroutine = null;
	}

	private void MoveSheep()
	{
		StateMove stateMove = base.gameObject.AddComponent<StateMove>();
		float maxDistance = 2f;
		// The walk goes against the sign of the x scale: scale x 1 gives -1, so the target lies 0
		// to 2 units toward -x and within ±1 on z.
		float awayDirection = 0f - Mathf.Sign(base.transform.localScale.x);
		stateMove.target = base.gameObject.transform.position + new Vector3(awayDirection * Random.value * maxDistance, 0f, Random.value * maxDistance - maxDistance * 0.5f);
		mStateMachine.ForceState(stateMove);
	}

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (mDelayCoroutine != null)
		{
			StopCoroutine(mDelayCoroutine);
			mDelayCoroutine = null;
		}
		return false;
	}

	/// <summary>
	/// A clean-up call handles nothing and reports false.
	/// </summary>
	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		bool result = false;
		if (!justCleanUp)
		{
			result = OnSheepTapped(screenPosition);
		}
		return result;
	}

	public int GetPriority()
	{
		return 0;
	}

	public bool ReceiveHitEvents()
	{
		return true;
	}

	public override bool MouseBegin(int mouseBtn)
	{
		if (mDelayCoroutine != null)
		{
			StopCoroutine(mDelayCoroutine);
			mDelayCoroutine = null;
		}
		return false;
	}

	public override bool TouchBegin(int fingerId)
	{
		if (mDelayCoroutine != null)
		{
			StopCoroutine(mDelayCoroutine);
			mDelayCoroutine = null;
		}
		return false;
	}

	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		// Only the frame button A goes down cancels a pending turn.
		if (gamePad.GetButtonDown(GamePadButton.kButtonA) && mDelayCoroutine != null)
		{
			StopCoroutine(mDelayCoroutine);
			mDelayCoroutine = null;
		}
		return false;
	}
}
