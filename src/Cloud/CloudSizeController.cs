/*
 * Keeps a cloud's size and everything derived from it. SetSize writes CloudData.size, and
 * OnSizeChanged reports the change to the global density controller. It then either pools the
 * cloud when the size falls below MIN_SIZE, or recomputes the category, sprite, added clouds,
 * collider and shadow in that order; the later steps read the category and leftover size stored by
 * the first. GetCloudSizesForLeftoverSize splits the size above the category threshold into small
 * and medium added pieces. OnBirth scales the cloud toward the size of a newborn sheep, places the
 * sheep below it, and then zeroes the cloud.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

namespace Cloud
{
    [AddComponentMenu("CloudsAndSheep/Clouds/CloudSizeController")]
    public class CloudSizeController : MonoBehaviour, IResetable, IPoolable
    {
        /// <summary>
        /// Sizes below MIN_SIZE cause the cloud to be pooled; clouds at MAX_SIZE are excluded from
        /// merging.
        /// </summary>
        public static int MIN_SIZE = 1;
        public static int MAX_SIZE = 32;
        /// <summary>
        /// From this size upward the cloud's shadow zone is active.
        /// </summary>
        public const int MIN_SIZE_TO_TINT_OBJECTS = 8;

        private AddedCloudController mAddedCloudController;
        private CloudSpriteController mSpriteController;

        private SizeCategory mCategory = SizeCategory.kSmall;
        [SerializeField]
        private int mSizeRepresentedByAddedClouds = 0;
        /// <summary>
        /// Size last reported to the density controller, so that only the difference is sent.
        /// </summary>
        private int mLastSize = 0;
        private CapsuleCollider mCollider;
        private CloudData mData;
        private CloudShadowMeshGenerator mShadow;

        public void SetSize(int size)
        {
            mData.size = size;
            OnSizeChanged();
        }

        public void IncreaseSize(int size)
        {
            SetSize(mData.size + size);
        }

        private void OnSizeChanged()
        {
            // Example: growing from 4 to 7 reports +3, and a later SetSize(0) reports -7. In the
            // pooling branch mLastSize is left unchanged.
            int sizeDefer = mData.size - mLastSize;
            CloudDensityController ccontroller = GlobalGameObjects.CloudDensityController;
            ccontroller.ChangeCloudSize(sizeDefer);

            // Below the minimum the cloud is dismantled: inputs are released, added clouds
            // destroyed and the object returned to the pool.
            if (mData.size < MIN_SIZE)
            {
                GetComponent<InputHandler>().ReleaseAllInputs(false);
                mAddedCloudController.DestroyAddedClouds();
                ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kCloudCloud);
            }
            else
            {
                mLastSize = mData.size;
                mData.tapAchievementTriggered = false;

                // This step must run first: it sets mCategory and CloudData.category, which the
                // sprite, added-cloud and collider steps read.
                CalculateCloudCategory(mData.size);
                // Reaching rain size completes the merge tutorial. Reaching thunder completes the
                // thunder tutorial and shows the lightning tutorial for this cloud.
                if (mCategory == SizeCategory.kRain)
                {

                    TutorialSystem.GetInstance().FinishTutorial<TutorialMergeClouds>(0, false, transform.position);
                }
                else if (mCategory == SizeCategory.kThunder)
                {
                    TutorialSystem.GetInstance().FinishTutorial<TutorialThunderCloud>(0, false, transform.position);
                    TutorialSystem.GetInstance().ShowTutorial<TutorialLightning>(this.gameObject);

                }

                mSpriteController.ChangeCloudSize(mCategory);
                mAddedCloudController.UpdateAddedClouds();
                UpdateColliderSize();
                CalculateShadowSize();

                // Rain stops whenever the cloud is not in the rain category, including after it
                // grows into thunder.
                if (mCategory != SizeCategory.kRain)
                    GetComponent<RainController>().StopRain();
            }
        }

        private void CalculateShadowSize()
        {
            // Size is capped at 32 and eased with a quarter sine, so the shadow grows fast at
            // small sizes and then levels off. Example: size 16 gives sin(π/4) ≈ 0.71, a shadow of
            // about 2.48 by 1.26 and opacity about 0.82; size 32 gives 3.3 by 1.7 at full opacity.
            float shadowSizeFactor = 32.0f;
            float ourSize = Mathf.Min((float)mData.size, shadowSizeFactor);
            float shadowFac = Mathf.Sin((ourSize / shadowSizeFactor) * (Mathf.PI / 2f));
            if (mShadow != null)
            {
                Vector2 size = new Vector2(.5f, 0.2f) + new Vector2(2.8f, 1.5f) * shadowFac;
                mShadow.SetSize(size);

                mShadow.SetDefaultOpacity(Mathf.Lerp(0.4f, 1f, shadowFac));

                if (mData.size < MIN_SIZE_TO_TINT_OBJECTS)
                {
                    mShadow.DeactivateShadowZone();
                }
                else
                {
                    mShadow.ActivateShadowZone();
                }
            }
        }

        private void UpdateColliderSize()
        {
            float height = 1f;
            float radius = 0.5f;
            Vector3 center = new Vector3(0, 0, 0);
            // Size above the category threshold; it lengthens the capsule in the medium, big,
            // large and rain cases, while small and thunder use fixed shapes.
            int sizeRep = (mData.size - (int)mData.category);

            switch (mData.category)
            {
                case SizeCategory.kSmall:
                    height = 0.65f;
                    radius = 0.18f;
                    break;
                case SizeCategory.kMedium:
                    height = 0.95f + 0.2f * sizeRep;
                    radius = 0.25f;
                    break;
                case SizeCategory.kBig:
                    height = 1.47f + 0.05f * sizeRep;
                    radius = 0.35f;
                    center.x = -0.05f;
                    break;
                case SizeCategory.kLarge:
                    height = 2.0f + 0.05f * sizeRep;
                    radius = 0.50f;
                    break;
                case SizeCategory.kRain:
                    height = 2.2f + 0.05f * sizeRep;
                    radius = 0.6f;
                    break;
                case SizeCategory.kThunder:
                    height = 2.68f;
                    radius = 0.7f;
                    center.y = -0.15f;
                    break;
            }

            mCollider.height = height;
            mCollider.radius = radius;
            mCollider.center = center;
        }

        public SizeCategory CalculateCloudCategory(int size)
        {
            mCategory = CloudMaster.GetCloudCategory(size);
            mData.category = mCategory;

            int categoryForSize = (int)mCategory;
            // The leftover is later zeroed based on the stored CloudData.size, not on the
            // argument.
            mSizeRepresentedByAddedClouds = size - categoryForSize;
            if (mData.size < 2 || mCategory == SizeCategory.kThunder)
            {
                mSizeRepresentedByAddedClouds = 0;
            }

            return mCategory;
        }

        public int GetSize()
        {
            return this.mData.size;
        }

        public SizeCategory[] GetCloudSizesForLeftoverSize()
        {
            // Limit on the number of added pieces: 2 for medium clouds, 4 otherwise.
            int CloudSizeCap = (CloudMaster.GetCloudCategory(GetSize()) == SizeCategory.kMedium) ? 2 : 4;

            int r = mSizeRepresentedByAddedClouds;

            // Rain clouds turn only half of their leftover into added pieces.
            if (mData.category == SizeCategory.kRain)
            {
                r /= 2;
            }

            // Each medium piece covers 2 of the leftover, and a remaining 1 becomes a small piece.
            int mediums = r / 2;
            int smalls = r % 2;

            CloudSizeCap -= (mediums + smalls);
            // While the cap allows, each medium has a 50% chance of splitting into two smalls,
            // which adds one piece and uses one cap slot. Example: a leftover of 5 on a big cloud
            // gives 2 mediums and 1 small, leaving a cap of 4 - 3 = 1. At most one medium can
            // split, so the result is either unchanged or 1 medium and 3 smalls.
            if (mediums > 0 && CloudSizeCap > 0)
            {
                for (int i = mediums; i > 0; i--)
                {
                    if (CloudSizeCap > 0 && mediums > 0)
                    {
                        if (Random.value > 0.5)
                        {
                            mediums--;
                            smalls += 2;
                            CloudSizeCap--;
                        }
                    }
                }
            }

            // Mediums come first in the result, then smalls; a leftover of 0 returns an empty
            // array.
            SizeCategory[] cats = new SizeCategory[mediums + smalls];
            for (int i = 0; i < mediums; i++)
                cats[i] = SizeCategory.kMedium;

            for (int i = 0; i < smalls; i++)
                cats[mediums + i] = SizeCategory.kSmall;

            return cats;
        }

        public bool IsRainCloud()
        {
            return mCategory == SizeCategory.kRain;
        }

        public bool IsThunderCloud()
        {
            return mCategory == SizeCategory.kThunder;
        }

        public void OnBirth(float birthduration)
        {
            // Setting givingBirth makes the merge handler skip this cloud during the animation.
            mData.givingBirth = true;
            StartCoroutine(ScaleOutAndDestroy(birthduration));

        }

        private IEnumerator ScaleOutAndDestroy(float duration)
        {
            GameObject birth = GlobalGameObjects.PrefabPreloader.GetPrefab("Sheep/prefab_sheep_baby_birth");
            GameObject birthInstance = Instantiate(birth, transform.position, Quaternion.Euler(12.0f, 0, 0)) as GameObject;
            GetComponent<Animator>().runtimeAnimatorController = null;
            GetComponent<ThunderController>().enabled = false;

            float cloudSizeY = GetComponent<Collider>().bounds.size.y;
            float birthSizeY = birthInstance.GetComponent<Collider>().bounds.size.y;

            // The target scale is the ratio of the sheep's collider height to the cloud's. It is
            // raised by 10% when below 1 and lowered by 20% otherwise. Example: a cloud 2.0 high
            // and a sheep 1.0 high give 0.5, then 0.55.
            float scale = birthSizeY / cloudSizeY;
            scale *= (scale < 1f) ? 1.1f : 0.8f;

            // Size 32 is logged as thunder, 16 or more as rain, anything else as normal.
            GoogleAnalyticsHandler.LogEvent("NEW_SHEEP", mData.size == 32 ? "with thunder cloud" : (mData.size >= 16 ? "with rain cloud" : "with normal cloud"));

            birthInstance.GetComponent<SheepBirth>().SetSheepColor(mData.GetColorForCloudSize());

            GetComponent<InputHandler>().ReleaseAllInputs(false);

            // Scale out
            Vector3 startScale = transform.localScale;
            Vector3 targetScale = Vector3.one * scale;
            // The cloud first swells to 1.2 times whichever of the start and target scales is
            // taller on y, then settles to the target.
            Vector3 midScale = (targetScale.y > startScale.y) ? targetScale * 1.2f : startScale * 1.2f;
            float t = 0;
            // The first phase takes between a third and two thirds of duration depending on the
            // target size, since Lerp clamps its fraction; a target of 0.55 gives about 0.34 of
            // duration. The second phase gets the rest.
            float d = duration * Mathf.Lerp(0.33f, 0.66f, (targetScale.y - 0.5f) * 0.5f);
            while (t < 1f)
            {
                t += Time.deltaTime / d;
                transform.localScale = Vector3.Lerp(startScale, midScale, Mathf.Sin(t * Mathf.PI * 0.5f));
                yield return null;
            }

            t = 0;
            d = duration - d;
            while (t < 1f)
            {
                t += Time.deltaTime / d;
                transform.localScale = Vector3.Lerp(midScale, targetScale, t);
                yield return null;
            }

            Vector3 birthPos = transform.position;
            // The sheep is placed 0.05 below the bottom of the cloud's collider before its
            // animation starts.
            birthPos.y -= (GetComponent<Collider>().bounds.extents.y + 0.05f);
            birthInstance.transform.position = birthPos;

            birthInstance.GetComponent<SheepBirth>().StartAnimation();

            // Zeroing the size reports the loss to the density controller and pools the cloud.
            SetSize(0);
        }

        public void Reset()
        {
            // Clears derived state, scale and shadow size; CloudData.size is not touched here.
            mLastSize = 0;
            mCategory = SizeCategory.kSmall;
            mSizeRepresentedByAddedClouds = 0;
            transform.localScale = Vector3.one;

            GetComponent<CloudShadowMeshGenerator>().SetSize(Vector2.zero);
        }

        /* === IPOOLABLE === */
        public void OnActivated() { }

        public void OnDeactivated()
        {
            // A cloud deactivated with size left goes through SetSize(0), so the density total
            // drops by that size and its inputs and added clouds are released.
            if (mData.size > 0)
                SetSize(0);
        }

        /// <summary>
        /// Component references are filled only when missing; the shadow reference is fetched again
        /// each time and its size zeroed.
        /// </summary>
        public void OnCreated()
        {
            if (mSpriteController == null)
                mSpriteController = GetComponent<CloudSpriteController>();

            if (mAddedCloudController == null)
                mAddedCloudController = GetComponent<AddedCloudController>();

            if (mCollider == null)
                mCollider = GetComponent<CapsuleCollider>();

            if (mData == null)
                mData = GetComponent<CloudData>();

            mShadow = GetComponent<CloudShadowMeshGenerator>();

            if (mShadow != null)
                mShadow.SetSize(Vector2.zero);
        }

        public int GetPoolPriority()
        {
            return 1;
        }
    }
}
