/// <summary>
/// Holds one shared catalogue of AnimationData instances in static fields, split into head, body,
/// full and baby groups, so other code can refer to an animation by field instead of building it.
/// Every field stays null until Init runs; Init builds each entry once from a name (or a normal,
/// happy and angry trio of names) plus three booleans, and the private _isInitialized flag blocks
/// any rebuild. A few read-only properties return one of several stored variants at random on each
/// read, using UnityEngine.Random.value. Callers must run Init before reading any field or
/// property, and can check isInitialized to tell whether it has already run.
/// </summary>
public static class Animations
{
	/// <summary>
	/// Being a const, this value is copied into every caller at compile time, so changing it only
	/// takes effect in code that is rebuilt; it is not read anywhere in this class.
	/// </summary>
	public const float DEFAULT_TRANSITION_DURATION = 0.1f;

	/// <summary>
	/// The Head* fields, like every other AnimationData field here, are null until Init assigns
	/// them; in Init every Head* call passes false for both the first and second booleans, which
	/// separates them from the body and baby entries.
	/// </summary>
	public static AnimationData HeadBlinking;

	public static AnimationData HeadWatchingAround;

	public static AnimationData HeadWatchingDown;

	public static AnimationData HeadPoisonedDefault;

	public static AnimationData HeadBahShort;

	public static AnimationData HeadBahLong;

	public static AnimationData HeadNeedDefault;

	public static AnimationData HeadHungrySmack;

	public static AnimationData HeadThirstySaliva;

	public static AnimationData HeadThirstyTongue;

	public static AnimationData HeadTiredDefault;

	public static AnimationData HeadTiredBlinking;

	public static AnimationData HeadFreezingDefault;

	public static AnimationData HeadLoveDefault;

	public static AnimationData HeadInLoveFemale;

	public static AnimationData HeadInLoveBlinkingFemale;

	public static AnimationData HeadInLoveWatchingFemale;

	public static AnimationData HeadInLoveSnoutFemale;

	public static AnimationData HeadLoveTalkFemale;

	public static AnimationData HeadFallInLoveFemale;

	public static AnimationData HeadInLoveMale;

	public static AnimationData HeadInLoveBlinkingMale;

	public static AnimationData HeadInLoveWatchingMale;

	public static AnimationData HeadInLoveSnoutMale;

	public static AnimationData HeadLoveTalkMale;

	public static AnimationData HeadFallInLoveMale;

	/// <summary>
	/// The Body* fields are the only non-baby entries whose first constructor boolean Init sets to
	/// true; the Baby body fields share that flag.
	/// </summary>
	public static AnimationData BodyWalkingSeparated;

	public static AnimationData BodyIdleSeparated;

	public static AnimationData BodySheepTurn01;

	public static AnimationData BodySheepTurn02;

	public static AnimationData BodyCarry;

	public static AnimationData BodyTumble;

	/// <summary>
	/// The Full* fields make up the largest group; every Full* call in Init passes false for the
	/// first two booleans, and the third varies per entry.
	/// </summary>
	public static AnimationData FullDrinking;

	public static AnimationData FullEating;

	public static AnimationData FullEatingHeadUp;

	public static AnimationData FullPoisonedBarf;

	public static AnimationData FullPoisonedHiccup;

	public static AnimationData FullTiredYawn;

	public static AnimationData FullTiredDozeoff;

	public static AnimationData FullFreezingSneeze;

	public static AnimationData FullFreezingShivering;

	public static AnimationData FullHappyWhistle;

	public static AnimationData FullAngryScream;

	public static AnimationData FullAngrySnort;

	public static AnimationData FullSelectedTouch;

	public static AnimationData FullSelectedWatching;

	public static AnimationData FullSelectedBlinking;

	public static AnimationData FullSelectedTouchSmile;

	public static AnimationData FullSelectedWatchingSmile;

	public static AnimationData FullSelectedBlinkingSmile;

	public static AnimationData FullFalling;

	public static AnimationData FullLanding;

	public static AnimationData FullLandingLightning;

	public static AnimationData FullRollCharge;

	public static AnimationData FullRollChargeIdle;

	public static AnimationData FullRollChargeIdleBlinking;

	public static AnimationData FullSheepCrash;

	public static AnimationData FullLoveMale;

	public static AnimationData FullLoveFemale;

	public static AnimationData FullBodySize;

	public static AnimationData FullHappyStarGain;

	public static AnimationData FullBahShort;

	public static AnimationData FullBahLong;

	public static AnimationData FullSniff;

	public static AnimationData FullSniffShort;

	public static AnimationData FullInvestigate1;

	public static AnimationData FullInvestigate2;

	public static AnimationData FullSheepDie;

	public static AnimationData FullSheepGrowUp;

	public static AnimationData FullTrampolineBlend;

	public static AnimationData FullTrampoline_01;

	public static AnimationData FullTrampoline_02;

	public static AnimationData FullTrampoline_03;

	public static AnimationData FullSwingBlend;

	public static AnimationData FullSeesawBlend;

	public static AnimationData FullSeesawJumpBlend;

	public static AnimationData FullSeesawJump01;

	public static AnimationData FullSeesawJump02;

	public static AnimationData FullSeesawJump03;

