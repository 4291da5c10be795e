/*
 * Makes the object behave as a button. When input begins, the start screen position is stored and
 * the object scales up by 20%. When input ends, a tap counts only if the point is on the collider
 * and moved less than 0.75 cm since it began; gamepad input always counts. A counted tap plays the
 * "Button" sound and invokes OnInputEnd, and the object then scales back down. The Hit* methods
 * set the start position to the current position, so one call both begins and ends the input.
 */
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/ButtonInputHandler")]
public class ButtonInputHandler : IInputModule, Highlightable
{	
	/// <summary>
	/// This limit is in centimetres, not pixels; see the conversion in InputEnd.
	/// </summary>
	private const float MAX_MOVEMENT_DELTA = 0.75f;

	public delegate void InputEndDelegate();
	public InputEndDelegate OnInputEnd;

	protected InputHandler mHandler;
	protected IEnumerator mAction;
	private bool mUseHitAction;
	private Vector2 mPositionOnInputBegin;

	protected Vector3 mDefaultScale = Vector3.zero;

	protected bool mBounceOnTap = true;

	protected override void Start()
	{
		base.Start();
		
		mHandler = GetComponent<InputHandler>();
		
		// A priority of exactly 100 is raised to 10000, so this button outranks a handler that
		// kept that value.
		if (mHandler.GetPriority() == 100f) mHandler.SetPriority(10000f);
		// Vector3.zero serves as the "not set" marker, so a scale passed to SetDefaultScale before
		// Start is kept.
		if (mDefaultScale == Vector3.zero) mDefaultScale = transform.localScale;
	}

	public override bool WantsToClaim()
	{
		// The handler claims input only when hit actions are off and the collider is enabled.
		return (!mUseHitAction && GetComponent<Collider>().enabled);
	}
	
	public override float GetInputValue(Vector3 screenPosition)
	{
		return 1;
	}

	#region Inputs
	public override bool MouseBegin(int mouseBtn)
	{
		InputBegin(Input.mousePosition);
		return false;
	}

