/*
 * Per-cloud component holding size, category, id, control and birth flags and the time of the last
 * split. It maps the category to a sheep colour, and Reset returns every field to its default.
 */
using UnityEngine;

namespace Cloud
{
    /// <summary>
    /// Handles the Data stored at the GameObject representing a Cloud
    /// </summary>
    [AddComponentMenu("CloudsAndSheep/Clouds/CloudData")]
    public class CloudData : MonoBehaviour, IResetable {
        public int size;
        public SizeCategory category;
        public int cloudId;
        public bool userControlled;
        /// <summary>
        /// The setter ignores the value it is given and stamps the current time. For example, if it
        /// is set at 12 s and read at 15 s, it returns 3.
        /// </summary>
        public float lastSplitTimer
        {
            get { return Time.timeSinceLevelLoad - mLastSplitTime; }
            set { mLastSplitTime = Time.timeSinceLevelLoad; }
        }
        private float mLastSplitTime;
        public bool givingBirth;

        [HideInInspector]
        public bool tapAchievementTriggered;

        /// <summary>
        /// Thunder gives black, rain gives bright grey, and any other category gives white.
        /// </summary>
        public SheepColor GetColorForCloudSize()
        {
            if (category == SizeCategory.kThunder)
            {
                return SheepColor.kBlack;
            }

            if (category == SizeCategory.kRain)
            {
                return SheepColor.kBrightGrey;
            }

            return SheepColor.kWhite;
        }

        public void Reset()
        {
            size = 0;
            category = SizeCategory.kNone;
            cloudId = 0;
            userControlled = false;
            mLastSplitTime = 0f;
            givingBirth = false;
            tapAchievementTriggered = false;
        }
    }
}
