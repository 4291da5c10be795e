/*
 * Makes a rain cloud rain on a randomized schedule, or on demand through StartRain and StopRain,
 * by spawning a separate Rain object that hangs below the cloud. LateUpdate first moves the rain
 * and runs the puddle countdown, then advances the rain schedule, and only then stores the cloud
 * position for the next frame's movement test. While it rains, the RainOnTargets coroutine hands
 * out water once per interval to RainTarget components under the rain. The share of water nobody
 * absorbed slows the puddle countdown. A static counter of clouds raining at the same time feeds
 * an achievement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
    [AddComponentMenu("CloudsAndSheep/Clouds/RainController")]
    public class RainController : MonoBehaviour
    {
        public float minTimeRaining;
        public float maxTimeRaining;
        public float minTimeToRain;
        public float maxTimeToRain;
        public float minTimeToAllowItemSpawnItemByItself;
        public float maxTimeToAllowItemSpawnItemByItself;
        public float heightOffset = 0f;
        [SerializeField]
        private GameObject rainTemplate = null;
        /// <summary>
        /// Non-null exactly while this cloud is raining; IsRaining and the guards in StartRain,
        /// StopRain and UpdatePosition rely on that.
        /// </summary>
        private Rain mRain = null;
        private Vector3 mLastposition = Vector3.zero;
        /// <summary>
        /// Seconds the puddle countdown starts from, and the level it refills toward while the
        /// cloud is dry.
        /// </summary>
        private const float DEFAULT_TIME_TO_SPAWN_ITEM = 3f;
        private float mTimeToSpawnItem;
        static public float TIME_BETWEEN_RAIN_ON_TARGETS = 1f;
        /// <summary>
        /// Share of the last tick's water that no target absorbed, kept between 0.25 and 1; it
        /// scales how fast the puddle countdown runs.
        /// </summary>
        private float mRainLeftFactor = 1f;
        private WorldGenerator mWorldgen = null;
        private CloudData mCloudData = null;
        private float mRainTimer = 0f;
        /// <summary>
        /// Clouds that are not user-controlled may spawn puddles only after this has run down
        /// during rain.
        /// </summary>
        private float mAutomaticalSpawnTimer = 0f;
        public float rainPerSecond = 0f;
        public float rainRadius;
        private IEnumerator mRainAction = null;
        private bool mUpdateRainPosition = false;
        private static int rainingCloudsCounter = 0;

        private void Start()
        {
            mWorldgen = GlobalGameObjects.WorldGenerator;
            mCloudData = GetComponent<CloudData>();
            mRainTimer = Random.Range(minTimeToRain, maxTimeToRain);
            mAutomaticalSpawnTimer = Random.Range(minTimeToAllowItemSpawnItemByItself, maxTimeToAllowItemSpawnItemByItself);
            mTimeToSpawnItem = DEFAULT_TIME_TO_SPAWN_ITEM;
        }

        public float GetRainDuration()
        {
            return Random.Range(minTimeRaining, maxTimeRaining);
        }

        public void StartRain()
        {
            // The string form is needed because the delayed stop was started by name; cancelling
            // it keeps an earlier scheduled stop from ending this new shower.
            StopCoroutine("StopRainDelayed");
            if (mRain == null)
            {
                GameObject go = (GameObject)Instantiate(rainTemplate);
                // The rain hangs under the cloud's parent rather than the cloud, so UpdatePosition
                // moves it explicitly every frame.
                go.transform.parent = transform.parent;
                go.transform.position = new Vector3(transform.position.x, -50f, transform.position.z); //hide until first position update
                mUpdateRainPosition = false;
                mRain = go.GetComponent<Rain>();
                mRain.StartRain();
                if (mRainAction == null)
                {
                    mRainAction = RainOnTargets();
                    StartCoroutine(mRainAction);
                }

                // The progress reported is how many clouds are raining right now, not a running
                // total of showers.
                ++rainingCloudsCounter;
                GlobalGameObjects.AchievementManager.SetProgress(
                    "grp.com.hg.cloudsandsheep2.rainmaker",
                    rainingCloudsCounter);
            }
        }

        public void StopRain()
        {
            StopCoroutine("StopRainDelayed");
            if (mRain != null)
            {
                mRain.StopRain();
                mRain = null;
                // Keeps at least half a second on the puddle countdown, so a shower starting right
                // after this one cannot spawn a puddle on its first frame.
                mTimeToSpawnItem = Mathf.Clamp(mTimeToSpawnItem, 0.5f, float.MaxValue);
                if (mRainAction != null)
                {
                    StopCoroutine(mRainAction);
                    mRainAction = null;
                }

                --rainingCloudsCounter;
            }
        }

        public void StopRain(float delay)
        {
            // Started by name so that StartRain and StopRain can cancel it with the string
            // overload of StopCoroutine.
            StartCoroutine("StopRainDelayed", delay);
        }

        private IEnumerator StopRainDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            StopRain();
        }

        void OnDestroy()
        {
            // StopRain acts only while raining, so this keeps the shared counter balanced without
            // double counting.
            StopRain();
        }

        void OnDisable()
        {
            StopRain();
        }

        private void UpdatePosition()
        {
            if (mRain != null)
            {
                float height = transform.position.y - heightOffset;
                // On the first call after StartRain only the flag is set, so the rain stays hidden
                // at y = -50 for one frame before it snaps under the cloud.
                if (mUpdateRainPosition)
                {
                    mRain.transform.position = new Vector3(transform.position.x, height, transform.position.z);
                }
                else
                {
                    mUpdateRainPosition = true;
                }
                // Particle speed is the fall height over the particle lifetime, so drops cover
                // that height in one lifetime; for example, height 4 and lifetime 2 give speed 2.
                mRain.GetComponent<ParticleSystem>().startSpeed = height / mRain.GetComponent<ParticleSystem>().startLifetime;
                if (mCloudData.userControlled)
                {
                    // mLastposition still holds last frame's position here, because LateUpdate
                    // overwrites it only after this call.
                    Vector3 delta = transform.position - mLastposition;
                    // Movement test scaled by frame time: moving 0.5 units in a 0.016 s frame
                    // gives 0.25 × 0.016 = 0.004, which is over 0.0025, so the countdown restarts
                    // and a dragged cloud leaves no puddle.
                    if ((delta.sqrMagnitude * Time.deltaTime) > 0.0025f)
                    {
                        mTimeToSpawnItem = DEFAULT_TIME_TO_SPAWN_ITEM;
                    }
                }
                // Absorbed water slows the countdown; at the minimum factor of 0.25 the 3 s
                // countdown takes 12 s.
                mTimeToSpawnItem -= Time.deltaTime * mRainLeftFactor;
                if (mTimeToSpawnItem <= 0f)
                {
                    if (mCloudData.userControlled || mAutomaticalSpawnTimer <= 0f)
                    {
                        SpawnItem();
                    }
                }
            }
        }
                
        private void SpawnItem()
        {
            bool success = false;
            if (!mCloudData.userControlled)
            {
                // Every automatic attempt, whether it succeeds or not, rolls a new allowance wait.
                mAutomaticalSpawnTimer = Random.Range(minTimeToAllowItemSpawnItemByItself, maxTimeToAllowItemSpawnItemByItself);
            }
            success = SpawnPuddle();
            // A failed attempt leaves the countdown at or below zero, so the next frame tries
            // again.
            if (success) mTimeToSpawnItem = DEFAULT_TIME_TO_SPAWN_ITEM;
        }

        private bool SpawnPuddle()
        {
            Vector3 pos = transform.position;
            pos.y = mWorldgen.GetGroundHeight(transform.position) + 0.01f;
            // A puddle is placed only when no sheep, item or 3D obstacle collider lies within 0.25
            // of the point just above the ground.
            if (!Physics.CheckSphere(pos, 0.25f, LayerMask.GetMask(new string[] {
                "CollideWithSheep" ,
                "Items",
                "CollisionObject3D"}
            )))
            {
                mWorldgen.SpawnPuddle(pos);
                return true;
            }
            return false;
        }

        private void UpdateRainTimer(float dt)
        {
            if (mCloudData.category != SizeCategory.kRain)
            {
                return;
            }
            if (!mCloudData.userControlled)
            {
                mRainTimer -= dt;
            }
            // Between showers the puddle countdown refills by real time; it can overshoot 3 by at
            // most one frame's dt.
            if (!IsRaining() && mTimeToSpawnItem < DEFAULT_TIME_TO_SPAWN_ITEM)
            {
                mTimeToSpawnItem += dt;
            }
            if (IsRaining() && !mCloudData.userControlled)
            {
                mAutomaticalSpawnTimer -= dt;
            }
            // The next wait is added to the overshoot and includes the shower's length, so it
            // counts from the end of the rain. For example, a timer of -0.02, an interval of 5 and
            // a duration of 4 give 8.98. Outside the world bounds no rain starts and only the
            // interval is added.
            if (mRainTimer <= 0f)
            {
                float timeToWait = 0f;
                if (GlobalGameObjects.WorldConstraints.IsInWorldBounds(transform.localPosition))
                {
                    StartRain();
                    timeToWait = GetRainDuration();
                    StopRain(timeToWait);
                }
                mRainTimer += Random.Range(minTimeToRain, maxTimeToRain) + timeToWait;
            }
        }

        private void LateUpdate()
        {
            UpdatePosition();
            UpdateRainTimer(Time.deltaTime);
            mLastposition = transform.position;
        }

        public bool IsRaining()
        {
            return mRain != null;
        }

        public IEnumerator RainOnTargets()
        {
            while (true)
            {
                yield return new WaitForSeconds(TIME_BETWEEN_RAIN_ON_TARGETS);
                // When it is not raining, the factor goes back to 1 so the next shower's countdown
                // starts at full speed.
                if (mRain == null || rainPerSecond <= 0f)
                {
                    mRainLeftFactor = 1f;
                    continue;
                }
                int layerMask = LayerMask.GetMask(new string[]{ "CollideWithSheep" , "Items"});
                Collider[] hits = Physics.OverlapSphere(new Vector3(mRain.transform.position.x, mWorldgen.GetGroundHeight(mRain.transform.position), mRain.transform.position.z), rainRadius, layerMask);
                List<int> checkedObjects = new List<int>();
                List<RainTarget> rainTargets = new List<RainTarget>();
                for (int i = 0; i < hits.Length; ++i)
                {
                    Collider hit = hits[i];
                    // An object with several colliders is counted once, by its GameObject instance
                    // id.
                    if (checkedObjects.Contains(hit.gameObject.GetInstanceID()))
                    {
                        continue;
                    }
                    checkedObjects.Add(hit.gameObject.GetInstanceID());
                    RainTarget target = hit.GetComponent<RainTarget>();
                    if (target != null)
                    {
                        rainTargets.Add(target);
                    }
                }
                // The full rainPerSecond is handed out on every tick, whatever
                // TIME_BETWEEN_RAIN_ON_TARGETS is.
                float water = rainPerSecond;
                bool stop = false;
                // Water is split evenly and whatever HitByRain returns is subtracted; full targets
                // drop out and the rest is split again among the others. For example, 10 water
                // over two targets gives 5 each; if one returns 2 and is then full, the other
                // receives the remainder in the next round. The loop ends when the water runs out,
                // no targets remain, or a round removes none.
                while (water > 0f && rainTargets.Count > 0 && !stop) //in these cases stop is false.
                {
                    int count = rainTargets.Count;
                    float share = water / count;
                    stop = true; //if we dont remove any target we finish the loop.
                    for (int i = count - 1; i >= 0; --i)
                    {
                        RainTarget target = rainTargets[i];
                        water -= target.HitByRain(share);
                        if (target.rainAmount >= target.maxRainAmount) //target is full
                        {
                            rainTargets.RemoveAt(i);
                            stop = false;
                        }
                    }
                }
                // Leftover fraction with a floor of 0.25: 3 of 10 left gives 0.3, and everything
                // absorbed gives 0.25.
                mRainLeftFactor = Mathf.Max(0.25f, water / rainPerSecond);
            }
        }
    }
}
