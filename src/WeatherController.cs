/*
 * Cycles the weather through settings indexed by WeatherCondition and pushes each choice into
 * cloud amount, wind range and consumable spawning. Update counts down the current weather's
 * duration. Once the thunder cloud tutorial is done, expiry picks a weighted random new weather,
 * and SetWeather applies it and restarts the countdown. The condition and the remaining time are
 * saved, and OnLoad reapplies the condition. Init must have cached the global controllers before
 * SetWeather runs.
 */
using UnityEngine;

[System.Serializable]
public class WeatherSettings {
    public float cloudFactor;
    public float maxWindSpeed;
    public float minWindSpeed = 0;
    public bool canSpawnConsumables;
    public float mushroomSpawnRate;
    public float flowerSpawnRate;
    public float maxDuration;
    public float minDuration;
    public float probability;
    public int minLevel = 0;
}

public class WeatherController : MonoBehaviour, ISavegameSerializeable {
    /// <summary>
    /// Indexed by the WeatherCondition value, so the entry order must match the enum, from kNormal
    /// at 0 to kFall at 4.
    /// </summary>
    [HideInInspector]
    public WeatherSettings[] weatherSettings;

    public enum WeatherCondition {
        kNormal = 0,
        kStorm = 1,
        kDrought = 2,
        kSpring = 3,
        kFall = 4,
    }

    private WeatherCondition mCurrentWeatherCondition;
    private float mTimeUntilNextWeatherChange;

    private Cloud.CloudDensityController mCloudDensityController;
    private Cloud.CloudMaster mCloudMaster;
    private ConsumablesSpawnManager mConsumableSpawnManager;

	private bool mInitialized = false;

//	Called only one time
	void Start() {
		Init();
	}

	void Init() {
		if (!mInitialized) {
			mInitialized = true;
			mCloudDensityController = GlobalGameObjects.CloudDensityController;
			mCloudMaster = GlobalGameObjects.CloudMaster;
			mConsumableSpawnManager = GlobalGameObjects.ConsumablesSpawnManager;
		}
	}

	[SaveGameValue]
	public WeatherCondition _currentWeatherCondition {get{return mCurrentWeatherCondition;} set{mCurrentWeatherCondition = value;}}
	[SaveGameValue]
	public float _timeToWeatherChange {get{return mTimeUntilNextWeatherChange;} set{mTimeUntilNextWeatherChange = value;}}

    public void SetWeather(WeatherCondition weather) {
        mConsumableSpawnManager.ResetConsumableSpawnData();
        WeatherSettings settings = weatherSettings[(int) weather];
        // A cloudFactor of 1.5 targets 1.5 times the default cloud amount, rounded to a whole
        // number.
        mCloudDensityController.cloudTargetAmount = Mathf.RoundToInt(settings.cloudFactor * Cloud.CloudDensityController.DEFAULT_CLOUD_AMOUNT);
        mCloudMaster.minWindForce = settings.minWindSpeed;
        mCloudMaster.maxWindForce = settings.maxWindSpeed;

        if (!settings.canSpawnConsumables) {
            mConsumableSpawnManager.PreventSpawnOfConsumables();
        } else {
            mConsumableSpawnManager.EnableSpawnOfConsumables();
        }

        ConsumablesSpawnManager.ConsumableSpawnData data = mConsumableSpawnManager.GetDefaultSpawnData(ObjectPool.ObjectType.kConsumableMushroom);

        // The spawn rate divides the intervals and multiplies the object cap, so a rate of 2
        // halves both times and doubles maxObjects.
        mConsumableSpawnManager.mushrooms.maxTimeBetweenSpawns = data.maxTimeBetweenSpawns / settings.mushroomSpawnRate;
        mConsumableSpawnManager.mushrooms.minTimeBetweenSpawns = data.minTimeBetweenSpawns / settings.mushroomSpawnRate;
        // Restarts the spawn countdown inside the new interval.
        mConsumableSpawnManager.mushrooms.timer = Random.Range(mConsumableSpawnManager.mushrooms.minTimeBetweenSpawns, mConsumableSpawnManager.mushrooms.maxTimeBetweenSpawns);
        // Rates above 1 drop the minimum sheep requirement to zero; rates of 1 or less keep the
        // default.
        mConsumableSpawnManager.mushrooms.minSheepForSpawnRate = data.minSheepForSpawnRate * (settings.mushroomSpawnRate > 1 ? 0 : 1);
        mConsumableSpawnManager.mushrooms.maxObjects = Mathf.RoundToInt(data.maxObjects * settings.mushroomSpawnRate);

        data = mConsumableSpawnManager.GetDefaultSpawnData(ObjectPool.ObjectType.kConsumableFlower);

        mConsumableSpawnManager.flowers.maxTimeBetweenSpawns = data.maxTimeBetweenSpawns / settings.flowerSpawnRate;
        mConsumableSpawnManager.flowers.minTimeBetweenSpawns = data.minTimeBetweenSpawns / settings.flowerSpawnRate;
        mConsumableSpawnManager.flowers.timer = Random.Range(mConsumableSpawnManager.flowers.minTimeBetweenSpawns, mConsumableSpawnManager.flowers.maxTimeBetweenSpawns);
        mConsumableSpawnManager.flowers.minSheepForSpawnRate = data.minSheepForSpawnRate * (settings.flowerSpawnRate > 1 ? 0 : 1);
        mConsumableSpawnManager.flowers.maxObjects = Mathf.RoundToInt(data.maxObjects * settings.flowerSpawnRate);
		mCurrentWeatherCondition = weather;
        // The duration is drawn afresh on every call, including when OnLoad reapplies a loaded
        // condition.
        mTimeUntilNextWeatherChange = Random.Range(weatherSettings[(int) weather].minDuration, weatherSettings[(int) weather].maxDuration);
    }