	public static AnimationData FullWaterBucket;

	public static AnimationData FullInjectionAngry;

	public static AnimationData FullInjectionSmile;

	public static AnimationData FullCoffee;

	public static AnimationData FullMilkbottle;

	public static AnimationData FullWaterbottle;

	public static AnimationData FullHat;

	public static AnimationData FullColorize;

	public static AnimationData FullGotoSleepNaked;

	public static AnimationData FullGotoSleepWool;

	public static AnimationData FullSleepingWoolIdle;

	public static AnimationData FullSleepingNakedDefault;

	public static AnimationData FullSleepingWoolDefault;

	public static AnimationData FullWakeUp;

	/// <summary>
	/// These three idle variants are private, so outside code reaches them only through the
	/// FullSleepingNakedIdle property, which picks one at random per read; FullSleepingWoolIdle, by
	/// contrast, is a single public field.
	/// </summary>
	private static AnimationData FullSleepingNakedIdle1;

	private static AnimationData FullSleepingNakedIdle2;

	private static AnimationData FullSleepingNakedIdle3;

	public static AnimationData FullGotoWarmNaked;

	public static AnimationData FullGotoWarmWool;

	public static AnimationData FullWarmNakedDefault;

	public static AnimationData FullWarmWoolDefault;

	public static AnimationData FullWarmStandUp;

	public static AnimationData FullWarmWoolIdleBlinking;

	public static AnimationData FullWarmWoolIdleSnout;

	public static AnimationData FullWarmWoolIdleWatching;

	public static AnimationData FullWarmNakedIdleBlinking;

	public static AnimationData FullWarmNakedIdleSnout;

	public static AnimationData FullWarmNakedIdleWatching;

	/// <summary>
	/// The _Hat fields are a separate set of entries alongside their plain counterparts (for
	/// example FullColorize and FullColorize_Hat); choosing between the two is left to the caller.
	/// </summary>
	public static AnimationData FullColorize_Hat;

	public static AnimationData FullFreezingSneeze_Hat;

	public static AnimationData FullLanding_Hat;

	public static AnimationData FullLandingLightning_Hat;

	public static AnimationData FullMilkbottle_Hat;

	public static AnimationData FullTiredYawn_Hat;

	public static AnimationData FullWaterbottle_Hat;

	public static AnimationData FullWaterBucket_Hat;

	/// <summary>
	/// Every Baby* field is built in Init with the second constructor boolean set to true, which no
	/// Head, Body or Full entry uses; the BabyBody* ones also set the first boolean, matching the
	/// adult Body* pattern.
	/// </summary>
	public static AnimationData BabyBodyIdle;

	public static AnimationData BabyBodyWalk;

	public static AnimationData BabyBodyCarry;

	public static AnimationData BabyHeadDefault;

	public static AnimationData BabyHeadBlinking;

	public static AnimationData BabyHeadBahShort;

	public static AnimationData BabyHeadBahLong;

	public static AnimationData BabyHeadAngrySnort;

	public static AnimationData BabyHeadCry;

	public static AnimationData BabyHeadPoisoned;

	public static AnimationData BabyHeadPoisonedSniff;

	public static AnimationData BabyHeadNeedDefault;

	public static AnimationData BabyHeadNeedBlinking;

	public static AnimationData BabyHeadHungryDefault;

	public static AnimationData BabyHeadHungrySmack;

	public static AnimationData BabyHeadThirstyDefault;

	public static AnimationData BabyHeadTiredDefault;

	public static AnimationData BabyHeadTiredYawn;

	public static AnimationData BabyFullBahShort;

	public static AnimationData BabyFullBahLong;

	public static AnimationData BabyFullTrampoline;

	public static AnimationData BabyFullSwing;

	public static AnimationData BabyFullSeesaw;

	public static AnimationData BabyFullSeesawJump;

	public static AnimationData BabyFullDrink;

	public static AnimationData BabyFullEat;

	public static AnimationData BabyFullEatHeadUp;

	public static AnimationData BabyFullCry;

	public static AnimationData BabyFullFalling;

	public static AnimationData BabyFullLanding;

	public static AnimationData BabyFullHit;

	public static AnimationData BabyFullHappyGain;

	public static AnimationData BabyFullGotoSleep;

	public static AnimationData BabyFullSniff;

	public static AnimationData BabyFullTiredYawn;

	public static AnimationData BabyFullSelectedTouch;

	public static AnimationData BabyFullSelectedIdle;

	public static AnimationData BabyFullSelectedBlinking;

	public static AnimationData BabyFullTurn01;

	public static AnimationData BabyFullTurn02;

	public static AnimationData BabyFullAngrySnort;

	public static AnimationData BabyFullPoisonedDefault;

	public static AnimationData BabyFullPoisonedHiccup;

	public static AnimationData BabyFullGrowUp;

	public static AnimationData BabyFullDodgeLightning;

	public static AnimationData BabyFullTrampoline_01;

	public static AnimationData BabyFullTrampoline_02;

	public static AnimationData BabyFullColorize;

	public static AnimationData BabyFullSleepingDefault;

	public static AnimationData BabyFullWakeUp;

