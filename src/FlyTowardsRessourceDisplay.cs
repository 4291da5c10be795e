/*
 * Animates a collected resource from its world position to that resource's HUD counter and credits
 * it on arrival. Init, or values restored from a save, supplies the start, duration and sideways
 * sway that Update reads. Update advances a progress value from 0 to 1, re-aims at the counter
 * each frame, and moves and shrinks the item and its shadow. Arrive adds the resource, drops one
 * temporary unit, and then pools or destroys the object.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;

public class FlyTowardsRessourceDisplay : MonoBehaviour, ISavegameSerializeable
{
    private Vector3 mTargetScreenPosition = Vector3.zero;
    private ShadowMeshGenerator mShadow;
    public bool isInHud = false;
    private PhysicObject mPhysicObject;
    private bool mHasArrived = false;
    public Resource resourceType = Resource.Gem;

    [SaveGameValue]
    private Resource _resourceType { get { return resourceType; } set { resourceType = value;} }
    [SaveGameValue]
    public float mTimer { get; set; }
    [SaveGameValue]
    public float mDuration { get; set; }
    [SaveGameValue]
    public Vector3 mStartingPosition { get; set; }
    [SaveGameValue]
    public Vector3 mTargetPosition { get; set; }
    [SaveGameValue]
    public Vector3 mStartScale { get; set; }
    [SaveGameValue]
    public Vector2 mShadowSize { get; set; }
    [SaveGameValue]
    public float mMotionOffset { get; set; }

    public void Init(Resource resource)
    {
        mTimer = 0f;
        // HUD flights last 75% as long; for example, a roll of 1.0 becomes 0.75 seconds.
        mDuration = UnityEngine.Random.Range(0.85f, 1.15f);
        if (isInHud)
            mDuration *= 0.75f;
        mMotionOffset = UnityEngine.Random.Range(-0.3f, 0.3f);
        resourceType = resource;
        mStartingPosition = transform.position;

        mTargetScreenPosition = GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ResourceDisplay.GetResourceDisplayPosition(resourceType));
        // Depth is the distance from the main camera, so ScreenToWorldPoint places the target at
        // the item's own depth.
        mTargetScreenPosition.z = transform.position.z - Camera.main.transform.position.z;
        if (isInHud)
            mTargetPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(mTargetScreenPosition);
        else
            mTargetPosition = Camera.main.ScreenToWorldPoint(mTargetScreenPosition);

        mStartScale = this.transform.localScale;
        mShadow = GetComponent<ShadowMeshGenerator>();
        if (mShadow != null)
            mShadowSize = mShadow.shadowSize;
        mPhysicObject = GetComponent<PhysicObject>();
        if (mPhysicObject != null)
            mPhysicObject.enabled = false;
    }

    void Update()
    {
        // World items freeze while the game is paused; HUD items advance on real time and keep
        // flying.
        if (!isInHud && Time.timeScale <= 0f)
            return;

        if (isInHud)
            mTimer += RealTimesystem.RealDeltaTime / mDuration;
        else
            mTimer += Time.deltaTime / mDuration;

        GlobalGameObjects.ResourceDisplay.ShowResource(resourceType);
        mTargetScreenPosition = GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ResourceDisplay.GetResourceDisplayPosition(resourceType));
        mTargetScreenPosition.z = transform.position.z - Camera.main.transform.position.z;
        if (isInHud)
        {
            mTargetScreenPosition.z = -5f;
            mTargetPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(mTargetScreenPosition);
        }
        else
            mTargetPosition = Camera.main.ScreenToWorldPoint(mTargetScreenPosition);
        // Adding 90 degrees gives the direction perpendicular to the flight line. The sway along
        // it is sin(mTimer·π) × mMotionOffset: zero at both ends, peaking at mTimer 0.5 with at
        // most 0.3 units, or 0.09 in the HUD.
        float perpendicularMotionAngle = Mathf.Atan2(mTargetPosition.y - mStartingPosition.y, mTargetPosition.x - mStartingPosition.x) + (90f * Mathf.Deg2Rad);
        float perpendicularMotion = mMotionOffset * Mathf.Sin(mTimer * Mathf.PI);
        if (isInHud)
            perpendicularMotion *= 0.3f;
        Vector3 motionOffset = new Vector3(Mathf.Cos(perpendicularMotionAngle) * perpendicularMotion, Mathf.Sin(perpendicularMotionAngle) * perpendicularMotion, 0f);
        // Lerp clamps its factor, so overshooting 1 on the last frame leaves the item exactly on
        // target.
        transform.position = Vector3.Lerp(mStartingPosition, mTargetPosition, mTimer) + motionOffset;
        // World items shrink toward 0.2 on a quadratic curve, so with mDuration 1 and mTimer 0.5
        // they are a quarter of the way there; HUD items shrink linearly toward 5% of their start
        // scale.
        transform.localScale = Vector3.Lerp(mStartScale, isInHud ? mStartScale * 0.05f : Vector3.one * 0.2f, isInHud ? (mTimer / mDuration) : ((mTimer * mTimer) / (mDuration * mDuration)));
        if (mShadow != null)
        {
            mShadow.shadowSize = Vector2.Lerp(mShadowSize, Vector2.zero, mTimer);
            mShadow.SetDirty();
        }

        if (mTimer >= 1f)
            Arrive();
    }

    public void Arrive(bool tryToPool = true)
    {
        // The flag makes crediting happen once even if Arrive is called again.
        if (!mHasArrived)
        {
            mHasArrived = true;

            MasterAudio.PlaySound("ResourceArrives");
            GlobalGameObjects.ResourceManager.AddResource(resourceType, 1);
            GlobalGameObjects.ResourceManager.RemoveTemporary(resourceType, 1);
            if (mPhysicObject != null)
                mPhysicObject.enabled = true;

            if (isInHud)
                GameObject.Destroy(gameObject);
            else
            {
                // Only this component is destroyed, so the game object stays alive for pooling;
                // with tryToPool false it stays in the world with physics re-enabled.
                GameObject.Destroy(this);
                if (tryToPool)
                    ObjectPool.GetInstance().TryToPoolObject(gameObject, true);
            }
        }
    }

    public void OnLoad()
    {
        // The shadow reference is not a saved value, so it is fetched again after loading.
        mShadow = GetComponent<ShadowMeshGenerator>();
    }
}
