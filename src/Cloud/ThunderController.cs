/*
 * Runs a thunder cloud's lightning cycle as a state machine in LateUpdate. The cloud idles for a
 * random 3 to 10 s, charges for 1.5 s with an animation, a sound and a pulsing scale, prepares for
 * 0.1 s and then flashes for 0.225 s. One mTimer measures time within the current state and is
 * zeroed on every change, so a zero timer marks a state's first frame. CreateThunder spawns a
 * Thunder bolt aimed at the ground under the cloud, and EndThunder strikes ThunderTarget objects
 * near that point and removes the bolt. Holding the cloud pauses the idle and charge timers, and a
 * short tap forces a flash.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cloud
{
    [AddComponentMenu("CloudsAndSheep/Clouds/ThunderController")]
    public class ThunderController : MonoBehaviour, IResetable, IPoolable
    {
        public enum ThunderState
        {
            kIdle,
            kCharging,
            kPrepareFlash,
            kFlashing
        }
        public GameObject thunderTemplate;
        public GameObject groundHitTemplate;
        /// <summary>
        /// A release after less than 0.25 s of control counts as a tap and triggers a flash.
        /// </summary>
        private const float MAX_CONTROL_TIME_TO_FLASH = 0.25f;
        private const float THUNDER_HIT_RADIUS = 0.75f;
        private const float MIN_IDLE_TIME = 3f;
        private const float MAX_IDLE_TIME = 10f;
        private const float DEFAULT_CHARGING_TIME = 1.5f;
        private const float DEFAULT_PREPARE_TIME = 0.1f;
        private const float DEFAULT_FLASHING_TIME = 0.225f;

        private Thunder mThunder = null;
        private WorldGenerator mWorldGen = null;
        private ThunderState mState = ThunderState.kIdle;
        private CloudData mData = null;
        /// <summary>
        /// Ground point straight below the cloud at the moment of the flash, kept for the hit test
        /// in EndThunder.
        /// </summary>
        public Vector3 thunderTarget { get; private set; }
        private float mTimer = 0f;
        private float mIdleTime = 0f;

        void Start()
        {
            mData = GetComponent<CloudData>();
            mWorldGen = GlobalGameObjects.WorldGenerator;
        }

        public void StartUserControlled()
        {
            if (mState == ThunderState.kCharging)
            {
                SetState(ThunderState.kIdle);

                // SetState has just zeroed the timer; setting it to half the old idle time skips
                // the re-roll, so the cloud resumes halfway through its wait, for example at 4 s
                // of an 8 s wait.
                mTimer = mIdleTime * 0.5f;
                DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(transform);
            }
        }

        public void EndUserControlled(float durationControlled)
        {
            // Neither request can cut short a flash already under way, because SetState ignores
            // changes while in the prepare and flashing states.
            if (durationControlled >= MAX_CONTROL_TIME_TO_FLASH)
            {
                SetState(ThunderState.kIdle);
            }
            else
            {
                SetState(ThunderState.kPrepareFlash);
                TutorialSystem.GetInstance().FinishTutorial<TutorialLightning>(0, false, transform.position);
            }
        }
        
        void LateUpdate()
        {
            // Outside the thunder category, or while giving birth, the cycle is reset once; a zero
            // timer means there is nothing left to undo.
            if (mData.category != SizeCategory.kThunder || mData.givingBirth)
            {
                if (mTimer > 0f)
                {
                    Reset();
                }
                return;
            }

            switch (mState)
            {
                case ThunderState.kIdle:
                    {
                        if (mTimer == 0f)
                        {
                            mIdleTime = Random.Range(MIN_IDLE_TIME, MAX_IDLE_TIME);
                        }
                        // Time stands still while the player holds the cloud, so a held cloud
                        // neither starts nor finishes charging.
                        if (!mData.userControlled)
                        {
                            mTimer += Time.deltaTime;
                        }
                        if (mTimer >= mIdleTime)
                        {
                            SetState(ThunderState.kCharging);
                        }
                        break;
                    }
                case ThunderState.kCharging:
                    {
                        if (mTimer == 0f)
                        {
                            Animator anim = GetComponent<Animator>();
                            anim.Play("PrepareLightning");

                            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("LightningCharge", transform);
                        }
                        if (!mData.userControlled)
                        {
                            mTimer += Time.deltaTime;
                        }
                        Vector3 scale = Vector3.one;
                        // sin(t·4π) has a 0.5 s period, so the 1.5 s charge shows three pulses of
                        // ±2.5% in width and ±5% in height.
                        scale.x = 1f + Mathf.Sin(mTimer * Mathf.PI * 4f) * 0.025f;
                        scale.y = 1f + Mathf.Sin(mTimer * Mathf.PI * 4f) * 0.05f;
                        transform.localScale = scale;
                        if (mTimer >= DEFAULT_CHARGING_TIME)
                        {
                            SetState(ThunderState.kPrepareFlash);
                        }
                        break;
                    }
                case ThunderState.kPrepareFlash:
                    {
                        if (mTimer == 0f)
                        {
                            Animator anim = GetComponent<Animator>();
                            anim.CrossFade("CreateLightning", 0.33f);
                        }
                        // Unlike idle and charging, this timer runs even while the cloud is held,
                        // so a tap-triggered flash always goes through.
                        mTimer += Time.deltaTime;
                        if (mTimer >= DEFAULT_PREPARE_TIME)
                        {
                            CreateThunder();
                        }
                        break;
                    }
                case ThunderState.kFlashing:
                    {
                        mTimer += Time.deltaTime;
                        if (mTimer >= DEFAULT_FLASHING_TIME)
                        {
                            EndThunder();
                        }
                        break;
                    }
            }
        }

        private void SetState(ThunderState newState)
        {
            // The prepare and flashing states cannot be left through here; only CreateThunder,
            // EndThunder and Reset write mState for them, so a flash that has begun runs to its
            // end.
            if (mState == newState)
            {
                return;
            }
            if (mState == ThunderState.kPrepareFlash)
            {
                return;
            }
            if (mState == ThunderState.kFlashing)
            {
                return;
            }

            mState = newState;
            mTimer = 0f;
            // Zeroing the timer triggers the new state's first-frame setup; resetting the scale
            // ends any charge pulse.
            transform.localScale = Vector3.one;
        }

        private void CreateThunder()
        {
            //start new thunder
            mState = ThunderState.kFlashing;
            mTimer = 0f;
            float height = mWorldGen.GetGroundHeight(transform.position);
            thunderTarget = new Vector3(transform.position.x, height, transform.position.z);
            // The bolt is set up at the origin and only afterwards parented under the cloud with a
            // small local z offset.
            GameObject go = (GameObject)Instantiate(thunderTemplate, Vector3.zero, Quaternion.identity);
            mThunder = go.GetComponent<Thunder>();
            mThunder.StartThunder(this.transform, thunderTarget, DEFAULT_FLASHING_TIME);
            go.transform.parent = transform;
            go.transform.localPosition = new Vector3(0f, 0f, 0.0035f);

            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("Lightning", transform.position);
        }

        private void EndThunder()
        {
            //end thunder and check for dryed objects
            mState = ThunderState.kIdle;
            mTimer = 0f;
            int targetLayerMask = LayerMask.GetMask(new string[]{ "CollideWithSheep", "Items" });
            // Candidates come from a sphere of radius 0.75 around the ground point, and each
            // object is handled once even if it has several colliders.
            Collider[] hits = Physics.OverlapSphere(thunderTarget, THUNDER_HIT_RADIUS, targetLayerMask);
            List<int> checkedObjects = new List<int>();
            bool needsNoGround = false;
            Vector2 ellipse = new Vector2(THUNDER_HIT_RADIUS * 0.5f, THUNDER_HIT_RADIUS);
            foreach (Collider hit in hits)
            {
                if (checkedObjects.Contains(hit.gameObject.GetInstanceID()))
                {
                    continue;
                }
                checkedObjects.Add(hit.gameObject.GetInstanceID());

                ThunderTarget target = hit.GetComponent<ThunderTarget>();
                if (target == null)
                {
                    target = ThunderTarget.GetThunderTargetFromCollider(hit);
                }
                if (target != null)
                {
                    // The closest point of the collider's bounds must also fall inside an ellipse
                    // with half-axes 0.375 and 0.75, which is narrower than the sphere on one
                    // axis.
                    Vector3 closest = hit.ClosestPointOnBounds(thunderTarget);
                    if (Helper.CheckEllipse(thunderTarget, ellipse, closest))
                    {
                        // If any struck target has its own animation, the ground-hit effect is
                        // skipped.
                        needsNoGround |= target.HasAnimation();
                        // The hit time is passed as whole milliseconds since the level loaded.
                        target.OnHitByThunder(Mathf.RoundToInt(Time.timeSinceLevelLoad * 1000f));
                    }
                }
            }
            
            if (!needsNoGround)
            {
                //start groundhit animation
                PlayGroundHitAnimation(thunderTarget);
            }
            
            Destroy(mThunder.gameObject);
            mThunder = null;
        }

        private void PlayGroundHitAnimation(Vector3 location)
        {
            GameObject go = (GameObject)Instantiate(groundHitTemplate, Vector3.zero, Quaternion.identity);
            // The effect positions itself from this location in its own Start.
            go.GetComponent<ThunderGroundHitController>().location = thunderTarget;
        }

        void OnDestroy()
        {
            if (mThunder != null)
            {
                Destroy(mThunder.gameObject);
            }
        }

        public void Reset()
        {
            // Writes the state directly, so unlike SetState it can also cancel a flash.
            mState = ThunderState.kIdle;
            mTimer = 0f;
            transform.localScale = Vector3.one;
        }

        public bool IsFlashing()
        {
            if (mState == ThunderState.kPrepareFlash)
            {
                return true;
            }
            if (mState == ThunderState.kFlashing)
            {
                return true;
            }
            return false;
        }

        public void OnActivated()
        {
            
        }

        public void OnDeactivated()
        {
            // When the pool deactivates the cloud, it returns to its default animation and its
            // sprite is cleared and hidden.
            Animator anim = GetComponent<Animator>();
            anim.Play("Default");

            //hide
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                sr.sprite = null;
                sr.enabled = false;
            }
        }

        public void OnCreated()
        {
            
        }

        public int GetPoolPriority()
        {
            return 1;
        }
    }
}
