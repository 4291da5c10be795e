/*
 * Pulls other clouds toward this cloud while it is being dragged, and merges them when they get
 * close. Each frame, Update keeps a one-second history of this cloud's positions while an input is
 * claimed and requires recent movement. It then filters candidates by distance, state and size,
 * and by whether they lie along the direction of that movement. AttractCloud pulls a qualifying
 * cloud in with a strength that falls off with squared distance. Once the other cloud is within
 * 0.6 units it calls MergeWithOther, which moves that cloud's size into this one and zeroes it
 * through CloudSizeController.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections.Generic;

namespace Cloud
{
    [AddComponentMenu("CloudsAndSheep/Clouds/CloudMergeHandler")]
    public class CloudMergeHandler : MonoBehaviour
    {
        /// <summary>
        /// Used twice: as the minimum squared distance this cloud must have moved over the last
        /// second (about 0.45 units), and as the cutoff below which AttractCloud's falloff value
        /// produces no pull.
        /// </summary>
        const float MIN_DIST_SQR_MOVED_BEFORE_ATTRACTED = 0.2f;

        const float MIN_DIST_TO_ATTRACT = 1.4f;
        // Distance at which clouds should start to attract each other

        const float MIN_DIST_TO_MERGE = 0.6f;   // Distance at which clouds should merge with each other

        const float ATTRACTION_FACTOR = 0.8f;   // Factor to be multiplied with delta time to make the attraction faster or slower

        const float MIN_TIME_BEFORE_COLLISION = 1f;

        private CloudData mData;
        private CloudInputModule mInputModule;
        /// <summary>
        /// Clouds currently in contact; the collision callbacks keep the list free of duplicates.
        /// </summary>
        private List<GameObject> mCollidedClouds = new List<GameObject>();
        /// <summary>
        /// Time-stamped positions of this cloud covering the last second while input is claimed;
        /// the oldest entry marks where the recent movement began.
        /// </summary>
        private Queue<KeyValuePair<float, Vector3>> mPositionAtInputBegin;
        /// <summary>
        /// Doubles both the attraction range and the pull strength while input is claimed.
        /// </summary>
        private float mAttactionMultiplierWhenInput = 2f;

        /** === MONOBEHAVIOUR === */
        private void Start()
        {
            mData = GetComponent<CloudData>();
            mInputModule = GetComponent<CloudInputModule>();
            mPositionAtInputBegin = new Queue<KeyValuePair<float, Vector3>>();
        }

        private void OnCollisionEnter(Collision col)
        {
            GameObject g = col.gameObject;
            if (g.GetComponent<CloudMergeHandler>() != null)
            {
                if (!mCollidedClouds.Contains(g))
                    mCollidedClouds.Add(g);
            }
        }

        private void OnCollisionExit(Collision col)
        {
            GameObject g = col.gameObject;
            if (g.GetComponent<CloudMergeHandler>() != null)
            {
                if (mCollidedClouds.Contains(g.gameObject))
                    mCollidedClouds.Remove(g.gameObject);
            }
        }

        private void Update()
        {
            // Full-size clouds and clouds in the middle of a birth neither attract nor are
            // attracted.
            if (mData.size >= CloudSizeController.MAX_SIZE)
                return;

            if (mData.givingBirth)
                return;

            // A claimed gamepad, mouse or touch shows up as a non-negative index on the input
            // handler.
            bool hasInput = mInputModule.GetHandler().GetClaimedGamepadIndex() >= 0
                            || mInputModule.GetHandler().GetClaimedMouseIndex() >= 0
                            || mInputModule.GetHandler().GetClaimedTouchIndex() >= 0;
            if (hasInput)
            {
                float checkTime = 1f;
                mPositionAtInputBegin.Enqueue(new KeyValuePair<float, Vector3>(Time.time, transform.position));
                // The entry enqueued just above has age 0, so this loop cannot empty the queue and
                // Peek stays valid. Entries one second old or more are dropped.
                while ( Time.time - mPositionAtInputBegin.Peek().Key >= checkTime )
                {
                    mPositionAtInputBegin.Dequeue();
                }

                // A held cloud that has moved less than about 0.45 units over the last second
                // attracts nothing this frame.
                if ((mPositionAtInputBegin.Peek().Value - transform.position).sqrMagnitude < MIN_DIST_SQR_MOVED_BEFORE_ATTRACTED)
                    return;
            }
            else if (mPositionAtInputBegin.Count > 0)
            {
                // Clearing the history on release means attraction needs a fresh second of
                // movement after the next grab.
                mPositionAtInputBegin.Clear();
            }

            // While dragging, every cloud in the pasture is a candidate; otherwise only the
            // touching clouds are.
            List<GameObject> list = hasInput ? GetAllClouds() : mCollidedClouds;
            // Iterating backwards keeps indices valid when destroyed entries are removed from
            // mCollidedClouds.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                GameObject g = list[i];
                if (g == null)
                {
                    // Fix for new Unity hard-crashing
                    if (list == mCollidedClouds)
                        mCollidedClouds.RemoveAt(i); // Always make sure we really delete the cloud and not the temp list

                    continue;
                }

                if (g.gameObject.GetInstanceID() == gameObject.GetInstanceID())
                    continue;
                
                if (hasInput) {
                    Vector3 diff = g.transform.position - transform.position;
                    // GetMinDistance returns a squared range, so squared values are compared here:
                    // 7.84 with input, which is 2.8 units.
                    if (diff.sqrMagnitude > GetMinDistance(hasInput))
                        continue;
                }

                CloudData data = g.GetComponent<CloudData>();
                if (data.userControlled || data.givingBirth)
                    continue;

                if (data.size >= CloudSizeController.MAX_SIZE)
                    continue;

                // The other cloud must lie within about 32 degrees of the line of recent movement,
                // ahead or behind, because the absolute dot product is compared to 0.85. With an
                // empty history, as when no input is claimed, the candidate is skipped.
                if (mPositionAtInputBegin.Count > 0) {
                    float val = Vector3.Dot(((transform.position - mPositionAtInputBegin.Peek().Value).normalized), ((g.transform.position - transform.position).normalized));
                    if (Mathf.Abs(val) <= 0.85f)
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }

                bool tutorialFinished = TutorialSystem.GetInstance().IsTutorialFinished<TutorialMergeClouds>();
                // A user-controlled cloud pulls any candidate at full strength. Otherwise, once
                // the merge tutorial is finished, a bigger cloud pulls a smaller one at full
                // strength and equal sizes pull at half strength; a smaller cloud pulls nothing.
                if (mData.userControlled)
                {
                    AttractCloud(g, data, 1f, hasInput);
                }
                else if (mData.size > data.size && tutorialFinished)
                {
                    AttractCloud(g, data, 1f, hasInput);
                }
                else if (mData.size == data.size && tutorialFinished)
                {
                    AttractCloud(g, data, 0.5f, hasInput);
                }
            }
        }

        private float GetMinDistance(bool hasInput)
        {
            if (hasInput)
                return Mathf.Pow(MIN_DIST_TO_ATTRACT * mAttactionMultiplierWhenInput, 2);

            return MIN_DIST_TO_ATTRACT * MIN_DIST_TO_ATTRACT;
        }

        private List<GameObject> GetAllClouds()
        {
            return ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kCloudCloud);
        }

        private void AttractCloud(GameObject other, CloudData otherData, float factor, bool hasInput)
        {
            // If either cloud split less than a second ago, no attraction happens.
            if (mData.lastSplitTimer < 1f)
                return;

            if (otherData.lastSplitTimer < 1f)
                return;

            const float normalizationFactor = 1f;
            Vector3 toDir = (transform.position - other.transform.position);
            float minDist = GetMinDistance(hasInput);


            // The falloff is 1 at zero distance and 0 at the edge of the range, and pull only
            // happens above 0.2, which means within 80% of the squared range. Example with input:
            // squared distance 1.0 gives 1 - 1/7.84 ≈ 0.87. Multiplied by factor 1, deltaTime
            // 0.016, 0.8 and 2, that moves the other cloud about 0.022 units this frame.
            float multiplier = normalizationFactor * (1f - toDir.sqrMagnitude / minDist);
            if (multiplier > MIN_DIST_SQR_MOVED_BEFORE_ATTRACTED)
            {
                multiplier *= factor * Time.deltaTime * ATTRACTION_FACTOR;

                // Attract stronger when an input is claimed
                if (hasInput)
                    multiplier *= mAttactionMultiplierWhenInput;

                // The other cloud moves toward this one. Its drifting is stopped and its shadow
                // mesh is marked for rebuild so both follow the new position.
                other.transform.position += toDir.normalized * multiplier;
                CloudDrifting d = other.GetComponent<CloudDrifting>();
                d.ForceStop();
                ShadowMeshGenerator s = other.GetComponent<ShadowMeshGenerator>();
                s.SetDirty();

                // Merging happens once the centres are closer than 0.6 units, which is 0.36
                // squared.
                float boundsFactor = 0.6f;

                // (boundsFactor*boundsFactor) because pythagorean
                if (toDir.sqrMagnitude < (boundsFactor * boundsFactor))
                {
                    MergeWithOther(other);
                }
            }
        }

        private void MergeWithOther(GameObject other)
        {
           GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeMergeClouds>(1, true, ItemEnum.PlaceHolder, transform.position);

            CloudSizeController ourS = GetComponent<CloudSizeController>();
            CloudSizeController theirS = other.GetComponent<CloudSizeController>();

            // This cloud takes the other's whole size. Setting the other to 0 sends it through
            // CloudSizeController's below-minimum path, which releases its inputs and returns it
            // to the pool.
            int theirSize = theirS.GetSize();
            ourS.IncreaseSize(theirSize);
            theirS.SetSize(0);

            // Play confirm sound for merging
            MasterAudio.PlaySound3DAtVector3AndForget("MergeClouds", transform.position);

            Animator anim = GetComponent<Animator>();
            anim.Play("CloudPopUp");

            // Inputs on the absorbed cloud are released, the split gesture on this cloud restarts,
            // and the collider is recomputed for the new size.
            other.GetComponent<InputHandler>().ReleaseAllInputs(false);
            mInputModule.ResetSplitGesture();

            mInputModule.GetHandler().RecalculateColliderSize();

            // A gamepad holding this cloud refreshes its hints to match the grown cloud.
            int gamepadIndex = mInputModule.GetHandler().GetClaimedGamepadIndex();
            if (gamepadIndex >= 0)
            {
                GamePad gamepad = GamePadController.GetGamePad(gamepadIndex);
                gamepad.ForceHintUpdate();
            }
        }
    }
}