	private void Update () 
    {
        mTimeUntilNextWeatherChange -= Time.deltaTime;     

		if (mTimeUntilNextWeatherChange <= 0)
        {			
            // Until the tutorial is finished the weather stays the same, and only the countdown is
            // re-rolled below.
            if (TutorialSystem.GetInstance().IsTutorialFinished<TutorialThunderCloud>())
            {
                SetWeather(SelectNextWeather());
            } 

            // If timer hasn't been reset yet, reset it since the data wont change until tutorial is completed.
            if (mTimeUntilNextWeatherChange <= 0)
            {
                // Needed when SetWeather did not run; without it the timer would stay at or below
                // zero and this branch would repeat every frame.
                mTimeUntilNextWeatherChange = Random.Range(weatherSettings[(int)mCurrentWeatherCondition].minDuration, weatherSettings[(int)mCurrentWeatherCondition].maxDuration);
            }
		}
	}

    private WeatherCondition SelectNextWeather()
    {
        // Makes a weighted pick among the weathers other than the current one whose minLevel the
        // player has reached. For example, with storm 0.5, drought 0.3, spring 0.2 and a draw of
        // 0.6, the draw is 0.1 after storm and -0.2 after drought, so drought is chosen.
        float totalProb = 0;
        for (int i = 0; i < weatherSettings.Length; i++) {
            if (i == (int) mCurrentWeatherCondition || weatherSettings[i].minLevel > GlobalGameObjects.PlayerStats.Level) {
                continue;
            }

            totalProb += weatherSettings[i].probability;
        }

        float randomThreshold = Random.Range(0, totalProb);

        for (int i = 0; i < weatherSettings.Length; i++) {
            if (i == (int) mCurrentWeatherCondition || weatherSettings[i].minLevel > GlobalGameObjects.PlayerStats.Level) {
                continue;
            }
            randomThreshold -= weatherSettings[i].probability;

            if (randomThreshold <= 0) {
                return (WeatherCondition) i;
            }
        }

        // Reached only when no weather is eligible; if the eligible entries total zero
        // probability, the draw is 0 and the first of them is returned.
        return WeatherCondition.kNormal;
    }

    public void OnLoad() {
//		Initialize in case object was just activated
		Init();
        // Need to wait until the tutorial is done to propperly initialize.
        if (TutorialSystem.GetInstance().IsTutorialFinished<TutorialThunderCloud>())
        {
            // Restores the saved condition's clouds, wind and spawning; before the tutorial ends,
            // all of these are left unchanged.
            SetWeather(mCurrentWeatherCondition);
        }
    }
}
