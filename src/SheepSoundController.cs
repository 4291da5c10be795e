/*
 * Chooses and plays a sheep's sounds through MasterAudio, building group names from sound type,
 * mood, needs, age and a randomly picked voice. Playback is throttled twice: a per-type cooldown
 * held in a static table shared by all sheep, and a per-sheep block that drops a new sound of the
 * same category while the previous one still plays. Sounds play on helper transforms under the
 * sound root, which a coroutine moves to the sheep until the latest sound ends. OnCreated must run
 * before any play call, because it builds the table, finds the sibling components and creates
 * those transforms.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class SheepSoundController : MonoBehaviour, IPoolable
{
	public enum SheepSoundType
	{
		kTypeVocalShort,
		kTypeVocalLong,
		kLanded,
		kFlying,
		kJump,
		kSelected,
		kEating,
		kEatingFlower,
		kDrinking,
		kStartSleeping,
		kStopSleeping,
		kYawning,
		kSleeping,
		kGrow,
		kGrowBetween,
		kRollImpact,
		kRolling,
		kPullTailDefault,
		kPullTailShorten,
		kPullTailExtend,
		kSnapBackTail,
		kFlashed,
		kDying,
		kHurt,
		kLove,
		kWhistling,
		kCrying,
		kEatingItem,
		kDrinkingWater,
		kHappyStarGain,
		kSniff,
		kSneeze,
		kInjection,
		kSnort
	}

	/// <summary>
	/// Decides the cooldown length and which sounds block each other; types not listed in
	/// GetCategoryForSoundType fall into kOthers.
	/// </summary>
	private enum SheepSoundCategory
	{
		kVocal,
		kInputReaction,
		kIdleSounds,
		kOthers
	}

	/// <summary>
	/// Left at 0, so kInputReaction and kOthers types have no per-type cooldown.
	/// </summary>
	private static float MIN_DELAY_BETWEEN_SOUNDS;

	private static float MIN_DELAY_BETWEEN_VOCALS = 1f;

	private static float MIN_DELAY_BETWEEN_VOCALS_SELECT = 5f;

	private static float MIN_DELAY_BETWEEN_LESS_IMPORTANT_VOCALS = 5f;

	/// <summary>
	/// Last Time.time each type played, shared by every sheep; OnCreated fills it with 0 for every
	/// enum value, so the key check in PlaySound passes once it is built.
	/// </summary>
	private static Dictionary<SheepSoundType, float> sLastPlayTime;

	private FlockSheep mFlockSheep;

	private BaseAnimationController mAnimController;

	private Transform mStoppableSound;

	private Transform mUnstoppableSound;

	/// <summary>
	/// The single pending delayed sound; a newer delayed request or a direct PlaySound cancels it.
	/// </summary>
	private IEnumerator mSoundDelayed;

	/// <summary>
	/// Level time at which the latest-ending sound of this sheep finishes; only StopSound moves it
	/// back.
	/// </summary>
	private float mSoundStop;

	/// <summary>
	/// A new sound of this category is dropped while mSoundStop lies in the future.
	/// </summary>
	private SheepSoundCategory mLastPlayedCategory;

	private IEnumerator mTransformUpdateAction;

	/// <summary>
	/// UpdateTransforms keeps the sound transforms on the sheep until this level time.
	/// </summary>
	private float mTransformUpdateTime;

	private string mPrefix = string.Empty;

	private string mSuffix = string.Empty;

	private void OnDestroy()
	{
		if (mStoppableSound != null)
		{
			Object.Destroy(mStoppableSound.gameObject);
		}
		if (mUnstoppableSound != null)
		{
			Object.Destroy(mUnstoppableSound.gameObject);
		}
	}

	/// <summary>
	/// Only one delayed sound is pending at a time, so the previous one is cancelled first.
	/// </summary>
	public void PlaySoundDelayed(SheepSoundType type, float delay, string variation = "")
	{
		if (mSoundDelayed != null)
		{
			StopCoroutine(mSoundDelayed);
		}
		mSoundDelayed = WaitAndPlaySound(type, delay, variation);
		StartCoroutine(mSoundDelayed);
	}

	private IEnumerator WaitAndPlaySound(SheepSoundType type, float delay, string variation)
	{
		yield return new WaitForSeconds(delay);
		PlaySound(type, variation);
		mSoundDelayed = null;
	}

	/// <summary>
	/// kSelected waits 5 s, other vocal types 1 s, idle sounds 5 s, everything else 0.
	/// </summary>
	private float GetSoundIntervalForSoundType(SheepSoundType s)
	{
		SheepSoundCategory categoryForSoundType = GetCategoryForSoundType(s);
		switch (categoryForSoundType)
		{
		case SheepSoundCategory.kVocal:
			if (s == SheepSoundType.kSelected)
			{
				return MIN_DELAY_BETWEEN_VOCALS_SELECT;
			}
			return MIN_DELAY_BETWEEN_VOCALS;
		case SheepSoundCategory.kIdleSounds:
			return MIN_DELAY_BETWEEN_LESS_IMPORTANT_VOCALS;
		default:
			return MIN_DELAY_BETWEEN_SOUNDS;
		}
	}

	public void PlaySound(SheepSoundType type, string variation = "")
	{
		if (mSoundDelayed != null)
		{
			StopCoroutine(mSoundDelayed);
		}
		bool hasLastPlayTime = sLastPlayTime.ContainsKey(type);
		SheepSoundCategory categoryForSoundType = GetCategoryForSoundType(type);
		// A sound passes if nothing from this sheep is still playing or its category differs from
		// the last one; e.g. a vocal during a vocal is dropped, but a roll impact during a vocal
		// plays.
		if (!(mSoundStop > Time.timeSinceLevelLoad) || mLastPlayedCategory != categoryForSoundType)
		{
			if (hasLastPlayTime)
			{
				// Then the shared cooldown applies: a kSelected at time 12 after one at 9 is
				// skipped because 3 < 5, and the timestamp is only updated for sounds that play.
				if (Time.time - sLastPlayTime[type] < GetSoundIntervalForSoundType(type))
				{
					return;
				}
				sLastPlayTime[type] = Time.time;
			}
			mLastPlayedCategory = categoryForSoundType;
			// Every sound goes to the stoppable transform, so StopSound can silence it.
			PlaySoundAtTransform(GetNameForType(type), variation, mStoppableSound);
		}
	}

	/// <summary>
	/// Vocal types pick angry below mood -50, otherwise sad when the sheep has needs, otherwise
	/// happy; e.g. a male voice with suffix _02 and mood -60 gives MaleVocals_angry_short_02. Death
	/// and sleeping use the prefix only, fixed names ignore the voice, and unlisted types give an
	/// empty string.
	/// </summary>
	private string GetNameForType(SheepSoundType type)
	{
		switch (type)
		{
		case SheepSoundType.kTypeVocalShort:
			if (mFlockSheep.moodModified < -50f)
			{
				return mPrefix + "angry_short" + mSuffix;
			}
			if (mFlockSheep.HasNeeds())
			{
				return mPrefix + "sad_short" + mSuffix;
			}
			return mPrefix + "happy_short" + mSuffix;
		case SheepSoundType.kTypeVocalLong:
			if (mFlockSheep.moodModified < -50f)
			{
				return mPrefix + "angry_long" + mSuffix;
			}
			if (mFlockSheep.HasNeeds())
			{
				return mPrefix + "sad_long" + mSuffix;
			}
			return mPrefix + "happy_long" + mSuffix;
		case SheepSoundType.kFlying:
			return mPrefix + "flying" + mSuffix;
		case SheepSoundType.kLanded:
			return "HitGround";
		case SheepSoundType.kJump:
			return mPrefix + "jumpShort" + mSuffix;
		case SheepSoundType.kSelected:
			return mPrefix + "selected" + mSuffix;
		case SheepSoundType.kDying:
			return mPrefix + "death";
		case SheepSoundType.kHurt:
			return mPrefix + "hurt" + mSuffix;
		case SheepSoundType.kLove:
			return mPrefix + "love" + mSuffix;
		case SheepSoundType.kWhistling:
			return "SheepWhistling";
		case SheepSoundType.kCrying:
			return mPrefix + "crying" + mSuffix;
		case SheepSoundType.kYawning:
			if (mAnimController.isBaby)
			{
				return mPrefix + "yawning" + mSuffix;
			}
			return "AdultVocals_yawn";
		case SheepSoundType.kEating:
			if (mAnimController.isBaby)
			{
				return "BabyEating_Grass";
			}
			return "SheepEating_Grass";
		case SheepSoundType.kEatingFlower:
			return "SheepEating_Flower";
		case SheepSoundType.kEatingItem:
			return "ShopItemApple";
		case SheepSoundType.kDrinking:
			if (mAnimController.isBaby)
			{
				return "BabyDrinking";
			}
			return "SheepDrinking";
		case SheepSoundType.kDrinkingWater:
			if (mAnimController.isBaby)
			{
				return "ShopItemWaterBucketBaby";
			}
			return "ShopItemWaterBucket";
		case SheepSoundType.kStartSleeping:
			return "SheepStartSleeping";
		case SheepSoundType.kStopSleeping:
			return "SheepStopSleeping";
		case SheepSoundType.kSleeping:
			return mPrefix + "sleeping";
		case SheepSoundType.kGrow:
			return "SheepGrowing";
		case SheepSoundType.kGrowBetween:
			return "SheepGrowing_Between";
		case SheepSoundType.kRollImpact:
			return "SheepRollingImpact";
		case SheepSoundType.kRolling:
			return "SheepRolling";
		case SheepSoundType.kPullTailDefault:
			return "SheepPullTailDefault";
		case SheepSoundType.kPullTailShorten:
			return "SheepPullTailShorten";
		case SheepSoundType.kPullTailExtend:
			return "SheepPullTailExtend";
		case SheepSoundType.kSnapBackTail:
			return "SheepTailSnapBack";
		case SheepSoundType.kFlashed:
			return "SheepShocked";
		case SheepSoundType.kHappyStarGain:
			return "SheepHappyStarJump";
		case SheepSoundType.kSniff:
			return "SheepSniff";
		case SheepSoundType.kSneeze:
			return "SheepSneeze";
		case SheepSoundType.kInjection:
			if (mAnimController.isBaby)
			{
				return mPrefix + "hurt" + mSuffix;
			}
			return mPrefix + "injection_scream";
		case SheepSoundType.kSnort:
			return "SheepSnort";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Extends mSoundStop to the end of the new sound without ever shortening it, using the
	/// variation MasterAudio chose or the one requested; a null play result leaves it unchanged.
	/// </summary>
	private void PlaySoundAtTransform(string soundGroup, string variation, Transform trans)
	{
		if (string.IsNullOrEmpty(variation))
		{
			PlaySoundResult playSoundResult = MasterAudio.PlaySound3DFollowTransform(soundGroup, trans);
			if (playSoundResult != null)
			{
				// E.g. at time 10 with a 2.5 s variation and mSoundStop 11, mSoundStop becomes
				// 12.5.
				mSoundStop = Mathf.Max(Time.timeSinceLevelLoad + MasterAudio.GetVariationLength(soundGroup, playSoundResult.ActingVariation.name), mSoundStop);
			}
		}
		else
		{
			MasterAudio.PlaySound3DFollowTransform(soundGroup, trans, 1f, null, 0f, variation);
			mSoundStop = Mathf.Max(Time.timeSinceLevelLoad + MasterAudio.GetVariationLength(soundGroup, variation), mSoundStop);
		}
		mTransformUpdateTime = Mathf.Max(mTransformUpdateTime, mSoundStop);
		// Only one follow coroutine runs; later sounds just push its end time out.
		if (mTransformUpdateAction == null)
		{
			mTransformUpdateAction = UpdateTransforms();
			StartCoroutine(mTransformUpdateAction);
		}
	}

	/// <summary>
	/// Runs at least once, then every frame until mTransformUpdateTime passes, so sounds following
	/// these transforms stay at the sheep.
	/// </summary>
	private IEnumerator UpdateTransforms()
	{
		do
		{
			mStoppableSound.position = base.transform.position;
			mUnstoppableSound.position = base.transform.position;
			yield return null;
		}
		while (Time.timeSinceLevelLoad < mTransformUpdateTime);
		mTransformUpdateAction = null;
	}

	/// <summary>
	/// Resetting mSoundStop lets a sound of any category play at once afterwards.
	/// </summary>
	public void StopSound()
	{
		MasterAudio.StopAllSoundsOfTransform(mStoppableSound.transform);
		mSoundStop = Time.timeSinceLevelLoad;
	}

	/// <summary>
	/// Leaves mSoundStop alone, so the category block lasts until the original end time.
	/// </summary>
	public void StopSound(SheepSoundType soundType)
	{
		MasterAudio.StopSoundGroupOfTransform(mStoppableSound.transform, GetNameForType(soundType));
	}

	public bool IsPlayingSound()
	{
		return mSoundStop > Time.timeSinceLevelLoad;
	}

	/// <summary>
	/// kTypeVocalLong is not listed here, so it counts as kOthers and has no cooldown.
	/// </summary>
	private SheepSoundCategory GetCategoryForSoundType(SheepSoundType s)
	{
		switch (s)
		{
		case SheepSoundType.kTypeVocalShort:
		case SheepSoundType.kFlying:
		case SheepSoundType.kSelected:
			return SheepSoundCategory.kVocal;
		case SheepSoundType.kRollImpact:
		case SheepSoundType.kSnapBackTail:
		case SheepSoundType.kPullTailDefault:
			return SheepSoundCategory.kInputReaction;
		case SheepSoundType.kHurt:
		case SheepSoundType.kWhistling:
		case SheepSoundType.kCrying:
		case SheepSoundType.kYawning:
			return SheepSoundCategory.kIdleSounds;
		default:
			return SheepSoundCategory.kOthers;
		}
	}

	public void OnActivated()
	{
		SelectVoice();
	}

	/// <summary>
	/// Integer Random.Range excludes its upper bound, so babies get suffix _01 or _02 and adults
	/// _01 to _03; a sheep that is neither a baby nor either gender keeps its previous voice.
	/// </summary>
	public void SelectVoice()
	{
		if (mAnimController.isBaby)
		{
			mPrefix = "BabyVocals_";
			mSuffix = "_0" + Random.Range(1, 3);
		}
		else if (mFlockSheep.gender == FlockSheep.SheepGender.Male)
		{
			mPrefix = "MaleVocals_";
			mSuffix = "_0" + Random.Range(1, 4);
		}
		else if (mFlockSheep.gender == FlockSheep.SheepGender.Female)
		{
			mPrefix = "FemaleVocals_";
			mSuffix = "_0" + Random.Range(1, 4);
		}
	}

	/// <summary>
	/// Clearing the field lets the next sound start a fresh follow coroutine after reuse from the
	/// pool.
	/// </summary>
	public void OnDeactivated()
	{
		if (mTransformUpdateAction != null)
		{
			StopCoroutine(mTransformUpdateAction);
			mTransformUpdateAction = null;
		}
	}

	public void OnCreated()
	{
		// The shared table is built once, by the first sheep created.
		if (sLastPlayTime == null)
		{
			sLastPlayTime = new Dictionary<SheepSoundType, float>();
			SheepSoundType[] values = (SheepSoundType[])System.Enum.GetValues(typeof(SheepSoundType));
			foreach (SheepSoundType value in values)
			{
				sLastPlayTime.Add(value, 0f);
			}
		}
		mFlockSheep = GetComponent<FlockSheep>();
		mAnimController = GetComponent<BaseAnimationController>();
		// The voice is picked again whenever the gender changes.
		mFlockSheep.OnGenderChanged += SelectVoice;
		// These helpers live under the sound root, not the sheep, so OnDestroy removes them
		// explicitly.
		GameObject soundObject = new GameObject(base.name + "_StoppableSound");
		mStoppableSound = soundObject.transform;
		mStoppableSound.parent = Helper.GetSoundRoot();
		soundObject = new GameObject(base.name + "_UnstoppableSound");
		mUnstoppableSound = soundObject.transform;
		mUnstoppableSound.parent = Helper.GetSoundRoot();
	}

	public int GetPoolPriority()
	{
		return 1;
	}
}