	public override bool TouchBegin(int fingerId)
	{		
		Touch t;
		if (Helper.GetTouchByFingerId(fingerId, out t))
		{
			InputBegin(t.position);
		}
		
		return false;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		InputEnd(Input.mousePosition, ActivateOnTap.ActivatedByInputMethod.kMouse);
		return false;
	}
	
	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		InputEnd(t.position, ActivateOnTap.ActivatedByInputMethod.kTouch);
		return false;
	}
	
	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		if (gamePad.GetButtonDown(GamePadButton.kButtonA))
		{
			InputBegin(gamePad.GetCursorScreenPosition());	
		}
		
		if (gamePad.GetButtonUp(GamePadButton.kButtonA))
		{
			InputEnd(gamePad.GetCursorScreenPosition(), ActivateOnTap.ActivatedByInputMethod.kGamePad);	
		}
		
		return false;
	}
	
	public override void HitControllerInput(int number)
	{
		// Because the start and end positions are the same here, the movement test in InputEnd
		// always passes.
		mPositionOnInputBegin = GamePadController.GetGamePad(number).GetCursorScreenPosition();
		InputEnd(GamePadController.GetGamePad(number).GetCursorScreenPosition(), ActivateOnTap.ActivatedByInputMethod.kGamePad);	
	}
	
	public override void HitMouseInput(int buttonNumber)
	{
		mPositionOnInputBegin = Input.mousePosition;
		InputEnd(Input.mousePosition, ActivateOnTap.ActivatedByInputMethod.kMouse);	
	}
	
	public override void HitTouch(int fingerId)
	{
		Touch t;
		if (Helper.GetTouchByFingerId(fingerId, out t))
		{
			mPositionOnInputBegin = t.position;
			InputEnd(t.position, ActivateOnTap.ActivatedByInputMethod.kTouch);
		}
	}
	#endregion

	#region Button
	private void InputBegin(Vector2 screenPosition)
	{
		mPositionOnInputBegin = screenPosition;
		if (!mBounceOnTap) 
			return;
		
		//stop current action
		if (mAction != null)
		{
			StopCoroutine(mAction);			
		}

		mAction = Bounce(true);
		StartCoroutine(mAction);
	}

	private void InputEnd(Vector2 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		bool isInRange = Helper.CheckIfScreenpositionIsOnCollider(GetComponent<Collider>(), screenPosition); 
		// The pixel delta is divided by dpi to give inches, then multiplied to give centimetres,
		// and compared squared against 0.75². For example, 30 px at 160 dpi is 0.1875 in, about
		// 0.48 cm, which still counts as a tap.
		bool isInMoveRange = ((screenPosition - mPositionOnInputBegin) / ScreenData.dpi * Helper.cmPerInch) .sqrMagnitude < MAX_MOVEMENT_DELTA * MAX_MOVEMENT_DELTA;
		
		//if input has been on button or gamepad then enable it
		if (inputMethod == ActivateOnTap.ActivatedByInputMethod.kGamePad || (isInRange && isInMoveRange))
		{
			MasterAudio.PlaySound("Button");
			OnTap(inputMethod);
		}
		
		if (!mBounceOnTap || !enabled) 
			return;
		
		//stop current action
		if (mAction != null)
		{
			StopCoroutine(mAction);			
		}
		
		// A coroutine cannot start on an inactive object, so the scale is reset directly instead.
		if (isActiveAndEnabled)
		{
			mAction = Bounce(false);
			StartCoroutine(mAction);
		}
		else
		{
			transform.localScale = mDefaultScale;
		}
	}
	
	private void OnTap(ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (inputMethod != ActivateOnTap.ActivatedByInputMethod.kGamePad)
		{
			// A mouse or touch tap marks both gamepads, 0 and 1, as inactive.
			for(int i = 0; i < 2; ++i)
			{
				GamePadController.GetGamePad(i).SetIsActive(false);
			}
		}
		
		if (OnInputEnd != null)
		{
			OnInputEnd();
		}
	}

	#endregion

	#region Animation
	private IEnumerator BounceUpAndDown()
	{
		// The up bounce finishes before the down bounce starts, because each StartCoroutine is
		// yielded on in turn.
		mAction = Bounce(true);
		yield return StartCoroutine(mAction);
		mAction = Bounce(false);
		yield return StartCoroutine(mAction);
	}

	private IEnumerator Bounce(bool up)
	{
		float timer = 0;
		// Each bounce lasts 0.1 s and grows the object to 1.2 times its default scale.
		float duration = 0.1f;
		float bounciness = 0.2f;
		Vector3 targetScale = Vector3.zero;
		Vector3 currentScale = transform.localScale;
		
		//to make use of the efficiency of Vector3's floating points, use squared magnitude to determine whether the vector is null
		if (mDefaultScale.sqrMagnitude == 0)
			mDefaultScale = transform.localScale;
		
		if (up)
		{
			targetScale = mDefaultScale * (1.0f + bounciness);
		}
		else
		{
			targetScale = mDefaultScale;
		}	
		
		while (timer < duration)
		{
			timer += RealTimesystem.RealDeltaTime;
			
			// sin(π/2 · t/d) eases out, moving fast at first and slowing near the target. The
			// timer can overshoot the duration, so the assignment after the loop snaps to the
			// exact target.
			transform.localScale = Vector3.Lerp(currentScale, targetScale, Mathf.Sin(Mathf.PI * (timer/duration) * 0.5f));
			
		 	yield return null;
		}
		
		transform.localScale = targetScale;
		// A null mAction tells InputBegin and InputEnd that no bounce coroutine is left to stop.
		mAction = null;
	}
	#endregion

	#region Public Methods
	public override bool ContinueOnPause()
	{
		return true;
	}
	
	public void ShouldBounce(bool bounce)
	{
		mBounceOnTap = bounce;
	}
	
	public void UseHitAction(bool useHit)
	{
		mUseHitAction = useHit;	
	}
	
	public void SetDefaultScale(Vector3 input)
	{
		mDefaultScale = input;
	}
	#endregion

	public int GetHighlightMask()
	{
		return HighlightProperties.HIGHLIGHT_CLOUD;
	}
}
