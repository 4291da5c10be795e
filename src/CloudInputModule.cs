/*
 * Lets the player drag a cloud. While it is held, the cloud is marked user-controlled, a rain
 * cloud rains and a thunder cloud enters user-controlled thunder. On release, rain stops after a
 * random 1 to 3 seconds, and thunder ends only if the fling force is small. During touch or mouse
 * drags, screen deltas fill a three-slot buffer that detects a quick back-and-forth shake and
 * calls Split. A gamepad left shoulder button or trigger also calls Split, which shrinks this
 * cloud and spawns one or two smaller clouds through CloudMaster.
 */
using UnityEngine;
using Cloud;
using DarkTonic.MasterAudio;

[RegisterButtonCombination("T_GAMEPAD_HINT_CLOUD_LIGHTNING", "IsThunderCloud", (int)GamePadButton.kButtonA)]
[RegisterButtonCombination("T_GAMEPAD_HINT_CLOUD_SPLIT", (int)GamePadButton.kButtonLeftShoulderUpper)]
public class CloudInputModule : FlyingObjectModule
{
	private const float MAX_TIME_PER_DIRECTION = 0.2f;
	/// <summary>
	/// This is roughly 0.05 squared. It is compared with the squared length of the previous
	/// stroke's relativeDelta.
	/// </summary>
	private const float MIN_SQ_DISTANCE_PER_DIRECTION = 0.0025000002f;
	private const int SPLIT_DIRECTIONS = 3;

	private CloudMaster mMaster;
	private CloudDrifting mCloudDrifting;

	private RainController mRain;
	private ThunderController mThunder;

	private CloudData mCloudData;

	private Animator mAnimator;

	private float mLifeTime = 0f;
	private bool mLeftTriggerWasPressed = false;
	/// <summary>
	/// Each slot holds one stroke's summed movement and the mLifeTime at which it began.
	/// mSplitIndex points at the current stroke and is -1 until the first nonzero movement.
	/// </summary>
	private TrackDelta[] mSplitBuffer = new TrackDelta[SPLIT_DIRECTIONS];
	private int mSplitIndex = -1;
	
	public override bool WantsToClaim()
	{
		return true;
	}

	protected override void Start()
	{
		base.Start();
		mMaster = GlobalGameObjects.CloudMaster;
		mCloudDrifting = GetComponent<CloudDrifting>();
		mRain = GetComponent<RainController>();
		mThunder = GetComponent<ThunderController>();
		mCloudData = GetComponent<CloudData>();
		mAnimator = GetComponent<Animator>();
	}

	protected override void InputBegin( Vector3 screenPos, bool isGamePad = false )
	{
		base.InputBegin(screenPos, isGamePad);

		mCloudData.userControlled = true;

		ResetSplitGesture();

		if (IsRainCloud())
		{
			mRain.StartRain();
		}

		if (IsThunderCloud())
		{
			mThunder.StartUserControlled();
		}

		mHandler.SetPriority(100f);
		mAnimator.Play("Bounce");
		// The flag on CloudData limits this achievement progress to one award per cloud.
		if(!mCloudData.tapAchievementTriggered) {
			mCloudData.tapAchievementTriggered = true;
			GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.skyscraper",1);
		}
	}

	public void ResetSplitGesture()
	{
		for(int i = 0; i < mSplitBuffer.Length; i++) {
			mSplitBuffer[i] = new TrackDelta(Vector3.zero, 0f, false);
		}
	}

	protected override void InputEnd()
	{
		// Unity's overloaded equality makes this false once the component has been destroyed, so
		// the release handling is skipped for a destroyed cloud.
		if(this != null) {
			base.InputEnd();
			
			mCloudData.userControlled = false;
			
			if (IsRainCloud())
			{
				mRain.StopRain(1.0f + Random.value * 2.0f);
			}
			
			float forceThreshold = 0.5f;
			// Comparing the squared force with 0.25 means only a force shorter than 0.5 ends
			// user-controlled thunder; a harder fling skips EndUserControlled.
			if (IsThunderCloud() && mForce.sqrMagnitude < forceThreshold * forceThreshold)
			{
				mThunder.EndUserControlled(mInputTimer);
			}
		}
	}
	
	protected override void InputUpdate( Vector3 screenPosition, Vector3 delta )
	{
		base.InputUpdate(screenPosition, delta);

		if (mHandler.GetClaimedGamepadIndex() < 0)
		{
			UpdateSplitBuffer(delta);
		}
	}
	
	private void UpdateSplitBuffer(Vector3 delta)
	{
		Vector3 relDelta = delta / Screen.height;

		// Time keeps counting on frames with no movement, so pauses count toward the 0.2 second
		// limit.
		mLifeTime += Time.deltaTime;

		// Frames with no movement neither start nor change a stroke.
		if (relDelta.x == 0f && relDelta.y == 0f) return;
		
		if (mSplitIndex == -1)
		{
			mSplitBuffer[0] = new TrackDelta(delta, mLifeTime);
			mSplitIndex = 0;
		}
		else
		{
			Vector3 lastRelDelta = mSplitBuffer[mSplitIndex].relativeDelta;
			float dot = Vector3.Dot(lastRelDelta, relDelta);
			float sqrMagnitude = lastRelDelta.sqrMagnitude;
			
			// Once at least one reversal has happened, a stroke older than 0.2 seconds restarts
			// the gesture; with mSplitIndex 0, a slow first stroke never times out.
			if (mSplitIndex > 0 && mLifeTime - mSplitBuffer[mSplitIndex].deltaTime > MAX_TIME_PER_DIRECTION)
			{
				// taking too long, reset gesture by inserting this input as first one.
				mSplitBuffer[0] = new TrackDelta(delta, mLifeTime);
				mSplitBuffer[0] += mSplitBuffer[mSplitIndex];
				mSplitBuffer[0].deltaTime = mLifeTime;
				mSplitIndex = 0;
			}
			else if (dot < 0f)
			{
				// A negative dot product means the direction reversed. If the previous stroke was
				// shorter than the threshold, it counts as jitter and is replaced instead of
				// counted.
				if (sqrMagnitude < MIN_SQ_DISTANCE_PER_DIRECTION)
				{
					// overwrite last input
					mSplitBuffer[mSplitIndex] = new TrackDelta(delta, mLifeTime);
				}
				else if (mSplitIndex >= SPLIT_DIRECTIONS - 1)
				{
					// With three slots, strokes go to index 0, then 1, then 2, so left, right,
					// left followed by a move right triggers Split. The index goes back to 0 so a
					// further shake can split again.
					mSplitIndex = 0;
					Split();
				}
				else
				{
					mSplitIndex++;
					mSplitBuffer[mSplitIndex] = new TrackDelta(delta, mLifeTime);
				}
			}
			else
			{
				// still had the same direction, keep adding the delta to the slot.
				mSplitBuffer[mSplitIndex] += new TrackDelta(delta, 0f);
			}
		}
	}

