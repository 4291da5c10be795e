/*
 * Chooses a random sprite for the cloud's size category and hands it to the deformation
 * controller. Init runs on Start and fetches the sprites from the global sprite provider.
 * ChangeCloudSize reports the old frame to the provider as removed before switching size and
 * choosing a new sprite. UpdateSprite records the chosen index so that later removal reports can
 * name it.
 */
using UnityEngine;
using System.Linq;

namespace Cloud
{
    [AddComponentMenu("CloudsAndSheep/Clouds/CloudSpriteController")]
    public class CloudSpriteController : MonoBehaviour
    {
        [SerializeField]
        private CloudSpriteProvider.FrameType mFrameType = CloudSpriteProvider.FrameType.kNormal;
        [SerializeField]
        private SizeCategory mCloudSize = SizeCategory.kSmall;
        /// <summary>
        /// Index of the current sprite in the full sprite array; -1 until a sprite has been chosen.
        /// </summary>
        private int mSpriteIndex = -1;
        #region component references
        private CloudSpriteProvider mSpriteProvider;
        private Sprite[] mCloudSprites;
        protected CloudDeformationController mCloudDeformationController;
        #endregion component references

        void Start()
        {
            Init();
        }

        public void Init()
        {
            // get components
            mCloudDeformationController = GetComponent<CloudDeformationController>();
            mSpriteProvider = GlobalGameObjects.CloudSpriteProvider;
            mCloudSprites = mSpriteProvider.GetSpritesForCloud(mCloudSize, mFrameType);

            UpdateSprite();
        }

        public void SetSprite(Sprite sprite)
        {
            mCloudDeformationController.sprite = sprite;
        }

        public void ChangeCloudSize(SizeCategory newSize)
        {
            // Calls with the same size do nothing, so the sprite is only replaced when the
            // category changes.
            if (newSize != mCloudSize)
            {
                if (mSpriteProvider == null)
                    mSpriteProvider = GlobalGameObjects.CloudSpriteProvider;

                mSpriteProvider.OnCloudRemovedWithFrame(mCloudSize, mFrameType, mSpriteIndex);
                mCloudSize = newSize;
                UpdateSprite();
            }
        }

        public void RequestNewSprites()
        {
            mCloudSprites = mSpriteProvider.GetSpritesForCloud(mCloudSize, mFrameType);
        }

        public void UpdateSprite()
        {
            RequestNewSprites();

            // Thunder clouds may only use sprites whose names end in _a.png; for other sizes the
            // filter keeps every sprite. At least one sprite must remain, otherwise indexing
            // sprites[choice] throws.
            Sprite[] sprites = mCloudSprites.Where(x => x.name.EndsWith("_a.png") || mCloudSize != SizeCategory.kThunder).ToArray(); //only the _a frames for thunder clouds
            int choice = Random.Range(0, sprites.Length);
            //now find the real index in the original array so OnCloudRemovedWithFrame runs correctly
            for(int i=0; i<mCloudSprites.Length; i++)
            {
                // Maps the pick back to its index in mCloudSprites so that spawn and removal
                // reports to the provider use the same index.
                if (mCloudSprites[i] == sprites[choice])
                {
                    choice = i;
                    break;
                }
            }
            if (mCloudDeformationController == null)
                mCloudDeformationController = GetComponent<CloudDeformationController>();

            mCloudDeformationController.sprite = mCloudSprites[choice];

            SizeCategory ct = this.GetComponent<CloudData>().category;
            mSpriteProvider.OnCloudSpawnedWithFrame(ct, mFrameType, choice);
            mSpriteIndex = choice;

            GetComponent<Animator>().Play("Bounce");
        }
    }
}
