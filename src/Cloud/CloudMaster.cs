/*
 * Drives a single global wind value and keeps a list of the clouds it creates. Update changes
 * windForce at a random rate, re-chosen every windChangeInterval seconds, and clamps the result to
 * ±maxWindForce. GetCloudMaxSpeed turns stronger wind into a higher speed cap. The four bound
 * properties share one per-frame cache, which UpdateBounds fills from the main camera's view at
 * the back and front edges of the world. The depth helpers interpolate between those bounds so
 * RemoveCloud can tell whether a cloud has left the screen. CreateCloud hands construction to the
 * required CloudDensityController and records the result in clouds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
    [AddComponentMenu("CloudsAndSheep/Clouds/CloudMaster")]
    [RequireComponent(typeof(CloudDensityController))]
    public class CloudMaster : MonoBehaviour, ISavegameSerializeable
    {
        public static string SORTING_LAYER_CLOUD_NAME = "Clouds";
        public static int SORTING_LAYER_CLOUD_ORDER = 15;

        public Material mDefaultCloudMaterial;
        
        #region variables

        /// <summary>
        /// Seconds between picks of a new wind change rate; Update counts mWindTimer down from this
        /// value.
        /// </summary>
        public float windChangeInterval = 2.5f;
        /// <summary>
        /// Range of the change rate in wind units per second; its sign is chosen separately in
        /// Update.
        /// </summary>
        public float windChangeMin = 0.0025f;
        public float windChangeMax = 0.01f;

        /// <summary>
        /// Base speed cap; GetCloudMaxSpeed scales it up when the wind is strong.
        /// </summary>
        public float cloudMaxSpeed = 0.3f;
        public float cloudMinSpeed = 0.1f;
        public float cloudBrakeForce = 0.2f;

        /// <summary>
        /// Current signed wind, where the sign gives the direction; saved and restored through
        /// saveWindForce.
        /// </summary>
        public float windForce;
        /// <summary>
        /// Signed amount per second that Update adds to windForce until the next interval.
        /// </summary>
        private float mWindChange;
        private float mWindTimer;
        [HideInInspector]
        public float maxWindForce, minWindForce;


        /// <summary>
        /// Last issued id; CreateCloudId pre-increments, so the first id is 1.
        /// </summary>
        private int mCloudId = 0;

        /// <summary>
        /// Clouds made through CreateCloud; RemoveCloud takes them out again.
        /// </summary>
        public List<GameObject> clouds = new List<GameObject>();

        #endregion variables

        #region component references

        private CloudDensityController mDensityController;

        #endregion component references

        /** === MONOBEHAVIOUR === */

        // class instance initialization
        private void Start()
        {
            mDensityController = GetComponent<CloudDensityController>();

            windForce = Random.Range(-maxWindForce, maxWindForce) * 0.5f;
            // Start overwrites both limits, so any values set before Start are replaced.
            // Afterwards windForce is clamped to ±5 and pushed to at least 0.25 in magnitude at
            // each interval change.
            minWindForce = 0.25f;
            maxWindForce = 5;
        }

        // Update is called once per frame
        void Update()
        {
            mWindTimer -= Time.deltaTime;
            if (mWindTimer <= 0)
            {
                mWindTimer = windChangeInterval;
                mWindChange = Random.Range(windChangeMin, windChangeMax);

                // Half the time the rate may be flipped negative: this happens when the wind's
                // magnitude already exceeds the rate, or on a 10% roll. A rate left positive
                // pushes windForce upward whatever its current sign.
                if (Random.value < 0.5f)
                {
                    if (Mathf.Abs(windForce) > Mathf.Abs(mWindChange) ||
                        Random.value > 0.9f)
                        mWindChange = -mWindChange;
                }

                // Weak wind is snapped to ±minWindForce using the sign of the new rate. Example:
                // windForce 0.1 with rate -0.004 becomes -0.25.
                if (Mathf.Abs(windForce) < minWindForce)
                    windForce = (mWindChange < 0) ? -minWindForce : minWindForce;

            }
            // The rate is integrated every frame and the result is then clamped. With rates of at
            // most 0.01 per second, the wind drifts slowly between interval events.
            windForce += mWindChange * Time.deltaTime;
            if (-maxWindForce > windForce)
                windForce = -maxWindForce;
            else if (windForce > maxWindForce)
                windForce = maxWindForce;

        }

        /** === CLOUDMASTER CODE === */

        public float leftBoundBack
        {
            // All four bound getters share mLastUpdated, so the first one read in a frame
            // recomputes every bound and the others return the cached values for the rest of that
            // frame.
            get
            {
                if (mLastUpdated != Time.frameCount)
                {
                    mLastUpdated = Time.frameCount;
                    UpdateBounds();
                }
                return _leftBoundBack;
            }
        }

        public float rightBoundBack
        {
            get
            {
                if (mLastUpdated != Time.frameCount)
                {
                    mLastUpdated = Time.frameCount;
                    UpdateBounds();
                }
                return _rightBoundBack;
            }
        }




        public float leftBoundFront
        {
            get
            {
                if (mLastUpdated != Time.frameCount)
                {
                    mLastUpdated = Time.frameCount;
                    UpdateBounds();
                }
                return _leftBoundFront;
            }
        }

        public float rightBoundFront
        {
            get
            {
                if (mLastUpdated != Time.frameCount)
                {
                    mLastUpdated = Time.frameCount;
                    UpdateBounds();
                }
                return _rightBoundFront;
            }
        }

        private int mLastUpdated = 0;
        private float _leftBoundBack = 0, _rightBoundBack = 0, _leftBoundFront = 0, _rightBoundFront = 0;

        /// <summary>
        /// Finds the world x at the left and right screen edges, on the screen's middle row, for
        /// two depths: worldMax.y is treated as the back z and worldMin.y as the front z. The z
        /// distance from the camera is divided by the cosine of the camera's x rotation to give the
        /// distance along the view ray that ScreenToWorldPoint expects. For example, 10 at a 30°
        /// pitch becomes about 11.55. Each bound is then widened outward by the 2-unit margin.
        /// </summary>
        public void UpdateBounds()
        {
            const float margin = 2f;

            float distanceToBack = GlobalGameObjects.WorldConstraints.worldMax.y - Camera.main.transform.position.z;
            float distAlongBack = distanceToBack / Mathf.Cos(Camera.main.transform.rotation.eulerAngles.x * Mathf.Deg2Rad);
            _leftBoundBack = Camera.main.ScreenToWorldPoint(new Vector3(0f, Screen.height * 0.5f, distAlongBack)).x - margin;
            _rightBoundBack = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * .5f, distAlongBack)).x + margin;


            float distanceToFront = GlobalGameObjects.WorldConstraints.worldMin.y - Camera.main.transform.position.z;
            float distAlongFront = distanceToFront / Mathf.Cos(Camera.main.transform.rotation.eulerAngles.x * Mathf.Deg2Rad);
            _leftBoundFront = Camera.main.ScreenToWorldPoint(new Vector3(0f, Screen.height * 0.5f, distAlongFront)).x - margin;
            _rightBoundFront = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * .5f, distAlongFront)).x + margin;
        }

        public void RemoveCloud(GameObject cloud)
        {
            // The cloud is always removed from clouds. It is only returned to the pool, with the
            // tutorial notified, when it lies outside the horizontal bounds for its own depth.
            clouds.Remove(cloud);

            if (cloud.transform.position.x < GetLeftBoundForDepth(cloud.transform.position.z) ||
                cloud.transform.position.x > GetRightBoundForDepth(cloud.transform.position.z))
            {
                TutorialSystem.GetInstance().OnObjectRemoved(cloud);
                ObjectPool.GetInstance().PoolObject(cloud, ObjectPool.ObjectType.kCloudCloud);
            }
        }

        /* Calculates the left bound in world-space for the given distance between pasture bounds (z of cloud in world space) */
        public float GetLeftBoundForDepth(float depth)
        {
            float range = GlobalGameObjects.WorldConstraints.worldMax.y - GlobalGameObjects.WorldConstraints.worldMin.y;
            // Mathf.Lerp clamps the fraction to 0..1, so depths in front of worldMin.y use the
            // front bound and depths beyond worldMax.y use the back bound. Example: with
            // worldMin.y 0 and worldMax.y 10, depth 2.5 gives a point a quarter of the way from
            // leftBoundFront to leftBoundBack.
            return Mathf.Lerp(leftBoundFront, leftBoundBack, (depth - GlobalGameObjects.WorldConstraints.worldMin.y) / range);
        }


        /* Calculates the right bound in world-space for the given distance between pasture bounds (z of cloud in world space) */
        public float GetRightBoundForDepth(float depth)
        {
            float range = GlobalGameObjects.WorldConstraints.worldMax.y - GlobalGameObjects.WorldConstraints.worldMin.y;
            // Same interpolation as the left bound, applied to the right-edge values.
            return Mathf.Lerp(rightBoundFront, rightBoundBack, (depth - GlobalGameObjects.WorldConstraints.worldMin.y) / range);
        }

        public float GetCloudMaxSpeed()
        {
            float factor = 1f;
            float absWind = Mathf.Abs(windForce);
            // Below half of maxWindForce the cap stays at cloudMaxSpeed; above it the factor rises
            // linearly to 2 at full wind. Example with maxWindForce 5: |wind| 3.75 gives factor
            // 1.5, so the default cap of 0.3 becomes 0.45.
            if (absWind > 0.5f * maxWindForce)
            {
                factor = 1f + 1f * (absWind - 0.5f * maxWindForce) / (0.5f * maxWindForce);
            }

            return cloudMaxSpeed * factor;
        }


        #region CLOUD

        /** Clouds **/
        public int GetCloudSizeForDeadSheep(Sprite sprite)
        {
            // Reads the second underscore-separated part of the sprite name, plus the third for
            // body parts; a name like prefix_body_small gives 1. Names with too few parts throw
            // IndexOutOfRangeException, and unknown parts give 0.
            string[] split = sprite.name.Split('_');
            switch (split[1])
            {
                case "body":
                    return (split[2] == "small") ? 1 : 2;
                case "nose":
                    return 1;
                case "head":
                    return 1;
                default:
                    return 0;
            }
        }

        public GameObject CreateCloud(Vector3 location, int size)
        {
            GameObject newCloud = mDensityController.CreateCloudWithSize(location, size);

            // Add to list of all clouds
            clouds.Add(newCloud);

            return newCloud;
        }



        public int CreateCloudId()
        {
            return ++mCloudId;
        }

        public static SizeCategory GetCloudCategory(int CloudSize)
        {
            // Picks the largest SizeCategory value not above CloudSize, treating the enum values
            // as size thresholds. If no value fits, the result is 0 cast to SizeCategory. The cast
            // of GetValues to int[] requires an int-backed enum.
            int[] vals = (int[])System.Enum.GetValues(typeof(SizeCategory));
            int cat = 0;
            for (int i = 0; i < vals.Length; i++)
            {
                if (vals[i] <= CloudSize)
                {
                    if (cat < vals[i])
                        cat = vals[i];
                }

            }
            return (SizeCategory)cat;
        }

        #endregion CLOUD

        public Material GetDefaultCloudMaterial()
        {
            return mDefaultCloudMaterial;
        }

        /// <summary>
        /// Exposes windForce to the save system so the wind survives saving and loading.
        /// </summary>
        [SaveGameValue]
        public float saveWindForce
        {
            get { return windForce; }
            set { windForce = value; }
        }

        public void OnLoad()
        {
            
        }
    }
}
