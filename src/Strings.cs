/// <summary>
/// Declares 718 public string constants whose values are spelled exactly like their own
/// identifiers, each beginning T_ and grouped by the word after it, such as ACHIEVEMENT, CHALLENGE,
/// ITEM, NAME or TUTORIAL. The class has no fields, methods or state. C# const members are
/// implicitly static, so callers read them as Strings.X and never need an instance. Entries are
/// ordered by the character codes of their names, so related groups sit together and suffix
/// families line up. As compile-time constants, they can serve as switch case labels, attribute
/// arguments and default parameter values, which runtime strings cannot.
/// </summary>
public class Strings {
	/// <summary>
	/// The twenty-two NAME entries here and the twenty-two TEXT entries after them use the same
	/// suffixes in the same order. Replacing NAME with TEXT in any value here gives the value of
	/// its partner, for example ART_COLLECTOR to ART_COLLECTOR. A new achievement needs one entry
	/// in each block with an identical suffix, or that swap yields a string declared nowhere in
	/// this class.
	/// </summary>
	public const string T_ACHIEVEMENT_NAME_ART_COLLECTOR = "T_ACHIEVEMENT_NAME_ART_COLLECTOR";
	public const string T_ACHIEVEMENT_NAME_BAAD_HATTER = "T_ACHIEVEMENT_NAME_BAAD_HATTER";
	public const string T_ACHIEVEMENT_NAME_BILLY_THE_SHEEP = "T_ACHIEVEMENT_NAME_BILLY_THE_SHEEP";
	/// <summary>
	/// Ordering is by character code, not by word: CAPTAIN_BLACKBAA sorts before CLOUD_BURST
	/// because A (0x41) is less than L (0x4C) in the second letter. Any new entry must be placed by
	/// the same rule to keep both achievement blocks parallel.
	/// </summary>
	public const string T_ACHIEVEMENT_NAME_CAPTAIN_BLACKBAA = "T_ACHIEVEMENT_NAME_CAPTAIN_BLACKBAA";
	public const string T_ACHIEVEMENT_NAME_CLOUD_BURST = "T_ACHIEVEMENT_NAME_CLOUD_BURST";
	public const string T_ACHIEVEMENT_NAME_GOD_OF_THUNDER = "T_ACHIEVEMENT_NAME_GOD_OF_THUNDER";
	public const string T_ACHIEVEMENT_NAME_I_DONT_GIVE_A_LAMB = "T_ACHIEVEMENT_NAME_I_DONT_GIVE_A_LAMB";
	public const string T_ACHIEVEMENT_NAME_I_LOVE_EWE = "T_ACHIEVEMENT_NAME_I_LOVE_EWE";
	public const string T_ACHIEVEMENT_NAME_LAWN_MOWER = "T_ACHIEVEMENT_NAME_LAWN_MOWER";
	public const string T_ACHIEVEMENT_NAME_NOT_A_MOMENT_TO_SOON = "T_ACHIEVEMENT_NAME_NOT_A_MOMENT_TO_SOON";
	public const string T_ACHIEVEMENT_NAME_PAINTING_BY_NUMBERS = "T_ACHIEVEMENT_NAME_PAINTING_BY_NUMBERS";
	public const string T_ACHIEVEMENT_NAME_RAIN_MAKER = "T_ACHIEVEMENT_NAME_RAIN_MAKER";
	public const string T_ACHIEVEMENT_NAME_SHEAR_LEADER = "T_ACHIEVEMENT_NAME_SHEAR_LEADER";
	/// <summary>
	/// Five suffixes here share the SHEEP_ start, so their order depends on the characters that
	/// follow it. HAPPENS sorts before HIT_THE_FAN because A comes before I, and IMPACT comes after
	/// both.
	/// </summary>
	public const string T_ACHIEVEMENT_NAME_SHEEP_COUNTER = "T_ACHIEVEMENT_NAME_SHEEP_COUNTER";
	public const string T_ACHIEVEMENT_NAME_SHEEP_HAPPENS = "T_ACHIEVEMENT_NAME_SHEEP_HAPPENS";
	public const string T_ACHIEVEMENT_NAME_SHEEP_HIT_THE_FAN = "T_ACHIEVEMENT_NAME_SHEEP_HIT_THE_FAN";
	public const string T_ACHIEVEMENT_NAME_SHEEP_IMPACT = "T_ACHIEVEMENT_NAME_SHEEP_IMPACT";
	public const string T_ACHIEVEMENT_NAME_SHEEP_WEEK = "T_ACHIEVEMENT_NAME_SHEEP_WEEK";
	public const string T_ACHIEVEMENT_NAME_SKY_SCRAPER = "T_ACHIEVEMENT_NAME_SKY_SCRAPER";
	public const string T_ACHIEVEMENT_NAME_THE_GOOD_SHEPHERD = "T_ACHIEVEMENT_NAME_THE_GOOD_SHEPHERD";
	public const string T_ACHIEVEMENT_NAME_WOOLY_JUMPER = "T_ACHIEVEMENT_NAME_WOOLY_JUMPER";
	public const string T_ACHIEVEMENT_NAME_WOOLY_LOOPING = "T_ACHIEVEMENT_NAME_WOOLY_LOOPING";
	/// <summary>
	/// This block mirrors the NAME block entry for entry. Because every value equals its identifier
	/// and C# rejects two members with the same name, no TEXT value can collide with a NAME value
	/// or with another TEXT value while that convention holds.
	/// </summary>
	public const string T_ACHIEVEMENT_TEXT_ART_COLLECTOR = "T_ACHIEVEMENT_TEXT_ART_COLLECTOR";
	public const string T_ACHIEVEMENT_TEXT_BAAD_HATTER = "T_ACHIEVEMENT_TEXT_BAAD_HATTER";
	public const string T_ACHIEVEMENT_TEXT_BILLY_THE_SHEEP = "T_ACHIEVEMENT_TEXT_BILLY_THE_SHEEP";
	public const string T_ACHIEVEMENT_TEXT_CAPTAIN_BLACKBAA = "T_ACHIEVEMENT_TEXT_CAPTAIN_BLACKBAA";
	public const string T_ACHIEVEMENT_TEXT_CLOUD_BURST = "T_ACHIEVEMENT_TEXT_CLOUD_BURST";
	public const string T_ACHIEVEMENT_TEXT_GOD_OF_THUNDER = "T_ACHIEVEMENT_TEXT_GOD_OF_THUNDER";
	public const string T_ACHIEVEMENT_TEXT_I_DONT_GIVE_A_LAMB = "T_ACHIEVEMENT_TEXT_I_DONT_GIVE_A_LAMB";
	public const string T_ACHIEVEMENT_TEXT_I_LOVE_EWE = "T_ACHIEVEMENT_TEXT_I_LOVE_EWE";
	public const string T_ACHIEVEMENT_TEXT_LAWN_MOWER = "T_ACHIEVEMENT_TEXT_LAWN_MOWER";
	public const string T_ACHIEVEMENT_TEXT_NOT_A_MOMENT_TO_SOON = "T_ACHIEVEMENT_TEXT_NOT_A_MOMENT_TO_SOON";
	public const string T_ACHIEVEMENT_TEXT_PAINTING_BY_NUMBERS = "T_ACHIEVEMENT_TEXT_PAINTING_BY_NUMBERS";
	public const string T_ACHIEVEMENT_TEXT_RAIN_MAKER = "T_ACHIEVEMENT_TEXT_RAIN_MAKER";
	public const string T_ACHIEVEMENT_TEXT_SHEAR_LEADER = "T_ACHIEVEMENT_TEXT_SHEAR_LEADER";
	public const string T_ACHIEVEMENT_TEXT_SHEEP_COUNTER = "T_ACHIEVEMENT_TEXT_SHEEP_COUNTER";
	public const string T_ACHIEVEMENT_TEXT_SHEEP_HAPPENS = "T_ACHIEVEMENT_TEXT_SHEEP_HAPPENS";
	public const string T_ACHIEVEMENT_TEXT_SHEEP_HIT_THE_FAN = "T_ACHIEVEMENT_TEXT_SHEEP_HIT_THE_FAN";
	/// <summary>
	/// The suffix SHEEP_IMPACT also appears in the challenge description block further down. The
	/// values still differ because the full prefix is part of each string, so sharing a suffix
	/// across families never makes two constants equal.
	/// </summary>
	public const string T_ACHIEVEMENT_TEXT_SHEEP_IMPACT = "T_ACHIEVEMENT_TEXT_SHEEP_IMPACT";
	public const string T_ACHIEVEMENT_TEXT_SHEEP_WEEK = "T_ACHIEVEMENT_TEXT_SHEEP_WEEK";
	public const string T_ACHIEVEMENT_TEXT_SKY_SCRAPER = "T_ACHIEVEMENT_TEXT_SKY_SCRAPER";
	public const string T_ACHIEVEMENT_TEXT_THE_GOOD_SHEPHERD = "T_ACHIEVEMENT_TEXT_THE_GOOD_SHEPHERD";
	public const string T_ACHIEVEMENT_TEXT_WOOLY_JUMPER = "T_ACHIEVEMENT_TEXT_WOOLY_JUMPER";
	public const string T_ACHIEVEMENT_TEXT_WOOLY_LOOPING = "T_ACHIEVEMENT_TEXT_WOOLY_LOOPING";
	/// <summary>
	/// This entry and the CONTINUE entry in the forced-ads group are separate strings. Anything
	/// that compares against one will not match the other, even though both end in CONTINUE.
	/// </summary>
	public const string T_ADS_CONTINUE = "T_ADS_CONTINUE";
	/// <summary>
	/// Eight entries share this prefix. BUTTON_SURE and SURE are two different strings, as are
	/// OBB_READ and READ, so code that matches one form never sees the other. Because ordering is
	/// by character code, the BUTTON_ entries come first and SURE comes last.
	/// </summary>
	public const string T_ANDROIDM_PERMISSION_BUTTON_RETRY = "T_ANDROIDM_PERMISSION_BUTTON_RETRY";
	public const string T_ANDROIDM_PERMISSION_BUTTON_SURE = "T_ANDROIDM_PERMISSION_BUTTON_SURE";
	public const string T_ANDROIDM_PERMISSION_DOWNLOAD_FAILED = "T_ANDROIDM_PERMISSION_DOWNLOAD_FAILED";
	public const string T_ANDROIDM_PERMISSION_OBB_READ = "T_ANDROIDM_PERMISSION_OBB_READ";
	public const string T_ANDROIDM_PERMISSION_OBB_TEXT = "T_ANDROIDM_PERMISSION_OBB_TEXT";
	public const string T_ANDROIDM_PERMISSION_READ = "T_ANDROIDM_PERMISSION_READ";
	public const string T_ANDROIDM_PERMISSION_STORAGE_TEXT = "T_ANDROIDM_PERMISSION_STORAGE_TEXT";
	public const string T_ANDROIDM_PERMISSION_SURE = "T_ANDROIDM_PERMISSION_SURE";
	/// <summary>
	/// This is a single entry with no group partner. Its value, like every other, is the identifier
	/// text itself, so renaming the identifier with a refactoring tool leaves the old spelling in
	/// the literal unless both are edited.
	/// </summary>
	public const string T_APPNAME = "T_APPNAME";
	/// <summary>
	/// This is one of two FRIEND entries. Its counterpart, GIVE_FRIEND, sits much further down
	/// because ordering follows the second word of the name (ASK against GIVE), not a shared
	/// ending.
	/// </summary>
	public const string T_ASK_FRIEND = "T_ASK_FRIEND";
	public const string T_BONUS_QUEST = "T_BONUS_QUEST";
	public const string T_BUTTON_CONTINUE = "T_BUTTON_CONTINUE";
	public const string T_BUY_ITEM_MESSAGE = "T_BUY_ITEM_MESSAGE";
	/// <summary>
	/// There are four DESC entries but six NAME entries. DECO and HATS have a NAME form with no
	/// DESC partner, so replacing NAME with DESC for those two suffixes gives a string that is not
	/// declared here.
	/// </summary>
	public const string T_CATEGORY_DESC_BUILDINGS = "T_CATEGORY_DESC_BUILDINGS";
	public const string T_CATEGORY_DESC_ENVIRONMENT = "T_CATEGORY_DESC_ENVIRONMENT";
	public const string T_CATEGORY_DESC_PLANT = "T_CATEGORY_DESC_PLANT";
	public const string T_CATEGORY_DESC_SHEEP = "T_CATEGORY_DESC_SHEEP";
	public const string T_CATEGORY_NAME_BUILDINGS = "T_CATEGORY_NAME_BUILDINGS";
	public const string T_CATEGORY_NAME_DECO = "T_CATEGORY_NAME_DECO";
	public const string T_CATEGORY_NAME_ENVIRONMENT = "T_CATEGORY_NAME_ENVIRONMENT";
	public const string T_CATEGORY_NAME_HATS = "T_CATEGORY_NAME_HATS";
	public const string T_CATEGORY_NAME_PLANT = "T_CATEGORY_NAME_PLANT";
	public const string T_CATEGORY_NAME_SHEEP = "T_CATEGORY_NAME_SHEEP";
	/// <summary>
	/// Seventy-three challenge descriptions begin here. Several suffixes reuse words from the item
	/// groups, such as INJECTION, NEW_SHEEP, SEESAW, SWING and TRAMPOLINE, but each value includes
	/// its full prefix, so none of them equals an item entry.
	/// </summary>
	public const string T_CHALLENGE_DESC_BABY_MILK = "T_CHALLENGE_DESC_BABY_MILK";
	public const string T_CHALLENGE_DESC_BABY_TRAMPOLINE = "T_CHALLENGE_DESC_BABY_TRAMPOLINE";
	public const string T_CHALLENGE_DESC_BIRD = "T_CHALLENGE_DESC_BIRD";
	public const string T_CHALLENGE_DESC_BLACK_SHEEP = "T_CHALLENGE_DESC_BLACK_SHEEP";
	public const string T_CHALLENGE_DESC_CHAIN_LIGHTNING = "T_CHALLENGE_DESC_CHAIN_LIGHTNING";
	public const string T_CHALLENGE_DESC_COLLECT_HAPPYSTARS = "T_CHALLENGE_DESC_COLLECT_HAPPYSTARS";
	public const string T_CHALLENGE_DESC_COLLECT_PETALS = "T_CHALLENGE_DESC_COLLECT_PETALS";
	public const string T_CHALLENGE_DESC_COLLECT_WOOD = "T_CHALLENGE_DESC_COLLECT_WOOD";
	public const string T_CHALLENGE_DESC_COLLECT_WOOL = "T_CHALLENGE_DESC_COLLECT_WOOL";
	/// <summary>
	/// COLOR and HAT each come in a RANDOM and a SPECIFIC form, and RANDOM sorts first because R is
	/// less than S. PLANT_RANDOM, further down, has no SPECIFIC partner.
	/// </summary>
	public const string T_CHALLENGE_DESC_COLOR_RANDOM = "T_CHALLENGE_DESC_COLOR_RANDOM";
	public const string T_CHALLENGE_DESC_COLOR_SPECIFIC = "T_CHALLENGE_DESC_COLOR_SPECIFIC";
	public const string T_CHALLENGE_DESC_DECO_CATEGORY = "T_CHALLENGE_DESC_DECO_CATEGORY";
	public const string T_CHALLENGE_DESC_DECO_ITEMS = "T_CHALLENGE_DESC_DECO_ITEMS";
	public const string T_CHALLENGE_DESC_DESTROY_FLOWERS = "T_CHALLENGE_DESC_DESTROY_FLOWERS";
	public const string T_CHALLENGE_DESC_DESTROY_MUSHROOMS = "T_CHALLENGE_DESC_DESTROY_MUSHROOMS";
	public const string T_CHALLENGE_DESC_DESTROY_TREE = "T_CHALLENGE_DESC_DESTROY_TREE";
	public const string T_CHALLENGE_DESC_DRENCH_SHEEP = "T_CHALLENGE_DESC_DRENCH_SHEEP";
	public const string T_CHALLENGE_DESC_ENVIRONMENT = "T_CHALLENGE_DESC_ENVIRONMENT";
	public const string T_CHALLENGE_DESC_EXTINGUISH_CAMPFIRE = "T_CHALLENGE_DESC_EXTINGUISH_CAMPFIRE";
	/// <summary>
	/// FAR_ROLL is one of five ROLL suffixes in this block. The others are PARROT_ROLL, PHOTO_ROLL
	/// and SHEEP_ROLL, plus ROLL entries under the hint and tutorial groups. Each is spelled in
	/// full, so they never share a value.
	/// </summary>
	public const string T_CHALLENGE_DESC_FAR_ROLL = "T_CHALLENGE_DESC_FAR_ROLL";
	public const string T_CHALLENGE_DESC_FEED_APPLES = "T_CHALLENGE_DESC_FEED_APPLES";
	public const string T_CHALLENGE_DESC_FETCH_WATER = "T_CHALLENGE_DESC_FETCH_WATER";
	public const string T_CHALLENGE_DESC_FLOCK_LIMIT = "T_CHALLENGE_DESC_FLOCK_LIMIT";
	public const string T_CHALLENGE_DESC_FREEZING_LIGHTNING = "T_CHALLENGE_DESC_FREEZING_LIGHTNING";
	public const string T_CHALLENGE_DESC_GROW_FLOWERS = "T_CHALLENGE_DESC_GROW_FLOWERS";
	public const string T_CHALLENGE_DESC_GROW_GRASS = "T_CHALLENGE_DESC_GROW_GRASS";
	/// <summary>
	/// HAPPY_STARS, with an underscore, and COLLECT_HAPPYSTARS above, without one, are both
	/// declared in this block. They are two different strings, and a suffix copied from one will
	/// not match the other.
	/// </summary>
	public const string T_CHALLENGE_DESC_HAPPY_STARS = "T_CHALLENGE_DESC_HAPPY_STARS";
	public const string T_CHALLENGE_DESC_HAT_RANDOM = "T_CHALLENGE_DESC_HAT_RANDOM";
	public const string T_CHALLENGE_DESC_HAT_SPECIFIC = "T_CHALLENGE_DESC_HAT_SPECIFIC";
	public const string T_CHALLENGE_DESC_HIT_BABY_SHEEP = "T_CHALLENGE_DESC_HIT_BABY_SHEEP";
	public const string T_CHALLENGE_DESC_HIT_SHEEP = "T_CHALLENGE_DESC_HIT_SHEEP";
	public const string T_CHALLENGE_DESC_INCREASE_PASTURE = "T_CHALLENGE_DESC_INCREASE_PASTURE";
	public const string T_CHALLENGE_DESC_INJECTION = "T_CHALLENGE_DESC_INJECTION";
	public const string T_CHALLENGE_DESC_INTERRUPT_TALK = "T_CHALLENGE_DESC_INTERRUPT_TALK";
	public const string T_CHALLENGE_DESC_MERGE_CLOUDS = "T_CHALLENGE_DESC_MERGE_CLOUDS";
	public const string T_CHALLENGE_DESC_MORNING_COFFEE = "T_CHALLENGE_DESC_MORNING_COFFEE";
	public const string T_CHALLENGE_DESC_MULTI_COLOR = "T_CHALLENGE_DESC_MULTI_COLOR";
	public const string T_CHALLENGE_DESC_NEW_SHEEP = "T_CHALLENGE_DESC_NEW_SHEEP";
	public const string T_CHALLENGE_DESC_PARROT_ROLL = "T_CHALLENGE_DESC_PARROT_ROLL";
	public const string T_CHALLENGE_DESC_PERFUME_SHEEP = "T_CHALLENGE_DESC_PERFUME_SHEEP";
	/// <summary>
	/// Ten PHOTO_ entries run from CAMERA_LOOK to SILENCE. CONVERSATION sorts before COUNT_SHEEP
	/// because N (0x4E) is less than U (0x55) at the fourth letter.
	/// </summary>
	public const string T_CHALLENGE_DESC_PHOTO_CAMERA_LOOK = "T_CHALLENGE_DESC_PHOTO_CAMERA_LOOK";
	public const string T_CHALLENGE_DESC_PHOTO_CONVERSATION = "T_CHALLENGE_DESC_PHOTO_CONVERSATION";
	public const string T_CHALLENGE_DESC_PHOTO_COUNT_SHEEP = "T_CHALLENGE_DESC_PHOTO_COUNT_SHEEP";
	public const string T_CHALLENGE_DESC_PHOTO_DECO_OBJECTS = "T_CHALLENGE_DESC_PHOTO_DECO_OBJECTS";
	public const string T_CHALLENGE_DESC_PHOTO_FLY = "T_CHALLENGE_DESC_PHOTO_FLY";
	public const string T_CHALLENGE_DESC_PHOTO_LIGHTNING_SHEEP = "T_CHALLENGE_DESC_PHOTO_LIGHTNING_SHEEP";
	public const string T_CHALLENGE_DESC_PHOTO_NAKED = "T_CHALLENGE_DESC_PHOTO_NAKED";
	public const string T_CHALLENGE_DESC_PHOTO_ROLL = "T_CHALLENGE_DESC_PHOTO_ROLL";
	public const string T_CHALLENGE_DESC_PHOTO_SHARE = "T_CHALLENGE_DESC_PHOTO_SHARE";
	public const string T_CHALLENGE_DESC_PHOTO_SILENCE = "T_CHALLENGE_DESC_PHOTO_SILENCE";
	public const string T_CHALLENGE_DESC_PICK_APPLES = "T_CHALLENGE_DESC_PICK_APPLES";
	public const string T_CHALLENGE_DESC_PLANT_RANDOM = "T_CHALLENGE_DESC_PLANT_RANDOM";
	public const string T_CHALLENGE_DESC_PUDDLES = "T_CHALLENGE_DESC_PUDDLES";
	public const string T_CHALLENGE_DESC_REIGNITE_CAMPFIRE = "T_CHALLENGE_DESC_REIGNITE_CAMPFIRE";
	public const string T_CHALLENGE_DESC_REMOVE_DECO_OBJECT = "T_CHALLENGE_DESC_REMOVE_DECO_OBJECT";
	public const string T_CHALLENGE_DESC_REVIVE_SHEEP = "T_CHALLENGE_DESC_REVIVE_SHEEP";
	public const string T_CHALLENGE_DESC_SEESAW = "T_CHALLENGE_DESC_SEESAW";
	/// <summary>
	/// SHEAR_ALL_SHEEP sorts ahead of the SHEEP_ entries because A is less than E at the fourth
	/// letter. The five SHEEP_ entries that follow are then ordered by the word after SHEEP_.
	/// </summary>
	public const string T_CHALLENGE_DESC_SHEAR_ALL_SHEEP = "T_CHALLENGE_DESC_SHEAR_ALL_SHEEP";
	public const string T_CHALLENGE_DESC_SHEEP_DRINK = "T_CHALLENGE_DESC_SHEEP_DRINK";
	public const string T_CHALLENGE_DESC_SHEEP_EAT = "T_CHALLENGE_DESC_SHEEP_EAT";
	public const string T_CHALLENGE_DESC_SHEEP_IMPACT = "T_CHALLENGE_DESC_SHEEP_IMPACT";
	public const string T_CHALLENGE_DESC_SHEEP_ROLL = "T_CHALLENGE_DESC_SHEEP_ROLL";
	public const string T_CHALLENGE_DESC_SHEEP_WISH = "T_CHALLENGE_DESC_SHEEP_WISH";
	public const string T_CHALLENGE_DESC_SLEEP_LIGHTNING = "T_CHALLENGE_DESC_SLEEP_LIGHTNING";
	public const string T_CHALLENGE_DESC_SOMERSAULT = "T_CHALLENGE_DESC_SOMERSAULT";
	public const string T_CHALLENGE_DESC_SPLIT_CLOUDS = "T_CHALLENGE_DESC_SPLIT_CLOUDS";
	public const string T_CHALLENGE_DESC_SWING = "T_CHALLENGE_DESC_SWING";
	/// <summary>
	/// A name that is a prefix of another sorts first, so SWING comes before SWING_FULL_LOOP, and
	/// TURN_SHEEP comes before TURN_SHEEP_SINGLE. New variants should be added after their base
	/// entry.
	/// </summary>
	public const string T_CHALLENGE_DESC_SWING_FULL_LOOP = "T_CHALLENGE_DESC_SWING_FULL_LOOP";
	public const string T_CHALLENGE_DESC_THROW_SHEEP = "T_CHALLENGE_DESC_THROW_SHEEP";
	public const string T_CHALLENGE_DESC_TRAMPOLINE = "T_CHALLENGE_DESC_TRAMPOLINE";
	public const string T_CHALLENGE_DESC_TURN_SHEEP = "T_CHALLENGE_DESC_TURN_SHEEP";
	public const string T_CHALLENGE_DESC_TURN_SHEEP_SINGLE = "T_CHALLENGE_DESC_TURN_SHEEP_SINGLE";
	public const string T_CHALLENGE_DESC_WATER_FLOWERS = "T_CHALLENGE_DESC_WATER_FLOWERS";
	/// <summary>
	/// These four GEM_DESC entries repeat the four COLLECT_ suffixes from the DESC block
	/// (HAPPYSTARS, PETALS, WOOD, WOOL), so each has a plain and a GEM form. GEM_DESC sorts between
	/// DESC and HEADLINE because G falls between D and H.
	/// </summary>
	public const string T_CHALLENGE_GEM_DESC_COLLECT_HAPPYSTARS = "T_CHALLENGE_GEM_DESC_COLLECT_HAPPYSTARS";
	public const string T_CHALLENGE_GEM_DESC_COLLECT_PETALS = "T_CHALLENGE_GEM_DESC_COLLECT_PETALS";
	public const string T_CHALLENGE_GEM_DESC_COLLECT_WOOD = "T_CHALLENGE_GEM_DESC_COLLECT_WOOD";
	public const string T_CHALLENGE_GEM_DESC_COLLECT_WOOL = "T_CHALLENGE_GEM_DESC_COLLECT_WOOL";
	/// <summary>
	/// HEADLINE and HEADLINE_NEW follow the base-then-suffix ordering. SOLVED sorts after both.
	/// </summary>
	public const string T_CHALLENGE_HEADLINE = "T_CHALLENGE_HEADLINE";
	public const string T_CHALLENGE_HEADLINE_NEW = "T_CHALLENGE_HEADLINE_NEW";
	public const string T_CHALLENGE_SOLVED = "T_CHALLENGE_SOLVED";
	/// <summary>
	/// Eleven CONTROLS entries follow, all single words ordered alphabetically. They stand apart
	/// from the two GAMEPAD groups, so a gamepad cancel entry and CONTROLS_CANCEL are different
	/// strings.
	/// </summary>
	public const string T_CONTROLS_BACK = "T_CONTROLS_BACK";
	public const string T_CONTROLS_CANCEL = "T_CONTROLS_CANCEL";
	public const string T_CONTROLS_CONFIRM = "T_CONTROLS_CONFIRM";
	public const string T_CONTROLS_CONTINUE = "T_CONTROLS_CONTINUE";
	public const string T_CONTROLS_MENU = "T_CONTROLS_MENU";
	public const string T_CONTROLS_MOVE = "T_CONTROLS_MOVE";
	public const string T_CONTROLS_PAUSE = "T_CONTROLS_PAUSE";
	public const string T_CONTROLS_QUIT = "T_CONTROLS_QUIT";
	public const string T_CONTROLS_SELECT = "T_CONTROLS_SELECT";
	public const string T_CONTROLS_START = "T_CONTROLS_START";
	public const string T_CONTROLS_ZOOM = "T_CONTROLS_ZOOM";
	/// <summary>
	/// The four CROSS_PROMO entries use the HEADER, LATER, TEXT and YES set that recurs in the
	/// rating group further down. The shared shape does not make their values interchangeable.
	/// </summary>
	public const string T_CROSS_PROMO_HEADER = "T_CROSS_PROMO_HEADER";
	public const string T_CROSS_PROMO_LATER = "T_CROSS_PROMO_LATER";
	public const string T_CROSS_PROMO_TEXT = "T_CROSS_PROMO_TEXT";
	public const string T_CROSS_PROMO_YES = "T_CROSS_PROMO_YES";
	public const string T_DAILY_REWARD = "T_DAILY_REWARD";
	/// <summary>
	/// DAY and DAYS differ only by a trailing S. Nothing in this class chooses between them by
	/// count, so whatever shows a number of days has to pick one itself. The same singular and
	/// plural split appears for GEM and GEMS elsewhere.
	/// </summary>
	public const string T_DAY = "T_DAY";
	public const string T_DAYS = "T_DAYS";
	public const string T_DOUBLE_REWARD = "T_DOUBLE_REWARD";
	public const string T_ENVIRONMENT_CHANGED_TEXT = "T_ENVIRONMENT_CHANGED_TEXT";
	public const string T_ENVIRONMENT_CHANGED_TITLE = "T_ENVIRONMENT_CHANGED_TITLE";
	/// <summary>
	/// The base LIKE entry sorts before its HEADER, LATER, SHORT, TEXT and YES variants because it
	/// is a prefix of all of them. The SHORT variant is a separate string, not derived from the
	/// base.
	/// </summary>
	public const string T_FACEBOOK_LIKE = "T_FACEBOOK_LIKE";
	public const string T_FACEBOOK_LIKE_HEADER = "T_FACEBOOK_LIKE_HEADER";
	public const string T_FACEBOOK_LIKE_LATER = "T_FACEBOOK_LIKE_LATER";
	public const string T_FACEBOOK_LIKE_SHORT = "T_FACEBOOK_LIKE_SHORT";
	public const string T_FACEBOOK_LIKE_TEXT = "T_FACEBOOK_LIKE_TEXT";
	public const string T_FACEBOOK_LIKE_YES = "T_FACEBOOK_LIKE_YES";
	/// <summary>
	/// The two REWARD entries sort after every LIKE entry because L is less than R. They stay
	/// inside this prefix group rather than joining the DAILY or DOUBLE reward entries above.
	/// </summary>
	public const string T_FACEBOOK_REWARD_QUESTION = "T_FACEBOOK_REWARD_QUESTION";
	public const string T_FACEBOOK_REWARD_TEXT = "T_FACEBOOK_REWARD_TEXT";
	/// <summary>
	/// The five FORCED_ADS entries and the REMOVE_ADS group further down share the FREE, HEADER,
	/// PAY and TEXT suffixes. The full prefixes keep their values distinct, and only this group has
	/// CONTINUE.
	/// </summary>
	public const string T_FORCED_ADS_CONTINUE = "T_FORCED_ADS_CONTINUE";
	public const string T_FORCED_ADS_FREE = "T_FORCED_ADS_FREE";
	public const string T_FORCED_ADS_HEADER = "T_FORCED_ADS_HEADER";
	public const string T_FORCED_ADS_PAY = "T_FORCED_ADS_PAY";
	public const string T_FORCED_ADS_TEXT = "T_FORCED_ADS_TEXT";
	/// <summary>
	/// At least four constants end in FREE: this one, FORCED_ADS_FREE, PRICE_FREE and
	/// REMOVE_ADS_FREE. Each is its own string, so matching on one never catches the others.
	/// </summary>
	public const string T_FREE = "T_FREE";
	/// <summary>
	/// Six ERROR_ entries come first here, followed by OK and TITLE. GAMECENTER sorts before
	/// GAMEPAD because C (0x43) is less than P (0x50).
	/// </summary>
	public const string T_GAMECENTER_ERROR_AUTHENTICATING = "T_GAMECENTER_ERROR_AUTHENTICATING";
	public const string T_GAMECENTER_ERROR_CANCELLED = "T_GAMECENTER_ERROR_CANCELLED";
	public const string T_GAMECENTER_ERROR_CHALLENGE_INVALID = "T_GAMECENTER_ERROR_CHALLENGE_INVALID";
	public const string T_GAMECENTER_ERROR_GENERIC = "T_GAMECENTER_ERROR_GENERIC";
	public const string T_GAMECENTER_ERROR_NOT_AUTHENTICATED = "T_GAMECENTER_ERROR_NOT_AUTHENTICATED";
	public const string T_GAMECENTER_ERROR_UNEXPECTED_CONNECTION = "T_GAMECENTER_ERROR_UNEXPECTED_CONNECTION";
	public const string T_GAMECENTER_OK = "T_GAMECENTER_OK";
	public const string T_GAMECENTER_TITLE = "T_GAMECENTER_TITLE";
	/// <summary>
	/// The GAMEPAD_HINT entries sort before the GAME_SCREENSHOT entries because P (0x50) is less
	/// than the underscore (0x5F) at the fifth character. By character code, the underscore comes
	/// after every capital letter and digit, which explains several orderings in this class.
	/// </summary>
	public const string T_GAMEPAD_HINT_CLOUD_LIGHTNING = "T_GAMEPAD_HINT_CLOUD_LIGHTNING";
	public const string T_GAMEPAD_HINT_CLOUD_SPLIT = "T_GAMEPAD_HINT_CLOUD_SPLIT";
	public const string T_GAMEPAD_HINT_DELETE = "T_GAMEPAD_HINT_DELETE";
	public const string T_GAMEPAD_HINT_LONGPRESS_OBJECT = "T_GAMEPAD_HINT_LONGPRESS_OBJECT";
	public const string T_GAMEPAD_HINT_LONGPRESS_SHEEP = "T_GAMEPAD_HINT_LONGPRESS_SHEEP";
	public const string T_GAMEPAD_HINT_RANDOMIZE_PROP = "T_GAMEPAD_HINT_RANDOMIZE_PROP";
	public const string T_GAMEPAD_HINT_SHEEP_TAILSHOT = "T_GAMEPAD_HINT_SHEEP_TAILSHOT";
	public const string T_GAMEPAD_HINT_SHEEP_TOGGLE_HEIGHT = "T_GAMEPAD_HINT_SHEEP_TOGGLE_HEIGHT";
	/// <summary>
	/// FAILED, SUCCESS and TO_GALLERY follow in character order. They belong together only by their
	/// shared prefix.
	/// </summary>
	public const string T_GAME_SCREENSHOT_FAILED = "T_GAME_SCREENSHOT_FAILED";
	public const string T_GAME_SCREENSHOT_SUCCESS = "T_GAME_SCREENSHOT_SUCCESS";
	public const string T_GAME_SCREENSHOT_TO_GALLERY = "T_GAME_SCREENSHOT_TO_GALLERY";
	public const string T_GEM_POPUP_HEADLINE = "T_GEM_POPUP_HEADLINE";
	public const string T_GIVE_FRIEND = "T_GIVE_FRIEND";
	/// <summary>
	/// This analytics group has TEXT and a shorter TEXT_SHORT, plus TITLE and the NO and YES
	/// answers. NO sorts first and YES last by plain letter order.
	/// </summary>
	public const string T_GOOGLE_ANALYTICS_NO = "T_GOOGLE_ANALYTICS_NO";
	public const string T_GOOGLE_ANALYTICS_TEXT = "T_GOOGLE_ANALYTICS_TEXT";
	public const string T_GOOGLE_ANALYTICS_TEXT_SHORT = "T_GOOGLE_ANALYTICS_TEXT_SHORT";
	public const string T_GOOGLE_ANALYTICS_TITLE = "T_GOOGLE_ANALYTICS_TITLE";
	public const string T_GOOGLE_ANALYTICS_YES = "T_GOOGLE_ANALYTICS_YES";
	public const string T_GOOGLE_GUEST = "T_GOOGLE_GUEST";
	public const string T_GOOGLE_LOGIN = "T_GOOGLE_LOGIN";
	public const string T_GOOGLE_LOGIN_TEXT = "T_GOOGLE_LOGIN_TEXT";
	public const string T_GOOGLE_LOGIN_TITLE = "T_GOOGLE_LOGIN_TITLE";
	public const string T_GOOGLE_LOGOUT = "T_GOOGLE_LOGOUT";
	/// <summary>
	/// Twenty-three HINT entries begin here. Some match words in the OVERVIEW group (COLD, HUNGRY,
	/// THIRSTY) and some match tutorial topics, but each prefix gives a distinct value.
	/// </summary>
	public const string T_HINT_COLD = "T_HINT_COLD";
	public const string T_HINT_DISRUPT = "T_HINT_DISRUPT";
	public const string T_HINT_DRINK = "T_HINT_DRINK";
	public const string T_HINT_EAT = "T_HINT_EAT";
	public const string T_HINT_FEED_FLOWERS = "T_HINT_FEED_FLOWERS";
	public const string T_HINT_HAPPY_STARS = "T_HINT_HAPPY_STARS";
	public const string T_HINT_HAT = "T_HINT_HAT";
	public const string T_HINT_HEART = "T_HINT_HEART";
	public const string T_HINT_HUNGRY = "T_HINT_HUNGRY";
	public const string T_HINT_LONGPRESS_ITEM = "T_HINT_LONGPRESS_ITEM";
	public const string T_HINT_MERGE_CLOUDS = "T_HINT_MERGE_CLOUDS";
	public const string T_HINT_PICK_FLOWERS = "T_HINT_PICK_FLOWERS";
	public const string T_HINT_PLANT_FLOWERS = "T_HINT_PLANT_FLOWERS";
	public const string T_HINT_PLAY = "T_HINT_PLAY";
	public const string T_HINT_POISONED = "T_HINT_POISONED";
	/// <summary>
	/// The hint forms use PUDDLES, plural, while the tutorial forms further down use PUDDLE,
	/// singular. Both spellings are declared, so a suffix carried from one group to the other will
	/// not match.
	/// </summary>
	public const string T_HINT_PUDDLES_LARGE = "T_HINT_PUDDLES_LARGE";
	public const string T_HINT_PUDDLES_SMALL = "T_HINT_PUDDLES_SMALL";
	public const string T_HINT_ROLL = "T_HINT_ROLL";
	public const string T_HINT_THIRSTY = "T_HINT_THIRSTY";
	public const string T_HINT_THROW = "T_HINT_THROW";
	public const string T_HINT_TURN = "T_HINT_TURN";
	public const string T_HINT_WOOD = "T_HINT_WOOD";
	public const string T_HINT_WOOL = "T_HINT_WOOL";
	/// <summary>
	/// These entries share the IAP prefix and sort before INAPP because A (0x41) is less than N
	/// (0x4E). RESTORE_TRANSACTIONS_TEXT here and the two RESTORE_TRANSACTIONS entries further down
	/// are separate strings.
	/// </summary>
	public const string T_IAP_GEM_PACKAGE_NAME = "T_IAP_GEM_PACKAGE_NAME";
	public const string T_IAP_GEM_PACKAGE_TEXT = "T_IAP_GEM_PACKAGE_TEXT";
	public const string T_IAP_REMOVE_ADS_NAME = "T_IAP_REMOVE_ADS_NAME";
	public const string T_IAP_REMOVE_ADS_TEXT = "T_IAP_REMOVE_ADS_TEXT";
	public const string T_IAP_RESTORE_TRANSACTIONS_TEXT = "T_IAP_RESTORE_TRANSACTIONS_TEXT";
	/// <summary>
	/// PURCHASES_FINISHED sorts before PURCHASE_POPUP because S (0x53) is less than the underscore
	/// (0x5F). BUY and BUY_SHORT follow the base-then-variant rule.
	/// </summary>
	public const string T_INAPP_BUY = "T_INAPP_BUY";
	public const string T_INAPP_BUY_SHORT = "T_INAPP_BUY_SHORT";
	public const string T_INAPP_FAILED = "T_INAPP_FAILED";
	public const string T_INAPP_GET_IT = "T_INAPP_GET_IT";
	public const string T_INAPP_PURCHASES_FINISHED = "T_INAPP_PURCHASES_FINISHED";
	public const string T_INAPP_PURCHASE_POPUP = "T_INAPP_PURCHASE_POPUP";
	public const string T_INAPP_THANKS = "T_INAPP_THANKS";
	/// <summary>
	/// Eighteen INFO entries follow: five DISCLAIMER_ and six FONT_ entries, then HEADER, OK,
	/// PRIVACY_POLICY, SUPPORT_EMAIL, TITLE and VENDOR. Each value is only its own identifier text
	/// and holds no address or other content.
	/// </summary>
	public const string T_INFO_COPYRIGHT = "T_INFO_COPYRIGHT";
	public const string T_INFO_DISCLAIMER_FLURRY = "T_INFO_DISCLAIMER_FLURRY";
	public const string T_INFO_DISCLAIMER_GOOGLE = "T_INFO_DISCLAIMER_GOOGLE";
	public const string T_INFO_DISCLAIMER_KIIP = "T_INFO_DISCLAIMER_KIIP";
	public const string T_INFO_DISCLAIMER_SPONSORPAY = "T_INFO_DISCLAIMER_SPONSORPAY";
	public const string T_INFO_DISCLAIMER_SUPERSONIC = "T_INFO_DISCLAIMER_SUPERSONIC";
	public const string T_INFO_FONT_BM_HANNA = "T_INFO_FONT_BM_HANNA";
	public const string T_INFO_FONT_CHONBURI = "T_INFO_FONT_CHONBURI";
	public const string T_INFO_FONT_LUCKIEST_GUY = "T_INFO_FONT_LUCKIEST_GUY";
	public const string T_INFO_FONT_M_PLUS_2P = "T_INFO_FONT_M_PLUS_2P";
	public const string T_INFO_FONT_SOURCE_HAN_SANS = "T_INFO_FONT_SOURCE_HAN_SANS";
	public const string T_INFO_FONT_TITAN_ONE = "T_INFO_FONT_TITAN_ONE";
	public const string T_INFO_HEADER = "T_INFO_HEADER";
	public const string T_INFO_OK = "T_INFO_OK";
	public const string T_INFO_PRIVACY_POLICY = "T_INFO_PRIVACY_POLICY";
	public const string T_INFO_SUPPORT_EMAIL = "T_INFO_SUPPORT_EMAIL";
	public const string T_INFO_TITLE = "T_INFO_TITLE";
	public const string T_INFO_VENDOR = "T_INFO_VENDOR";
	/// <summary>
	/// The INNAPP prefix here differs from INAPP above, so this entry sorts after every INFO entry
	/// rather than among the INAPP ones, and a search for INAPP does not find it.
	/// </summary>
	public const string T_INNAPP_REMOVE_ADS = "T_INNAPP_REMOVE_ADS";
	public const string T_INTERSTITIAL_COUNTDOWN = "T_INTERSTITIAL_COUNTDOWN";
	/// <summary>
	/// There are twenty-nine ITEM_DESC entries and ninety ITEM_NAME entries. Some descriptions such
	/// as DECO, DRINK, FOOD and HEADGEAR have no NAME form, and most names have no DESC form, so
	/// replacing NAME with DESC is not a safe assumption.
	/// </summary>
	public const string T_ITEM_DESC_APPLE_TREE_SEEDLING = "T_ITEM_DESC_APPLE_TREE_SEEDLING";
	public const string T_ITEM_DESC_BANANA_TREE_SEEDLING = "T_ITEM_DESC_BANANA_TREE_SEEDLING";
	public const string T_ITEM_DESC_BLACKBERRY_BUSH = "T_ITEM_DESC_BLACKBERRY_BUSH";
	public const string T_ITEM_DESC_CAMPFIRE = "T_ITEM_DESC_CAMPFIRE";
	public const string T_ITEM_DESC_COFFEE = "T_ITEM_DESC_COFFEE";
	public const string T_ITEM_DESC_DECO = "T_ITEM_DESC_DECO";
	/// <summary>
	/// The COWBOY, FARM and PIRATE suffixes here match the three named entries in the SCENARIO
	/// group further down. The plain DECO entry sorts first because it is a prefix of all three.
	/// </summary>
	public const string T_ITEM_DESC_DECO_COWBOY = "T_ITEM_DESC_DECO_COWBOY";
	public const string T_ITEM_DESC_DECO_FARM = "T_ITEM_DESC_DECO_FARM";
	public const string T_ITEM_DESC_DECO_PIRATE = "T_ITEM_DESC_DECO_PIRATE";
	public const string T_ITEM_DESC_DRINK = "T_ITEM_DESC_DRINK";
	public const string T_ITEM_DESC_FLOWERS = "T_ITEM_DESC_FLOWERS";
	public const string T_ITEM_DESC_FOOD = "T_ITEM_DESC_FOOD";
	public const string T_ITEM_DESC_GRASS = "T_ITEM_DESC_GRASS";
	public const string T_ITEM_DESC_HEADGEAR = "T_ITEM_DESC_HEADGEAR";
	public const string T_ITEM_DESC_HERBS = "T_ITEM_DESC_HERBS";
	public const string T_ITEM_DESC_HOT_WATER_BOTTLE = "T_ITEM_DESC_HOT_WATER_BOTTLE";
	public const string T_ITEM_DESC_INJECTION = "T_ITEM_DESC_INJECTION";
	public const string T_ITEM_DESC_NEW_SHEEP = "T_ITEM_DESC_NEW_SHEEP";
	public const string T_ITEM_DESC_NO_HAT = "T_ITEM_DESC_NO_HAT";
	public const string T_ITEM_DESC_PARROT = "T_ITEM_DESC_PARROT";
	public const string T_ITEM_DESC_PERFUME = "T_ITEM_DESC_PERFUME";
	public const string T_ITEM_DESC_SCISSORS = "T_ITEM_DESC_SCISSORS";
	public const string T_ITEM_DESC_SEESAW = "T_ITEM_DESC_SEESAW";
	public const string T_ITEM_DESC_SHEEP_COLOR = "T_ITEM_DESC_SHEEP_COLOR";
	public const string T_ITEM_DESC_SWING = "T_ITEM_DESC_SWING";
	public const string T_ITEM_DESC_TRAMPOLINE = "T_ITEM_DESC_TRAMPOLINE";
	public const string T_ITEM_DESC_TREE = "T_ITEM_DESC_TREE";
	public const string T_ITEM_DESC_WATERING_CAN = "T_ITEM_DESC_WATERING_CAN";
	public const string T_ITEM_DESC_WELL = "T_ITEM_DESC_WELL";
	/// <summary>
	/// Ninety ITEM_NAME entries begin here. Where a base name is also a prefix of another, as with
	/// APPLE and APPLE_TREE_SEEDLING, the base comes first.
	/// </summary>
	public const string T_ITEM_NAME_ANCHOR = "T_ITEM_NAME_ANCHOR";
	public const string T_ITEM_NAME_APPLE = "T_ITEM_NAME_APPLE";
	public const string T_ITEM_NAME_APPLE_TREE_SEEDLING = "T_ITEM_NAME_APPLE_TREE_SEEDLING";
	public const string T_ITEM_NAME_AXE = "T_ITEM_NAME_AXE";
	public const string T_ITEM_NAME_BANANA = "T_ITEM_NAME_BANANA";
	public const string T_ITEM_NAME_BANANA_TREE_SEEDLING = "T_ITEM_NAME_BANANA_TREE_SEEDLING";
	public const string T_ITEM_NAME_BARREL = "T_ITEM_NAME_BARREL";
	public const string T_ITEM_NAME_BARROW = "T_ITEM_NAME_BARROW";
	public const string T_ITEM_NAME_BASEBALL_CAP = "T_ITEM_NAME_BASEBALL_CAP";
	public const string T_ITEM_NAME_BERET = "T_ITEM_NAME_BERET";
	public const string T_ITEM_NAME_BIRDHOUSE = "T_ITEM_NAME_BIRDHOUSE";
	public const string T_ITEM_NAME_BLACKBERRY = "T_ITEM_NAME_BLACKBERRY";
	public const string T_ITEM_NAME_BLACKBERRY_BUSH = "T_ITEM_NAME_BLACKBERRY_BUSH";
	public const string T_ITEM_NAME_BOTTLE = "T_ITEM_NAME_BOTTLE";
	public const string T_ITEM_NAME_BOTTLES = "T_ITEM_NAME_BOTTLES";
	public const string T_ITEM_NAME_BROKEN_BARREL = "T_ITEM_NAME_BROKEN_BARREL";
	public const string T_ITEM_NAME_BROKEN_WHEEL = "T_ITEM_NAME_BROKEN_WHEEL";
	public const string T_ITEM_NAME_CACTUS = "T_ITEM_NAME_CACTUS";
	public const string T_ITEM_NAME_CAMPFIRE = "T_ITEM_NAME_CAMPFIRE";
	public const string T_ITEM_NAME_CHINESE_HAT = "T_ITEM_NAME_CHINESE_HAT";
	public const string T_ITEM_NAME_COFFEE = "T_ITEM_NAME_COFFEE";
	public const string T_ITEM_NAME_COWBOY_HAT = "T_ITEM_NAME_COWBOY_HAT";
	public const string T_ITEM_NAME_FEATHER_HAT = "T_ITEM_NAME_FEATHER_HAT";
	/// <summary>
	/// These six hat entries use two-digit numbers, so _01 to _06 sort in numeric order. Keeping
	/// two digits matters once the series passes nine, since _10 still sorts after _09.
	/// </summary>
	public const string T_ITEM_NAME_FEMALE_HAT_01 = "T_ITEM_NAME_FEMALE_HAT_01";
	public const string T_ITEM_NAME_FEMALE_HAT_02 = "T_ITEM_NAME_FEMALE_HAT_02";
	public const string T_ITEM_NAME_FEMALE_HAT_03 = "T_ITEM_NAME_FEMALE_HAT_03";
	public const string T_ITEM_NAME_FEMALE_HAT_04 = "T_ITEM_NAME_FEMALE_HAT_04";
	public const string T_ITEM_NAME_FEMALE_HAT_05 = "T_ITEM_NAME_FEMALE_HAT_05";
	public const string T_ITEM_NAME_FEMALE_HAT_06 = "T_ITEM_NAME_FEMALE_HAT_06";
	public const string T_ITEM_NAME_FENCE = "T_ITEM_NAME_FENCE";
	public const string T_ITEM_NAME_FIGUREHEAD = "T_ITEM_NAME_FIGUREHEAD";
	public const string T_ITEM_NAME_FISH_TRAP = "T_ITEM_NAME_FISH_TRAP";
	public const string T_ITEM_NAME_FLOPPY_HAT = "T_ITEM_NAME_FLOPPY_HAT";
	public const string T_ITEM_NAME_FLOWERS = "T_ITEM_NAME_FLOWERS";
	public const string T_ITEM_NAME_FOOTBALL_HELMET = "T_ITEM_NAME_FOOTBALL_HELMET";
	public const string T_ITEM_NAME_GOLD = "T_ITEM_NAME_GOLD";
	public const string T_ITEM_NAME_GRASS = "T_ITEM_NAME_GRASS";
	public const string T_ITEM_NAME_HERBS = "T_ITEM_NAME_HERBS";
	public const string T_ITEM_NAME_HEYLEVERS = "T_ITEM_NAME_HEYLEVERS";
	public const string T_ITEM_NAME_HOT_WATER_BOTTLE = "T_ITEM_NAME_HOT_WATER_BOTTLE";
	public const string T_ITEM_NAME_INJECTION = "T_ITEM_NAME_INJECTION";
	public const string T_ITEM_NAME_LAMP = "T_ITEM_NAME_LAMP";
	public const string T_ITEM_NAME_LEATHER = "T_ITEM_NAME_LEATHER";
	public const string T_ITEM_NAME_MILK_BOTTLE = "T_ITEM_NAME_MILK_BOTTLE";
	public const string T_ITEM_NAME_NEW_SHEEP = "T_ITEM_NAME_NEW_SHEEP";
	public const string T_ITEM_NAME_NO_HAT = "T_ITEM_NAME_NO_HAT";
	public const string T_ITEM_NAME_PARROT = "T_ITEM_NAME_PARROT";
	public const string T_ITEM_NAME_PERFUME = "T_ITEM_NAME_PERFUME";
	public const string T_ITEM_NAME_PINWHEEL = "T_ITEM_NAME_PINWHEEL";
	public const string T_ITEM_NAME_PIRATE_HAT = "T_ITEM_NAME_PIRATE_HAT";
	public const string T_ITEM_NAME_RAIL = "T_ITEM_NAME_RAIL";
	public const string T_ITEM_NAME_SABER = "T_ITEM_NAME_SABER";
	/// <summary>
	/// SADDLE has no number and SADDLE_2 has a single digit, which breaks the padded style used
	/// elsewhere. A SADDLE_10 would sort before SADDLE_2 because 1 is less than 2.
	/// </summary>
	public const string T_ITEM_NAME_SADDLE = "T_ITEM_NAME_SADDLE";
	public const string T_ITEM_NAME_SADDLE_2 = "T_ITEM_NAME_SADDLE_2";
	public const string T_ITEM_NAME_SCARECROW = "T_ITEM_NAME_SCARECROW";
	public const string T_ITEM_NAME_SCARF_HAT = "T_ITEM_NAME_SCARF_HAT";
	public const string T_ITEM_NAME_SCISSORS = "T_ITEM_NAME_SCISSORS";
	public const string T_ITEM_NAME_SEESAW = "T_ITEM_NAME_SEESAW";
	/// <summary>
	/// The bare SHEEP_COLOR entry comes before thirteen colour variants. The BRIGHT_ colours sit
	/// together between BLUE and DARK_BROWN because BR sorts after BL and before D.
	/// </summary>
	public const string T_ITEM_NAME_SHEEP_COLOR = "T_ITEM_NAME_SHEEP_COLOR";
	public const string T_ITEM_NAME_SHEEP_COLOR_BEIGE = "T_ITEM_NAME_SHEEP_COLOR_BEIGE";
	public const string T_ITEM_NAME_SHEEP_COLOR_BLACK = "T_ITEM_NAME_SHEEP_COLOR_BLACK";
	public const string T_ITEM_NAME_SHEEP_COLOR_BLUE = "T_ITEM_NAME_SHEEP_COLOR_BLUE";
	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BLUE = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BLUE";
	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BROWN = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_BROWN";
	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREEN = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREEN";
	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREY = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_GREY";
	public const string T_ITEM_NAME_SHEEP_COLOR_BRIGHT_ORANGE = "T_ITEM_NAME_SHEEP_COLOR_BRIGHT_ORANGE";
	public const string T_ITEM_NAME_SHEEP_COLOR_DARK_BROWN = "T_ITEM_NAME_SHEEP_COLOR_DARK_BROWN";
	public const string T_ITEM_NAME_SHEEP_COLOR_GREY = "T_ITEM_NAME_SHEEP_COLOR_GREY";
	public const string T_ITEM_NAME_SHEEP_COLOR_PINK = "T_ITEM_NAME_SHEEP_COLOR_PINK";
	public const string T_ITEM_NAME_SHEEP_COLOR_PURPLE = "T_ITEM_NAME_SHEEP_COLOR_PURPLE";
	public const string T_ITEM_NAME_SHEEP_COLOR_WHITE = "T_ITEM_NAME_SHEEP_COLOR_WHITE";
	public const string T_ITEM_NAME_SHEPHERD_HAT = "T_ITEM_NAME_SHEPHERD_HAT";
	public const string T_ITEM_NAME_SHIP_IN_A_BOTTLE = "T_ITEM_NAME_SHIP_IN_A_BOTTLE";
	public const string T_ITEM_NAME_SKELETON = "T_ITEM_NAME_SKELETON";
	public const string T_ITEM_NAME_SKULL = "T_ITEM_NAME_SKULL";
	public const string T_ITEM_NAME_SOLDIER_HAT = "T_ITEM_NAME_SOLDIER_HAT";
	public const string T_ITEM_NAME_SOMBRERO = "T_ITEM_NAME_SOMBRERO";
	public const string T_ITEM_NAME_STAKE = "T_ITEM_NAME_STAKE";
	public const string T_ITEM_NAME_STEERING_WHEEL = "T_ITEM_NAME_STEERING_WHEEL";
	public const string T_ITEM_NAME_STONE = "T_ITEM_NAME_STONE";
	public const string T_ITEM_NAME_SWING = "T_ITEM_NAME_SWING";
	public const string T_ITEM_NAME_TOP_HAT = "T_ITEM_NAME_TOP_HAT";
	public const string T_ITEM_NAME_TRAMPOLINE = "T_ITEM_NAME_TRAMPOLINE";
	public const string T_ITEM_NAME_TREASURE = "T_ITEM_NAME_TREASURE";
	public const string T_ITEM_NAME_TREE = "T_ITEM_NAME_TREE";
	public const string T_ITEM_NAME_VIKING_HELMET = "T_ITEM_NAME_VIKING_HELMET";
	/// <summary>
	/// WATERING_CAN comes before WATER_BUCKET because I (0x49) is less than the underscore (0x5F)
	/// at the sixth letter. New items have to follow the same character-code rule.
	/// </summary>
	public const string T_ITEM_NAME_WATERING_CAN = "T_ITEM_NAME_WATERING_CAN";
	public const string T_ITEM_NAME_WATER_BUCKET = "T_ITEM_NAME_WATER_BUCKET";
	public const string T_ITEM_NAME_WELL = "T_ITEM_NAME_WELL";
	/// <summary>
	/// Four UNLOCK_BY variants: LEVEL, PASTURE, SCENARIO and TUTORIAL. Unlike the surrounding ITEM
	/// groups, their suffixes name a condition rather than an item.
	/// </summary>
	public const string T_ITEM_UNLOCK_BY_LEVEL = "T_ITEM_UNLOCK_BY_LEVEL";
	public const string T_ITEM_UNLOCK_BY_PASTURE = "T_ITEM_UNLOCK_BY_PASTURE";
	public const string T_ITEM_UNLOCK_BY_SCENARIO = "T_ITEM_UNLOCK_BY_SCENARIO";
	public const string T_ITEM_UNLOCK_BY_TUTORIAL = "T_ITEM_UNLOCK_BY_TUTORIAL";
	public const string T_LEAVE_GAME_POPUP_CONTENT = "T_LEAVE_GAME_POPUP_CONTENT";
	public const string T_LEAVE_GAME_POPUP_TITLE = "T_LEAVE_GAME_POPUP_TITLE";
	public const string T_LEVELUP_ITEMS = "T_LEVELUP_ITEMS";
	public const string T_LEVELUP_TITLE = "T_LEVELUP_TITLE";
	/// <summary>
	/// LOADING sorts before its ten numbered hints because it is their prefix. With two-digit
	/// numbers, _10 sorts after _09. Without padding, _10 would sort between _1 and _2, so the last
	/// hint would appear second when the entries are listed by name.
	/// </summary>
	public const string T_LOADING = "T_LOADING";
	public const string T_LOADING_HINT_01 = "T_LOADING_HINT_01";
	public const string T_LOADING_HINT_02 = "T_LOADING_HINT_02";
	public const string T_LOADING_HINT_03 = "T_LOADING_HINT_03";
	public const string T_LOADING_HINT_04 = "T_LOADING_HINT_04";
	public const string T_LOADING_HINT_05 = "T_LOADING_HINT_05";
	public const string T_LOADING_HINT_06 = "T_LOADING_HINT_06";
	public const string T_LOADING_HINT_07 = "T_LOADING_HINT_07";
	public const string T_LOADING_HINT_08 = "T_LOADING_HINT_08";
	public const string T_LOADING_HINT_09 = "T_LOADING_HINT_09";
	public const string T_LOADING_HINT_10 = "T_LOADING_HINT_10";
	/// <summary>
	/// The six MESSAGE entries include CONTROLLER_CONNECTED and CONTROLLER_DISCONNECTED, which
	/// differ only by the DIS prefix, and the GEM and GEMS pair. STORAGE_FULL and STORAGE_FULL_TEXT
	/// follow the base-then-variant rule.
	/// </summary>
	public const string T_MESSAGE_CONTROLLER_CONNECTED = "T_MESSAGE_CONTROLLER_CONNECTED";
	public const string T_MESSAGE_CONTROLLER_DISCONNECTED = "T_MESSAGE_CONTROLLER_DISCONNECTED";
	public const string T_MESSAGE_GEM = "T_MESSAGE_GEM";
	public const string T_MESSAGE_GEMS = "T_MESSAGE_GEMS";
	public const string T_MESSAGE_RESOURCE_STORAGE_FULL = "T_MESSAGE_RESOURCE_STORAGE_FULL";
	public const string T_MESSAGE_RESOURCE_STORAGE_FULL_TEXT = "T_MESSAGE_RESOURCE_STORAGE_FULL_TEXT";
	/// <summary>
	/// MORE_GAMES and MORE_GAMES_ASCII are separate strings. The ASCII form is declared only as an
	/// identifier here and holds nothing beyond its own name.
	/// </summary>
	public const string T_MORE_GAMES = "T_MORE_GAMES";
	public const string T_MORE_GAMES_ASCII = "T_MORE_GAMES_ASCII";
	/// <summary>
	/// Fifty FEMALE entries are numbered 01 to 50 with two digits. A fifty-first entry should be
	/// _51. Adding a hundredth as _100 would break numeric order, since by character code _100
	/// sorts between _10 and _11.
	/// </summary>
	public const string T_NAME_FEMALE_01 = "T_NAME_FEMALE_01";
	public const string T_NAME_FEMALE_02 = "T_NAME_FEMALE_02";
	public const string T_NAME_FEMALE_03 = "T_NAME_FEMALE_03";
	public const string T_NAME_FEMALE_04 = "T_NAME_FEMALE_04";
	public const string T_NAME_FEMALE_05 = "T_NAME_FEMALE_05";
	public const string T_NAME_FEMALE_06 = "T_NAME_FEMALE_06";
	public const string T_NAME_FEMALE_07 = "T_NAME_FEMALE_07";
	public const string T_NAME_FEMALE_08 = "T_NAME_FEMALE_08";
	public const string T_NAME_FEMALE_09 = "T_NAME_FEMALE_09";
	public const string T_NAME_FEMALE_10 = "T_NAME_FEMALE_10";
	public const string T_NAME_FEMALE_11 = "T_NAME_FEMALE_11";
	public const string T_NAME_FEMALE_12 = "T_NAME_FEMALE_12";
	public const string T_NAME_FEMALE_13 = "T_NAME_FEMALE_13";
	public const string T_NAME_FEMALE_14 = "T_NAME_FEMALE_14";
	public const string T_NAME_FEMALE_15 = "T_NAME_FEMALE_15";
	public const string T_NAME_FEMALE_16 = "T_NAME_FEMALE_16";
	public const string T_NAME_FEMALE_17 = "T_NAME_FEMALE_17";
	public const string T_NAME_FEMALE_18 = "T_NAME_FEMALE_18";
	public const string T_NAME_FEMALE_19 = "T_NAME_FEMALE_19";
	public const string T_NAME_FEMALE_20 = "T_NAME_FEMALE_20";
	public const string T_NAME_FEMALE_21 = "T_NAME_FEMALE_21";
	public const string T_NAME_FEMALE_22 = "T_NAME_FEMALE_22";
	public const string T_NAME_FEMALE_23 = "T_NAME_FEMALE_23";
	public const string T_NAME_FEMALE_24 = "T_NAME_FEMALE_24";
	public const string T_NAME_FEMALE_25 = "T_NAME_FEMALE_25";
	public const string T_NAME_FEMALE_26 = "T_NAME_FEMALE_26";
	public const string T_NAME_FEMALE_27 = "T_NAME_FEMALE_27";
	public const string T_NAME_FEMALE_28 = "T_NAME_FEMALE_28";
	public const string T_NAME_FEMALE_29 = "T_NAME_FEMALE_29";
	public const string T_NAME_FEMALE_30 = "T_NAME_FEMALE_30";
	public const string T_NAME_FEMALE_31 = "T_NAME_FEMALE_31";
	public const string T_NAME_FEMALE_32 = "T_NAME_FEMALE_32";
	public const string T_NAME_FEMALE_33 = "T_NAME_FEMALE_33";
	public const string T_NAME_FEMALE_34 = "T_NAME_FEMALE_34";
	public const string T_NAME_FEMALE_35 = "T_NAME_FEMALE_35";
	public const string T_NAME_FEMALE_36 = "T_NAME_FEMALE_36";
	public const string T_NAME_FEMALE_37 = "T_NAME_FEMALE_37";
	public const string T_NAME_FEMALE_38 = "T_NAME_FEMALE_38";
	public const string T_NAME_FEMALE_39 = "T_NAME_FEMALE_39";
	public const string T_NAME_FEMALE_40 = "T_NAME_FEMALE_40";
	public const string T_NAME_FEMALE_41 = "T_NAME_FEMALE_41";
	public const string T_NAME_FEMALE_42 = "T_NAME_FEMALE_42";
	public const string T_NAME_FEMALE_43 = "T_NAME_FEMALE_43";
	public const string T_NAME_FEMALE_44 = "T_NAME_FEMALE_44";
	public const string T_NAME_FEMALE_45 = "T_NAME_FEMALE_45";
	public const string T_NAME_FEMALE_46 = "T_NAME_FEMALE_46";
	public const string T_NAME_FEMALE_47 = "T_NAME_FEMALE_47";
	public const string T_NAME_FEMALE_48 = "T_NAME_FEMALE_48";
	public const string T_NAME_FEMALE_49 = "T_NAME_FEMALE_49";
	public const string T_NAME_FEMALE_50 = "T_NAME_FEMALE_50";
	/// <summary>
	/// The MALE series also runs from 01 to 50, so each index has one entry in both series.
	/// Replacing FEMALE with MALE in _37 gives another declared entry, and this holds for every
	/// index from 01 to 50.
	/// </summary>
	public const string T_NAME_MALE_01 = "T_NAME_MALE_01";
	public const string T_NAME_MALE_02 = "T_NAME_MALE_02";
	public const string T_NAME_MALE_03 = "T_NAME_MALE_03";
	public const string T_NAME_MALE_04 = "T_NAME_MALE_04";
	public const string T_NAME_MALE_05 = "T_NAME_MALE_05";
	public const string T_NAME_MALE_06 = "T_NAME_MALE_06";
	public const string T_NAME_MALE_07 = "T_NAME_MALE_07";
	public const string T_NAME_MALE_08 = "T_NAME_MALE_08";
	public const string T_NAME_MALE_09 = "T_NAME_MALE_09";
	public const string T_NAME_MALE_10 = "T_NAME_MALE_10";
	public const string T_NAME_MALE_11 = "T_NAME_MALE_11";
	public const string T_NAME_MALE_12 = "T_NAME_MALE_12";
	public const string T_NAME_MALE_13 = "T_NAME_MALE_13";
	public const string T_NAME_MALE_14 = "T_NAME_MALE_14";
	public const string T_NAME_MALE_15 = "T_NAME_MALE_15";
	public const string T_NAME_MALE_16 = "T_NAME_MALE_16";
	public const string T_NAME_MALE_17 = "T_NAME_MALE_17";
	public const string T_NAME_MALE_18 = "T_NAME_MALE_18";
	public const string T_NAME_MALE_19 = "T_NAME_MALE_19";
	public const string T_NAME_MALE_20 = "T_NAME_MALE_20";
	public const string T_NAME_MALE_21 = "T_NAME_MALE_21";
	public const string T_NAME_MALE_22 = "T_NAME_MALE_22";
	public const string T_NAME_MALE_23 = "T_NAME_MALE_23";
	public const string T_NAME_MALE_24 = "T_NAME_MALE_24";
	public const string T_NAME_MALE_25 = "T_NAME_MALE_25";
	public const string T_NAME_MALE_26 = "T_NAME_MALE_26";
	public const string T_NAME_MALE_27 = "T_NAME_MALE_27";
	public const string T_NAME_MALE_28 = "T_NAME_MALE_28";
	public const string T_NAME_MALE_29 = "T_NAME_MALE_29";
	public const string T_NAME_MALE_30 = "T_NAME_MALE_30";
	public const string T_NAME_MALE_31 = "T_NAME_MALE_31";
	public const string T_NAME_MALE_32 = "T_NAME_MALE_32";
	public const string T_NAME_MALE_33 = "T_NAME_MALE_33";
	public const string T_NAME_MALE_34 = "T_NAME_MALE_34";
	public const string T_NAME_MALE_35 = "T_NAME_MALE_35";
	public const string T_NAME_MALE_36 = "T_NAME_MALE_36";
	public const string T_NAME_MALE_37 = "T_NAME_MALE_37";
	public const string T_NAME_MALE_38 = "T_NAME_MALE_38";
	public const string T_NAME_MALE_39 = "T_NAME_MALE_39";
	public const string T_NAME_MALE_40 = "T_NAME_MALE_40";
	public const string T_NAME_MALE_41 = "T_NAME_MALE_41";
	public const string T_NAME_MALE_42 = "T_NAME_MALE_42";
	public const string T_NAME_MALE_43 = "T_NAME_MALE_43";
	public const string T_NAME_MALE_44 = "T_NAME_MALE_44";
	public const string T_NAME_MALE_45 = "T_NAME_MALE_45";
	public const string T_NAME_MALE_46 = "T_NAME_MALE_46";
	public const string T_NAME_MALE_47 = "T_NAME_MALE_47";
	public const string T_NAME_MALE_48 = "T_NAME_MALE_48";
	public const string T_NAME_MALE_49 = "T_NAME_MALE_49";
	public const string T_NAME_MALE_50 = "T_NAME_MALE_50";
	/// <summary>
	/// The four BONUS_QUEST entries pair END and START with DESC and TITLE. END sorts before START,
	/// and DESC before TITLE, so the END pair comes first.
	/// </summary>
	public const string T_NOTIFICATION_BONUS_QUEST_END_DESC = "T_NOTIFICATION_BONUS_QUEST_END_DESC";
	public const string T_NOTIFICATION_BONUS_QUEST_END_TITLE = "T_NOTIFICATION_BONUS_QUEST_END_TITLE";
	public const string T_NOTIFICATION_BONUS_QUEST_START_DESC = "T_NOTIFICATION_BONUS_QUEST_START_DESC";
	public const string T_NOTIFICATION_BONUS_QUEST_START_TITLE = "T_NOTIFICATION_BONUS_QUEST_START_TITLE";
	/// <summary>
	/// Three daily-reward notification entries use two-digit numbers, _01 to _03. They sit before
	/// DESC because DA is less than DE.
	/// </summary>
	public const string T_NOTIFICATION_DAILY_REWARD_01 = "T_NOTIFICATION_DAILY_REWARD_01";
	public const string T_NOTIFICATION_DAILY_REWARD_02 = "T_NOTIFICATION_DAILY_REWARD_02";
	public const string T_NOTIFICATION_DAILY_REWARD_03 = "T_NOTIFICATION_DAILY_REWARD_03";
	/// <summary>
	/// DESC, OFF, ON and TITLE complete the notification group. OFF sorts before ON because F is
	/// less than N at the second letter.
	/// </summary>
	public const string T_NOTIFICATION_DESC = "T_NOTIFICATION_DESC";
	public const string T_NOTIFICATION_OFF = "T_NOTIFICATION_OFF";
	public const string T_NOTIFICATION_ON = "T_NOTIFICATION_ON";
	public const string T_NOTIFICATION_TITLE = "T_NOTIFICATION_TITLE";
	public const string T_OFFERWALL_NAME = "T_OFFERWALL_NAME";
	public const string T_OFFERWALL_TEXT = "T_OFFERWALL_TEXT";
	/// <summary>
	/// Fourteen OVERVIEW entries mix seven state words (COLD, HUNGRY, INJURED, IN_LOVE, PLAYFUL,
	/// THIRSTY, TIRED) with seven GAMEPAD_ entries. Ordering by full name puts the GAMEPAD_ block
	/// between COLD and HUNGRY.
	/// </summary>
	public const string T_OVERVIEW_COLD = "T_OVERVIEW_COLD";
	public const string T_OVERVIEW_GAMEPAD_CANCEL = "T_OVERVIEW_GAMEPAD_CANCEL";
	public const string T_OVERVIEW_GAMEPAD_CONFIRM = "T_OVERVIEW_GAMEPAD_CONFIRM";
	public const string T_OVERVIEW_GAMEPAD_MOVE_CAMERA = "T_OVERVIEW_GAMEPAD_MOVE_CAMERA";
	public const string T_OVERVIEW_GAMEPAD_MOVE_CURSOR = "T_OVERVIEW_GAMEPAD_MOVE_CURSOR";
	public const string T_OVERVIEW_GAMEPAD_RESOURCES = "T_OVERVIEW_GAMEPAD_RESOURCES";
	public const string T_OVERVIEW_GAMEPAD_SCREENSHOT = "T_OVERVIEW_GAMEPAD_SCREENSHOT";
	public const string T_OVERVIEW_GAMEPAD_TRUNK = "T_OVERVIEW_GAMEPAD_TRUNK";
	public const string T_OVERVIEW_HUNGRY = "T_OVERVIEW_HUNGRY";
	public const string T_OVERVIEW_INJURED = "T_OVERVIEW_INJURED";
	/// <summary>
	/// IN_LOVE comes after INJURED because J (0x4A) is less than the underscore (0x5F) at the third
	/// character.
	/// </summary>
	public const string T_OVERVIEW_IN_LOVE = "T_OVERVIEW_IN_LOVE";
	public const string T_OVERVIEW_PLAYFUL = "T_OVERVIEW_PLAYFUL";
	public const string T_OVERVIEW_THIRSTY = "T_OVERVIEW_THIRSTY";
	public const string T_OVERVIEW_TIRED = "T_OVERVIEW_TIRED";
	public const string T_PLEASE_WAIT_TEXT = "T_PLEASE_WAIT_TEXT";
	/// <summary>
	/// Sixteen POPUP entries follow. FLOCK_SIZE_MAX has TEXT, TEXT_MORE and TITLE, and TEXT_MORE
	/// sits between the other two because it extends TEXT.
	/// </summary>
	public const string T_POPUP_BUY_INSTANTLY_TEXT = "T_POPUP_BUY_INSTANTLY_TEXT";
	public const string T_POPUP_BUY_INSTANTLY_TITLE = "T_POPUP_BUY_INSTANTLY_TITLE";
	public const string T_POPUP_DELETE_OBJECT = "T_POPUP_DELETE_OBJECT";
	public const string T_POPUP_FLOCK_SIZE_MAX_TEXT = "T_POPUP_FLOCK_SIZE_MAX_TEXT";
	public const string T_POPUP_FLOCK_SIZE_MAX_TEXT_MORE = "T_POPUP_FLOCK_SIZE_MAX_TEXT_MORE";
	public const string T_POPUP_FLOCK_SIZE_MAX_TITLE = "T_POPUP_FLOCK_SIZE_MAX_TITLE";
	public const string T_POPUP_INCREASE_PASTURE = "T_POPUP_INCREASE_PASTURE";
	public const string T_POPUP_NOT_ENOUGH_RESOURCES_TEXT = "T_POPUP_NOT_ENOUGH_RESOURCES_TEXT";
	public const string T_POPUP_NOT_ENOUGH_RESOURCES_TITLE = "T_POPUP_NOT_ENOUGH_RESOURCES_TITLE";
	/// <summary>
	/// PAY_WITH_GEM and PAY_WITH_GEMS are the same singular and plural split as the DAY pair.
	/// Choosing between them depends on a count this class does not hold.
	/// </summary>
	public const string T_POPUP_PAY_WITH_GEM = "T_POPUP_PAY_WITH_GEM";
	public const string T_POPUP_PAY_WITH_GEMS = "T_POPUP_PAY_WITH_GEMS";
	public const string T_POPUP_PLANT_MORE = "T_POPUP_PLANT_MORE";
	public const string T_POPUP_REBUILD_CAMPFIRE = "T_POPUP_REBUILD_CAMPFIRE";
	public const string T_POPUP_REBUILD_OBJECT = "T_POPUP_REBUILD_OBJECT";
	/// <summary>
	/// SKIP_COOLDOWN and SKIP_COOLDOWN_MIN are separate strings. The MIN form sorts second because
	/// the base is its prefix.
	/// </summary>
	public const string T_POPUP_SKIP_COOLDOWN = "T_POPUP_SKIP_COOLDOWN";
	public const string T_POPUP_SKIP_COOLDOWN_MIN = "T_POPUP_SKIP_COOLDOWN_MIN";
	/// <summary>
	/// Three PRICE entries: FREE, LOCKED and STORED. PRICE_FREE is a different string from the bare
	/// FREE entry and from the FREE entries in both ad groups.
	/// </summary>
	public const string T_PRICE_FREE = "T_PRICE_FREE";
	public const string T_PRICE_LOCKED = "T_PRICE_LOCKED";
	public const string T_PRICE_STORED = "T_PRICE_STORED";
	/// <summary>
	/// The rating group reuses the HEADER, LATER, TEXT and YES shape of the cross-promotion group
	/// and adds LATER_OLD. LATER_OLD sorts right after LATER, before TEXT.
	/// </summary>
	public const string T_RATING_HEADER = "T_RATING_HEADER";
	public const string T_RATING_LATER = "T_RATING_LATER";
	public const string T_RATING_LATER_OLD = "T_RATING_LATER_OLD";
	public const string T_RATING_TEXT = "T_RATING_TEXT";
	public const string T_RATING_YES = "T_RATING_YES";
	/// <summary>
	/// Only NO and PAY have _ANDROID variants in this group, and each variant follows its base.
	/// FREE, HEADER and TEXT have a single form.
	/// </summary>
	public const string T_REMOVE_ADS_FREE = "T_REMOVE_ADS_FREE";
	public const string T_REMOVE_ADS_HEADER = "T_REMOVE_ADS_HEADER";
	public const string T_REMOVE_ADS_NO = "T_REMOVE_ADS_NO";
	public const string T_REMOVE_ADS_NO_ANDROID = "T_REMOVE_ADS_NO_ANDROID";
	public const string T_REMOVE_ADS_PAY = "T_REMOVE_ADS_PAY";
	public const string T_REMOVE_ADS_PAY_ANDROID = "T_REMOVE_ADS_PAY_ANDROID";
	public const string T_REMOVE_ADS_TEXT = "T_REMOVE_ADS_TEXT";
	/// <summary>
	/// This remove-object question and the POPUP_DELETE_OBJECT entry above are two separate
	/// strings. REMOVE_ADS sorts ahead of it because A is less than O.
	/// </summary>
	public const string T_REMOVE_OBJECT_FROM_PASTURE_QUESTION = "T_REMOVE_OBJECT_FROM_PASTURE_QUESTION";
	public const string T_RESTORE_TRANSACTIONS = "T_RESTORE_TRANSACTIONS";
	public const string T_RESTORE_TRANSACTIONS_BIG = "T_RESTORE_TRANSACTIONS_BIG";
	/// <summary>
	/// The TEXT and TITLE forms both have FAILED, GEM and GEMS, but only TEXT has SUCCESS.
	/// Replacing TEXT with TITLE in TEXT_SUCCESS gives a string that is not declared.
	/// </summary>
	public const string T_REWARDED_VIDEO_TEXT_FAILED = "T_REWARDED_VIDEO_TEXT_FAILED";
	public const string T_REWARDED_VIDEO_TEXT_GEM = "T_REWARDED_VIDEO_TEXT_GEM";
	public const string T_REWARDED_VIDEO_TEXT_GEMS = "T_REWARDED_VIDEO_TEXT_GEMS";
	public const string T_REWARDED_VIDEO_TEXT_SUCCESS = "T_REWARDED_VIDEO_TEXT_SUCCESS";
	public const string T_REWARDED_VIDEO_TITLE_FAILED = "T_REWARDED_VIDEO_TITLE_FAILED";
	public const string T_REWARDED_VIDEO_TITLE_GEM = "T_REWARDED_VIDEO_TITLE_GEM";
	public const string T_REWARDED_VIDEO_TITLE_GEMS = "T_REWARDED_VIDEO_TITLE_GEMS";
	/// <summary>
	/// Three scenario entries, COWBOY, FARM and PIRATE, share suffixes with the ITEM_DESC_DECO
	/// variants. LOCKED and TITLE fall between and after them by letter order.
	/// </summary>
	public const string T_SCENARIO_COWBOY = "T_SCENARIO_COWBOY";
	public const string T_SCENARIO_FARM = "T_SCENARIO_FARM";
	public const string T_SCENARIO_LOCKED = "T_SCENARIO_LOCKED";
	public const string T_SCENARIO_PIRATE = "T_SCENARIO_PIRATE";
	public const string T_SCENARIO_TITLE = "T_SCENARIO_TITLE";
	public const string T_SETTINGS_TITLE = "T_SETTINGS_TITLE";
	/// <summary>
	/// The five resource titles here use GEMS, HAPPYSTARS, PETALS, WOOD and WOOL. TEASER_1 and
	/// TEASER_2 use single unpadded digits, unlike most numbered series in this class.
	/// </summary>
	public const string T_SHOP_GEMS_TITLE = "T_SHOP_GEMS_TITLE";
	public const string T_SHOP_HAPPYSTARS_TITLE = "T_SHOP_HAPPYSTARS_TITLE";
	public const string T_SHOP_PETALS_TITLE = "T_SHOP_PETALS_TITLE";
	public const string T_SHOP_TEASER_1 = "T_SHOP_TEASER_1";
	public const string T_SHOP_TEASER_2 = "T_SHOP_TEASER_2";
	public const string T_SHOP_WOOD_TITLE = "T_SHOP_WOOD_TITLE";
	public const string T_SHOP_WOOL_TITLE = "T_SHOP_WOOL_TITLE";
	public const string T_SKIP_CHALLENGE = "T_SKIP_CHALLENGE";
	/// <summary>
	/// Nineteen STATISTICS entries follow. OLDEST_LIVING_SHEEP sorts before OLDEST_SHEEP because L
	/// is less than S after the shared OLDEST_.
	/// </summary>
	public const string T_STATISTICS_COLLECTED_BALLS_OF_WOOL = "T_STATISTICS_COLLECTED_BALLS_OF_WOOL";
	public const string T_STATISTICS_COLLECTED_FLOWER_PETALS = "T_STATISTICS_COLLECTED_FLOWER_PETALS";
	public const string T_STATISTICS_COLLECTED_GEMS = "T_STATISTICS_COLLECTED_GEMS";
	public const string T_STATISTICS_COLLECTED_HAPPY_STARS = "T_STATISTICS_COLLECTED_HAPPY_STARS";
	public const string T_STATISTICS_COLLECTED_WOOD = "T_STATISTICS_COLLECTED_WOOD";
	public const string T_STATISTICS_DAYS_PLAYED = "T_STATISTICS_DAYS_PLAYED";
	/// <summary>
	/// The death entries do not share a common prefix: DEATH_BY_, DIED_OF_, FROZEN_TO_DEATH,
	/// SHEEP_DEATHS and STARVED_TO_DEATH. They are spread through the group by letter order rather
	/// than kept together.
	/// </summary>
	public const string T_STATISTICS_DEATH_BY_LIGHTNING = "T_STATISTICS_DEATH_BY_LIGHTNING";
	public const string T_STATISTICS_DEATH_BY_POISON = "T_STATISTICS_DEATH_BY_POISON";
	public const string T_STATISTICS_DIED_OF_THIRST = "T_STATISTICS_DIED_OF_THIRST";
	public const string T_STATISTICS_EXPERIENCE = "T_STATISTICS_EXPERIENCE";
	public const string T_STATISTICS_FROZEN_TO_DEATH = "T_STATISTICS_FROZEN_TO_DEATH";
	public const string T_STATISTICS_LONGEST_CHAIN_LIGHTNING = "T_STATISTICS_LONGEST_CHAIN_LIGHTNING";
	public const string T_STATISTICS_OLDEST_LIVING_SHEEP = "T_STATISTICS_OLDEST_LIVING_SHEEP";
	public const string T_STATISTICS_OLDEST_SHEEP = "T_STATISTICS_OLDEST_SHEEP";
	public const string T_STATISTICS_SHEEP_DEATHS = "T_STATISTICS_SHEEP_DEATHS";
	public const string T_STATISTICS_SOLVED_BONUS_QUESTS = "T_STATISTICS_SOLVED_BONUS_QUESTS";
	public const string T_STATISTICS_SOLVED_QUESTS = "T_STATISTICS_SOLVED_QUESTS";
	public const string T_STATISTICS_STARVED_TO_DEATH = "T_STATISTICS_STARVED_TO_DEATH";
	public const string T_STATISTICS_TITLE = "T_STATISTICS_TITLE";
	/// <summary>
	/// The STORAGE titles use PETAL and STARS, while the SHOP titles use PETALS and HAPPYSTARS. The
	/// suffixes do not carry over from one group to the other unchanged.
	/// </summary>
	public const string T_STORAGE_GEMS_TITLE = "T_STORAGE_GEMS_TITLE";
	public const string T_STORAGE_PETAL_TITLE = "T_STORAGE_PETAL_TITLE";
	public const string T_STORAGE_STARS_TITLE = "T_STORAGE_STARS_TITLE";
	/// <summary>
	/// STORAGE_UPGRADE and the UPGRADE_STORAGE entry near the end contain the same two words in
	/// swapped order. They are two different strings, so matching one never catches the other.
	/// </summary>
	public const string T_STORAGE_UPGRADE = "T_STORAGE_UPGRADE";
	public const string T_STORAGE_WOOD_TITLE = "T_STORAGE_WOOD_TITLE";
	public const string T_STORAGE_WOOL_TITLE = "T_STORAGE_WOOL_TITLE";
	/// <summary>
	/// FEMALE and MALE come in one TOMBSTONE pair, with HEADLINE between them by letter order.
	/// TOO_MANY_SHEEP follows because TOM is less than TOO.
	/// </summary>
	public const string T_TOMBSTONE_FEMALE = "T_TOMBSTONE_FEMALE";
	public const string T_TOMBSTONE_HEADLINE = "T_TOMBSTONE_HEADLINE";
	public const string T_TOMBSTONE_MALE = "T_TOMBSTONE_MALE";
	public const string T_TOO_MANY_SHEEP = "T_TOO_MANY_SHEEP";
	/// <summary>
	/// Eighty-five TUTORIAL entries begin here. Most steps use two-digit numbers, so a topic's
	/// steps sort in order up to _99.
	/// </summary>
	public const string T_TUTORIAL_BALLOONS = "T_TUTORIAL_BALLOONS";
	/// <summary>
	/// CAMPFIRE_01_NIGHT and CAMPFIRE_01_WOOD sort between _01 and _02 because they extend _01.
	/// They are extra forms of the first step and do not shift the numbering of the later steps.
	/// </summary>
	public const string T_TUTORIAL_CAMPFIRE_01 = "T_TUTORIAL_CAMPFIRE_01";
	public const string T_TUTORIAL_CAMPFIRE_01_NIGHT = "T_TUTORIAL_CAMPFIRE_01_NIGHT";
	public const string T_TUTORIAL_CAMPFIRE_01_WOOD = "T_TUTORIAL_CAMPFIRE_01_WOOD";
	public const string T_TUTORIAL_CAMPFIRE_02 = "T_TUTORIAL_CAMPFIRE_02";
	public const string T_TUTORIAL_CAMPFIRE_03 = "T_TUTORIAL_CAMPFIRE_03";
	public const string T_TUTORIAL_CAMPFIRE_04 = "T_TUTORIAL_CAMPFIRE_04";
	public const string T_TUTORIAL_CLOUDS_01 = "T_TUTORIAL_CLOUDS_01";
	public const string T_TUTORIAL_CLOUDS_02 = "T_TUTORIAL_CLOUDS_02";
	public const string T_TUTORIAL_CLOUDS_SPLIT_01 = "T_TUTORIAL_CLOUDS_SPLIT_01";
	public const string T_TUTORIAL_CLOUDS_SPLIT_02 = "T_TUTORIAL_CLOUDS_SPLIT_02";
	public const string T_TUTORIAL_DISRUPT_01 = "T_TUTORIAL_DISRUPT_01";
	public const string T_TUTORIAL_DISRUPT_02 = "T_TUTORIAL_DISRUPT_02";
	public const string T_TUTORIAL_DRINK_WATER = "T_TUTORIAL_DRINK_WATER";
	public const string T_TUTORIAL_EAT_01 = "T_TUTORIAL_EAT_01";
	public const string T_TUTORIAL_EAT_02 = "T_TUTORIAL_EAT_02";
	public const string T_TUTORIAL_EAT_03 = "T_TUTORIAL_EAT_03";
	public const string T_TUTORIAL_EAT_04 = "T_TUTORIAL_EAT_04";
	/// <summary>
	/// FLOWERS_01 to _06 come before the three FLOWER_PETALS entries because S (0x53) is less than
	/// the underscore (0x5F).
	/// </summary>
	public const string T_TUTORIAL_FLOWERS_01 = "T_TUTORIAL_FLOWERS_01";
	public const string T_TUTORIAL_FLOWERS_02 = "T_TUTORIAL_FLOWERS_02";
	public const string T_TUTORIAL_FLOWERS_03 = "T_TUTORIAL_FLOWERS_03";
	public const string T_TUTORIAL_FLOWERS_04 = "T_TUTORIAL_FLOWERS_04";
	public const string T_TUTORIAL_FLOWERS_05 = "T_TUTORIAL_FLOWERS_05";
	public const string T_TUTORIAL_FLOWERS_06 = "T_TUTORIAL_FLOWERS_06";
	public const string T_TUTORIAL_FLOWER_PETALS_01 = "T_TUTORIAL_FLOWER_PETALS_01";
	public const string T_TUTORIAL_FLOWER_PETALS_02 = "T_TUTORIAL_FLOWER_PETALS_02";
	public const string T_TUTORIAL_FLOWER_PETALS_03 = "T_TUTORIAL_FLOWER_PETALS_03";
	public const string T_TUTORIAL_GAMEPAD = "T_TUTORIAL_GAMEPAD";
	public const string T_TUTORIAL_HAPPY_STARS_01 = "T_TUTORIAL_HAPPY_STARS_01";
	public const string T_TUTORIAL_HAPPY_STARS_02 = "T_TUTORIAL_HAPPY_STARS_02";
	public const string T_TUTORIAL_HAT_01 = "T_TUTORIAL_HAT_01";
	public const string T_TUTORIAL_HAT_02 = "T_TUTORIAL_HAT_02";
	public const string T_TUTORIAL_INCREASE_STORAGE_01 = "T_TUTORIAL_INCREASE_STORAGE_01";
	public const string T_TUTORIAL_ITEM_01 = "T_TUTORIAL_ITEM_01";
	public const string T_TUTORIAL_LEVELUP_01 = "T_TUTORIAL_LEVELUP_01";
	public const string T_TUTORIAL_LEVELUP_02 = "T_TUTORIAL_LEVELUP_02";
	public const string T_TUTORIAL_LIGHTNING_01 = "T_TUTORIAL_LIGHTNING_01";
	public const string T_TUTORIAL_LIGHTNING_02 = "T_TUTORIAL_LIGHTNING_02";
	/// <summary>
	/// The LONGPRESS numbered steps come before LONGPRESS_SHEEP_01 to _03 because digits sort
	/// before letters. The two series keep separate numbering.
	/// </summary>
	public const string T_TUTORIAL_LONGPRESS_01 = "T_TUTORIAL_LONGPRESS_01";
	public const string T_TUTORIAL_LONGPRESS_02 = "T_TUTORIAL_LONGPRESS_02";
	public const string T_TUTORIAL_LONGPRESS_SHEEP_01 = "T_TUTORIAL_LONGPRESS_SHEEP_01";
	public const string T_TUTORIAL_LONGPRESS_SHEEP_02 = "T_TUTORIAL_LONGPRESS_SHEEP_02";
	public const string T_TUTORIAL_LONGPRESS_SHEEP_03 = "T_TUTORIAL_LONGPRESS_SHEEP_03";
	public const string T_TUTORIAL_MUSHROOM_01 = "T_TUTORIAL_MUSHROOM_01";
	public const string T_TUTORIAL_MUSHROOM_02 = "T_TUTORIAL_MUSHROOM_02";
	public const string T_TUTORIAL_MUSHROOM_03 = "T_TUTORIAL_MUSHROOM_03";
	public const string T_TUTORIAL_MUSHROOM_04 = "T_TUTORIAL_MUSHROOM_04";
	public const string T_TUTORIAL_MUSHROOM_05 = "T_TUTORIAL_MUSHROOM_05";
	public const string T_TUTORIAL_OVERVIEW = "T_TUTORIAL_OVERVIEW";
	public const string T_TUTORIAL_PASTURE_01 = "T_TUTORIAL_PASTURE_01";
	public const string T_TUTORIAL_PASTURE_02 = "T_TUTORIAL_PASTURE_02";
	public const string T_TUTORIAL_PHOTO_01 = "T_TUTORIAL_PHOTO_01";
	public const string T_TUTORIAL_PHOTO_02 = "T_TUTORIAL_PHOTO_02";
	public const string T_TUTORIAL_PLANT_FLOWERS_01 = "T_TUTORIAL_PLANT_FLOWERS_01";
	public const string T_TUTORIAL_PLANT_FLOWERS_02 = "T_TUTORIAL_PLANT_FLOWERS_02";
	public const string T_TUTORIAL_PLAY_01 = "T_TUTORIAL_PLAY_01";
	public const string T_TUTORIAL_PLAY_02 = "T_TUTORIAL_PLAY_02";
	public const string T_TUTORIAL_POKE_SHEEP_01 = "T_TUTORIAL_POKE_SHEEP_01";
	public const string T_TUTORIAL_POKE_SHEEP_02 = "T_TUTORIAL_POKE_SHEEP_02";
	public const string T_TUTORIAL_POKE_SHEEP_03 = "T_TUTORIAL_POKE_SHEEP_03";
	/// <summary>
	/// The tutorial names use PUDDLE, singular, with LARGE having three steps and SMALL two. LARGE
	/// sorts first.
	/// </summary>
	public const string T_TUTORIAL_PUDDLE_LARGE_01 = "T_TUTORIAL_PUDDLE_LARGE_01";
	public const string T_TUTORIAL_PUDDLE_LARGE_02 = "T_TUTORIAL_PUDDLE_LARGE_02";
	public const string T_TUTORIAL_PUDDLE_LARGE_03 = "T_TUTORIAL_PUDDLE_LARGE_03";
	public const string T_TUTORIAL_PUDDLE_SMALL_01 = "T_TUTORIAL_PUDDLE_SMALL_01";
	public const string T_TUTORIAL_PUDDLE_SMALL_02 = "T_TUTORIAL_PUDDLE_SMALL_02";
	public const string T_TUTORIAL_RATEME_01 = "T_TUTORIAL_RATEME_01";
	public const string T_TUTORIAL_ROLL_01 = "T_TUTORIAL_ROLL_01";
	public const string T_TUTORIAL_ROLL_02 = "T_TUTORIAL_ROLL_02";
	public const string T_TUTORIAL_SEESAW_01 = "T_TUTORIAL_SEESAW_01";
	public const string T_TUTORIAL_SHOP_01 = "T_TUTORIAL_SHOP_01";
	public const string T_TUTORIAL_SHOP_02 = "T_TUTORIAL_SHOP_02";
	public const string T_TUTORIAL_SWING_01 = "T_TUTORIAL_SWING_01";
	public const string T_TUTORIAL_THROW_01 = "T_TUTORIAL_THROW_01";
	public const string T_TUTORIAL_THROW_02 = "T_TUTORIAL_THROW_02";
	public const string T_TUTORIAL_THUNDER_01 = "T_TUTORIAL_THUNDER_01";
	public const string T_TUTORIAL_THUNDER_02 = "T_TUTORIAL_THUNDER_02";
	public const string T_TUTORIAL_THUNDER_03 = "T_TUTORIAL_THUNDER_03";
	public const string T_TUTORIAL_TRAMPOLINE = "T_TUTORIAL_TRAMPOLINE";
	public const string T_TUTORIAL_TREE_01 = "T_TUTORIAL_TREE_01";
	public const string T_TUTORIAL_TREE_02 = "T_TUTORIAL_TREE_02";
	public const string T_TUTORIAL_TREE_03 = "T_TUTORIAL_TREE_03";
	public const string T_TUTORIAL_TURN_01 = "T_TUTORIAL_TURN_01";
	public const string T_TUTORIAL_WELL = "T_TUTORIAL_WELL";
	public const string T_TUTORIAL_WOOL_01 = "T_TUTORIAL_WOOL_01";
	public const string T_TUTORIAL_WOOL_02 = "T_TUTORIAL_WOOL_02";
	/// <summary>
	/// UPGRADE_STORAGE is separate from STORAGE_UPGRADE above, with the words in reverse order.
	/// </summary>
	public const string T_UPGRADE_STORAGE = "T_UPGRADE_STORAGE";
	/// <summary>
	/// VIDEO_TEXT and VIDEO_TEXT_2 follow the same unpadded style as SADDLE_2. The unnumbered base
	/// entry comes first.
	/// </summary>
	public const string T_VIDEO_TEXT = "T_VIDEO_TEXT";
	public const string T_VIDEO_TEXT_2 = "T_VIDEO_TEXT_2";
	/// <summary>
	/// The bare POPUP_TEXT entry is followed by _01 and _02, each a separate string. This is the
	/// last entry, since X is the highest leading letter after T_ in the class.
	/// </summary>
	public const string T_XPERIA_REWARDS_POPUP_TEXT = "T_XPERIA_REWARDS_POPUP_TEXT";
	public const string T_XPERIA_REWARDS_POPUP_TEXT_01 = "T_XPERIA_REWARDS_POPUP_TEXT_01";
	public const string T_XPERIA_REWARDS_POPUP_TEXT_02 = "T_XPERIA_REWARDS_POPUP_TEXT_02";
}
