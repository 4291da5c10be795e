/*
 * Gives a cloud up to four decorative small and medium sub-clouds. Each sub-cloud is a child quad
 * placed at a docking point chosen by the cloud's size category. Init must run first: it caches
 * the sprite arrays from the global sprite provider and staggers the depth of the docking points.
 * HandleChangeInSizeRepresentation works out how many of each kind are wanted, and
 * ModifyUsedCloudAdditions adds or removes sub-clouds to match, then sets their anchors.
 * LateUpdate moves the children against the parent's motion and eases them back to their anchors.
 * Every sprite that is picked is reported to the provider, and so is every sub-cloud removed
 * through RemoveAddedCloud.
 */
using System;
using UnityEngine;
namespace Cloud
{
    /// <summary>
    /// Describes one docking slot. The code treats cloudSize kNone as empty. cloudSpriteIndex is
    /// passed to the sprite provider when the slot is removed.
    /// </summary>
    public class AddedCloud
    {
        public GameObject cloud = null;
        public int cloudSpriteIndex = -1;
        public SizeCategory cloudSize;
        /// <summary>
        /// LateUpdate subtracts each easing step from this value.
        /// </summary>
        public Vector3 targetDelta;
        /// <summary>
        /// Zero means no speed has been picked yet. LateUpdate then picks a value between 10 and
        /// 20.
        /// </summary>
        public float movementModifier;
        /// <summary>
        /// Rest position in the parent's local space that the child eases toward.
        /// </summary>
        public Vector3 anchorPoint;
    }

    [RequireComponent(typeof(CloudSizeController))]
    [AddComponentMenu("CloudsAndSheep/Clouds/AddedCloudController")]
    public class AddedCloudController : MonoBehaviour, IResetable
    {
        /// <summary>
        /// Docking point i is used for slot i, so each array needs at least as many entries as
        /// there are slots (four). Init lowers their z.
        /// </summary>
        [SerializeField]
        private Vector3[] mPossibleDockingsForCloudsMedium = new Vector3[4];
        [SerializeField]
        private Vector3[] mPossibleDockingsForCloudsBig = new Vector3[4];
        [SerializeField]
        private Vector3[] mPossibleDockingsForCloudsLarge = new Vector3[4];
        [SerializeField]
        private Vector3[] mPossibleDockingsForCloudsRain = new Vector3[4];
        // Added sprites are hard-coded as the order and precise numbers are so determined

        private AddedCloud[] mAddedClouds = new AddedCloud[4];
        private CloudSizeController mSizecontroller;
        private CloudSpriteProvider mSpriteProvider; 
        private bool mIsRainCloud;
        private Sprite[] mNormalSmallAdditions;
        private Sprite[] mNormalMediumAdditions;
        private Sprite[] mRainSmallAdditions;
        private Sprite[] mRainMediumAdditions;
        /// <summary>
        /// While this is false, LateUpdate keeps easing even if the parent does not move.
        /// </summary>
        private bool mAllAddedCloudsAtAnchor = false;
        public Material rendererMaterial;

        private float zOffset = 0.01f; 
        /// <summary>
        /// The parent's world position at the end of the previous LateUpdate. LateUpdate uses it to
        /// measure movement.
        /// </summary>
        protected Vector3 mOldPosition = Vector3.zero;

        /// <summary>
        /// Keeps the z shifts from being applied twice; each extra Init would push the docking
        /// points further along z.
        /// </summary>
        private bool initialized = false;

        void Start()
        {
            Init();
        }

        #region domain code

