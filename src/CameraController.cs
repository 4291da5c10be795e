/*
 * Moves a Unity camera across a bounded world in response to mouse drags, the wheel, touches and
 * pinches, gamepad sticks, device tilt, screen-edge scrolling and scripted focus or
 * scroll-to-point coroutines, and tweens it between a menu framing and a game framing. Input
 * callbacks and per-frame handlers write into two shared deltas: mMoveDelta, a velocity that is
 * limited, damped and decayed, and mImmediateMoveDelta, a one-frame world offset. Update runs only
 * in the Game state and calls its handlers in a fixed order. It gathers input, shapes the
 * velocity, then clamps both deltas into the bounds before moving the transform. Recent drag
 * samples in mLastMovementDeltas become a fling velocity when a drag ends. Start must run first
 * because it creates the tweens, finds the input handler and sets the accelerations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraController : IInputModule, ISavegameSerializeable
{
	/// <summary>
	/// A delta with a time. In the drag history, time is an expiry moment (level time plus
	/// TIME_TO_REMEMBER_MOVEDELTAS). In the accelerometer buffer, time is the length of the frame
	/// that produced the sample.
	/// </summary>
	private struct MovementDeltaAtTime
	{
		public float time;
		public Vector3 movementDelta;

		public MovementDeltaAtTime(float t, Vector3 moveDelta)
		{
			time = t;
			movementDelta = moveDelta;
		}
	}

    /// <summary>
    /// kBlockUserInputs makes the mouse, touch, gamepad and multi-touch handlers return without
    /// touching movement, but edge scrolling, snap-back, Scroll and Focus keep running.
    /// </summary>
    public enum CameraState
    {
        kDefault,
        kBlockUserInputs
    }

    /// <summary>
    /// Stick scales: horizontal stick input gets 0.6 of the default X acceleration, and stick zoom
    /// power is multiplied by 0.05 before ZoomWithCenter applies its own acceleration.
    /// </summary>
    private static float GAMEPAD_SCROLL_FACTOR_X = 0.6f;
    private static float GAMEPAD_SCROLL_FACTOR_ZOOM = 0.05f;

    /// <summary>
    /// Fraction of screen width or height treated as an edge band. At 0.2 on a 1000-pixel-wide
    /// screen, the bands are x below 200 and x above 800.
    /// </summary>
    public static float SCREEN_RATIO_OF_SCROLLING = 0.2f;
	public static float SCREEN_RATIO_SCROLLING_THRESHOLD = 0.075f;

	/// <summary>
	/// Drag samples expire this many seconds after they are recorded, so a fling averages only
	/// about the last 0.15 seconds of input.
	/// </summary>
	private static float TIME_TO_REMEMBER_MOVEDELTAS = 0.15f;

    public float minZ;
	public float maxZ;
	public TransparencySortMode sortMode;
	/// <summary>
	/// Z of the plane that screen points are projected onto when turning drags and zoom targets
	/// into world offsets.
	/// </summary>
	public float inputPlaneZ;
	/// <summary>
	/// Base per-axis speeds. Start copies them into the mCameraAcceleration fields that
	/// ZoomWithCenter uses, while edge scrolling, gamepad panning and snap-back read these defaults
	/// directly.
	/// </summary>
	public float defaultMoveAccelerationX;
	public float defaultMoveAccelerationY;
	public float defaultMoveAccelerationZ;

	/// <summary>
	/// Reused objects that the bounds properties refill on every read, so a reference held by a
	/// caller changes on the next access.
	/// </summary>
	private ObjectBounds _bounds = new ObjectBounds();
	private ObjectBounds _innerBounds = new ObjectBounds();
	private Vector3 mInitialCameraPosition;
	private Vector3 mInitialCameraRotation;
	/// <summary>
	/// mMoveDelta is in world units per second and is scaled by Time.deltaTime in Update.
	/// mImmediateMoveDelta is an offset collected during one frame, applied unscaled and then reset
	/// to zero.
	/// </summary>
	private Vector3 mMoveDelta;
	private Vector3 mImmediateMoveDelta;
	private float mCameraAccelerationX;
	private float mCameraAccelerationY;
	private float mCameraAccelerationZ;
	private Vector3 mLastPositionMouse;
	private float mTouchLastDistance;
	private Vector2 mTouchCenter;
	private CameraState mState;
	private ModularInputHandler mInputHandler;
	private bool mScrolledByGamePad;
	private bool mGamepadAxisMoved;

	private List<MovementDeltaAtTime> mLastMovementDeltas = new List<MovementDeltaAtTime>();
	/// <summary>
	/// Last screen position per finger id, so TouchUpdate can compute each finger's per-frame drag.
	/// </summary>
	private Dictionary<int, TouchInformation> mLastTouchInformation = new Dictionary<int, TouchInformation>();

	// related to the camera motion when the phone is being moved.
	private Vector3 mLastAccelerometerValue = Vector3.zero;
	/// <summary>
	/// About 0.1 seconds of scaled tilt samples. mLastAccelerometerValue keeps the previous
	/// smoothed value, so only a change in tilt moves the camera.
	/// </summary>
	private List<MovementDeltaAtTime> mAccelerometerBuffer = new List<MovementDeltaAtTime>();
	
	// holds the offset from innerBounds.xMax/xMin to border the focus
	private float mBorderOffsetRight = 0f;
	/// <summary>
	/// The left offset is zero or negative and the right offset is zero or positive, as set by
	/// FocusTarget. This widens the x range so a focused object past the world edge can be reached.
	/// Focus eases both offsets back to zero.
	/// </summary>
	private float mBorderOffsetLeft = 0f;
	/// <summary>
	/// Screen x of the focused object's left and right edges, refreshed each frame by Focus, so
	/// ApplyCameraScrolling does not push the object off the opposite side.
	/// </summary>
	private float mFocusScreenPositionMin = 0f;
	private float mFocusScreenPositionMax = 0f;
	/// <summary>
	/// Handles to running coroutines, so a new request stops the previous one and OnLoad can cancel
	/// both.
	/// </summary>
	private IEnumerator mFocusAction;
	private IEnumerator mScrollToPointAction;
	private bool mHasFocus = false;

	/// <summary>
	/// Hard limits that CameraPositionInBounds clamps to. The x range is the world edges pulled in
	/// by 2 units and shifted by the focus offsets; depth comes from minZ and maxZ.
	/// </summary>
	private ObjectBounds bounds
	{
		get {
			WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;

			_bounds.minX = worldConstraints.worldMin.x + 2f + mBorderOffsetLeft;
			_bounds.maxX = worldConstraints.worldMax.x - 2f + mBorderOffsetRight;
			_bounds.minZ = this.minZ;
			_bounds.maxZ = this.maxZ;
			return _bounds;
		}
	}

	/// <summary>
	/// Soft limits 3 units in from the world edges, with the same offsets. bounds.maxX minus
	/// innerBounds.maxX is therefore always 1 (and -1 on the min side), which is the span the
	/// overshoot formulas divide by.
	/// </summary>
	private ObjectBounds innerBounds
	{
		get {
			WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;

			_innerBounds.minX = worldConstraints.worldMin.x + 3f + mBorderOffsetLeft;
			_innerBounds.maxX = worldConstraints.worldMax.x - 3f + mBorderOffsetRight;
			_innerBounds.minZ = this.minZ;
			_innerBounds.maxZ = this.maxZ;
			return _innerBounds;
		}
	}

	public CameraState CurrentState
	{
		get { return mState; }
		set { SetState(value); }
	}
	
	private Vector3 mGamePosition;
	private Vector3 mMenuPosition;
	
	private TweenComponent positionTween;
	private TweenComponent farTween;
	private TweenComponent fieldTween;
	private TweenComponent viewportTween;
	
    private ScreenSizeController mScreenSizeController;

	/// <summary>
	/// Saved camera position. In Game or EnvironmentChange, or in Pause entered from Game, reading
	/// it first copies the live transform into mGamePosition. In other states it returns the stored
	/// game position while the camera may sit at the menu framing.
	/// </summary>
	[SaveGameValue]
	public Vector3 CameraPosition {
		get {
			if (Application.isEditor && !Application.isPlaying)
			{
				// the saveLoadWorldState test sets the position prior to saving, so use the ingame value then
				return transform.position;
			}

			StateHandler.State state = GlobalGameObjects.StateHandler.GetState();
			StateHandler.State lastState = GlobalGameObjects.StateHandler.GetLastState();
			if (state == StateHandler.State.EnvironmentChange || state == StateHandler.State.Game || (state == StateHandler.State.Pause && lastState == StateHandler.State.Game))
			{
				// if we are in game the current position of the camera is the game position
				// this precaution is mainly there for the world_halloween loading, 
				// which does not finish entirely on its own, so changing scenes could lead to loading the game camera position from menu position
				UpdateGamePosition();
			}

			return mGamePosition;
		}
		set {
			mGamePosition = value;
		}
	}

	public void UpdateGamePosition()
	{
		mGamePosition = transform.position;
	}
	
	public Vector3 GetGamePosition()
	{
		return mGamePosition;
	}

	/// <summary>
	/// Changes ad visibility through Config, then has the ScreenSizeController recheck the screen
	/// size without forcing it.
	/// </summary>
	public void HideAdBanner(bool hide)
	{
		Config.HideAds(hide);
		transform.GetComponent<ScreenSizeController>().CheckForResize(false);
	}
	
	// Use this for initialization
	override protected void Start () 
	{
		// Leaves the camera at the menu framing with field of view 21.5 and far clip 120. These
		// are the start values of the menu-to-game tweens in MoveCamera.
		base.Start();
		this.mState = CameraState.kDefault;

		// Reference point for GetYBoundsForDepth and zoom-out: at depth minZ both y limits equal
		// 5.25.
		mInitialCameraPosition = new Vector3(0f,5.25f, innerBounds.minZ);
		mInitialCameraRotation = transform.rotation.eulerAngles;

		mMenuPosition = new Vector3(-41f, 13f, -31f);
		mGamePosition = new Vector3(0f, 5.25f, -12.5f);
		transform.position = mMenuPosition;
		
		GetComponent<Camera>().fieldOfView = 21.5f;
		GetComponent<Camera>().farClipPlane = 120f;
		
		// Four persistent tweens (destroyOnFinish false), so MoveCamera and ZoomFieldOfView can
		// run them again.
		positionTween = gameObject.AddComponent<TweenComponent>();
		positionTween.destroyOnFinish = false;
		
		farTween = gameObject.AddComponent<TweenComponent>();
		farTween.destroyOnFinish = false;
		
		fieldTween = gameObject.AddComponent<TweenComponent>();
		fieldTween.destroyOnFinish = false;
		
		viewportTween = gameObject.AddComponent<TweenComponent>();
		viewportTween.destroyOnFinish = false;
		
		mScreenSizeController = GetComponent<ScreenSizeController>();
		
		mCameraAccelerationX = this.defaultMoveAccelerationX;
		mCameraAccelerationY = this.defaultMoveAccelerationY;
		mCameraAccelerationZ = this.defaultMoveAccelerationZ;
		
		if (Input.mousePresent)
		{
			mLastPositionMouse = Input.mousePosition;
		}
		else
		{
			mLastPositionMouse = Vector3.zero;
		}
		GetComponent<Camera>().transparencySortMode = this.sortMode;
		mInputHandler = GetComponent<ModularInputHandler>();
		transform.position = mMenuPosition;
	}

	/// <summary>
	/// Only touches claimed by the input handler count for panning and pinching.
	/// </summary>
	private int GetValidTouchCount()
	{
		return mInputHandler.GetClaimedTouches().Count;
	}
	
	// returns the average position of active fingers
	private Vector2 CalculateTouchCenter()
	{
		// Averages the claimed touches that have not ended or been cancelled, e.g. (100,200) and
		// (300,400) give (200,300). With none it returns zero, which HandleMultiTouch also reads
		// as having no previous center.
		Vector2 touchCenter = new Vector2();
		int activeFingerAmount = 0;
		foreach (Touch t in Input.touches)
		{
			if (!mInputHandler.GetClaimedTouches().Contains(t.fingerId))
				continue;
			
			if (t.phase != TouchPhase.Canceled && t.phase != TouchPhase.Ended)
			{
				touchCenter += t.position;
				activeFingerAmount ++;
			}
		}

		if (activeFingerAmount <= 0)
		{
			return Vector2.zero;
		}
		else
		{
			return touchCenter / (float)activeFingerAmount;
		}
	}

	/// <summary>
	/// A left-button drag adds the world offset between the previous and current mouse projections.
	/// Every call, for any button, records the frame's accumulated immediate delta with an expiry
	/// time for the fling average.
	/// </summary>
	public override bool MouseUpdate(int btnId, Vector3 movement)
	{
		if (mState == CameraState.kBlockUserInputs) return false;
		
		if (btnId == 0)
		{
			mImmediateMoveDelta += GetTargetDelta(Input.mousePosition, mLastPositionMouse);
			mLastPositionMouse = Input.mousePosition;
		}
		
		mLastMovementDeltas.Add(new MovementDeltaAtTime( Time.timeSinceLevelLoad + TIME_TO_REMEMBER_MOVEDELTAS, mImmediateMoveDelta));

		return false;
	}
	
	/// <summary>
	/// Clearing the history and resyncing the last mouse position stops the first update from
	/// jumping or inheriting an older fling.
	/// </summary>
	public override bool MouseBegin(int btnId)
	{
		if (mState == CameraState.kBlockUserInputs) return false;
		
		if (btnId == 0)
		{
			mLastMovementDeltas.Clear();
			mImmediateMoveDelta = Vector3.zero;
			mLastPositionMouse = Input.mousePosition;
		}
		return false;
	}
	
	/// <summary>
	/// On release, the averaged recent drag becomes velocity, so the camera keeps gliding and
	/// DampMovement slows it.
	/// </summary>
	public override bool MouseEnded(int btnId, bool justCleanUp)
	{
		if (mState == CameraState.kBlockUserInputs) return false;
		
		if (btnId == 0)
		{
			mMoveDelta += GetAverageFromLastDeltas();
			mImmediateMoveDelta = Vector3.zero;
			mLastMovementDeltas.Clear();
			mLastPositionMouse = Vector3.zero;
		}
		return false;
	}
	
	/// <summary>
	/// The wheel zooms toward the pointer with power wheel*2, and only while the pointer is inside
	/// the screen.
	/// </summary>
	public override bool MouseWheelUpdate(float wheel)
	{
		if (mState == CameraState.kBlockUserInputs) return false;
		
		Vector3 wheelPos = Input.mousePosition;
		if (wheelPos.x >= 0 && wheelPos.x <= Screen.width && wheelPos.y >= 0 && wheelPos.y <= Screen.height)
		{
			mMoveDelta += ZoomWithCenter(wheel * 2f, wheelPos);
		}
		return false;
	}

	/// <summary>
	/// True within the edge band of any side; on a 1000x500 screen that is x&lt;200, x&gt;800,
	/// y&lt;100 or y&gt;400.
	/// </summary>
	public bool PointIsCloseToScreenEdge(Vector2 screenPoint)
	{
		if (screenPoint.x < Screen.width * SCREEN_RATIO_OF_SCROLLING)
			return true;

		if (screenPoint.x > Screen.width * (1f - SCREEN_RATIO_OF_SCROLLING))
			return true;

		if (screenPoint.y < Screen.height * SCREEN_RATIO_OF_SCROLLING)
			return true;

		if (screenPoint.y > Screen.height * ( 1f - SCREEN_RATIO_OF_SCROLLING))
			return true;

		return false;
	}

	/// <summary>
	/// Edge scrolling driven by the pointer or by Focus. It returns false and does nothing during
	/// user input or gamepad scrolling; otherwise it returns true even when nothing moved. The left
	/// band is widened by the shop HUD's current width.
	/// </summary>
	public override bool ApplyCameraScrolling(Vector3 screenPosition, Vector3 startPosition, bool scrollUpwards = false, bool zoomOutAtBottomEdge = false)
	{
		if (mInputHandler.HasUserInput() || mScrolledByGamePad)
			return false;

		float gui_width = GlobalGameObjects.ShopHud.GetCurrentWidth();
		float border_threshold_horizontal = Screen.width * SCREEN_RATIO_OF_SCROLLING;
		float border_threshold_vertical = Screen.height * SCREEN_RATIO_OF_SCROLLING;
		
		bool vertical = screenPosition.y > Screen.height - border_threshold_vertical || screenPosition.y < border_threshold_vertical;
		bool horizontal = (screenPosition.x > Screen.width - border_threshold_horizontal || screenPosition.x < border_threshold_horizontal + gui_width);

		if (horizontal)
		{
			// left
			if (screenPosition.x <= Screen.width / 2)
			{
				if (transform.position.x > innerBounds.minX)
				{
					// Scrolling left is skipped while a focused object's right edge is already
					// beyond 95% of the width, since moving further would push it off the right
					// side.
					if(!mHasFocus || mFocusScreenPositionMax < Screen.width * 0.95f)
					{
						// 1.0 at 0, 0.0 all x till half-screen
						float scrollPower = 1f - Mathf.Clamp01(screenPosition.x / (border_threshold_horizontal + gui_width));
						
						// Example: a 200-pixel band plus 100 of HUD makes a 300-pixel zone, so
						// x=60 gives power 0.8. Above 0.7, any rightward velocity is cancelled
						// first, so deep edge contact reverses at once.
						if (mMoveDelta.x > 0f && scrollPower > 0.7f)
						{
							mMoveDelta.x = 0f;
						}
						
						mMoveDelta -= new Vector3(scrollPower * defaultMoveAccelerationX * Time.deltaTime, 0,0);
					}
				}
			}
			// right
			else if (transform.position.x < innerBounds.maxX)
			{
				// Mirror of the left check: the object's left edge must not already be within 5%
				// of the left side.
				if(!mHasFocus || mFocusScreenPositionMin > Screen.width * 0.05f)
				{
					// 0.0 at half-screen, growing till 1.0 at screen.width
					float x = Screen.width - screenPosition.x;
					// Power counts from the right edge without the HUD term. With width 1000,
					// x=950 gives 1-50/200 = 0.75.
					float scrollPower = 1f - Mathf.Clamp01(x / (Screen.width * SCREEN_RATIO_OF_SCROLLING));

					if (mMoveDelta.x < 0f && scrollPower > 0.7f)
					{
						mMoveDelta.x = 0f;
					}
					
					mMoveDelta += new Vector3(scrollPower * defaultMoveAccelerationX * Time.deltaTime, 0,0);
				}
			}
		}
		
		if (vertical)
		{
			float minY;
			float maxY;
			
			// Y limits depend on depth, so they are computed at the current z.
			GetYBoundsForDepth(out minY, out maxY, transform.position.z);

			float modifier = 0.8f;
			
			// below center of screen
			if (screenPosition.y < Screen.height / 2)
			{
				// In the bottom half, the camera zooms out when asked (Focus asks for this);
				// otherwise it pans down while more than 0.1 above minY. The top half pans up only
				// when scrollUpwards is set.
				if (zoomOutAtBottomEdge)
				{
					mMoveDelta += ZoomWithCenter(-Time.deltaTime, screenPosition);
				}

				// the difference between camera height and minimum camera height (if these are the same, no difference)
				else if (Mathf.Abs(transform.position.y) - Mathf.Abs(minY) > 0.1f)
				{
					mMoveDelta -= new Vector3(0,defaultMoveAccelerationY * modifier * Time.deltaTime,0);
				}
			}
			// above center of screen
			else if (scrollUpwards)
			{
				// the difference between maximum camera heigh (if max and camera height are the same, no difference)
				// and camera height
				if (Mathf.Abs(maxY) - Mathf.Abs(transform.position.y) > 0.1f)
				{
					mMoveDelta += new Vector3(0,defaultMoveAccelerationY * modifier * Time.deltaTime,0);
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Stops any running scroll so only one coroutine writes mMoveDelta.x.
	/// </summary>
	public void ScrollToPoint(Vector3 worldPos, Vector3 targetScreenPos, float speedFactor = 1f)
	{
		if(mScrollToPointAction != null)
			StopCoroutine(mScrollToPointAction);
		mScrollToPointAction = Scroll(worldPos, targetScreenPos, speedFactor);
		StartCoroutine(mScrollToPointAction);
	}
	
	/// <summary>
	/// Each frame it sets mMoveDelta.x from the x distance, at 1 unit depth, between where worldPos
	/// appears and the target screen point. The value is clamped to ±1 and then scaled by 10 and
	/// speedFactor, so it is at most 10 units per second at speed 1. It ends on user input, gamepad
	/// axis movement, arrival within about 1.4 pixels, or leaving the inner x range.
	/// </summary>
	private IEnumerator Scroll(Vector3 worldPos, Vector3 targetScreenPos, float speedFactor = 1f)
	{	
		Vector3 screenPos = GetComponent<Camera>().WorldToScreenPoint(worldPos);
		
		while(!mInputHandler.HasUserInput() && !mGamepadAxisMoved && (screenPos - targetScreenPos).sqrMagnitude > 2f && transform.position.x < innerBounds.maxX && transform.position.x > innerBounds.minX)
		{
			screenPos = GetComponent<Camera>().WorldToScreenPoint(worldPos);

			Vector3 objWorldPos = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 1f));
			Vector3 targetWorldPos = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(targetScreenPos.x, targetScreenPos.y, 1f));
			// distance measured in units?
			float force = objWorldPos.x - targetWorldPos.x;
			
			mMoveDelta.x = Mathf.Clamp(force, -1f, 1f) * 10f * speedFactor;

			yield return null;
		}
		mScrollToPointAction = null;
	}

	protected void HandleGamepadInputs()
	{
		// Reset every frame before the block check, so Scroll only stops on stick movement seen in
		// this frame.
		mGamepadAxisMoved = false;
		// gamepad input
		// axis moved?
		if (CurrentState == CameraState.kBlockUserInputs) return;
		
		bool previouslyScrolledByGamePad = mScrolledByGamePad;
		List<GamePad> pads = GamePadController.GetActiveGamePads();
		// horizontal scrolling in progress?
		bool horizontalScrolling = false;
		bool zoomingScrolling = false;
		for (int padIndex = 0; padIndex < pads.Count; padIndex++)
		{
			GamePad localGamepad = pads[padIndex];
			float RightAnalogXWert = localGamepad.GetAxis(GamePadAxis.kAxisRightAnalogX);
			if (Mathf.Abs(RightAnalogXWert) > 0.1f)
			{ 
				// Mathf.Sign gives 1 for zero. Pushing against the current velocity zeroes it
				// rather than braking gradually.
				if (Mathf.Sign(mMoveDelta.x) != Mathf.Sign(RightAnalogXWert))
				{
					mMoveDelta.x = 0f;
				}
				
				mMoveDelta.x += RightAnalogXWert * defaultMoveAccelerationX * Time.deltaTime * GAMEPAD_SCROLL_FACTOR_X;
				horizontalScrolling = true;
			}
			
			RightAnalogXWert = localGamepad.GetAxis(GamePadAxis.kAxisRightAnalogY);
			// Adds a history sample of the full velocity for each active pad every frame.
			mLastMovementDeltas.Add(new MovementDeltaAtTime(Time.timeSinceLevelLoad + TIME_TO_REMEMBER_MOVEDELTAS, mMoveDelta));
			
			if (Mathf.Abs(RightAnalogXWert) > 0.1f)
			{
				// At a depth limit with the stick pushing past it, this returns from the whole
				// method, so the remaining pads and the mScrolledByGamePad update are skipped this
				// frame.
				if ((RightAnalogXWert < 0f && Mathf.Abs(transform.position.z - innerBounds.minZ) < 0.02f) ||
				    (RightAnalogXWert > 0f && Mathf.Abs(transform.position.z - innerBounds.maxZ) < 0.02f))
				{
					return;
				}
				zoomingScrolling = true;
				mMoveDelta += ZoomWithCenter(RightAnalogXWert * Time.deltaTime * mCameraAccelerationY * GAMEPAD_SCROLL_FACTOR_ZOOM, new Vector2(localGamepad.GetCursorScreenPosition(false).x, localGamepad.GetCursorScreenPosition(false).y));
			}

			mGamepadAxisMoved |= localGamepad.GetAnyAxisMoved();
		}
		
		// When stick scrolling stops, all velocity is cleared, so stick panning has no glide.
		// While it is active, ApplyCameraScrolling stays idle.
		mScrolledByGamePad = horizontalScrolling || zoomingScrolling;
		if (previouslyScrolledByGamePad && !mScrolledByGamePad)
		{
			mMoveDelta = Vector3.zero;
		}
	}

	/// <summary>
	/// Pulls the camera back toward the inner x range while no user input is active. Example: 0.5
	/// past the inner minX gives factor 0.5; with acceleration 10, that adds 10*0.5/5*0.1 = 0.1 to
	/// mMoveDelta.x per frame, and the pull is stronger nearer the hard limit.
	/// </summary>
	protected void SnapBackFromEdges()
	{
		if(mInputHandler.HasUserInput())
			return;

		Vector3 direction = Vector3.zero;
		
		float distanceFactor = 1f;
		
		if (transform.position.x < innerBounds.minX)
		{
			distanceFactor = 1f - (bounds.minX - transform.position.x) / (bounds.minX - innerBounds.minX);
			direction.x += defaultMoveAccelerationX * distanceFactor / 5f;
		}
		else if (transform.position.x > innerBounds.maxX)
		{
			distanceFactor = 1f - (bounds.maxX - transform.position.x) / (bounds.maxX - innerBounds.maxX);
			direction.x -= defaultMoveAccelerationX * distanceFactor / 5f;
		}
		
		if(direction.sqrMagnitude > 0.0001f)
		{
			mMoveDelta.x += direction.x * 0.1f;
		}
	}
	
	void Update ()
	{
		// Outside the Game state no input, damping or movement runs, so velocity is kept until
		// play resumes.
		if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Game)
		{
			return;
		}
		
		MouseWheelUpdate( Input.GetAxis("Mouse ScrollWheel"));

		HandleGamepadInputs();

		HandleTouches();
		
		UpdateAccelerometer();

  		LimitMoveDelta();

		DampMovement();

		SnapBackFromEdges();

		HandleLastDeltas();
		
		// Velocity becomes this frame's step.
		Vector3 moveDelta = mMoveDelta * Time.deltaTime;

		// hack to fix camera bounds
		if (moveDelta.z <= 0.0f)
		{
			if ((transform.position + moveDelta).z < -12.44)
			{
				moveDelta.z -= 0.01f;
			}
		}

		// The clamped step is subtracted from the velocity, an extra per-frame decay on top of
		// DampMovement. Example: mMoveDelta.x=6 at dt 1/60 moves 0.1 and leaves 5.9.
		Vector3 newCameraPosition = CameraPositionInBounds(transform.position + moveDelta);
		moveDelta = newCameraPosition - transform.position;
		mMoveDelta -= moveDelta;

		// An axis that the clamp stopped loses its velocity, so speed cannot build up against a
		// bound.
		if (moveDelta.x == 0)
		{
			mMoveDelta.x = 0;
		}
		
		if (moveDelta.y == 0)
		{
			mMoveDelta.y = 0;
		}
		
		if (moveDelta.z == 0)
		{
			mMoveDelta.z = 0;
		}

		// The immediate offset is clamped against the current transform separately from the
		// velocity step, then both are applied together and the offset is cleared.
		newCameraPosition = CameraPositionInBounds(transform.position + mImmediateMoveDelta);
		mImmediateMoveDelta = newCameraPosition - transform.position;

		MoveCamera(moveDelta + mImmediateMoveDelta);
		mImmediateMoveDelta = Vector3.zero;	
	}

	private void UpdateAccelerometer()
	{
		// Only the x tilt is used; each sample is scaled by 2500 and the frame time.
		Vector3 newAccelerometerValue = new Vector3( Input.acceleration.x,0,0);

		mAccelerometerBuffer.Add(new MovementDeltaAtTime( Time.deltaTime, newAccelerometerValue * 2500f * Time.deltaTime));
		Vector3 bufferedMovement = Vector3.zero;
		float bufferdTime = 0;
		// Walks from newest to oldest, summing until 0.1 seconds of frame time is covered and
		// removing everything older.
		for ( int i = mAccelerometerBuffer.Count -1 ; i >= 0; i-- )
		{
			if ( bufferdTime < 0.1f )
			{
				bufferdTime += mAccelerometerBuffer[i].time;
				bufferedMovement += mAccelerometerBuffer[i].movementDelta;
			}
			else
			{
				mAccelerometerBuffer.RemoveAt(i);
			}
		}

		if ( bufferdTime != 0 )
		{
			// Dividing by the covered time gives a time-weighted average, independent of frame
			// rate.
			bufferedMovement = bufferedMovement/bufferdTime;
		}
		else
		{
			bufferedMovement = Vector3.zero;
		}

		// The smoothed old and new values go through GetTargetDelta like screen points, and the
		// resulting offset is added to the velocity.
		mMoveDelta += GetTargetDelta( bufferedMovement, mLastAccelerometerValue);
		mLastAccelerometerValue = bufferedMovement;
	}

 	/// <summary>
 	/// Tweens position, far clip (120↔100), field of view (21.5↔25) and viewport height together
 	/// over time. reverse goes from game to menu; otherwise from menu to game, shrinking the
 	/// viewport by the ad height.
 	/// </summary>
 	public void MoveCamera(float time, bool reverse)
	{
		if (reverse)
		{
			StartCoroutine(positionTween.Run(new Tween[]{new TweenValueMove(transform, mGamePosition, mMenuPosition,time, Tween.TweenType.kTweenSineInOut)}));
			StartCoroutine(farTween.Run(new Tween[]{new TweenValue(100,120,time, Tween.TweenType.kTweenSineInOut, UpdateFarClipPlane)}));
			StartCoroutine(fieldTween.Run(new Tween[]{new TweenValue(25,21.5f, time, Tween.TweenType.kTweenSineInOut, UpdateFieldOfView)}));
			StartCoroutine(viewportTween.Run(new Tween[]{new TweenValue((Screen.height - Config.GetAdHeight(false))/Screen.height,1, time, Tween.TweenType.kTweenSineInOut, UpdateViewport)}));
		}
		else
		{
			StartCoroutine(positionTween.Run(new Tween[]{new TweenValueMove(transform, mMenuPosition, mGamePosition,time, Tween.TweenType.kTweenSineInOut)}));
			StartCoroutine(farTween.Run(new Tween[]{new TweenValue(120,100,time, Tween.TweenType.kTweenSineInOut, UpdateFarClipPlane)}));
			StartCoroutine(fieldTween.Run(new Tween[]{new TweenValue(21.5f,25, time, Tween.TweenType.kTweenSineInOut, UpdateFieldOfView)}));
			StartCoroutine(viewportTween.Run(new Tween[]{new TweenValue(1,(Screen.height - Config.GetAdHeight(false))/Screen.height, time, Tween.TweenType.kTweenSineInOut, UpdateViewport)}));
		}
	}
	
	/// <summary>
	/// Keeps the viewport full width and anchored at the bottom-left with height equal to progress,
	/// and forwards progress to the banner camera.
	/// </summary>
	private void UpdateViewport(float progress)
	{
		Rect viewport = GetComponent<Camera>().rect;
		viewport.width = 1;
		viewport.height = progress;
		viewport.x = 0;
		viewport.y = 0;
		GetComponent<Camera>().rect = viewport;
		mScreenSizeController.UpdateBannerCamera(progress);
	}
	
	private void UpdateFieldOfView(float progress)
	{
		GetComponent<Camera>().fieldOfView = progress;
	}
	
	private void UpdateFarClipPlane(float progress)
	{
		GetComponent<Camera>().farClipPlane = progress;
	}
	
	/// <summary>
	/// Sums the history samples, divides by their count and then by this frame's deltaTime to get a
	/// velocity. Example: three samples of 0.1 at dt 1/60 give 0.1*60 = 6 units per second. It
	/// returns zero with no samples or a zero frame time.
	/// </summary>
	private Vector3 GetAverageFromLastDeltas()
	{
		if (mLastMovementDeltas.Count == 0 || !(Time.deltaTime > 0f))
		{
			return Vector3.zero;
		}
		
		Vector3 movementDelta = Vector3.zero;
		foreach (MovementDeltaAtTime mdt in mLastMovementDeltas)
		{
			movementDelta += mdt.movementDelta;
		}
		movementDelta = movementDelta / mLastMovementDeltas.Count / Time.deltaTime;
		
		return movementDelta;
	}
	
    /// <summary>
    /// Scans from newest to oldest, tracking a run of zero-delta samples. Once a run spans more
    /// than 0.05 seconds of expiry times, the loop breaks. Only a break at an index above zero
    /// clears the history, so a release after holding still adds no fling. A full scan ends at -1
    /// and keeps the samples.
    /// </summary>
    private void HandleLastDeltas()
	{
		float hitZeroForTime = 0f;
		int index;
		for (index = mLastMovementDeltas.Count - 1; index >= 0; index--)
		{
			MovementDeltaAtTime mdt = mLastMovementDeltas[index];

			if (mdt.movementDelta == Vector3.zero )
			{
				if ( hitZeroForTime == 0f )
				{
					hitZeroForTime = mdt.time;
				}

				// User finished inout (moved finger from screen)
                if (hitZeroForTime - mdt.time > 0.05f)
				{
					break;
				}
			}
			else
			{
				hitZeroForTime = 0f;
			}
		}
		
		// found a zero delta in history
		if (index > 0)
		{
			mLastMovementDeltas.Clear();
		}
	}

	/// <summary>
	/// Dampens the movement of the mMoveDelta. Is called for each update
	/// </summary>
	private void DampMovement()
	{
		// Above 0.1 units per second, the velocity loses deltaTime/0.15 of itself per frame, about
		// 11% at 60 fps; below that it snaps to zero.
		float mMoveDeltaMagnitude = mMoveDelta.sqrMagnitude;
		
		if (mMoveDeltaMagnitude > 0.010000001f)
		{
			float fDampInTime = 0.15f;
			float fLerpVal = Time.deltaTime * (1f / fDampInTime);

			mMoveDelta -= mMoveDelta * fLerpVal;
		}
		else if (mMoveDeltaMagnitude > 0)
		{
			mMoveDelta = Vector3.zero;
		}
	}
	
	private void MoveCamera(Vector3 delta)
	{
		transform.position = transform.position + delta;
	}
	
	/// <summary>
	/// Returns last minus current projection, so the camera moves opposite to the finger or mouse
	/// and the world follows the drag.
	/// </summary>
	private Vector3 GetTargetDelta(Vector3 screenPos, Vector3 lastScreenPos)
	{
		Vector3 from = GetPositionOnPlane(screenPos);
		
		Vector3 to = GetPositionOnPlane(lastScreenPos);

		Vector3 delta = to - from;
		
		return delta;
	}
	
    /// <summary>
    /// The ray's origin x and y are zeroed and only z is kept, so the plane hit depends on the ray
    /// direction and camera depth, not on the camera's sideways position. This keeps drag offsets
    /// steady while the camera pans.
    /// </summary>
    private Vector3 GetPositionOnPlane(Vector3 screenPos)
	{
		Ray r = Camera.main.ScreenPointToRay(screenPos);
		r.origin = new Vector3(0f,0f,r.origin.z);

		float distance = (this.inputPlaneZ - r.origin.z) / r.direction.z;
		
		float x = r.origin.x + r.direction.x * distance;
		float y = r.origin.y + r.direction.y * distance;
		
		Vector3 result = new Vector3(x,y,this.inputPlaneZ);

		return result;
	}
	
	/// <summary>
	/// Clamps x and z to the hard bounds, and y to the limits at the new depth.
	/// </summary>
	private Vector3 CameraPositionInBounds(Vector3 newPosition)
	{
		float yMin = 0f;
		float yMax = 0f;
		GetYBoundsForDepth(out yMin, out yMax, newPosition.z);
		
		newPosition = new Vector3(Mathf.Clamp(newPosition.x, this.bounds.minX, this.bounds.maxX),
		                          Mathf.Clamp(newPosition.y, yMin, yMax),
		                          Mathf.Clamp(newPosition.z, this.bounds.minZ, this.bounds.maxZ));

		return newPosition;
	}
	
	/// <summary>
	/// Both limits start at the initial height and spread linearly with depth past minZ, with
	/// slopes from the tangents of the view-edge angles. At depth minZ, min and max both equal
	/// 5.25.
	/// </summary>
	private void GetYBoundsForDepth(out float min, out float max, float depth)
	{
		float angleToTopIntoCloud = GetComponent<Camera>().fieldOfView / 2f - mInitialCameraRotation.x;
		float angleToBottomIntoGround = angleToTopIntoCloud + GetComponent<Camera>().fieldOfView;

		float clampedDepth = Mathf.Clamp(depth, this.bounds.minZ, this.bounds.maxZ) - this.bounds.minZ;
		min = mInitialCameraPosition.y - Mathf.Tan(angleToBottomIntoGround * Mathf.Deg2Rad) * clampedDepth;
		max = mInitialCameraPosition.y - Mathf.Tan(angleToTopIntoCloud * Mathf.Deg2Rad) * clampedDepth;
	}
	
    /// <summary>
    /// Positive power zooms toward the plane point under the screen target and stops at or past
    /// innerBounds.maxZ. Negative power heads back toward the initial position in y and z, with an
    /// x part taken from the angle to the target. The direction is normalized, then each axis is
    /// scaled by its acceleration and by the power.
    /// </summary>
    private Vector3 ZoomWithCenter(float power, Vector2 target)
	{
		if ((power == 0) || (power > 0 && this.transform.position.z >= innerBounds.maxZ))
		{
			return Vector3.zero;
		}
		
		Vector3 target_direction = Vector3.zero;
		
		Ray ray = Camera.main.ScreenPointToRay(target);
		
		float distance = (this.inputPlaneZ - ray.origin.z) / ray.direction.z;
		
		Vector3 targetPosition = ray.origin + distance * ray.direction;
		
		target_direction = targetPosition - this.transform.position;
		
		if (power < 0)
		{
			Vector2 a = new Vector2(targetPosition.x, targetPosition.z);
			Vector2 b = new Vector2(this.transform.position.x, this.transform.position.z);

			// Angle from the camera to the target in the x–z plane, offset by 90 degrees so that a
			// target straight ahead gives zero x movement.
			float alpha = Mathf.Atan2(a.y - b.y, a.x - b.x) - 90f * Mathf.Deg2Rad;

			float distanceCameraToGround = this.transform.position.z - this.innerBounds.minZ;
			target_direction.x = Mathf.Tan(-(alpha)) * distanceCameraToGround;
			target_direction.y = this.transform.position.y - mInitialCameraPosition.y;
			target_direction.z = this.transform.position.z - mInitialCameraPosition.z;	
		}

		target_direction.Normalize();

		target_direction.x *= mCameraAccelerationX * power;
		target_direction.y *= mCameraAccelerationY * power;
		target_direction.z *= mCameraAccelerationZ * power;
		return target_direction;
	}
	
	public override bool TouchBegin(int fingerId)
	{
		// The base call runs before the block check, so the base handling of the touch happens
		// even while inputs are blocked.
		base.TouchBegin(fingerId);

		if (mState == CameraState.kBlockUserInputs) return false;
		mImmediateMoveDelta = Vector3.zero;
		
		Touch newTouch;
		// The found touch's position becomes this finger's starting point, so its first update has
		// no jump.
		Helper.GetTouchByFingerId(fingerId, out newTouch);
		
		mTouchCenter = Vector2.zero;
		mTouchLastDistance = 0f;
		
		mLastMovementDeltas.Clear();
		if (!mLastTouchInformation.ContainsKey(fingerId))
		{
			mLastTouchInformation.Add(fingerId, new TouchInformation());
		}
		mLastTouchInformation[fingerId].position = newTouch.position;
		return false;
	}
	
	/// <summary>
	/// Pans only when exactly one touch is claimed; with more, HandleMultiTouch pans and zooms.
	/// Every update records the frame's immediate delta in the history.
	/// </summary>
	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		base.TouchUpdate(fingerId, movement, touch);

		if (mState == CameraState.kBlockUserInputs) return false;

		if (mInputHandler.GetClaimedTouches().Count == 1)
		{
			Vector3 pixelMovementDelta = GetTargetDelta(touch.position, mLastTouchInformation[fingerId].position);
			mImmediateMoveDelta += pixelMovementDelta;
		}
		
		mLastTouchInformation[fingerId].position = touch.position;
		
		mLastMovementDeltas.Add(new MovementDeltaAtTime( Time.timeSinceLevelLoad + TIME_TO_REMEMBER_MOVEDELTAS, mImmediateMoveDelta));

		return false;
	}
	
	/// <summary>
	/// Resets the pinch baseline so the remaining fingers do not cause a jump. When one or no
	/// claimed touch is left, recent motion becomes fling velocity.
	/// </summary>
	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		if (mState == CameraState.kBlockUserInputs) return false;
		
		mTouchCenter = CalculateTouchCenter();
		mLastTouchInformation[fingerId].position = Vector3.zero;
		mTouchLastDistance = 0;
		if (mInputHandler.GetClaimedTouches().Count <= 1)
		{
			mMoveDelta += GetAverageFromLastDeltas();
			mLastMovementDeltas.Clear();
			
			mImmediateMoveDelta = Vector3.zero;
		}
		return false;
	}
	
	/// <summary>
	/// Removes samples whose expiry time has passed, then runs multi-touch handling only with two
	/// or more claimed touches.
	/// </summary>
	private void HandleTouches()
	{
		// remove too old movement info
		for (int i = mLastMovementDeltas.Count - 1; i >= 0; i--)
		{
			float time = (mLastMovementDeltas[i]).time;
			if (Time.timeSinceLevelLoad > time)
			{
				mLastMovementDeltas.RemoveAt(i);
			}
		}

		int validTouchesUsed = GetValidTouchCount();
		if ((validTouchesUsed <= 1))
		{
			mTouchLastDistance = 0f;
			mTouchCenter = Vector2.zero;
		}
		else
		{
			HandleMultiTouch();
		}
	}
	
	private void HandleMultiTouch()
	{
		// can happen with ios mutlitouch
		foreach (Touch touch in Input.touches)
		{
			// Skips the whole frame if any touch, claimed or not, is ending or cancelled.
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				return;
			}
		}

		if (mState == CameraState.kBlockUserInputs) return;
		
		Vector2 touchCenter = new Vector3(0,0,0);

		float distanceBetweenFingersAverage = 0f;

		touchCenter += CalculateTouchCenter();
		// initial?
		if (mTouchCenter == Vector2.zero)
		{
			mTouchCenter = touchCenter;
		}
		
		int fingerCount = 0;
		
		foreach (Touch localTouch in Input.touches)
		{
			if (mInputHandler.GetClaimedTouches().Contains(localTouch.fingerId))
			{
				// The average distance of the claimed fingers from the center measures the pinch
				// spread.
				distanceBetweenFingersAverage += (localTouch.position - touchCenter).magnitude;
				fingerCount++;
			}
		}

		if (fingerCount <= 0)
		{
			return;
		}

		distanceBetweenFingersAverage = distanceBetweenFingersAverage/fingerCount;

		if (mTouchLastDistance == 0f)
		{
			mTouchLastDistance = distanceBetweenFingersAverage;
		}

		float distanceDelta = (distanceBetweenFingersAverage - mTouchLastDistance);
		
		if (Mathf.Abs(distanceDelta)!= 0f)
		{
			// Change in spread relative to screen width is the zoom power; spreading 20 pixels on
			// a 1000-pixel-wide screen gives 0.02 toward the center.
			mImmediateMoveDelta += ZoomWithCenter(distanceDelta / Screen.width * 1, touchCenter);
		}

		mTouchLastDistance = distanceBetweenFingersAverage;

		// term to move our scene when having multiple touches
		mImmediateMoveDelta += GetTargetDelta(touchCenter, mTouchCenter);
		
		// Stored for next frame's pan and initial-center check.
		mTouchCenter = touchCenter;
	}

	private void LimitMoveDelta()
	{
		// Depth limiting runs only without a two-finger gesture. The room left toward the z limit
		// in the direction of travel is compared with twice this frame's z step.
		if (mMoveDelta.z != 0f && this.mInputHandler.GetClaimedTouches().Count < 2)
		{
			float max_delta = 0;
			if (mMoveDelta.z > 0)
			{
				max_delta = Mathf.Abs(transform.position.z) - Mathf.Abs(this.bounds.maxZ);
			}
			else
			{
				max_delta = Mathf.Abs(this.bounds.minZ) - Mathf.Abs(transform.position.z);
			}
			
			if (max_delta < (Mathf.Abs(mMoveDelta.z) * Time.deltaTime) * 2f)
			{
				// All axes scale by room/|z velocity|, but never below 0.1, and they are zeroed
				// once there is no room. Example: room 0.05 and z speed 5 give a factor of 0.1.
				float damping_factor = Mathf.Max(0.1f, max_delta / Mathf.Abs(mMoveDelta.z));
				mMoveDelta.x *= damping_factor;
				mMoveDelta.y *= damping_factor;
				mMoveDelta.z *= damping_factor;
			}
			if(max_delta <= 0.0f)
			{
				mMoveDelta.x = 0f;
				mMoveDelta.y = 0f;
				mMoveDelta.z = 0f;
			}
		}
		
		// Approach max border asymptotic
		if (mMoveDelta.x > 0f)
		{
			if (transform.position.x > innerBounds.maxX)
			{
				// Velocity heading outward past the soft limit shrinks by the cube of the
				// remaining fraction. Example: 0.5 past the inner maxX gives 0.5³ = 0.125, and at
				// the hard limit the factor reaches 0.
				float x = 1f - ((transform.position.x - innerBounds.maxX) / (bounds.maxX - innerBounds.maxX));

				// we could also use sin function here
				x *= x*x;
				
				mMoveDelta.x *= x;
			}
		}
		if (mMoveDelta.x < 0f)
		{
			if (transform.position.x < innerBounds.minX)
			{
				// On the min side both the overshoot and the span are negative, so 0.5 past the
				// inner minX also gives 0.5 and a factor of 0.125.
				float x = 1f - ((transform.position.x - innerBounds.minX) / (bounds.minX - innerBounds.minX));
				
				// we could also use sin function here
				x *= x*x;
				
				mMoveDelta.x *= x;
            }
		}
		
		// The same cubic slowdown applies to the frame's immediate drag offset.
		if (mImmediateMoveDelta.x > 0f)
		{
			if (transform.position.x > innerBounds.maxX)
			{
				float x = 1f - ((transform.position.x - innerBounds.maxX) / (bounds.maxX - innerBounds.maxX));
				
				// we could also use sin function here
				x *= x*x;
				
				mImmediateMoveDelta.x *= x;
			}
		}
		if (mImmediateMoveDelta.x < 0f)
		{
			if (transform.position.x < innerBounds.minX)
			{
				float x = 1f - ((transform.position.x - innerBounds.minX) / (bounds.minX - innerBounds.minX));
				
				// we could also use sin function here
				x *= x*x;
				
				mImmediateMoveDelta.x *= x;
            }
		}
	}

	public ObjectBounds GetBounds()
	{
		return bounds;
	}

	public void SetPosition(Vector3 newPosition)
	{
		transform.position = newPosition;
	}

	public void SetState(CameraState newState)
	{
		mState = newState;
	}
	
	/// <summary>
	/// Clears all motion. In game states it jumps to the stored game position and stops the focus
	/// and scroll coroutines.
	/// </summary>
	public void OnLoad() 
	{
		mMoveDelta = Vector3.zero;
		mImmediateMoveDelta = Vector3.zero;

		StateHandler.State state = GlobalGameObjects.StateHandler.GetState();
		if (state == StateHandler.State.Game || state == StateHandler.State.EnvironmentChange)
		{
			transform.position = mGamePosition;

			if(mFocusAction != null)
			{
				StopCoroutine(mFocusAction);
				mFocusAction = null;
			}

			if (mScrollToPointAction != null)
			{
				StopCoroutine(mScrollToPointAction);
				mScrollToPointAction = null;
			}
		}
	}

	public void ZoomFieldOfView(float fadeInDuration, bool zoomIn)
	{
		// Finishes any running field-of-view tween, then tweens from the current value to 5 (in)
		// or 25 (out).
		fieldTween.Skip();
		
		if (zoomIn)
		{
			fieldTween.RunInternally(new Tween[]{new TweenValue(GetComponent<Camera>().fieldOfView, 5f, fadeInDuration, Tween.TweenType.kTweenSineInOut, UpdateFieldOfView)});
		}
		else
		{
			fieldTween.RunInternally(new Tween[]{new TweenValue(GetComponent<Camera>().fieldOfView, 25f, fadeInDuration, Tween.TweenType.kTweenSineInOut, UpdateFieldOfView)});
		}
	}

	/// <summary>
	/// Offsets are nonzero only where the object extends past a world edge. Example: an object
	/// starting 4 units left of worldMin.x gives a left offset of -4, which widens both bounds.
	/// </summary>
	public void FocusTarget(Vector3 position, Vector3 size)
	{
		mHasFocus = true;
		
		// the distance between the object to focus and the worldcorners
		mBorderOffsetLeft = Mathf.Min(position.x - GlobalGameObjects.WorldConstraints.worldMin.x, 0);
		mBorderOffsetRight = Mathf.Max((position.x + size.x) - GlobalGameObjects.WorldConstraints.worldMax.x, 0);
		
		if(mFocusAction != null)
			StopCoroutine(mFocusAction);
		mFocusAction = Focus(position, size);
		StartCoroutine(mFocusAction);
	}

	/// <summary>
	/// While focus lasts, it scrolls toward whichever side the object crosses: within 3% of the
	/// left edge it scrolls left, past 97% it scrolls right, and at the screen center nothing
	/// moves. It uses zoom-out for the bottom band.
	/// </summary>
	private IEnumerator Focus(Vector3 position, Vector3 size)
	{	
		// focus till user interacted
		while(mHasFocus)
		{
			mFocusScreenPositionMin = Camera.main.WorldToScreenPoint(position).x;
			mFocusScreenPositionMax = Camera.main.WorldToScreenPoint(position+size).x;

			Vector3 scrollScreenPosition = new Vector3(Screen.width*0.5f, Screen.height*0.5f, 0f);
			if(mFocusScreenPositionMin < Screen.width*0.03f)
				scrollScreenPosition.x = 0;
			if(mFocusScreenPositionMax > Screen.width*0.97f)
				scrollScreenPosition.x = Screen.width;

			ApplyCameraScrolling(scrollScreenPosition, Vector3.zero, false, true);
			
			yield return null;
		}
		
		// area of attention isn't focused anymore
		// do the camera pan out so location is still presented
		
		float speed = 7.5f;
		
		// After ResetFocus, the border offsets move back to zero at 7.5 units per second, so the
		// bounds shrink gradually and the snap-back pulls the camera in smoothly.
		while((mBorderOffsetLeft != 0) || (mBorderOffsetRight != 0))
		{
			if(mBorderOffsetLeft != 0)
			{
				if(mBorderOffsetLeft < 0)
				{
					mBorderOffsetLeft = Mathf.Min(mBorderOffsetLeft + speed * Time.deltaTime, 0);
				}
				else
				{
					mBorderOffsetLeft = Mathf.Max(mBorderOffsetLeft - speed * Time.deltaTime, 0);
				}
			}
			if(mBorderOffsetRight != 0)
			{
				if(mBorderOffsetRight < 0)
				{
					mBorderOffsetRight = Mathf.Min(mBorderOffsetRight + speed * Time.deltaTime, 0);
				}
				else
				{
					mBorderOffsetRight = Mathf.Max(mBorderOffsetRight - speed * Time.deltaTime, 0);
				}
			}
			
			yield return null;
		}

		mFocusAction = null;
	}
	
	/// <summary>
	/// Ends Focus's first loop on its next frame and clears the screen extents that edge scrolling
	/// checks.
	/// </summary>
	public void ResetFocus()
	{
		mHasFocus = false;
		mFocusScreenPositionMin = 0f;
		mFocusScreenPositionMax = 0f;
	}

	public override bool WantsToClaim()
	{
		return false;
	}
}
