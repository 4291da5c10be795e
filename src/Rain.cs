/*
 * Plays a rain sound that follows this object and fades its volume in, while the particle system
 * shows the drops. StopRain cuts emission and reverses the fade; once the volume is back at zero,
 * the sound stops and the object destroys itself.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Clouds/Rain")]
public class Rain : MonoBehaviour
{
    private PlaySoundResult mSoundResult;
    private bool mStopSoundUpdate = false;
    private IEnumerator mSoundUpdate = null;

    public void StartRain()
    {
        mSoundResult = MasterAudio.PlaySound3DFollowTransform("Rain", transform);
        if (mSoundResult != null)
        {
            // Starts silent; the coroutine raises it to full volume over 0.75 s, which is about
            // 1/45 per frame at 60 fps.
            mSoundResult.ActingVariation.AdjustVolume(0f);
            mSoundUpdate = UpdateVolume(0.75f);
            StartCoroutine(mSoundUpdate);
        }
    }

    private IEnumerator UpdateVolume(float fadeDuration)
    {
        float volume = 0f;
        do
        {
            if (mStopSoundUpdate)
            {
                volume = Mathf.Max(0f, volume - Time.deltaTime / fadeDuration);
            }
            else
            {
                volume = Mathf.Min(1f, volume + Time.deltaTime / fadeDuration);
            }
            mSoundResult.ActingVariation.AdjustVolume(volume);
            yield return null;
        } while (!mStopSoundUpdate || volume > 0f);
        StopSound();
        Destroy(gameObject);
        mSoundUpdate = null;
    }

    public void StopRain()
    {
        GetComponent<ParticleSystem>().emissionRate = 0f;
        mStopSoundUpdate = true;
    }

    private void OnDestroy()
    {
        if (mSoundUpdate != null)
        {
            StopCoroutine(mSoundUpdate);
        }
        StopSound();
    }

    private void StopSound()
    {
        MasterAudio.StopSoundGroupOfTransform(transform, "Rain");
    }
}