        /// <summary>
        /// Falls back to GlobalGameObjects for the provider and to this object's
        /// CloudSizeController, creates four empty slots and caches four sprite arrays. The z
        /// stagger lowers the four docking points of one set by 0.010, 0.011, 0.012 and 0.013. Each
        /// set starts again at 0.010.
        /// </summary>
        public void Init()
        {
            if (initialized)
            {
                return;
            }

            initialized = true;
            if (mSpriteProvider == null)
            {
                mSpriteProvider = GlobalGameObjects.CloudSpriteProvider;
            }

            if (mSizecontroller == null)
            {
                mSizecontroller = GetComponent<CloudSizeController>();
            }

            for (int i = 0; i < mAddedClouds.Length; i++)
            {
                mAddedClouds[i] = new AddedCloud();
            }
            mNormalSmallAdditions = mSpriteProvider.GetSpritesForCloud(SizeCategory.kSmall, CloudSpriteProvider.FrameType.kNormal);
            mNormalMediumAdditions = mSpriteProvider.GetSpritesForCloud(SizeCategory.kMedium, CloudSpriteProvider.FrameType.kNormal);
            mRainSmallAdditions = mSpriteProvider.GetSpritesForCloud(SizeCategory.kRain, CloudSpriteProvider.FrameType.kCloudAdditionSmall);
            mRainMediumAdditions = mSpriteProvider.GetSpritesForCloud(SizeCategory.kRain, CloudSpriteProvider.FrameType.kCloudAdditionMedium);

            // add a different z-value for each sprite in order to prevent flickering
            float spriteZOffset = zOffset;
            float spriteOffsetStep = 0.001f;

            for (int i = 0; i < mPossibleDockingsForCloudsMedium.Length; i++)
            {
                mPossibleDockingsForCloudsMedium[i].z -= spriteZOffset;
                spriteZOffset += spriteOffsetStep;
            }
            spriteZOffset = zOffset;
            for (int i = 0; i < mPossibleDockingsForCloudsBig.Length; i++)
            {
                mPossibleDockingsForCloudsBig[i].z -= spriteZOffset;
                spriteZOffset += spriteOffsetStep;
            }
            spriteZOffset = zOffset;
            for (int i = 0; i < mPossibleDockingsForCloudsLarge.Length; i++)
            {
                mPossibleDockingsForCloudsLarge[i].z -= spriteZOffset;
                spriteZOffset += spriteOffsetStep;
            }
            spriteZOffset = zOffset;
            for (int i = 0; i < mPossibleDockingsForCloudsRain.Length; i++)
            {
                mPossibleDockingsForCloudsRain[i].z -= spriteZOffset;
                spriteZOffset += spriteOffsetStep;
            }
        }

        // called to reload all added clouds.
        public void UpdateAddedClouds()
        {
            // Calling Init first lets this run before Start.
            Init();
            HandleChangeInSizeRepresentation(mSizecontroller.GetCloudSizesForLeftoverSize(), mSizecontroller.GetSize());
        }

        /// <summary>
        /// The parent's movement since last frame is added, reversed, to each child's local
        /// position, so the children lag behind. Each child still off its anchor then moves a
        /// fraction of the gap, Clamp01(deltaTime * movementModifier). For example, modifier 15 and
        /// deltaTime 0.02 give 0.3, so a gap of 1 shrinks to 0.7. The child's z snaps to the
        /// anchor's z. The flag ends up true only when every child has settled.
        /// </summary>
        protected void LateUpdate()
        {
            if (!mAllAddedCloudsAtAnchor || mOldPosition != transform.position)
            {
                mAllAddedCloudsAtAnchor = true;

                Vector3 positionDelta = mOldPosition - transform.position;
                for (int a = 0; a < mAddedClouds.Length; ++a)
                {
                    AddedCloud cAddedCloud = mAddedClouds[a];

                    if (cAddedCloud.cloud != null)
                    {
                        Transform cAddedCloudTransform = cAddedCloud.cloud.transform;

                        cAddedCloudTransform.localPosition += positionDelta;

                        if ((cAddedCloudTransform.localPosition - cAddedCloud.anchorPoint).sqrMagnitude > Mathf.Epsilon)
                        {
                            mAllAddedCloudsAtAnchor = false;

                            if (cAddedCloud.movementModifier == 0)
                            {
                                cAddedCloud.movementModifier = (1 + UnityEngine.Random.value) * 10.0f;
                            }

                            float iDeltaTime = Mathf.Clamp01(Time.deltaTime * cAddedCloud.movementModifier);

                            Vector3 iParallaxSpeed = (cAddedCloudTransform.localPosition - cAddedCloud.anchorPoint) * iDeltaTime;

                            cAddedCloudTransform.localPosition = new Vector3(
                               cAddedCloudTransform.localPosition.x - iParallaxSpeed.x,
                               cAddedCloudTransform.localPosition.y - iParallaxSpeed.y,
                               cAddedCloud.anchorPoint.z);

                            cAddedCloud.targetDelta -= iParallaxSpeed;
                        }
                    }
                }
            }

            mOldPosition = transform.position;
        }