	private void Split()
	{
		// A cloud of size 1 or less cannot split.
		if (mCloudData.size <= 1)
		{
			return;
		}

		if (mThunder != null && mThunder.IsFlashing()) return;

		GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.cloudburst",1);
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSplitClouds>(1,true,ItemEnum.PlaceHolder,transform.position);
		TutorialSystem.GetInstance().OnObjectRemoved(gameObject);
		TutorialSystem.GetInstance().FinishTutorial<TutorialSplitClouds>(0,false,transform.position);

		MasterAudio.PlaySound3DAtVector3AndForget("SplitClouds", transform.position);
		// Create new clouds
		mAnimator.Play("CloudPopUp");
		mCloudData.lastSplitTimer = 0f;

		int category = (int)mCloudData.category;
		// The integer Random.Range excludes its upper bound, so this yields 1 or 2 new clouds.
		int deltaCount = Random.Range(1,3);
		// Integer division: with size 5 and category value 3, (5 + 1) / 2 = 3 >= 3, so two clouds
		// are always created.
		if((mCloudData.size + 1) / 2 >= category) {
			deltaCount = 2;
		}
		if(deltaCount > mCloudData.size) {
			deltaCount = mCloudData.size;
		}
		// Each new cloud gets size / (deltaCount + 1), and this cloud keeps the rest: with size 6
		// and two new clouds, each gets 2 and this one ends at 2.
		int sizeDelta = mCloudData.size / (deltaCount + 1);
		int size = mCloudData.size;
		for(int i = 0; i < deltaCount; i++) {
			size -= sizeDelta;
			
			Vector3 newCloudPosition = transform.position;
			// Offsets are centred on zero: one cloud gets 0, and two clouds get -0.5 and +0.5.
			// That moves them 1 unit right and left, and the velocity of -0.4 * offset (+0.2 and
			// -0.2) drifts each one further outward.
			float cloudOffset = i - 0.5f * (deltaCount - 1);
			newCloudPosition.x = newCloudPosition.x - 2 * cloudOffset;
			// The integer overload gives -2, -1, 0 or 1 before the clamp to the world's Z range.
			newCloudPosition.z += Random.Range(-2,2);
			
			if(newCloudPosition.z < mConstraints.worldMin.y) {
				newCloudPosition.z = mConstraints.worldMin.y;
			}
			if(newCloudPosition.z > mConstraints.worldMax.y) {
				newCloudPosition.z = mConstraints.worldMax.y;
			}
			// Height is recomputed from the clamped Z so the new cloud sits in the cloud layer.
			newCloudPosition.y = mConstraints.GetCloudLayerHeight(newCloudPosition.z);
			GameObject newCloud = mMaster.CreateCloud(newCloudPosition, sizeDelta);
			if(newCloud != null) {
				CloudData data = newCloud.GetComponent<CloudData>();
				// New clouds inherit the parent's cloudId.
				data.cloudId = mCloudData.cloudId;
				data.lastSplitTimer = 0;
				newCloud.GetComponent<CloudDrifting>().SetVelocity(-0.4f * cloudOffset);
			}

		}
		GetComponent<CloudSizeController>().SetSize(size);

		// The collider is resized after SetSize so hit tests match the smaller cloud.
		mHandler.RecalculateColliderSize();

		int gamepadIndex = mHandler.GetClaimedGamepadIndex();
		if (gamepadIndex > -1)
		{
			GamePadController.GetGamePad(gamepadIndex).ForceHintUpdate();
		}
	}

	private bool IsThunderCloud()
	{
		return mCloudData.category == SizeCategory.kThunder && mThunder != null;
	}

	private bool IsRainCloud()
	{
		return mCloudData.category == SizeCategory.kRain && mRain != null;
	}

	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		// Drifting is stopped on every gamepad update, so the cloud moves only by gamepad input
		// while it is claimed.
		mCloudDrifting.ForceStop();
		
		base.GamePadUpdate(gamePad, movement);
		
		// The analog trigger counts only on the frame it first passes Config.AxisPressedRatio,
		// because mLeftTriggerWasPressed blocks repeats while it is held; the button uses
		// GetButtonDown for the same edge behaviour.
		if (gamePad.GetButtonDown(GamePadButton.kButtonLeftShoulderUpper) ||
		    (!mLeftTriggerWasPressed && Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio))
		{
			Split();
		}

		mLeftTriggerWasPressed = Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderLeft)) > Config.AxisPressedRatio;

		return false;
	}
	
	public override bool GamePadEnd(int index, bool justCleanUp)
	{
		InputEnd();
		return false;
	}
}
