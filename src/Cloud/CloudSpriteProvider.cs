using UnityEngine;
using System.Linq;

namespace Cloud
{
    [System.Serializable]
    public class CloudType
    {
        // Variations of sprites of a specific size
        public SizeCategory Category;
        public Sprite[] Variations;
        public SizeCategory AdditionalCloudFor;
    };

    // Handles access to cloud sprites
    public class CloudSpriteProvider : MonoBehaviour
    {
        public enum FrameType
        {
            kNone = 0,
            kNormal, // Frame for cloud without attachments
            kCloudAdditionSmall,
            kCloudAdditionMedium,
        }

        [SerializeField]
        public CloudType[] cloudTypes;

        public Sprite[] GetSpritesForCloud(SizeCategory size, FrameType frameType)
        {
            // Added-cloud frames ignore the parent size: rain looks up the special categories
            // kAdditionalSmallRainClouds or kAdditionalBigRainClouds, any other size uses kSmall or kMedium.
            if (frameType == FrameType.kCloudAdditionSmall)
            {
                size = size == SizeCategory.kRain ? SizeCategory.kAdditionalSmallRainClouds : SizeCategory.kSmall; //small
            }
            else if (frameType == FrameType.kCloudAdditionMedium)
            {
                size = size == SizeCategory.kRain ? SizeCategory.kAdditionalBigRainClouds : SizeCategory.kMedium; //medium
            }

            // Returns the first matching entry's sprites, or null when no cloud type has that
            // category.
            var matchingTypes = cloudTypes.Where(x => x.Category == size);
            if (matchingTypes.Count() > 0)
                return matchingTypes.First().Variations;

            return null;
        }
        public void OnCloudSpawnedWithFrame(SizeCategory cc, FrameType ft, int index)
        {
        }
        public void OnCloudRemovedWithFrame(SizeCategory cc, FrameType ft, int index)
        {
        }

    }
}