	/// <summary>
	/// Private like the adult sleeping idles; they are read only through BabyFullSleepingIdle,
	/// which chooses between these two.
	/// </summary>
	private static AnimationData BabyFullSleepingIdle1;

	private static AnimationData BabyFullSleepingIdle2;

	public static AnimationData BabyFullGotoWarm;

	public static AnimationData BabyFullWarm;

	public static AnimationData BabyFullWarmIdleBlinking;

	public static AnimationData BabyFullWarmStandUp;

	public static AnimationData BabyFullRollCharge;

	public static AnimationData BabyFullRollChargeIdle;

	public static AnimationData BabyFullRollChargeIdleBlinking;

	public static AnimationData BabyFullInjectionSmile;

	public static AnimationData BabyFullInjectionAngry;

	public static AnimationData BabyFullWaterbucket;

	public static AnimationData BabyFullMilkbottle;

	public static AnimationData BabyFullWaterbottle;

	/// <summary>
	/// Declared last but assigned first in Init; the explicit null matches the default every other
	/// field already gets, so it changes nothing before Init.
	/// </summary>
	public static AnimationData HeadDefault = null;

	/// <summary>
	/// Set to true only as the final statement of Init, so it means every field has been assigned;
	/// if a constructor call throws partway through, the flag stays false and the next Init call
	/// starts over from the top.
	/// </summary>
	private static bool _isInitialized;

	/// <summary>
	/// Returns a different stored instance from read to read, so a caller that needs the same
	/// choice twice must keep the returned value rather than reading the property again; before
	/// Init it returns null.
	/// </summary>
	public static AnimationData FullWarmWoolIdle
	{
		get
		{
			// UnityEngine.Random.value gives a float from 0 to 1 inclusive, and the two thresholds
			// below split that range into weighted bands.
			float value = UnityEngine.Random.value;
			// Bands: [0, 0.6) gives blinking, [0.6, 0.9) gives snout and the rest gives watching,
			// so for example a roll of 0.75 returns FullWarmWoolIdleSnout; the weights come out
			// near 60, 30 and 10 percent.
			if (value < 0.6f)
			{
				return FullWarmWoolIdleBlinking;
			}
			if (value < 0.9f)
			{
				return FullWarmWoolIdleSnout;
			}
			// Reached for rolls from 0.9 up to and including 1.0, roughly one read in ten.
			return FullWarmWoolIdleWatching;
		}
	}

	/// <summary>
	/// Uses the same 0.6 and 0.9 thresholds as FullWarmWoolIdle but returns the naked variants; the
	/// two getters are separate, so changing the weights in one leaves the other as it was.
	/// </summary>
	public static AnimationData FullWarmNakedIdle
	{
		get
		{
			// A fresh roll on every read, independent of any earlier pick, so the same variant can
			// come back several times in a row.
			float value = UnityEngine.Random.value;
			if (value < 0.6f)
			{
				return FullWarmNakedIdleBlinking;
			}
			if (value < 0.9f)
			{
				return FullWarmNakedIdleSnout;
			}
			return FullWarmNakedIdleWatching;
		}
	}

	/// <summary>
	/// Splits the roll into three nearly equal bands so each private naked sleeping idle comes up
	/// about a third of the time.
	/// </summary>
	public static AnimationData FullSleepingNakedIdle
	{
		get
		{
			float value = UnityEngine.Random.value;
			// Example: a roll of 0.2 returns FullSleepingNakedIdle1, 0.5 returns
			// FullSleepingNakedIdle2, and 0.8 falls through to FullSleepingNakedIdle3.
			if (value < 0.3333f)
			{
				return FullSleepingNakedIdle1;
			}
			if (value < 0.6666f)
			{
				return FullSleepingNakedIdle2;
			}
			// Covers rolls from 0.6666 through 1.0, a band of about 0.3334, so the third variant
			// gets a share very slightly larger than the other two.
			return FullSleepingNakedIdle3;
		}
	}

	/// <summary>
	/// Even split: rolls below 0.5 return BabyFullSleepingIdle1 and rolls from 0.5 to 1.0 return
	/// BabyFullSleepingIdle2.
	/// </summary>
	public static AnimationData BabyFullSleepingIdle
	{
		get
		{
			float value = UnityEngine.Random.value;
			if (value < 0.5f)
			{
				return BabyFullSleepingIdle1;
			}
			return BabyFullSleepingIdle2;
		}
	}

	/// <summary>
	/// Read-only view of _isInitialized; lets callers test whether the fields are populated before
	/// reading them, since nothing here throws when a field is still null.
	/// </summary>
	public static bool isInitialized
	{
		get
		{
			return _isInitialized;
		}
	}