        /// <summary>
        /// The cloud's size gives its category. If the cloud became or stopped being a rain cloud,
        /// the existing children are recoloured. Wanted counts minus current counts give the
        /// change: a positive number means add, a negative one means remove. For example, wanting
        /// S, S, M while holding one S and two M gives smalls 1 and mediums -1. The docking set
        /// follows the category, and any other category leaves it null.
        /// </summary>
        public void HandleChangeInSizeRepresentation(SizeCategory[] cloudsToUse, int cloudSize)
        {
            SizeCategory cloudCategory = CloudMaster.GetCloudCategory(cloudSize);
            bool tempIsRainCloud = cloudCategory == SizeCategory.kRain;

            if (mIsRainCloud != tempIsRainCloud)
            {
                mIsRainCloud = tempIsRainCloud;
                ChangeCloudColor();
            }
            int amountOfSmalls = 0;
            int amountOfMediums = 0;
            for (int i = 0; i < cloudsToUse.Length; i++)
            {
                if (cloudsToUse[i] == SizeCategory.kSmall)
                {
                    ++amountOfSmalls;
                }
                else if (cloudsToUse[i] == SizeCategory.kMedium)
                {
                    ++amountOfMediums;
                }
            }
            for (int i = 0; i < mAddedClouds.Length; i++)
            {
                if (mAddedClouds[i].cloudSize == SizeCategory.kSmall)
                {
                    --amountOfSmalls;
                }
                if (mAddedClouds[i].cloudSize == SizeCategory.kMedium)
                {
                    --amountOfMediums;
                }
            }
            Vector3[] possibleDockingsForCloud = null;
            switch (cloudCategory)
            {
                case SizeCategory.kMedium:
                    possibleDockingsForCloud = mPossibleDockingsForCloudsMedium;
                    break;
                case SizeCategory.kBig:
                    possibleDockingsForCloud = mPossibleDockingsForCloudsBig;
                    break;
                case SizeCategory.kLarge:
                    possibleDockingsForCloud = mPossibleDockingsForCloudsLarge;
                    break;
                case SizeCategory.kRain:
                    possibleDockingsForCloud = mPossibleDockingsForCloudsRain;
                    break;
            }
            ModifyUsedCloudAdditions(amountOfSmalls, amountOfMediums, cloudCategory == SizeCategory.kRain, possibleDockingsForCloud);
        }

        /// <summary>
        /// Builds a new mesh for each occupied slot, using a sprite freshly picked for the current
        /// rain state.
        /// </summary>
        private void ChangeCloudColor()
        {
            for (int i = 0; i < mAddedClouds.Length; i++)
            {
                if (mAddedClouds[i].cloud != null)
                {
                    mAddedClouds[i].cloud.gameObject.GetComponent<MeshFilter>().sharedMesh = GetCloudMeshForSprite(GetSpriteForSize(mAddedClouds[i].cloudSize, mIsRainCloud), mAddedClouds[i].cloud.gameObject.GetComponent<MeshRenderer>());
                }
            }
        }

        /// <summary>
        /// mOldPosition is refreshed first, so the next LateUpdate applies no stale movement to the
        /// children placed here.
        /// </summary>
        private void ModifyUsedCloudAdditions(int smallOnes, int mediumOnes, bool isRainCloud, Vector3[] possibleDockingsForCloud)
        {
            mOldPosition = transform.position;

            if (possibleDockingsForCloud == null && mAddedClouds.Length == 0)
            {
                return;
            }
            SizeCategory currentCloudSize = SizeCategory.kNone;
            int counter;
            // Mediums are handled first only when smalls must be added and mediums removed. For
            // example, smallOnes 2 and mediumOnes -1 remove a medium before adding two smalls,
            // freeing a slot. The two passes handle each kind once.
            bool smalls = !(smallOnes > 0 && mediumOnes < 0);
            for (int j = 0; j < 2; j++)
            {
                currentCloudSize = smalls ? SizeCategory.kSmall : SizeCategory.kMedium;
                counter = smalls ? smallOnes : mediumOnes;

                bool useEmptySlot = counter > 0;
                // The loop steps i toward counter by +1 or -1, so a count of zero does nothing.
                for (int i = 0; i != counter; i += (useEmptySlot) ? 1 : -1)
                {
                    if (useEmptySlot)
                    {
                        // Keeps trying random slots until it finds an empty one. At least one slot
                        // must be empty, or this loop never ends.
                        while (true)
                        {
                            int dockingIdx = UnityEngine.Random.Range(0, mAddedClouds.Length);
                            if (mAddedClouds[dockingIdx].cloudSize == SizeCategory.kNone)
                            {
                                AddCloud(dockingIdx, possibleDockingsForCloud[dockingIdx], currentCloudSize, isRainCloud);
                                break;
                            }
                        }
                    }
                    else // no empty slot, remove one from is full
                    {
                        // Removes the first slot that holds the current size.
                        for (int dockingIdx = 0; dockingIdx < mAddedClouds.Length; dockingIdx++)
                        {
                            if (mAddedClouds[dockingIdx].cloudSize == currentCloudSize)
                            {
                                RemoveAddedCloud(dockingIdx);                                
                                break;
                            }
                        }
                    }
                }
                smalls = !smalls;
            }

            // Existing children get their anchors from the current docking set, and LateUpdate
            // moves them there.
            UpdateCloudPositions(possibleDockingsForCloud);
        }

