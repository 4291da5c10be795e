/*
 * UpdateColor only stores the tint. LateUpdate then writes it into the live particles, and it also
 * runs when the particle count changes so that newly spawned particles get the tint too.
 */
using UnityEngine;

public class ColorizableParticleSystem : ColorizableObject
{
    private ParticleSystem mParticleSystem;
    private int mLastAmount = 0;
    private ParticleSystem.Particle[] mParticles;
    private Color mTargetColor = Color.white;
    private Color mLastTargetColor = Color.white;

    protected override void Start()
    {
        // This is set before base.Start, which may already call UpdateColor.
        mParticleSystem = GetComponent<ParticleSystem>();
        base.Start();
    }

    public override void UpdateColor(bool forceUpdate)
    {
        mTargetColor = mDefaultColor  * mShadowColor + mLightColor;
        mTargetColor.a = mLightIntensity;
    }

    void LateUpdate()
    {
        if (mLastTargetColor != mTargetColor 
            || mLastAmount != mParticleSystem.particleCount)
        {
            // The buffer is resized to maxParticles so that GetParticles can return every particle
            // that is alive.
            if (mParticles == null
                || mParticles.Length < mParticleSystem.maxParticles)
            {
                mParticles = new ParticleSystem.Particle[mParticleSystem.maxParticles];
            }

            int length = mParticleSystem.GetParticles(mParticles);
            for (int i = 0; i < length; i++)
            {
                mParticles[i].color = mTargetColor;
            }

            mParticleSystem.SetParticles(mParticles, length);
            mLastTargetColor = mTargetColor;
            mLastAmount = length;
        }
    }
}
