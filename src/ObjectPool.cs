/*
 * Keeps a reusable supply of prefab instances for each ObjectType, so gameplay code can take
 * objects and give them back instead of creating and destroying them. A singleton runs a staged
 * loading sequence through Initialize. That sequence maps every type to its resource paths, loads
 * the prefabs whose load requirement holds, and pre-creates idle instances spread over several
 * calls under a time budget. GetObject hands out an instance by enabling, resetting and activating
 * it; PoolObject or TryToPoolObject takes it back by disabling it and parking it under a hidden
 * root. Per-type pasture lists track handed-out objects, and ReloadObjectPool or
 * RemovedUnusedObjects rebuild or trim the pools when load requirements change.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

using UnityEngine;

/// <summary>
/// Callers reach the single instance through GetInstance. Initialize must have reported 1 before
/// GetObject, PoolObject or the pasture queries are used, because the dictionaries they index are
/// built during loading.
/// </summary>
public class ObjectPool
{
    #region Enums

    /// <summary>
    /// Every value except kNone becomes a key of the prefab, pool and pasture dictionaries. Each
    /// such value must get at least one prefab path in Init, or loading throws
    /// MissingComponentException. The capitalised word after the leading character, such as Prop in
    /// kPropTree, names the scene group that a handed-out object is parented to.
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        /// Skipped when the dictionaries are built, so it has no entries and looking it up in any
        /// of them throws KeyNotFoundException.
        /// </summary>
        kNone = 0,

        kConsumableGrass,
        kConsumableFlower,
        kConsumableMushroom,
        kConsumableHerb,
        kConsumableClover,
        kPuddlePuddle,

        kSheepAdult,
        kSheepBaby,
        kSheepLightning,
        kSheepShop,
        kCloudCloud,
        kPropTrampoline,
        kPropSwing,
        kPropSeesaw,
        kPropCampfire,
        kPropStone,
        kPropFence,
        kPropTree,
        kPropAppleTree,
        kConsumableGrassSeedling,
        kConsumableFlowerSeedling,
        kConsumableHerbSeedling,
        kPropTreeSeedling,
        kPropAppleTreeSeedling,
        kPropGrassBag,
        kPropFlowerBag,
        kPropHerbBag,
        kPropTreeBag,
        kPropAppleTreeBag,
        kDefaultExpBubble,
        kDefaultResourceGem,
        kDefaultResourceStar,
        kDefaultResourcePetal,
        kDefaultResourceWood,
        kDefaultResourceWool,
        kPropWell,
        kDefaultWaterBucket,
        kParticleHitFeedback,
        kSheepDying,
        kPropBananaTree,
        kPropBananaTreeBag,
        kPropBananaTreeSeedling,
        kPropBlackberryBush,
        kPropBarrow,
        kPropBirdhouse,

        kPropAxe,
        kPropBarrel,
        kPropBottle,
        kPropBrokenBarrel,
        kPropBrokenWheel,
        kPropCactus,
        kPropFigurehead,
        kPropGold,
        kPropHeylevers,
        kPropPinwheel,
        kPropScarecrow,
        kPropLamp,
        kPropLeather,
        kPropSaber,
        kPropSaddle,
        kPropSkeleton,
        kPropSkull,
        kPropStake,
        kPropSteeringWheel,
        kPropBlackberryBushBag,
        kPropBlackberryBushSeedling,
        kPropAnchor,


        kBalloonTutorial,
        kBalloonChallenge,
        kSheepHeart,
        kParticleHitFeedbackNegative,
        kSheepTrampoline,
        kPropTreasure,
        kPropFishTrap,
        kPropBottleShip,
        kPropReeling,
        kPropParrot,
        kBalloonChallengeGem,
        kPropTombstone,
        kPropTombstoneSpecial,
        kConsumableWateringCan,
        kPropBottles,
        kPropResurrection,
        kPropTumbleweed,
        kRewardedVideoBalloon,
        kPropCactusSeedlingBag,
        kPropCactusSeedling,

        kFruitApple,
        kFruitBanana,
        kFruitBlackberry,
    }

    /// <summary>
    /// Steps of Init in the order they run. Each call performs one step and moves to the next when
    /// that step is finished; kCreateObjects can take several calls.
    /// </summary>
    private enum LoadingState
    {
        kNone = 0,
        kLoadPrefabs_01 = 1,
        kLoadPrefabs_02,
        kInitDictionaries,
        kCreateObjects,
        kFinalize,
        kLoaded,
    }
    #endregion

    #region PoolObjecType

    /// <summary>
    /// Per-type record. Paths, loaded prefabs and pool queues share indices, so variant j always
    /// means paths[j] and prefabs[j].
    /// </summary>
    private class TypeToPrefab
    {
        /// <summary>
        /// Component type added to every instance created for this type. It must derive from
        /// SaveGameObjectPool, because CreateObject casts the added component to that type and sets
        /// fields on it.
        /// </summary>
        public Type saveGameType;
        public List<string> paths;
        /// <summary>
        /// Null means the type is always loaded; see ShouldBeLoaded.
        /// </summary>
        public PoolLoadRequirement loadRequirement;

        public TypeToPrefab(Type _saveGameType)
        {
            saveGameType = _saveGameType;
            paths = new List<string>();
            prefabs = new List<GameObject>();
            loadRequirement = null;
            // Defaults to one instance per variant; AddPrefab overwrites it.
            instancesToLoad = 1;
            mIsLoaded = false;
        }

        public List<GameObject> prefabs { get; private set; }

        /// <summary>
        /// Number of idle instances AddObject pre-creates per variant. GetObject creates more on
        /// demand when a variant's queue runs empty, so this is a starting size, not a limit.
        /// </summary>
        public int instancesToLoad;

        private bool mIsLoaded;

        /// <summary>
        /// Loads each path with Resources.Load in path order, so prefabs[j] matches paths[j]. The
        /// loaded flag turns repeat calls into no-ops. A path that yields no prefab throws
        /// MissingReferenceException.
        /// </summary>
        public void LoadPrefabs()
        {
            if (!mIsLoaded)
            {
                mIsLoaded = true;
                for (int i = 0; i < paths.Count; i++)
                {
                    var go = Resources.Load<GameObject>(paths[i]);
                    if (go != null)
                    {
                        prefabs.Add(go);
                    }
                    else { throw new MissingReferenceException("No prefab found at path: " + paths[i]); }
                }
            }
        }

        /// <summary>
        /// Drops the prefab references and clears the flag, so a later LoadPrefabs loads them
        /// again. ReloadObjectPool and RemovedUnusedObjects call Resources.UnloadUnusedAssets after
        /// their pass.
        /// </summary>
        public void UnloadPrefabs()
        {
            if (mIsLoaded)
            {
                mIsLoaded = false;
                prefabs.Clear();
            }
        }

        /// <summary>
        /// Asked on every pool rebuild, by CreateObjectPools and DestroyUnusedObjects, to decide
        /// whether this type's prefabs and instances should exist.
        /// </summary>
        public bool ShouldBeLoaded()
        {
            if (loadRequirement == null) { return true; }
            return loadRequirement.IsFulfilled();
        }
    }

    /// <summary>
    /// Condition that decides whether a type's pool is built. It is evaluated again on each
    /// rebuild, so its answer can change between rebuilds.
    /// </summary>
    private abstract class PoolLoadRequirement
    {
        protected PoolLoadRequirement()
        {
        }

        public abstract bool IsFulfilled();
    }

    /// <summary>
    /// Ties a type to one environment. kUndefined means no restriction. With no environments
    /// manager the type is not loaded. Otherwise the type loads only while CurrentEnvironment
    /// equals the stored value, so changing environment and running ReloadObjectPool swaps which
    /// environment props have pools.
    /// </summary>
    private class PoolLoadByEnvironmentRequirement : PoolLoadRequirement
    {
        private Environments mEnvironment = Environments.kUndefined;

        public PoolLoadByEnvironmentRequirement(Environments environment)
            : base()
        {
            mEnvironment = environment;
        }

        public override bool IsFulfilled()
        {
            if (mEnvironment == Environments.kUndefined) { return true; }

            if (GlobalGameObjects.EnvironmentsManager == null) { return false; }

            return mEnvironment == GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
        }
    }
    #endregion

    #region Variables

    /// <summary>
    /// Static, so the early return in Initialize sees it. Only the kFinalize step sets it, and
    /// Reset() clears it.
    /// </summary>
    public static bool isInitialized = false;

    /// <summary>
    /// Budget in seconds of real time for each call of CreateObjectPools or DestroyUnusedObjects.
    /// Init also returns this value as the progress after its first prefab step.
    /// </summary>
    private const float MAX_TIME_TO_LOAD_PER_FRAME = 0.1f;

    /// <summary>
    /// Starts at kNone, the default enum value, and only Init advances it.
    /// </summary>
    private LoadingState mLoadingState;

    /// <summary>
    /// Maps a lowercase group name to its parent transform under mRoot; GetParentForType creates
    /// entries lazily.
    /// </summary>
    private Dictionary<string, Transform> mParents;
    private GameObject mRoot;
    /// <summary>
    /// Parent of every idle instance; a handed-out object moves to a group under mRoot.
    /// </summary>
    private GameObject mDisabledRoot;
    private Dictionary<ObjectType, TypeToPrefab> mObjectTypeToPrefab;
    /// <summary>
    /// One queue of idle instances per variant. The entry is null for a type whose requirement
    /// failed at the last rebuild, and GetObject then returns null.
    /// </summary>
    private Dictionary<ObjectType, Queue<GameObject>[]> mObjectPools;
    /// <summary>
    /// Per-type list of handed-out objects counted as being in the pasture. GetObject,
    /// ProcessStartObjects and AddObjectToObjectsInPasture add to it; PoolObject removes from it.
    /// </summary>
    private Dictionary<ObjectType, List<GameObject>> mObjectsInPasture;
    /// <summary>
    /// Runs in step with mObjectPools: every enqueue or dequeue of an idle instance has a matching
    /// flag, so the two queues of a variant keep the same length. True marks an instance fresh from
    /// CreateObject; false marks one returned through PoolObject that needs Reset before reuse.
    /// </summary>
    private Dictionary<ObjectType, Queue<bool>[]> mIsObjectReset;
    /// <summary>
    /// Counts the instances created per variant, including those CreateObject makes on demand for
    /// GetObject.
    /// </summary>
    private Dictionary<ObjectType, int[]> mObjectPoolSizes;

    // ------------------------------------------------------------------------

    private Dictionary<ObjectType, TypeToPrefab>.Enumerator mDictenumerator;
    /// <summary>
    /// Shared cursor of the time-sliced passes. The enumerator keeps its place in
    /// mObjectTypeToPrefab between calls, and mDictIndex counts types processed so far for the
    /// progress fraction. Both ReloadObjectPool and RemovedUnusedObjects reset them, so only one of
    /// these passes should run at a time, and no keys may be added to mObjectTypeToPrefab while one
    /// is running.
    /// </summary>
    private int mDictIndex;
    #endregion

    #region Singleton

    private static ObjectPool instance = null;

    private ObjectPool()
    {

    }

    /// <summary>
    /// Creates the single instance lazily. Reset() clears it, so the next call builds a fresh pool
    /// whose loading starts again at kNone.
    /// </summary>
    public static ObjectPool GetInstance()
    {
        if (instance == null)
        {
            instance = new ObjectPool();
        }

        return instance;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Adopts every active scene object carrying SaveGameObjectPool that has not been initialized
    /// yet. It runs the same OnCreated and OnActivated callbacks a pooled object gets, so these
    /// objects behave like ones from GetObject. It needs mObjectsInPasture, which Init builds in
    /// its first prefab step.
    /// </summary>
    public void ProcessStartObjects()
    {
        var startObjects = UnityEngine.Object.FindObjectsOfType<SaveGameObjectPool>();
        for (int i = 0; i < startObjects.Length; i++)
        {
            // The initialized flag, set here and in CreateObject, keeps objects from being
            // processed twice, including pool instances.
            if (startObjects[i].isInitialized) { continue; }
            InitializeObject(startObjects[i].gameObject);
            Activate(startObjects[i].gameObject);
            SaveGameObjectPool saveGameObjectPool = startObjects[i];
            saveGameObjectPool.SetInitialized();
            PlaceableObject placeableObject = saveGameObjectPool.GetComponent<PlaceableObject>();

            if (placeableObject != null)
            {
                // Only objects with a PlaceableObject component get their height adjusted.
                placeableObject.AdjustHeight();
            }

            // An object whose PastureLimitCheck reports it outside the pasture is still
            // initialized and activated, but it is not added to the pasture list.
            PastureLimitCheck temp = saveGameObjectPool.GetComponent<PastureLimitCheck>();
            if (temp != null)
            {
                if (temp.isOutsidePasture) continue;
            }

            // The object's type indexes the pasture map, which holds every value except kNone.
            mObjectsInPasture[startObjects[i].type].Add(startObjects[i].gameObject);
        }
    }
    /// <summary>
    /// Initializes the object pool.
    /// </summary>
    /// <param name="loadInstant">Runs all loading steps at once when true, otherwise advances one loading step</param>
    public float Initialize(bool loadInstant)
    {
        // Returns 1 as soon as loading has finished, so callers can poll this every frame.
        if (isInitialized) { return 1f; }
        if (loadInstant)
        {
            // Repeats Init until it reports 1, so every step, including the time-sliced pool
            // creation, completes within this one call.
            for (float loadProgress = 0.0f; loadProgress < 1f; loadProgress = Init())
            {
                // Initialize
            }

            return 1f;
        }
        else
        {
            // Runs a single step; the caller polls again until 1 is returned. Reported progress
            // goes 0, 0.1, 0.2, 0.4, then from 0.4 up to 0.95 while pools are created, and finally
            // 1.
            return Init();
        }
    }

    /// <summary>
    /// Performs the step named by mLoadingState, moves the state on when that step is finished, and
    /// returns overall progress between 0 and 1.
    /// </summary>
    private float Init()
    {
        // Balloons and the adult and baby sheep get SaveGameObjectPoolGlobal as their component
        // type; every other registration uses SaveGameObjectPoolSpecific.
        Type globalType = typeof(SaveGameObjectPoolGlobal);
        Type specificType = typeof(SaveGameObjectPoolSpecific);

        switch (mLoadingState)
        {
            case LoadingState.kNone:
                mLoadingState = LoadingState.kLoadPrefabs_01;
                // The first call only advances the state, so the first progress reported is 0.
                return 0;
            case LoadingState.kLoadPrefabs_01:
                // Every type starts as a TypeToPrefab with specificType, one instance and no
                // paths; the AddPrefab calls below fill these in.
                mObjectTypeToPrefab = new Dictionary<ObjectType, TypeToPrefab>();

                mObjectsInPasture = new Dictionary<ObjectType, List<GameObject>>();

                // create a map of object types to paths that hold prefabs
                foreach (ObjectType enumValue in Enum.GetValues(typeof(ObjectType)))
                {
                    if (enumValue == ObjectType.kNone)
                    {
                        // ignore
                    }
                    else
                    {
                        mObjectTypeToPrefab.Add(enumValue, new TypeToPrefab(specificType));
                        mObjectsInPasture.Add(enumValue, new List<GameObject>());
                    }
                }

                // One requirement object can be shared by many types, because it only stores the
                // environment and checks it each time it is asked.
                PoolLoadByEnvironmentRequirement environmentFarmRequirement = new PoolLoadByEnvironmentRequirement(Environments.kFarm);
                // Variant numbers follow path order: here variant 0 is prefGrass_01 and variant 3
                // is prefGrass_04.
                AddPrefab(ObjectType.kConsumableGrass, 1, specificType,
                    "Prefabs/Consumables/prefGrass_01",
                    "Prefabs/Consumables/prefGrass_02",
                    "Prefabs/Consumables/prefGrass_03",
                    "Prefabs/Consumables/prefGrass_04");
                AddPrefab(ObjectType.kPuddlePuddle, 1, specificType, "Prefabs/Consumables/prefPuddle");
                AddPrefab(ObjectType.kConsumableClover, 1, specificType,
                    "Prefabs/Consumables/prefClover_01",
                    "Prefabs/Consumables/prefClover_02",
                    "Prefabs/Consumables/prefClover_03",
                    "Prefabs/Consumables/prefClover_04");
                AddPrefab(ObjectType.kConsumableFlower, 1, specificType,
                    "Prefabs/Consumables/prefFlower_01",
                    "Prefabs/Consumables/prefFlower_02");

                AddPrefab(ObjectType.kConsumableMushroom, 1, specificType,
                    "Prefabs/Consumables/prefMushroom_01",
                    "Prefabs/Consumables/prefMushroom_02",
                    "Prefabs/Consumables/prefMushroom_03");

                AddPrefab(ObjectType.kConsumableHerb, 1, specificType,
                    "Prefabs/Consumables/prefHerb_01",
                    "Prefabs/Consumables/prefHerb_02",
                    "Prefabs/Consumables/prefHerb_03",
                    "Prefabs/Consumables/prefHerb_04");

                AddPrefab(ObjectType.kSheepAdult, 1, globalType, "Prefabs/Sheep/prefab_sheep_man");
                AddPrefab(ObjectType.kSheepBaby, 1, globalType, "Prefabs/Sheep/prefab_sheep_baby");
                AddPrefab(ObjectType.kSheepLightning, 1, specificType, "Prefabs/Sheep/prefab_sheep_man_flashed");
                AddPrefab(ObjectType.kCloudCloud, 1, specificType, "Prefabs/Cloud/Cloud");
                AddPrefab(ObjectType.kPropTrampoline, 1, specificType, "Prefabs/Props/Toys/prefTrampolineDecay");
                AddPrefab(ObjectType.kPropSwing, 1, specificType, "Prefabs/Props/Toys/prefSwingDecay");
                AddPrefab(ObjectType.kPropSeesaw, 1, specificType, "Prefabs/Props/Toys/prefSeeSawDecay");
                AddPrefab(ObjectType.kPropCampfire, 1, specificType, "Prefabs/Props/prefFireDecay");
                AddPrefab(ObjectType.kPropAppleTree, 1, specificType, "Prefabs/Props/Trees/prefTreeDecay_appletree");
                AddPrefab(ObjectType.kPropBananaTree, 1, specificType, "Prefabs/Props/Trees/prefTreeDecay_bananatree");
                AddPrefab(ObjectType.kPropBlackberryBush, 1, specificType, "Prefabs/Props/prefBlackberryBush");
                AddPrefab(ObjectType.kPropBlackberryBushBag, 1, specificType, "Prefabs/Seedlings/Bags/prefBlackberryBushBag");
                AddPrefab(ObjectType.kPropBlackberryBushSeedling, 1, specificType, "Prefabs/Seedlings/prefBlackberryBushSeedling");
                AddPrefab(ObjectType.kPropTree, 1, specificType, "Prefabs/Props/Trees/prefTreeDecay_001", "Prefabs/Props/Trees/prefTreeDecay_002", "Prefabs/Props/Trees/prefTreeDecay_003", "Prefabs/Props/Trees/prefTreeDecay_004", "Prefabs/Props/Trees/prefTreeDecay_005");
                AddPrefab(ObjectType.kPropFence, 1, specificType, "Prefabs/Props/Fences/prefFenceComplete");
                AddPrefab(ObjectType.kPropStone, 1, specificType, "Prefabs/Props/Stones/prefStoneComplete");
                AddPrefab(ObjectType.kPropTreeSeedling, 1, specificType, "Prefabs/Seedlings/prefTreeSeedling");
                AddPrefab(ObjectType.kConsumableGrassSeedling, 1, specificType, "Prefabs/Seedlings/prefGrassSeedling");
                AddPrefab(ObjectType.kConsumableFlowerSeedling, 1, specificType, "Prefabs/Seedlings/prefFlowerSeedling", "Prefabs/Seedlings/prefFlowerSeedlingBig");
                AddPrefab(ObjectType.kConsumableHerbSeedling, 1, specificType, "Prefabs/Seedlings/prefHerbSeedling");
                AddPrefab(ObjectType.kPropAppleTreeSeedling, 1, specificType, "Prefabs/Seedlings/prefAppleTreeSeedling");
                AddPrefab(ObjectType.kPropBananaTreeSeedling, 1, specificType, "Prefabs/Seedlings/prefBananaTreeSeedling");
                AddPrefab(ObjectType.kPropAppleTreeBag, 1, specificType, "Prefabs/Seedlings/Bags/prefAppleTreeBag");
                AddPrefab(ObjectType.kPropBananaTreeBag, 1, specificType, "Prefabs/Seedlings/Bags/prefBananaTreeBag");
                AddPrefab(ObjectType.kPropTreeBag, 1, specificType, "Prefabs/Seedlings/Bags/prefTreeBag");
                AddPrefab(ObjectType.kPropGrassBag, 1, specificType, "Prefabs/Seedlings/Bags/prefGrassBag");
                AddPrefab(ObjectType.kPropFlowerBag, 1, specificType, "Prefabs/Seedlings/Bags/prefFlowerBag");
                AddPrefab(ObjectType.kPropHerbBag, 1, specificType, "Prefabs/Seedlings/Bags/prefHerbBag");
                AddPrefab(ObjectType.kSheepShop, 1, specificType, "Prefabs/Sheep/prefBuySheep");
                AddPrefab(ObjectType.kDefaultExpBubble, 1, specificType, "Prefabs/General/prefExpBubble");
                AddPrefab(ObjectType.kDefaultResourceGem, 1, specificType, "Prefabs/InGameResources/GemResource");
                AddPrefab(ObjectType.kDefaultResourceStar, 1, specificType, "Prefabs/InGameResources/StarResource", "Prefabs/InGameResources/prefabHappyStar");
                AddPrefab(ObjectType.kDefaultResourcePetal, 1, specificType, "Prefabs/InGameResources/PetalResource");
                AddPrefab(ObjectType.kDefaultResourceWood, 1, specificType, "Prefabs/InGameResources/WoodResource");
                AddPrefab(ObjectType.kDefaultResourceWool, 1, specificType, "Prefabs/InGameResources/WoolResource");
                AddPrefab(ObjectType.kPropWell, 1, specificType, "Prefabs/Props/prefWellDecay");
                AddPrefab(ObjectType.kDefaultWaterBucket, 1, specificType, "Prefabs/Consumables/prefBucket");
                AddPrefab(ObjectType.kParticleHitFeedback, 1, specificType, "Prefabs/prefabFeedbackParticle");
                AddPrefab(ObjectType.kParticleHitFeedbackNegative, 1, specificType, "Prefabs/prefabFeedbackNegativeParticle");
                AddPrefab(ObjectType.kSheepDying, 1, specificType, "Sheep/prefab_sheep_man_die");

                AddPrefab(ObjectType.kPropBrokenBarrel, 1, specificType, "Prefabs/Props/prefBrokenBarrelComplete");

                // Types given environmentFarmRequirement have pools only while the farm
                // environment is current.
                AddPrefab(ObjectType.kPropBarrow, 1, specificType, environmentFarmRequirement, "Prefabs/Props/FarmObjects/pref_barrow");
                AddPrefab(ObjectType.kPropBirdhouse, 1, specificType, environmentFarmRequirement, "Prefabs/Props/FarmObjects/pref_birdhouse");

                AddPrefab(ObjectType.kPropBrokenWheel, 1, specificType, environmentFarmRequirement, "Prefabs/Props/FarmObjects/pref_brokenwheel");

                AddPrefab(ObjectType.kPropHeylevers, 1, specificType, environmentFarmRequirement, "Prefabs/Props/FarmObjects/pref_heylevers");
                AddPrefab(ObjectType.kPropPinwheel, 1, specificType, environmentFarmRequirement, "Prefabs/Props/FarmObjects/pref_pinwheel");
                AddPrefab(ObjectType.kPropScarecrow, 1, specificType, environmentFarmRequirement, "Prefabs/Props/FarmObjects/pref_scarecrow");

                // Registration is split across two calls, and this one reports progress 0.1.
                mLoadingState = LoadingState.kLoadPrefabs_02;
                return MAX_TIME_TO_LOAD_PER_FRAME;
            case LoadingState.kLoadPrefabs_02:
                // The pirate and wild west requirements gate their props the same way the farm
                // requirement does above.
                PoolLoadByEnvironmentRequirement environmentPirateRequirement = new PoolLoadByEnvironmentRequirement(Environments.kPirate);
                PoolLoadByEnvironmentRequirement environmentWildWestRequirement = new PoolLoadByEnvironmentRequirement(Environments.kWildWest);

                // -----------------------------------------------------------------

                AddPrefab(ObjectType.kPropBottle, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/bottle");
                AddPrefab(ObjectType.kPropSteeringWheel, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/steering wheel");
                AddPrefab(ObjectType.kPropFigurehead, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/figurehead");
                AddPrefab(ObjectType.kPropBarrel, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/BarrelComplete");
                AddPrefab(ObjectType.kPropSaber, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/SaberComplete");

                AddPrefab(ObjectType.kPropAxe, 1, specificType, environmentWildWestRequirement, "Prefabs/Props/CowboyObjects/pref_axe");
                AddPrefab(ObjectType.kPropGold, 1, specificType, environmentWildWestRequirement, "Prefabs/Props/CowboyObjects/pref_gold");
                AddPrefab(ObjectType.kPropLamp, 1, specificType, environmentWildWestRequirement, "Prefabs/Props/CowboyObjects/pref_lamp");
                AddPrefab(ObjectType.kPropStake, 1, specificType, environmentWildWestRequirement, "Prefabs/Props/CowboyObjects/pref_stake");
                AddPrefab(ObjectType.kPropSkeleton, 1, specificType, environmentWildWestRequirement, "Prefabs/Props/CowboyObjects/prefSkeletonComplete");
                AddPrefab(ObjectType.kPropSkull, 1, specificType, environmentWildWestRequirement, "Prefabs/Props/CowboyObjects/prefSkullComplete");
                AddPrefab(ObjectType.kPropCactus, 1, specificType, environmentWildWestRequirement, "Prefabs/Props/CowboyObjects/Cactus/cacti");
                AddPrefab(ObjectType.kPropLeather, 1, specificType, environmentWildWestRequirement, "Prefabs/Props/CowboyObjects/prefLeatherComplete");
                AddPrefab(ObjectType.kPropSaddle, 1, specificType, environmentWildWestRequirement, "Prefabs/Props/CowboyObjects/pref_saddle");
                AddPrefab(ObjectType.kPropBottles, 1, specificType, environmentWildWestRequirement, "Prefabs/Props/CowboyObjects/pref_bottles");
                AddPrefab(ObjectType.kPropCactusSeedling, 1, specificType, environmentWildWestRequirement, "Prefabs/Seedlings/prefCactusSeedling");
                AddPrefab(ObjectType.kPropCactusSeedlingBag, 1, specificType, environmentWildWestRequirement, "Prefabs/Seedlings/Bags/prefCactusBag");

                AddPrefab(ObjectType.kPropAnchor, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/Anker");

                AddPrefab(ObjectType.kBalloonTutorial, 1, globalType, "Prefabs/Balloons/Tutorial_Balloon");
                AddPrefab(ObjectType.kBalloonChallenge, 1, globalType, "Prefabs/Balloons/Challenge_Balloon_01");
                AddPrefab(ObjectType.kSheepHeart, 1, specificType, "Prefabs/Sheep/prefab_heart_love");
                AddPrefab(ObjectType.kSheepTrampoline, 1, specificType, "Prefabs/Sheep/prefab_sheep_man_salto", "Prefabs/Sheep/prefab_sheep_baby_salto");

                AddPrefab(ObjectType.kPropTreasure, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/pref_treasure");
                AddPrefab(ObjectType.kPropFishTrap, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/pref_fishtrap");
                AddPrefab(ObjectType.kPropBottleShip, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/pref_bottleship");
                AddPrefab(ObjectType.kPropReeling, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/pref_reeling_complete");
                AddPrefab(ObjectType.kPropParrot, 1, specificType, environmentPirateRequirement, "Prefabs/Props/PirateObjects/pref_parrot");

                AddPrefab(ObjectType.kBalloonChallengeGem, 1, globalType, "Prefabs/Balloons/Gem_Challenge_Balloon");
                AddPrefab(ObjectType.kPropTombstone, 1, specificType
                    , "Prefabs/tombstone/pref_tombstone_normal_01"
                    , "Prefabs/tombstone/pref_tombstone_normal_02"
                    , "Prefabs/tombstone/pref_tombstone_normal_03"
                    , "Prefabs/tombstone/pref_tombstone_normal_04"
                    );
                AddPrefab(ObjectType.kPropTombstoneSpecial, 1, specificType
                    , "Prefabs/tombstone/pref_tombstone_special_01"
                    , "Prefabs/tombstone/pref_tombstone_special_02"
                    , "Prefabs/tombstone/pref_tombstone_special_03"
                    , "Prefabs/tombstone/pref_tombstone_special_04"
                    , "Prefabs/tombstone/pref_tombstone_special_05");
                AddPrefab(ObjectType.kConsumableWateringCan, 1, specificType
                    , "Prefabs/Seedlings/Bags/prefab_watercan_fx");
                AddPrefab(ObjectType.kPropResurrection, 1, specificType
                    , "Prefabs/tombstone/pref_ResurrectionBeam");
                AddPrefab(ObjectType.kPropTumbleweed, 1, specificType, environmentWildWestRequirement
                    , "Prefabs/Props/CowboyObjects/pref_tumbleweed");
                AddPrefab(ObjectType.kRewardedVideoBalloon, 1, globalType, "Prefabs/Balloons/Rewarded_Video_Balloon");

                // Fruit types pre-create five instances per variant instead of one.
                AddPrefab(ObjectType.kFruitApple, 5, specificType, "Prefabs/Consumables/Fruits/prefApple");
                AddPrefab(ObjectType.kFruitBanana, 5, specificType, "Prefabs/Consumables/Fruits/prefBanana");
                AddPrefab(ObjectType.kFruitBlackberry, 5, specificType, "Prefabs/Consumables/Fruits/prefBlackBerry");


                // Runs after both registration steps, so any ObjectType value left without a path
                // stops loading here. Each such type is listed on its own line in the exception
                // message.
                int count = mObjectTypeToPrefab.Values.Where(x => x.paths.Count() == 0).Count();
                if (count > 0)
                {
                    List<ObjectType> keys = mObjectTypeToPrefab.Where(x => x.Value.paths.Count == 0).Select(x => x.Key).ToList();
                    string missingTypes = string.Empty;
                    for (int i = 0; i < keys.Count; i++)
                    {
                        missingTypes += "\n" + keys[i].ToString();
                    }

                    throw new MissingComponentException("Make sure all objecttypes are adding at least one prefab path!\n" + missingTypes);
                }

                mLoadingState = LoadingState.kInitDictionaries;
                return 0.2f;
            case LoadingState.kInitDictionaries:
                // Two roots: idle instances go under disabled_gameObjects, and handed-out ones go
                // under group objects beneath pooled_objects.
                mDisabledRoot = new GameObject("disabled_gameObjects");
                mRoot = new GameObject("pooled_objects");
                mParents = new Dictionary<string, Transform>();
                mObjectPools = new Dictionary<ObjectType, Queue<GameObject>[]>();
                mObjectPoolSizes = new Dictionary<ObjectType, int[]>();
                mIsObjectReset = new Dictionary<ObjectType, Queue<bool>[]>();

                // The enumerator is taken after the last AddPrefab. CreateObjectPools advances it
                // over later calls.
                mDictenumerator = mObjectTypeToPrefab.GetEnumerator();
                mDictIndex = 0;
                mLoadingState = LoadingState.kCreateObjects;
                return 0.4f;
            case LoadingState.kCreateObjects:
                float progress = 0;
                if (progress < 1f)
                {
                    // Runs one time slice of pool creation per call.
                    progress = CreateObjectPools();
                    if (progress >= 1f)
                    {
                        // Only a finished pass moves on to kFinalize; until then this step repeats
                        // on every call.
                        mLoadingState = LoadingState.kFinalize;
                    }
                }
                // Maps the slice fraction into 0.4 to 0.95. For example, 30 of 60 types done gives
                // 0.5, reported as 0.4 + 0.5 × 0.55 = 0.675.
                return 0.4f + progress * 0.55f;
            case LoadingState.kFinalize:
                mLoadingState = LoadingState.kLoaded;
                isInitialized = true;
                return 1f;
            // kLoaded is not reached through Initialize, which returns early once isInitialized is
            // set.
            default:
                Debug.LogWarning("Undefined loading step in ObjectPool!");
                return 0f;
        }
    }

    /// <summary>
    /// Registers a type with no load requirement, so it is always loaded.
    /// </summary>
    private void AddPrefab(ObjectType objectType, int instances, Type saveGameType, params string[] paths)
    {
        AddPrefab(objectType, instances, saveGameType, null, paths);
    }

    /// <summary>
    /// Overwrites the instance count, component type and requirement, but appends the paths.
    /// Registering the same type twice therefore adds more variants rather than replacing them.
    /// </summary>
    private void AddPrefab(ObjectType objectType, int instances, Type saveGameType, PoolLoadRequirement requirement, params string[] paths)
    {
        mObjectTypeToPrefab[objectType].instancesToLoad = instances;
        mObjectTypeToPrefab[objectType].saveGameType = saveGameType;
        mObjectTypeToPrefab[objectType].loadRequirement = requirement;
        if (paths != null && paths.Length > 0)
        {
            for (int i = 0; i < paths.Length; i++)
            {
                mObjectTypeToPrefab[objectType].paths.Add(paths[i]);
            }
        }
    }

    /// <summary>
    /// Coroutine that rebuilds pools against the current load requirements. Types whose requirement
    /// now holds get prefabs and instances; the rest lose theirs through DestroyObject. It works in
    /// slices of about MAX_TIME_TO_LOAD_PER_FRAME and yields one frame after each slice.
    /// </summary>
    public System.Collections.IEnumerator ReloadObjectPool()
    {
        // Restarts the shared cursor at the first type. The pool dictionaries must already exist,
        // so this only works after Init has passed kInitDictionaries.
        mDictenumerator = mObjectTypeToPrefab.GetEnumerator();
        mDictIndex = 0;
        float progress = 0;
        while (progress < 1f)
        {
            progress = CreateObjectPools();

            yield return null;
        }

        // Two more frames pass before Resources.UnloadUnusedAssets is asked to release assets that
        // nothing references any more, such as prefabs dropped by UnloadPrefabs.
        yield return null;
        yield return null;

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Processes types from the shared enumerator until all are done or the time budget is
    /// exceeded, then returns the fraction processed. For example, with 80 types, a first call that
    /// handles 20 returns 0.25, and a second that handles the other 60 returns 1. The budget is
    /// checked only after each type, so a type with many instances can overrun it.
    /// </summary>
    private float CreateObjectPools()
    {
        float timeProcess = Time.realtimeSinceStartup;
        while (mDictenumerator.MoveNext())
        {
            var kvpair = mDictenumerator.Current;
            // Adds null placeholders the first time a type is seen, so AddObject and DestroyObject
            // can index these maps without a KeyNotFoundException.
            if (!mObjectPools.ContainsKey(kvpair.Key))
            {
                mObjectPools.Add(kvpair.Key, null);
            }
            if (!mIsObjectReset.ContainsKey(kvpair.Key))
            {
                mIsObjectReset.Add(kvpair.Key, null);
            }
            if (!mObjectPoolSizes.ContainsKey(kvpair.Key))
            {
                mObjectPoolSizes.Add(kvpair.Key, null);
            }

            // AddObject leaves an existing pool untouched, so a reload keeps current instances.
            // DestroyObject on a type that was never built only resets its entries to null.
            if (mObjectTypeToPrefab[kvpair.Key].ShouldBeLoaded())
            {
                AddObject(kvpair.Key);
            }
            else
            {
                DestroyObject(kvpair.Key);
            }

            mDictIndex++;

            if (Time.realtimeSinceStartup > timeProcess + MAX_TIME_TO_LOAD_PER_FRAME)
            {
                break;
            }
        }
        return (float)mDictIndex / mObjectTypeToPrefab.Count;
    }

    /// <summary>
    /// Same sliced traversal as ReloadObjectPool, but it only tears down types whose requirement
    /// fails and never builds anything.
    /// </summary>
    public System.Collections.IEnumerator RemovedUnusedObjects()
    {
        mDictenumerator = mObjectTypeToPrefab.GetEnumerator();
        mDictIndex = 0;
        float progress = 0;
        while (progress < 1f)
        {
            progress = DestroyUnusedObjects();

            yield return null;
        }

        yield return null;
        yield return null;

        Resources.UnloadUnusedAssets();
    }

    private float DestroyUnusedObjects()
    {
        float timeProcess = Time.realtimeSinceStartup;
        while (mDictenumerator.MoveNext())
        {
            var kvpair = mDictenumerator.Current;
            if (!mObjectPools.ContainsKey(kvpair.Key))
            {
                mObjectPools.Add(kvpair.Key, null);
            }
            if (!mIsObjectReset.ContainsKey(kvpair.Key))
            {
                mIsObjectReset.Add(kvpair.Key, null);
            }
            if (!mObjectPoolSizes.ContainsKey(kvpair.Key))
            {
                mObjectPoolSizes.Add(kvpair.Key, null);
            }

            if (!mObjectTypeToPrefab[kvpair.Key].ShouldBeLoaded())
            {
                DestroyObject(kvpair.Key);
            }

            mDictIndex++;

            if (Time.realtimeSinceStartup > timeProcess + MAX_TIME_TO_LOAD_PER_FRAME)
            {
                break;
            }
        }
        return (float)mDictIndex / mObjectTypeToPrefab.Count;
    }

    /// <summary>
    /// Builds a type's pool only when it has none. It loads the prefabs, then allocates one queue,
    /// one flag queue and one counter per variant, and fills each queue with instancesToLoad idle
    /// instances flagged as needing no reset.
    /// </summary>
    private void AddObject(ObjectType objectType)
    {
        if (mObjectPools[objectType] == null)
        {
            mObjectTypeToPrefab[objectType].LoadPrefabs();

            int objectVariants = mObjectTypeToPrefab[objectType].paths.Count;
            mObjectPools[objectType] = new Queue<GameObject>[objectVariants];
            mIsObjectReset[objectType] = new Queue<bool>[objectVariants];
            mObjectPoolSizes[objectType] = new int[objectVariants];

            for (int j = 0; j < objectVariants; j++)
            {
                int instances = mObjectTypeToPrefab[objectType].instancesToLoad;

                mObjectPools[objectType][j] = new Queue<GameObject>(instances);
                mIsObjectReset[objectType][j] = new Queue<bool>(instances);

                // k starts at the count of a freshly made queue, which is 0, so exactly
                // instancesToLoad objects are created per variant.
                for (int k = mObjectPools[objectType][j].Count; k < instances; k++)
                {
                    GameObject go = CreateObject(objectType, j);

                    mObjectPools[objectType][j].Enqueue(go);
                    mIsObjectReset[objectType][j].Enqueue(true);

                    go.transform.parent = mDisabledRoot.transform;
                }
            }
        }
    }

    /// <summary>
    /// Destroys the idle instances of every variant, drops the prefabs and nulls the type's pool,
    /// flag and counter entries. Objects currently handed out are not in the queues, so they stay
    /// in the scene.
    /// </summary>
    private void DestroyObject(ObjectType objectType)
    {
        if (mObjectPools[objectType] != null)
        {
            for (int j = 0; j < mObjectPools[objectType].Length; j++)
            {
                while (mObjectPools[objectType][j].Count > 0)
                {
                    GameObject go = mObjectPools[objectType][j].Dequeue();
                    UnityEngine.Object.Destroy(go);
                }
            }
        }

        mObjectTypeToPrefab[objectType].UnloadPrefabs();
        // From here on GetObject for this type logs an error and returns null, until a rebuild
        // creates the pool again.
        mObjectPools[objectType] = null;
        mIsObjectReset[objectType] = null;
        mObjectPoolSizes[objectType] = null;
    }

    /// <summary>
    /// Makes one new instance of the given variant, ready to sit idle in the pool or to be handed
    /// out.
    /// </summary>
    private GameObject CreateObject(ObjectType type, int variation)
    {
        GameObject prefab = mObjectTypeToPrefab[type].prefabs[variation];
        if (prefab == null)
        {
            Debug.Log(string.Empty + type + " " + variation);
        }
        // Spawned at the origin with no rotation, then given the prefab's rotation angles.
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
        go.transform.eulerAngles = prefab.transform.rotation.eulerAngles;
        // OnCreated runs exactly once per instance, here, while the new object is still active.
        InitializeObject(go);

        go.SetActive(false);
        // Inactive and parked at (100, 100, 100) until GetObject hands it out.
        go.transform.position = UnityEngine.Vector3.one * 100f;

        // Starts with save set to false; GetObject sets it to true and PoolObject sets it back to
        // false.
        SaveGameObjectPool saveable = go.AddComponent(mObjectTypeToPrefab[type].saveGameType) as SaveGameObjectPool;
        saveable.type = type;
        saveable.variation = variation;
        saveable.save = false;
        saveable.SetInitialized();

        mObjectPoolSizes[type][variation]++;

        return go;
    }

    /// <summary>
    /// Hands out an instance of type t. variant picks the prefab, and randomVariant replaces it
    /// with a uniform choice. intoPasture adds the object to the pasture list, and position and
    /// rotation are applied only when given. Returns null when the type's pool is not built.
    /// </summary>
    public GameObject GetObject(ObjectType t, int variant = 0, bool randomVariant = false, bool intoPasture = true, Vector3? position = null, Quaternion? rotation = null)
    {
        // check if variant is ok
        if (randomVariant)
        {
            // Random.Range with integers excludes the maximum, so for four paths the result is 0
            // to 3.
            variant = UnityEngine.Random.Range(0, mObjectTypeToPrefab[t].paths.Count);
        }
        // An out-of-range variant, such as 5 for a type with four paths, is logged and replaced by
        // 0.
        if (variant >= mObjectTypeToPrefab[t].paths.Count)
        {
            Debug.Log("Trying to access element " + variant + " of object \"" + t + "\", but the object only has " + mObjectTypeToPrefab[t].paths.Count + " elements!");
            variant = 0;
        }

        GameObject go = null;

        // Null when the type's requirement failed at the last rebuild. The current environment is
        // included in the error to show why.
        if (mObjectPools[t] == null)
        {
            Environments environment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
            Debug.LogError("Tried to load object type: " + t + " (" + variant + ") in environment: " + environment + ", but the list is null");
            return null;
        }
        if (mObjectPools[t][variant].Count > 0)
        {
            go = mObjectPools[t][variant].Dequeue();
        }

        // An empty queue makes a new instance, so the pool grows past instancesToLoad. A new
        // instance is already enabled, so the re-enabling below is needed only for reused ones.
        if (go == null)
        {
            go = CreateObject(t, variant);
        }
        else
        {
            // Undoes Deactivate, which disabled every behaviour and collider when the object was
            // pooled.
            foreach (var behaviour in go.GetComponentsInChildren<MonoBehaviour>())
            {
                behaviour.enabled = true;
            }

            foreach (var collider in go.GetComponentsInChildren<Collider>())
            {
                collider.enabled = true;
            }
        }

        if (position.HasValue)
        {
            go.transform.position = position.Value;
        }

        if (rotation.HasValue)
        {
            go.transform.rotation = rotation.Value;
        }

        // Moves the object from mDisabledRoot to its group, such as the prop group for kPropTree.
        go.transform.parent = GetParentForType(t);

        // The object is made active before the reset and activation callbacks run; CreateObject
        // had left it inactive.
        go.SetActive(true);

        // Dequeues the flag that belongs to the instance taken above. False means the instance
        // came back through PoolObject, so its IResetable components are reset. A newly created
        // instance finds this queue empty and skips the reset.
        if (mIsObjectReset[t][variant].Count > 0 && !mIsObjectReset[t][variant].Dequeue())
        {
            Reset(go);
        }

        Activate(go);

        // Marks the handed-out instance for saving; PoolObject clears the mark again.
        go.GetComponent<SaveGameObjectPool>().save = true;

        if (intoPasture)
        {
            mObjectsInPasture[t].Add(go);
        }

        return go;
    }

    /// <summary>
    /// Derives a group name from the enum name. The regex skips the first character and captures
    /// the next capitalised word: kPropTree gives Prop, then prop, and kFruitApple gives fruit.
    /// Each group transform is created once under mRoot and reused. Without a capture, the object
    /// goes straight under mRoot.
    /// </summary>
    private Transform GetParentForType(ObjectType type)
    {
        GroupCollection groups = Regex.Match(type.ToString(), ".{1}([A-Z]{1}[a-z]+).*").Groups;

        string info = string.Empty;
        if (groups.Count >= 2)
        {
            info = groups[1].ToString();
            info = info.ToLower();
        }

        Transform parent = mRoot.transform;
        if (!info.Equals(string.Empty))
        {
            if (!mParents.ContainsKey(info))
            {
                mParents[info] = new GameObject(info).transform;
                mParents[info].parent = mRoot.transform;
            }

            parent = mParents[info];
        }
        return parent;
    }

    /// <summary>
    /// Returns go to the idle queue of the given type and variant. A null object, or one already
    /// queued, is ignored, so pooling the same object twice cannot enqueue it twice; that check
    /// scans the whole queue. The false flag makes the next GetObject reset it.
    /// </summary>
    public void PoolObject(GameObject go, ObjectType type, int variant = 0, bool fromPasture = true)
    {
        if (go == null || mObjectPools[type][variant].Contains(go)) { return; }

        // Pass false for objects handed out with intoPasture false. Removing an object that is not
        // in the list leaves the list unchanged.
        if (fromPasture)
        {
            mObjectsInPasture[type].Remove(go);
        }
        go.GetComponent<SaveGameObjectPool>().save = false;
        mObjectPools[type][variant].Enqueue(go);
        mIsObjectReset[type][variant].Enqueue(false);

        Deactivate(go);
    }

    /// <summary>
    /// Pools an object whose type and variant come from its SaveGameObjectPool identifier. The
    /// identifier is split on semicolons with empty parts dropped; the first part is parsed as an
    /// ObjectType name and the second as the variation. Objects without that component are
    /// destroyed immediately.
    /// </summary>
    public void TryToPoolObject(GameObject poolableObject, bool fromPasture = true)
    {
        SaveGameObjectPool saveableObject = poolableObject.GetComponent<SaveGameObjectPool>();
        if (saveableObject != null)
        {
            string[] info = saveableObject.GetObjectIdentifier().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            ObjectType type = (ObjectType)Enum.Parse(typeof(ObjectType), info[0]);
            int variation = int.Parse(info[1]);
            PoolObject(poolableObject, type, variation, fromPasture);
        }
        else
        {
            Debug.Log("Object could not be pooled: " + poolableObject.name);
            UnityEngine.Object.DestroyImmediate(poolableObject);
        }
    }

    /// <summary>
    /// Returns every active object carrying component T to its pool. toPasture is true whenever the
    /// type has a pasture list, which is every type except kNone, so each object is also removed
    /// from its pasture list if present.
    /// </summary>
    public void PoolAllObjects<T>() where T : SaveGameObjectPool
    {
        T[] saveObjects = UnityEngine.Object.FindObjectsOfType<T>();
        for (int i = 0; i < saveObjects.Length; i++)
        {
            bool toPasture = mObjectsInPasture.ContainsKey(saveObjects[i].type);
            PoolObject(saveObjects[i].gameObject, saveObjects[i].type, saveObjects[i].variation, toPasture);
        }
    }

    /// <summary>
    /// Registers an object handed out with intoPasture false. A duplicate is logged and not added
    /// again.
    /// </summary>
    public void AddObjectToObjectsInPasture(GameObject go, ObjectType type)
    {
        if (mObjectsInPasture[type].Contains(go))
        {
            Debug.LogWarning("Object is already in the pasture: " + go.name);
        }
        else
        {
            mObjectsInPasture[type].Add(go);
        }
    }

    /// <summary>
    /// Counts only the handed-out objects in the type's pasture list, not the idle ones.
    /// </summary>
    public int GetObjectCount(ObjectType type)
    {
        return mObjectsInPasture[type].Count;
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller change the pool's bookkeeping.
    /// Gives null with a warning for an unknown type, and null without a warning before Init has
    /// built the map.
    /// </summary>
    public List<GameObject> GetObjectsInPasture(ObjectType type)
    {
        List<GameObject> ret = null;
        if (mObjectsInPasture != null && !mObjectsInPasture.TryGetValue(type, out ret))
        {
            Debug.LogWarning("type not found: " + type);
        }
        return ret;

    }

    /// <summary>
    /// Equals the number of registered paths, so valid variant arguments run from 0 to this value
    /// minus one.
    /// </summary>
    public int GetVariationCount(ObjectType type)
    {
        return mObjectTypeToPrefab[type].paths.Count;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Calls Reset on every IResetable component of the object and its children. GetObject runs
    /// this only for instances that came back through PoolObject.
    /// </summary>
    private void Reset(GameObject go)
    {
        Component[] scripts = go.GetComponentsInChildren<Component>();
        for (int i = 0; i < scripts.Length; i++)
        {
            if (scripts[i] is IResetable)
            {
                (scripts[i] as IResetable).Reset();
            }
        }
    }

    /// <summary>
    /// Calls OnCreated on every IPoolable component of the object and its children. This happens
    /// once per instance, from CreateObject or ProcessStartObjects.
    /// </summary>
    private void InitializeObject(GameObject go)
    {
        Component[] scripts = go.GetComponentsInChildren<Component>().Where(x => x is IPoolable).ToArray();
        for (int i = 0; i < scripts.Length; i++)
        {
            (scripts[i] as IPoolable).OnCreated();
        }
    }

    /// <summary>
    /// Calls OnActivated in descending pool priority: components with priorities 5, 1 and 3 are
    /// called in the order 5, 3, 1.
    /// </summary>
    private void Activate(GameObject go)
    {
        List<IPoolable> poolables = go.GetComponentsInChildren<Component>().Where(x => x is IPoolable).Select(x => x as IPoolable).ToList();
        poolables.Sort(SortPoolableDESC);
        for (int i = 0; i < poolables.Count; i++)
        {
            poolables[i].OnActivated();
        }
    }

    /// <summary>
    /// Mirror of Activate. OnDeactivated runs in ascending priority, then every MonoBehaviour is
    /// disabled and its coroutines stopped, input handlers release their inputs, colliders are
    /// disabled, and the object is parked under mDisabledRoot at (100, 100, 100).
    /// </summary>
    private void Deactivate(GameObject go)
    {
        List<IPoolable> poolables = go.GetComponentsInChildren<Component>().Where(x => x is IPoolable).Select(x => x as IPoolable).ToList();
        poolables.Sort(SortPoolableASC);
        for (int i = 0; i < poolables.Count; i++)
        {
            poolables[i].OnDeactivated();
        }

        Component[] scripts = go.GetComponentsInChildren<Component>();

        for (int i = 0; i < scripts.Length; i++)
        {
            if (scripts[i] is MonoBehaviour)
            {
                (scripts[i] as MonoBehaviour).enabled = false;
                (scripts[i] as MonoBehaviour).StopAllCoroutines();

                InputHandler inputHandler = scripts[i] as InputHandler;
                if (inputHandler != null)
                {
                    inputHandler.ReleaseAllInputs(false);
                }
            }
        }

        for (int i = 0; i < scripts.Length; i++)
        {
            if (scripts[i] is Collider)
            {
                (scripts[i] as Collider).enabled = false;
            }
        }

        // GetObject later re-enables the behaviours and colliders disabled above and moves the
        // object back out of this root.
        go.transform.parent = mDisabledRoot.transform;
        go.transform.position = UnityEngine.Vector3.one * 100f;
    }

    /// <summary>
    /// Forgets all pool state and the singleton and clears isInitialized, so the next GetInstance
    /// and Initialize start loading from scratch. The root objects are only dereferenced here, not
    /// destroyed.
    /// </summary>
    public void Reset()
    {
        mRoot = null;
        mDisabledRoot = null;
        mParents.Clear();
        mObjectTypeToPrefab.Clear();
        mObjectPools.Clear();
        mObjectsInPasture.Clear();
        mIsObjectReset.Clear();
        mObjectPoolSizes.Clear();

        instance = null;
        isInitialized = false;
    }

    #endregion

    /// <summary>
    /// Comparison for List.Sort that puts lower GetPoolPriority first. Equal priorities compare as
    /// 0, and because List.Sort is not stable their relative order is not fixed.
    /// </summary>
    public static int SortPoolableASC(IPoolable a, IPoolable b)
    {
        int aPriority = a.GetPoolPriority();
        int bPriority = b.GetPoolPriority();
        if (aPriority == bPriority)
        {
            return 0;
        }

        return aPriority > bPriority ? 1 : -1;
    }

    /// <summary>
    /// Reverse of SortPoolableASC: higher priority first; for example, 5 sorts before 1.
    /// </summary>
    public static int SortPoolableDESC(IPoolable a, IPoolable b)
    {
        int aPriority = a.GetPoolPriority();
        int bPriority = b.GetPoolPriority();
        if (aPriority == bPriority)
        {
            return 0;
        }

        return aPriority < bPriority ? 1 : -1;
    }
}