        private void UpdateCloudPositions(Vector3[] cloudPositions)
        {
            for (int a = 0; a < mAddedClouds.Length; ++a)
            {
                if (mAddedClouds[a].cloudSize != SizeCategory.kNone)
                {
                    AddedCloud cAddedCloud = mAddedClouds[a];
                    cAddedCloud.anchorPoint = cloudPositions[a];
                }
            }
        }

        /// <summary>
        /// Creates a child with a MeshFilter and a MeshRenderer on the cloud sorting layer. If
        /// rendererMaterial is missing it logs and throws InvalidOperationException; by then the
        /// slot already holds the new object. The child starts at its docking point, with its
        /// anchor at the same spot, so it begins settled.
        /// </summary>
        private void AddCloud(int index, Vector3 cloudPosition, SizeCategory cloudSize, bool isRainCloud)
        {
            GameObject cloudObject = new GameObject();
            cloudObject.name = "AdditionalCloud";
            mAddedClouds[index].cloud = cloudObject;
            mAddedClouds[index].cloudSize = cloudSize;
            mAddedClouds[index].cloud.transform.rotation = transform.rotation;

            MeshFilter sprite = mAddedClouds[index].cloud.AddComponent<MeshFilter>();
            Sprite currentSprite;
            currentSprite = GetSpriteForSize(cloudSize, isRainCloud);
            MeshRenderer tempRenderer = cloudObject.AddComponent<MeshRenderer>();
            tempRenderer.sortingLayerName = CloudMaster.SORTING_LAYER_CLOUD_NAME;
            tempRenderer.sortingOrder = CloudMaster.SORTING_LAYER_CLOUD_ORDER;
            if (rendererMaterial != null)
            {
                tempRenderer.sharedMaterial = rendererMaterial;
            }
            else
            {
                this.Log(true, "no sprite renderer available");
                throw new System.InvalidOperationException();
            }

         

            cloudObject.transform.parent = this.transform;            
            cloudObject.transform.localPosition = new Vector3(cloudPosition.x, cloudPosition.y, cloudPosition.z);
            mAddedClouds[index].anchorPoint = cloudObject.transform.localPosition;
            sprite.sharedMesh = GetCloudMeshForSprite(currentSprite, tempRenderer);
            cloudObject.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Builds a quad the size of the sprite's bounds, centred on the local origin, with its z
        /// taken from the renderer's bounds extent. The two triangles are 0,2,3 and 0,3,1. The UVs
        /// are the sprite's texture rectangle in pixels, divided by the texture size. For example,
        /// x 64 and width 128 on a 512-wide texture give u from 0.125 to 0.375. Every vertex colour
        /// is white.
        /// </summary>
        private Mesh GetCloudMeshForSprite(Sprite currentSprite, MeshRenderer tempRenderer)
        {
            Vector3 bottomLeftRelative = new Vector3(-currentSprite.bounds.extents.x, -currentSprite.bounds.extents.y, 0);
            float width = currentSprite.bounds.size.x;
            float height = currentSprite.bounds.size.y;
            Vector3[] quadVertices = new Vector3[4];
            quadVertices[0] = bottomLeftRelative + new Vector3(0, 0, tempRenderer.bounds.extents.z);
            quadVertices[1] = bottomLeftRelative + new Vector3(width, 0, tempRenderer.bounds.extents.z);
            quadVertices[2] = bottomLeftRelative + new Vector3(0, height, tempRenderer.bounds.extents.z);
            quadVertices[3] = bottomLeftRelative + new Vector3(width, height, tempRenderer.bounds.extents.z);
            int[] quadTriangles = new int[] { 0, 2, 3, 0, 3, 1 };
            Mesh cloudMesh = new Mesh();
            cloudMesh.name = String.Format("CloudMesh", Time.time);
            cloudMesh.vertices = quadVertices;
            cloudMesh.triangles = quadTriangles;

            Vector2[] uvs = new Vector2[4];
            uvs[0] = new Vector2(currentSprite.textureRect.x,
                                 currentSprite.textureRect.y);
            uvs[1] = new Vector2(currentSprite.textureRect.x + currentSprite.textureRect.width,
                                 currentSprite.textureRect.y);
            uvs[2] = new Vector2(currentSprite.textureRect.x,
                                 currentSprite.textureRect.y + currentSprite.textureRect.height);
            uvs[3] = new Vector2(currentSprite.textureRect.x + currentSprite.textureRect.width,
                                 currentSprite.textureRect.y + currentSprite.textureRect.height);

            for (int i = 0; i < 4; i++)
            {
                uvs[i].x /= currentSprite.texture.width;
                uvs[i].y /= currentSprite.texture.height;
            }

            Color[] colours = new Color[]{
					Color.white,
					Color.white,
					Color.white,
					Color.white,
			};

            cloudMesh.uv = uvs;
            cloudMesh.colors = colours;

            cloudMesh.RecalculateBounds();
            cloudMesh.RecalculateNormals();
            return cloudMesh;
        }

        /// <summary>
        /// Reports the removal using the parent's CloudData category, a frame type that follows the
        /// slot size, and the slot's sprite index. It then empties the slot and destroys the child.
        /// </summary>
        private void RemoveAddedCloud(int index)
        {
            mSpriteProvider.OnCloudRemovedWithFrame(
                mAddedClouds[index].cloud.gameObject.GetComponentInParent<CloudData>().category,
                ((mAddedClouds[index].cloudSize == SizeCategory.kMedium) ? CloudSpriteProvider.FrameType.kCloudAdditionMedium : CloudSpriteProvider.FrameType.kCloudAdditionSmall),
                mAddedClouds[index].cloudSpriteIndex);

            mAddedClouds[index].cloudSize = SizeCategory.kNone;
            Destroy(mAddedClouds[index].cloud);
            mAddedClouds[index].cloud = null;
        }

        /// <summary>
        /// Picks a random sprite from the array that matches rain state and size, and reports the
        /// pick to the provider. Any size other than small gets a medium sprite. Every call counts
        /// as a spawn, including those made while recolouring.
        /// </summary>
        private Sprite GetSpriteForSize(SizeCategory cloudSize, bool isRainCloud)
        {
            if (isRainCloud)
            {
                if (cloudSize == SizeCategory.kSmall)
                {
                    int idx = UnityEngine.Random.Range(0, mRainSmallAdditions.Length);
                    mSpriteProvider.OnCloudSpawnedWithFrame(SizeCategory.kRain, CloudSpriteProvider.FrameType.kCloudAdditionSmall, idx);

                    return mRainSmallAdditions[idx];
                }
                else
                {
                    int idx = UnityEngine.Random.Range(0, mRainMediumAdditions.Length);
                    mSpriteProvider.OnCloudSpawnedWithFrame(SizeCategory.kRain, CloudSpriteProvider.FrameType.kCloudAdditionMedium, idx);

                    return mRainMediumAdditions[idx];
                }
            }

            if (cloudSize == SizeCategory.kSmall)
            {
                int idx = UnityEngine.Random.Range(0, mNormalSmallAdditions.Length);
                mSpriteProvider.OnCloudSpawnedWithFrame(SizeCategory.kSmall, CloudSpriteProvider.FrameType.kNormal, idx);

                return mNormalSmallAdditions[idx];
            }

            int idx2 = UnityEngine.Random.Range(0, mNormalMediumAdditions.Length);
            mSpriteProvider.OnCloudSpawnedWithFrame(SizeCategory.kMedium, CloudSpriteProvider.FrameType.kNormal, idx2);
            return mNormalMediumAdditions[idx2];
        }
        #endregion
        // called to reset this component
        public void DestroyAddedClouds()
        {
            // Destroys each child and marks its slot empty. No removal is reported to the sprite
            // provider.
            foreach (AddedCloud addedCloud in mAddedClouds)
            {
                Destroy(addedCloud.cloud);
                addedCloud.cloud = null;
                addedCloud.cloudSize = SizeCategory.kNone;
            }
        }

        /// <summary>
        /// Resets through DestroyAddedClouds. The initialized flag stays set, and the docking
        /// points stay shifted.
        /// </summary>
        public void Reset()
        {
            DestroyAddedClouds();
        }
    }
}