	/// <summary>
	/// Builds every catalogue entry in one pass; calling it again once it has finished does
	/// nothing, so the instances stay the same objects for the rest of the run.
	/// </summary>
	public static void Init()
	{
		// Guard that makes repeat calls a no-op; without it a second call would replace every
		// field with new objects, and anything still holding the old ones would no longer match
		// the fields.
		if (!_isInitialized)
		{
			// Entries that have happy and angry versions pass all three names in the order normal,
			// happy, angry, as in head_normal_default, head_happy_default and head_angry_default
			// here.
			HeadDefault = new AnimationData("head_normal_default", "head_happy_default", "head_angry_default", false, false, true);
			HeadBlinking = new AnimationData("head_normal_blinking", "head_happy_blinking", "head_angry_blinking", false, false, true);
			HeadWatchingAround = new AnimationData("head_normal_watching_around", "head_happy_watching_around", "head_angry_watching_around", false, false, true);
			HeadWatchingDown = new AnimationData("head_normal_watching_down", "head_happy_watching_down", "head_angry_watching_down", false, false, true);
			// Entries with no mood versions pass string.Empty in both the happy and angry slots
			// rather than null; null appears only in the nine-argument form used for blends.
			HeadPoisonedDefault = new AnimationData("head_poisened_default", string.Empty, string.Empty, false, false, true);
			// Across Init the third boolean is false only here and for HeadBahLong,
			// HeadHungrySmack, HeadThirstySaliva, HeadThirstyTongue, HeadFreezingDefault,
			// FullTiredYawn, FullFreezingSneeze, FullFreezingShivering, FullHappyWhistle,
			// FullBodySize, FullBahShort and FullBahLong; every other call, including every baby
			// call, passes true.
			HeadBahShort = new AnimationData("head_normal_bah_short", "head_happy_bah_short", "head_angry_bah_short", false, false, false);
			HeadBahLong = new AnimationData("head_normal_bah_long", "head_happy_bah_long", "head_angry_bah_long", false, false, false);
			HeadNeedDefault = new AnimationData("head_need_default", string.Empty, string.Empty, false, false, true);
			HeadHungrySmack = new AnimationData("head_hungry_smack", string.Empty, string.Empty, false, false, false);
			HeadThirstySaliva = new AnimationData("head_thirsty_saliva", string.Empty, string.Empty, false, false, false);
			HeadThirstyTongue = new AnimationData("head_thirsty_tongue", string.Empty, string.Empty, false, false, false);
			HeadTiredDefault = new AnimationData("head_tired_default", string.Empty, string.Empty, false, false, true);
			HeadTiredBlinking = new AnimationData("head_tired_blinking", string.Empty, string.Empty, false, false, true);
			HeadFreezingDefault = new AnimationData("head_freezing_default", string.Empty, string.Empty, false, false, false);
			HeadLoveDefault = new AnimationData("head_love_default", string.Empty, string.Empty, false, false, true);
			HeadInLoveFemale = new AnimationData("head_inlove_f", string.Empty, string.Empty, false, false, true);
			HeadInLoveBlinkingFemale = new AnimationData("head_inlove_f_blinking", string.Empty, string.Empty, false, false, true);
			HeadInLoveWatchingFemale = new AnimationData("head_inlove_f_watching", string.Empty, string.Empty, false, false, true);
			HeadInLoveSnoutFemale = new AnimationData("head_inlove_f_snout", string.Empty, string.Empty, false, false, true);
			HeadLoveTalkFemale = new AnimationData("head_lovetalk_f", string.Empty, string.Empty, false, false, true);
			HeadFallInLoveFemale = new AnimationData("head_fallinlove_f", string.Empty, string.Empty, false, false, true);
			HeadInLoveMale = new AnimationData("head_inlove_m", string.Empty, string.Empty, false, false, true);
			HeadInLoveBlinkingMale = new AnimationData("head_inlove_m_blinking", string.Empty, string.Empty, false, false, true);
			HeadInLoveWatchingMale = new AnimationData("head_inlove_m_watching", string.Empty, string.Empty, false, false, true);
			HeadInLoveSnoutMale = new AnimationData("head_inlove_m_snout", string.Empty, string.Empty, false, false, true);
			HeadLoveTalkMale = new AnimationData("head_lovetalk_m", string.Empty, string.Empty, false, false, true);
			HeadFallInLoveMale = new AnimationData("head_fallinlove_m", string.Empty, string.Empty, false, false, true);
			// Nine-argument form: a name, two nulls, a second name (here walking_normal_blend),
			// two more nulls, then the same three booleans as the six-argument calls. The same
			// layout is used for the trampoline, swing and seesaw blend entries.
			BodyWalkingSeparated = new AnimationData("body_walking_default", null, null, "walking_normal_blend", null, null, true, false, true);
			// From here through BodyTumble the first boolean is true and the second false, the
			// pattern that marks the adult body entries; BodyTumble belongs to this group even
			// though its name starts with animation_.
			BodyIdleSeparated = new AnimationData("body_idle_default", string.Empty, string.Empty, true, false, true);
			BodySheepTurn01 = new AnimationData("body_turn_01", string.Empty, string.Empty, true, false, true);
			BodySheepTurn02 = new AnimationData("body_turn_02", string.Empty, string.Empty, true, false, true);
			BodyCarry = new AnimationData("body_carry", string.Empty, string.Empty, true, false, true);
			BodyTumble = new AnimationData("animation_tumble", string.Empty, string.Empty, true, false, true);
			// The three eating and drinking entries are the only Full* ones with full normal,
			// happy and angry name trios apart from FullBahShort and FullBahLong.
			FullDrinking = new AnimationData("animation_drinking_normal", "animation_drinking_happy", "animation_drinking_angry", false, false, true);
			FullEating = new AnimationData("animation_eating_normal", "animation_eating_happy", "animation_eating_angry", false, false, true);
			FullEatingHeadUp = new AnimationData("animation_eating2_normal", "animation_eating2_happy", "animation_eating2_angry", false, false, true);
			FullPoisonedBarf = new AnimationData("animation_poisened_barf", string.Empty, string.Empty, false, false, true);
			FullPoisonedHiccup = new AnimationData("animation_poisened_hiccup", string.Empty, string.Empty, false, false, true);
			FullTiredYawn = new AnimationData("animation_tired_yawn", string.Empty, string.Empty, false, false, false);
			FullTiredDozeoff = new AnimationData("animation_tired_dozeoff", string.Empty, string.Empty, false, false, true);
			FullFreezingSneeze = new AnimationData("animation_freezing_sneeze", string.Empty, string.Empty, false, false, false);
			FullFreezingShivering = new AnimationData("animation_freezing_shivering", string.Empty, string.Empty, false, false, false);
			FullHappyWhistle = new AnimationData("animation_happy_whistle", string.Empty, string.Empty, false, false, false);
			FullAngryScream = new AnimationData("animation_angry_scream", string.Empty, string.Empty, false, false, true);
			FullAngrySnort = new AnimationData("animation_angry_snort", string.Empty, string.Empty, false, false, true);
			FullSelectedTouch = new AnimationData("animation_selected_touch", string.Empty, string.Empty, false, false, true);
			FullSelectedWatching = new AnimationData("animation_selected_watching", string.Empty, string.Empty, false, false, true);
			FullSelectedBlinking = new AnimationData("animation_selected_blinking", string.Empty, string.Empty, false, false, true);
			FullSelectedTouchSmile = new AnimationData("animation_selected_touch_smile", string.Empty, string.Empty, false, false, true);
			FullSelectedWatchingSmile = new AnimationData("animation_selected_watching_smile", string.Empty, string.Empty, false, false, true);
			FullSelectedBlinkingSmile = new AnimationData("animation_selected_blinking_smile", string.Empty, string.Empty, false, false, true);
			FullFalling = new AnimationData("animation_falling", string.Empty, string.Empty, false, false, true);
			FullLanding = new AnimationData("animation_landing", string.Empty, string.Empty, false, false, true);
			FullLandingLightning = new AnimationData("animation_landing_lightning", string.Empty, string.Empty, false, false, true);
			FullRollCharge = new AnimationData("animation_charge", string.Empty, string.Empty, false, false, true);
			FullRollChargeIdle = new AnimationData("animation_charge_idle", string.Empty, string.Empty, false, false, true);
			FullRollChargeIdleBlinking = new AnimationData("animation_charge_idle_blinking", string.Empty, string.Empty, false, false, true);
			FullSheepCrash = new AnimationData("animation_hit", string.Empty, string.Empty, false, false, true);
			FullBodySize = new AnimationData("animation_bodysize", string.Empty, string.Empty, false, false, false);
			FullHappyStarGain = new AnimationData("animation_happygain", string.Empty, string.Empty, false, false, true);
			FullBahShort = new AnimationData("animation_bah_short", "animation_bah_happy_short", "animation_bah_angry_short", false, false, false);
			FullBahLong = new AnimationData("animation_bah_long", "animation_bah_happy_long", "animation_bah_angry_long", false, false, false);
			FullSniff = new AnimationData("animation_sniff", string.Empty, string.Empty, false, false, true);
			FullSniffShort = new AnimationData("animation_sniff_2", string.Empty, string.Empty, false, false, true);
			FullInvestigate1 = new AnimationData("animation_sniff_3", string.Empty, string.Empty, false, false, true);
			FullInvestigate2 = new AnimationData("animation_sniff_4", string.Empty, string.Empty, false, false, true);
			// Unlike its neighbours, this entry's name does not begin with animation_; it is
			// passed through like the others.
			FullSheepDie = new AnimationData("man_die_sheep", string.Empty, string.Empty, false, false, true);
			FullSheepGrowUp = new AnimationData("animation_growup", string.Empty, string.Empty, false, false, true);
			// FullTrampolineBlend and FullTrampoline_01 share the first name
			// animation_trampolin_1b but are separate objects; only the blend one carries the
			// blend_trampolin second name.
			FullTrampolineBlend = new AnimationData("animation_trampolin_1b", null, null, "blend_trampolin", null, null, false, false, true);
			FullTrampoline_01 = new AnimationData("animation_trampolin_1b", string.Empty, string.Empty, false, false, true);
			FullTrampoline_02 = new AnimationData("animation_trampolin_2b", string.Empty, string.Empty, false, false, true);
			FullTrampoline_03 = new AnimationData("animation_trampolin_3b", string.Empty, string.Empty, false, false, true);
			FullSwingBlend = new AnimationData("animation_swing_front", null, null, "blend_swing", null, null, false, false, true);
			FullSeesawBlend = new AnimationData("animation_seesaw_down", null, null, "blend_seesaw_up_down", null, null, false, false, true);
			// FullSeesawJumpBlend likewise shares animation_seesaw_jump_1 with FullSeesawJump01
			// below, adding the blend_seesaw_jump name.
			FullSeesawJumpBlend = new AnimationData("animation_seesaw_jump_1", null, null, "blend_seesaw_jump", null, null, false, false, true);
			FullSeesawJump01 = new AnimationData("animation_seesaw_jump_1", string.Empty, string.Empty, false, false, true);
			FullSeesawJump02 = new AnimationData("animation_seesaw_jump_2", string.Empty, string.Empty, false, false, true);
			FullSeesawJump03 = new AnimationData("animation_seesaw_jump_3", string.Empty, string.Empty, false, false, true);
			FullWaterBucket = new AnimationData("animation_waterbucket", string.Empty, string.Empty, false, false, true);
			FullInjectionAngry = new AnimationData("animation_injection", string.Empty, string.Empty, false, false, true);
			FullInjectionSmile = new AnimationData("animation_injection_smile", string.Empty, string.Empty, false, false, true);
			FullCoffee = new AnimationData("animation_coffee", string.Empty, string.Empty, false, false, true);
			FullMilkbottle = new AnimationData("animation_milkbottle", string.Empty, string.Empty, false, false, true);
			FullWaterbottle = new AnimationData("animation_waterbottle", string.Empty, string.Empty, false, false, true);
			FullHat = new AnimationData("animation_get_hat", string.Empty, string.Empty, false, false, true);
			FullColorize = new AnimationData("animation_colorize", string.Empty, string.Empty, false, false, true);
			// The _Hat entries all use the six-argument form with string.Empty mood slots and the
			// third boolean true, even where the plain counterpart (FullFreezingSneeze,
			// FullTiredYawn) passes false.
			FullColorize_Hat = new AnimationData("animation_colorize_hat", string.Empty, string.Empty, false, false, true);
			FullFreezingSneeze_Hat = new AnimationData("animation_freezing_sneeze_hat", string.Empty, string.Empty, false, false, true);
			FullLanding_Hat = new AnimationData("animation_landing_lightning_hat", string.Empty, string.Empty, false, false, true);
			FullLandingLightning_Hat = new AnimationData("animation_landing_lightning_hat", string.Empty, string.Empty, false, false, true);
			FullMilkbottle_Hat = new AnimationData("animation_milkbottle_hat", string.Empty, string.Empty, false, false, true);
			FullTiredYawn_Hat = new AnimationData("animation_tired_yawn_hat", string.Empty, string.Empty, false, false, true);
			FullWaterbottle_Hat = new AnimationData("animation_waterbottle_hat", string.Empty, string.Empty, false, false, true);
			FullWaterBucket_Hat = new AnimationData("animation_waterbucket_hat", string.Empty, string.Empty, false, false, true);
			// Sleep and warm entries come in naked and wool pairs, such as FullGotoSleepNaked and
			// FullGotoSleepWool; the idle variants that the random properties choose from are
			// assigned in this block too.
			FullGotoSleepNaked = new AnimationData("animation_gotosleep_naked", string.Empty, string.Empty, false, false, true);
			FullGotoSleepWool = new AnimationData("animation_gotosleep_wool", string.Empty, string.Empty, false, false, true);
			FullSleepingWoolIdle = new AnimationData("animation_sleeping_wool_idle_1", string.Empty, string.Empty, false, false, true);
			FullSleepingNakedDefault = new AnimationData("animation_sleeping_naked_default", string.Empty, string.Empty, false, false, true);
			FullSleepingWoolDefault = new AnimationData("animation_sleeping_wool_default", string.Empty, string.Empty, false, false, true);
			FullWakeUp = new AnimationData("animation_wakeup", string.Empty, string.Empty, false, false, true);
			// These three private fields must be assigned for FullSleepingNakedIdle to return a
			// non-null value, since that property reads only them.
			FullSleepingNakedIdle1 = new AnimationData("animation_sleeping_naked_idle_1", string.Empty, string.Empty, false, false, true);
			FullSleepingNakedIdle2 = new AnimationData("animation_sleeping_naked_idle_2", string.Empty, string.Empty, false, false, true);
			FullSleepingNakedIdle3 = new AnimationData("animation_sleeping_naked_idle_3", string.Empty, string.Empty, false, false, true);
			FullGotoWarmNaked = new AnimationData("animation_gotowarm_naked", string.Empty, string.Empty, false, false, true);
			FullGotoWarmWool = new AnimationData("animation_gotowarm_wool", string.Empty, string.Empty, false, false, true);
			FullWarmNakedDefault = new AnimationData("animation_warm_naked_default", string.Empty, string.Empty, false, false, true);
			FullWarmWoolDefault = new AnimationData("animation_warm_wool_default", string.Empty, string.Empty, false, false, true);
			FullWarmStandUp = new AnimationData("animation_warm_standup", string.Empty, string.Empty, false, false, true);
			// The six warm idle fields assigned here are the pools for FullWarmNakedIdle and
			// FullWarmWoolIdle; each remains publicly readable on its own as well.
			FullWarmNakedIdleBlinking = new AnimationData("animation_warm_naked_idle_blinking", string.Empty, string.Empty, false, false, true);
			FullWarmNakedIdleSnout = new AnimationData("animation_warm_naked_idle_snout", string.Empty, string.Empty, false, false, true);
			FullWarmNakedIdleWatching = new AnimationData("animation_warm_naked_idle_watching", string.Empty, string.Empty, false, false, true);
			FullWarmWoolIdleBlinking = new AnimationData("animation_warm_wool_idle_blinking", string.Empty, string.Empty, false, false, true);
			FullWarmWoolIdleSnout = new AnimationData("animation_warm_wool_idle_snout", string.Empty, string.Empty, false, false, true);
			FullWarmWoolIdleWatching = new AnimationData("animation_warm_wool_idle_watching", string.Empty, string.Empty, false, false, true);
			// Female and male love entries are separate instances, matching the separate female
			// and male head fields assigned near the start of Init.
			FullLoveFemale = new AnimationData("animation_love_f", string.Empty, string.Empty, false, false, true);
			FullLoveMale = new AnimationData("animation_love_m", string.Empty, string.Empty, false, false, true);
			// Baby body entries set the first and second booleans together, the only calls that do
			// so.
			BabyBodyIdle = new AnimationData("babybody_idle_breath", string.Empty, string.Empty, true, true, true);
			BabyBodyWalk = new AnimationData("babybody_walk", string.Empty, string.Empty, true, true, true);
			BabyBodyCarry = new AnimationData("babybody_carry", string.Empty, string.Empty, true, true, true);
			// Baby head entries mirror the adult head layout: the default, blinking and bah ones
			// get normal, happy and angry name trios, the rest get one name and string.Empty
			// twice.
			BabyHeadDefault = new AnimationData("babyhead_normal_default", "babyhead_happy_default", "babyhead_angry_default", false, true, true);
			BabyHeadBlinking = new AnimationData("babyhead_normal_blinking", "babyhead_happy_blinking", "babyhead_angry_blinking", false, true, true);
			BabyHeadBahShort = new AnimationData("babyhead_normal_bah_short", "babyhead_happy_bah_short", "babyhead_angry_bah_short", false, true, true);
			BabyHeadBahLong = new AnimationData("babyhead_normal_bah_long", "babyhead_happy_bah_long", "babyhead_angry_bah_long", false, true, true);
			BabyHeadAngrySnort = new AnimationData("babyhead_angry_snort", string.Empty, string.Empty, false, true, true);
			BabyHeadCry = new AnimationData("babyhead_need_cry", string.Empty, string.Empty, false, true, true);
			BabyHeadPoisoned = new AnimationData("babyhead_poisened_default", string.Empty, string.Empty, false, true, true);
			BabyHeadPoisonedSniff = new AnimationData("babyhead_poisened_sniff", string.Empty, string.Empty, false, true, true);
			BabyHeadNeedDefault = new AnimationData("babyhead_need_default", string.Empty, string.Empty, false, true, true);
			BabyHeadNeedBlinking = new AnimationData("babyhead_need_blinking", string.Empty, string.Empty, false, true, true);
			BabyHeadHungryDefault = new AnimationData("babyhead_hungry_default", string.Empty, string.Empty, false, true, true);
			BabyHeadHungrySmack = new AnimationData("babyhead_hungry_smack", string.Empty, string.Empty, false, true, true);
			BabyHeadThirstyDefault = new AnimationData("babyhead_thirsty_default", string.Empty, string.Empty, false, true, true);
			BabyHeadTiredDefault = new AnimationData("babyhead_tired_default", string.Empty, string.Empty, false, true, true);
			BabyHeadTiredYawn = new AnimationData("babyhead_tired_yawn", string.Empty, string.Empty, false, true, true);
			// The happy and angry baby bah names carry a _1 that the normal name lacks; each
			// string is passed as written and not derived from the others.
			BabyFullBahShort = new AnimationData("babyanimation_bah_normal_short", "babyanimation_bah_happy_1_short", "babyanimation_bah_angry_1_short", false, true, true);
			BabyFullBahLong = new AnimationData("babyanimation_bah_normal_long", "babyanimation_bah_happy_1_long", "babyanimation_bah_angry_1_long", false, true, true);
			// Baby blend entries use the nine-argument form with the baby flag in the second
			// boolean; BabyFullSeesawJump, right after, uses the plain six-argument form and has
			// no blend name.
			BabyFullTrampoline = new AnimationData("babyanimation_trampolin_1b", null, null, "babyblend_trampolin", null, null, false, true, true);
			BabyFullSwing = new AnimationData("babyanimation_swing_back", null, null, "babyblend_swing", null, null, false, true, true);
			BabyFullSeesaw = new AnimationData("babyanimation_seesaw_down", null, null, "babyblend_seesaw", null, null, false, true, true);
			BabyFullSeesawJump = new AnimationData("babyanimation_seesaw_jump", string.Empty, string.Empty, false, true, true);
			BabyFullDrink = new AnimationData("babyanimation_drinking_normal", string.Empty, string.Empty, false, true, true);
			BabyFullEat = new AnimationData("babyanimation_eating_normal", "babyanimation_eating_happy", "babyanimation_eating_angry", false, true, true);
			BabyFullEatHeadUp = new AnimationData("babyanimation_eating_2_normal", "babyanimation_eating_2_happy", "babyanimation_eating_2_angry", false, true, true);
			BabyFullCry = new AnimationData("babyanimation_cry", string.Empty, string.Empty, false, true, true);
			BabyFullFalling = new AnimationData("babyanimation_falling", string.Empty, string.Empty, false, true, true);
			BabyFullLanding = new AnimationData("babyanimation_landing", string.Empty, string.Empty, false, true, true);
			BabyFullHit = new AnimationData("babyanimation_hit", string.Empty, string.Empty, false, true, true);
			BabyFullHappyGain = new AnimationData("babyanimation_happygain", string.Empty, string.Empty, false, true, true);
			BabyFullGotoSleep = new AnimationData("babyanimation_gotosleep", string.Empty, string.Empty, false, true, true);
			BabyFullSniff = new AnimationData("babyanimation_sniff", string.Empty, string.Empty, false, true, true);
			BabyFullTiredYawn = new AnimationData("babyanimation_yawn", string.Empty, string.Empty, false, true, true);
			BabyFullSelectedTouch = new AnimationData("babyanimation_selected_touch", string.Empty, string.Empty, false, true, true);
			BabyFullSelectedIdle = new AnimationData("babyanimation_selected_idle_default", string.Empty, string.Empty, false, true, true);
			BabyFullSelectedBlinking = new AnimationData("babyanimation_selected_idle_blinking", string.Empty, string.Empty, false, true, true);
			BabyFullTurn01 = new AnimationData("babyanimation_turn_01", string.Empty, string.Empty, false, true, true);
			BabyFullTurn02 = new AnimationData("babyanimation_turn_02", string.Empty, string.Empty, false, true, true);
			BabyFullAngrySnort = new AnimationData("babyanimation_angry_snort", string.Empty, string.Empty, false, true, true);
			BabyFullPoisonedDefault = new AnimationData("babyanimation_poisened_default", string.Empty, string.Empty, false, true, true);
			BabyFullPoisonedHiccup = new AnimationData("babyanimation_poisened_hickup", string.Empty, string.Empty, false, true, true);
			BabyFullGrowUp = new AnimationData("babyanimation_growup", string.Empty, string.Empty, false, true, true);
			BabyFullDodgeLightning = new AnimationData("babyanimation_lightning", string.Empty, string.Empty, false, true, true);
			// BabyFullTrampoline_01 shares babyanimation_trampolin_1b with BabyFullTrampoline
			// above but is its own instance without a blend name; there is no third baby
			// trampoline entry to match FullTrampoline_03.
			BabyFullTrampoline_01 = new AnimationData("babyanimation_trampolin_1b", string.Empty, string.Empty, false, true, true);
			BabyFullTrampoline_02 = new AnimationData("babyanimation_trampolin_2b", string.Empty, string.Empty, false, true, true);
			BabyFullColorize = new AnimationData("babyanimation_colorize", string.Empty, string.Empty, false, true, true);
			BabyFullSleepingDefault = new AnimationData("babyanimation_sleeping", string.Empty, string.Empty, false, true, true);
			BabyFullWakeUp = new AnimationData("babyanimation_wakeup", string.Empty, string.Empty, false, true, true);
			// The two private baby sleeping idles that BabyFullSleepingIdle picks between; until
			// this point that property returns null.
			BabyFullSleepingIdle1 = new AnimationData("babyanimation_sleeping_idle_sniff", string.Empty, string.Empty, false, true, true);
			BabyFullSleepingIdle2 = new AnimationData("babyanimation_sleeping_idle_ear", string.Empty, string.Empty, false, true, true);
			// The baby warm set has a single idle entry, BabyFullWarmIdleBlinking, rather than a
			// pool of variants like the adult warm idles.
			BabyFullGotoWarm = new AnimationData("babyanimation_gotowarm", string.Empty, string.Empty, false, true, true);
			BabyFullWarm = new AnimationData("babyanimation_warm", string.Empty, string.Empty, false, true, true);
			BabyFullWarmStandUp = new AnimationData("babyanimation_warm_standup", string.Empty, string.Empty, false, true, true);
			BabyFullWarmIdleBlinking = new AnimationData("babyanimation_warm_idle_blinking", string.Empty, string.Empty, false, true, true);
			BabyFullRollCharge = new AnimationData("babyanimation_charge", string.Empty, string.Empty, false, true, true);
			BabyFullRollChargeIdle = new AnimationData("babyanimation_charge_idle", string.Empty, string.Empty, false, true, true);
			BabyFullRollChargeIdleBlinking = new AnimationData("babyanimation_charge_idle_blinking", string.Empty, string.Empty, false, true, true);
			BabyFullInjectionSmile = new AnimationData("babyanimation_injection_smile", string.Empty, string.Empty, false, true, true);
			BabyFullInjectionAngry = new AnimationData("babyanimation_injection_angry", string.Empty, string.Empty, false, true, true);
			BabyFullWaterbucket = new AnimationData("babyanimation_waterbucket", string.Empty, string.Empty, false, true, true);
			BabyFullMilkbottle = new AnimationData("babyanimation_milkbottle", string.Empty, string.Empty, false, true, true);
			BabyFullWaterbottle = new AnimationData("babyanimation_waterbottle", string.Empty, string.Empty, false, true, true);
			// Set only after every assignment above has finished, so isInitialized returning true
			// means every field holds an instance.
			_isInitialized = true;
		}
	}
}
