/*
 * Spins the object around its z axis according to the cloud master's wind force. A stored rotation
 * speed eases toward the negated wind force at a rate set by acceleration, and each frame that
 * speed, scaled by maxSpeedFactor, is applied as degrees.
 */
using UnityEngine;
using Cloud;

public class RotateByWind : MonoBehaviour
{
    public float acceleration = 1f;
    public float maxSpeedFactor = 1f;
    /// <summary>
    /// When true, real-time delta is used, so the object keeps turning while game time is paused.
    /// </summary>
    public bool updateOnPause = false;

    private CloudMaster mCloudMaster;
    private float mRotation;

    void Start()
    {
        mCloudMaster = GlobalGameObjects.CloudMaster;
    }

    void Update() 
    {
        float targetRotation = -mCloudMaster.windForce;
        

        float deltaTime = updateOnPause ? RealTimesystem.RealDeltaTime : Time.deltaTime;

        // The speed moves toward the target by acceleration per second without overshooting; a
        // value already past the target on that side snaps to it. For example, target -2, speed 0,
        // acceleration 1 and a 0.5 s frame give -0.5.
        if(targetRotation < 0)
        {
            mRotation = Mathf.Max(mRotation - deltaTime * acceleration, targetRotation);
        }
        else
        {
            mRotation = Mathf.Min(mRotation + deltaTime * acceleration, targetRotation);
        }

        Rotate(mRotation * maxSpeedFactor * deltaTime);
    }

    public void Rotate(float rotation)
    {
        transform.Rotate(0, 0, rotation);
    }
}
