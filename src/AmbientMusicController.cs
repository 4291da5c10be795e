/*
 * Plays per-environment background music, day and night ambience loops and occasional ambient
 * highlight sounds through MasterAudio, and swaps between that game soundscape and a single menu
 * music group. Every switch goes through Crossfade, which dims the master volume to zero, stops
 * all tracks, starts the set for the target state, and raises the volume back to
 * Config.soundVolume over 1.5 seconds. Music and highlights each run a coroutine that waits a
 * random delay, plays one sound and registers an end callback, which schedules the next sound
 * while the state is still kGame. Day and night ambience play side by side during the dawn/dusk
 * blend. LateUpdate sets their volumes from DayController.dayTimeValue and stops the loop that no
 * longer applies once the blend ends. Pending coroutines and playing sounds are kept in fields so
 * the Stop methods can cancel both and detach callbacks.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class AmbientMusicController : MonoBehaviour
{
    /// <summary>
    /// Set by Crossfade at its midpoint; the end callbacks read it, so a finished sound only
    /// schedules a successor while the state is kGame.
    /// </summary>
    private SoundState mState;

    [System.Serializable]
    public class SoundgroupsForEnvironment
    {
        public Environments environment;
        public string musicDay;
        public string musicNight;
        public string ambientDay;
        public string ambientNight;
        public string ambientHighlightDay;
        public string ambientHighlightNight;
    };
    /// <summary>
    /// If no entry matches the current environment, the previously chosen index stays in use.
    /// Before the first match, that index is 0.
    /// </summary>
    public SoundgroupsForEnvironment[] soundgroupsForEnvironment;
    public string menuMusicGroup;
    /// <summary>
    /// Delay bounds in seconds, passed to Random and WaitForSeconds.
    /// </summary>
    public float minMusicDelay;
    public float maxMusicDelay;
    public float minHighlightDelay;
    public float maxHighlightDelay;

    /// <summary>
    /// Refreshed every LateUpdate in the Game state. It is read only when a music track or
    /// highlight actually starts playing, so the day/night choice is made after the wait.
    /// </summary>
    private bool mIsNight;
    /// <summary>
    /// True while dayTimeValue is strictly between 0 and 1. UpdateDawnDusk compares it with the
    /// current value to detect entering and leaving the blend.
    /// </summary>
    private bool mIsDawnOrDusk;
    private int mCurrentEnvironmentIndex;
    private PlaySoundResult mCurrentAmbienceDay;
    private PlaySoundResult mCurrentAmbienceNight;
    private PlaySoundResult mCurrentMusic;
    private PlaySoundResult mCurrentHighlight;
    private PlaySoundResult mCurrentMenuMusic;
    /// <summary>
    /// A non-null handle means a start is pending. The Start methods use it to refuse a second
    /// coroutine, and it is cleared at the coroutine's end or by the Stop methods.
    /// </summary>
    private IEnumerator mMusicCoroutine;
    private IEnumerator mAmbientHighlightCoroutine;
    private IEnumerator mAmbienceDayCoroutine;
    private IEnumerator mAmbienceNightCoroutine;
    /// <summary>
    /// Applied to an ambience variation when it starts, and updated each frame during the blend.
    /// </summary>
    private float mAmbienceDayVolume = 1.0f;
    private float mAmbienceNightVolume = 1.0f;

    public enum SoundState
    {
        kGame,
        kMenu,
    };

    /// <summary>
    /// Subscribes before waiting so an environment change during save loading is not missed.
    /// </summary>
    private IEnumerator Start()
    {
        EnvironmentsManager manager = GlobalGameObjects.EnvironmentsManager;
        manager.OnEnvironmentChanged += new EnvironmentsManager.EnvironmentManagerCallback(OnEnvironmentChanged);

        // Without a save manager, this waits exactly one frame before reading the day time.
        if (GlobalGameObjects.SaveGameManager != null)
        {
            // Waits until the save game has loaded so the day time read below is the loaded one.
            while (!GlobalGameObjects.SaveGameManager.FinishedLoading())
            {
                yield return null;
            }
        }
        else
        {
            yield return null;
        }

        // For example, a dayTimeValue of 0.25 gives a day weight of 0.25 and a night weight of
        // 0.75.
        mAmbienceDayVolume = DayController.dayTimeValue;
        mAmbienceNightVolume = 1.0f - DayController.dayTimeValue;
    }

    /// <summary>
    /// Takes the first matching entry, then always crossfades to the game state. This restarts
    /// every game sound with the new groups, even when the game soundscape is already playing.
    /// </summary>
    void OnEnvironmentChanged()
    {
        Environments environment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
        for (int index = 0; index < soundgroupsForEnvironment.Length; ++index)
        {
            if (soundgroupsForEnvironment[index].environment == environment)
            {
                mCurrentEnvironmentIndex = index;
                break;
            }
        }

        FadeMusic(SoundState.kGame);
    }

    /// <summary>
    /// Uses a fixed duration of 1.5 seconds. Each call starts its own Crossfade coroutine.
    /// </summary>
    public void FadeMusic(SoundState targetState)
    {
        StartCoroutine(Crossfade(1.5f, targetState));
    }

    /// <summary>
    /// The first half fades out and the second half fades in. For example, ratio 0.25 gives 0.5 ×
    /// soundVolume (falling), and ratio 0.75 gives 0.5 × soundVolume again (rising). The timer is
    /// clamped to the duration, so the last pass has a ratio of exactly 1 and the loop then exits.
    /// </summary>
    private IEnumerator Crossfade(float duration, SoundState targetState)
    {
        float timer = 0.0f;
        bool switched = false;
        while (timer < duration)
        {
            timer = Mathf.Min(timer + RealTimesystem.RealDeltaTime, duration);

            float ratio = timer / duration;

            if (ratio < 0.5f)
            {
                // fade out
                MasterAudio.MasterVolumeLevel = (1.0f - ratio * 2.0f) * Config.soundVolume;
            }
            else
            {
                // The switch happens once, on the first frame with a ratio of 0.5 or more, while
                // the master volume is near zero.
                if (!switched)
                {
                    // switch music
                    mState = targetState;

                    // All four stops run whatever the target is, so no sound from the previous
                    // state survives the switch.
                    StopMenuMusic();
                    StopMusic();
                    StopAmbience();
                    StopAmbientHighlight();

                    if (targetState == SoundState.kGame)
                    {
                        StartMusic();
                        StartAmbientHighlight();

                        // Ambience starts are deferred to the end of the frame. Each one also
                        // checks dayTimeValue, so at full day only the day loop starts and at full
                        // night only the night loop starts.
                        Helper.CallAtEndOfFrame(new System.Action(StartNewAmbientNight), this);
                        Helper.CallAtEndOfFrame(new System.Action(StartNewAmbientDay), this);
                    }
                    else
                    {
                        StartMenuMusic();
                    }

                    switched = true;
                }

                // fade in
                MasterAudio.MasterVolumeLevel = (ratio - 0.5f) * 2.0f * Config.soundVolume;
            }

            yield return new WaitForEndOfFrame();
        }

        // Restores the exact sound volume, since the last computed fade-in value may differ
        // slightly.
        MasterAudio.MasterVolumeLevel = Config.soundVolume;
    }

    /// <summary>
    /// Plays only if mState is kMenu. Crossfade sets mState just before calling this.
    /// </summary>
    private void StartMenuMusic()
    {
        if (mState == SoundState.kMenu)
        {
            mCurrentMenuMusic = MasterAudio.PlaySound(menuMusicGroup);
        }
    }

    /// <summary>
    /// Menu music has no SoundFinished handler, so it is only stopped here.
    /// </summary>
    private void StopMenuMusic()
    {
        if (mCurrentMenuMusic != null)
        {
            mCurrentMenuMusic.ActingVariation.Stop();
            mCurrentMenuMusic = null;
        }
    }

    /// <summary>
    /// The guard keeps at most one pending highlight. A call made while one is waiting is ignored.
    /// </summary>
    private void StartAmbientHighlight()
    {
        if (mAmbientHighlightCoroutine == null)
        {
            mAmbientHighlightCoroutine = StartAmbientHighlightCoroutine();

            StartCoroutine(mAmbientHighlightCoroutine);
        }
    }

    private IEnumerator StartAmbientHighlightCoroutine()
    {
        // For example, min 20 and max 60 waits anywhere from 20 to 60 seconds.
        float delay = Random.Range(minHighlightDelay, maxHighlightDelay);
        yield return new WaitForSeconds(delay);

        if (mIsNight)
        {
            mCurrentHighlight = MasterAudio.PlaySound(soundgroupsForEnvironment[mCurrentEnvironmentIndex].ambientHighlightNight);
            mCurrentHighlight.ActingVariation.SoundFinished += OnAmbientHighlightEnded;
        }
        else
        {
            mCurrentHighlight = MasterAudio.PlaySound(soundgroupsForEnvironment[mCurrentEnvironmentIndex].ambientHighlightDay);
            mCurrentHighlight.ActingVariation.SoundFinished += OnAmbientHighlightEnded;
        }

        // Cleared after the sound starts, so the end callback can schedule the next highlight
        // while this one is still playing.
        mAmbientHighlightCoroutine = null;
    }

    /// <summary>
    /// Continues the highlight chain. Once the state leaves kGame, the chain stops here.
    /// </summary>
    private void OnAmbientHighlightEnded()
    {
        mCurrentHighlight = null;

        if (mState == SoundState.kGame)
        {
            StartAmbientHighlight();
        }
    }

    /// <summary>
    /// Cancels a pending start, then stops the playing sound. The handler is detached before Stop,
    /// so if stopping raises SoundFinished, no new highlight is scheduled.
    /// </summary>
    private void StopAmbientHighlight()
    {
        if (mAmbientHighlightCoroutine != null)
        {
            StopCoroutine(mAmbientHighlightCoroutine);
            mAmbientHighlightCoroutine = null;
        }

        if (mCurrentHighlight != null)
        {
            mCurrentHighlight.ActingVariation.SoundFinished -= OnAmbientHighlightEnded;
            mCurrentHighlight.ActingVariation.Stop();
            mCurrentHighlight = null;
        }
    }

    private void StartMusic()
    {
        if (mMusicCoroutine == null)
        {
            mMusicCoroutine = StartMusicCoroutine();

            StartCoroutine(mMusicCoroutine);
        }
    }

    private IEnumerator StartMusicCoroutine()
    {
        float delay = 0.0f;

        // Converts 30 seconds into a fraction of the day. For example, with dayDuration 600 this
        // gives 0.05.
        float minTimeBeforeSunChange = 30.0f / GlobalGameObjects.DayController.dayDuration;
        float timeValue = GlobalGameObjects.DayController.timeValue;
        float sunRise = GlobalGameObjects.DayController.sunRise;
        float sunSet = GlobalGameObjects.DayController.sunSet;

        // Just before sunrise, the wait runs past the sun change. For example, sunRise 0.25,
        // timeValue 0.22 and dayDuration 600 give 18 seconds, plus a random 0 to (max − min)
        // seconds. In this branch the spread has no minMusicDelay base.
        if (timeValue < sunRise && timeValue > sunRise - minTimeBeforeSunChange)
        {
            // Delay measured from now to sunrise plus a random spread of up to maxMusicDelay minus
            // minMusicDelay.
            delay = (sunRise - timeValue) * GlobalGameObjects.DayController.dayDuration + (maxMusicDelay - minMusicDelay) * Random.value;
        }
        else if (timeValue < sunSet && timeValue > sunSet - minTimeBeforeSunChange)
        {
            delay = (sunSet - timeValue) * GlobalGameObjects.DayController.dayDuration + (maxMusicDelay - minMusicDelay) * Random.value;
        }
        else
        {
            // Away from a sun change, the wait is uniform between the two bounds.
            delay = Random.Range(minMusicDelay, maxMusicDelay);
        }

        yield return new WaitForSeconds(delay);

        // Day or night is decided only after the wait, using the current mIsNight.
        if (mIsNight)
        {
            mCurrentMusic = MasterAudio.PlaySound(soundgroupsForEnvironment[mCurrentEnvironmentIndex].musicNight);
            mCurrentMusic.ActingVariation.SoundFinished += OnMusicEnded;
        }
        else
        {
            mCurrentMusic = MasterAudio.PlaySound(soundgroupsForEnvironment[mCurrentEnvironmentIndex].musicDay);
            mCurrentMusic.ActingVariation.SoundFinished += OnMusicEnded;
        }

        // Clearing the handle lets OnMusicEnded start the next track.
        mMusicCoroutine = null;
    }

    private void OnMusicEnded()
    {
        mCurrentMusic = null;

        if (mState == SoundState.kGame)
        {
            StartMusic();
        }
    }

    /// <summary>
    /// Same pattern as StopAmbientHighlight: cancel the pending start, detach the handler, then
    /// stop.
    /// </summary>
    private void StopMusic()
    {
        if (mMusicCoroutine != null)
        {
            StopCoroutine(mMusicCoroutine);
            mMusicCoroutine = null;
        }

        if (mCurrentMusic != null)
        {
            mCurrentMusic.ActingVariation.SoundFinished -= OnMusicEnded;
            mCurrentMusic.ActingVariation.Stop();
            mCurrentMusic = null;
        }
    }

    /// <summary>
    /// Starts only when the day has some weight (dayTimeValue above 0). The coroutine handle
    /// prevents a duplicate start.
    /// </summary>
    private void StartNewAmbientDay()
    {
        if (DayController.dayTimeValue > 0.0f)
        {
            if (mAmbienceDayCoroutine == null)
            {
                mAmbienceDayCoroutine = StartAmbienceDayCoroutine();
                StartCoroutine(mAmbienceDayCoroutine);
            }
        }
    }

    /// <summary>
    /// Waits one frame, then plays the loop at the current day weight, so a loop started mid-blend
    /// comes in at the right level.
    /// </summary>
    private IEnumerator StartAmbienceDayCoroutine()
    {
        yield return null;
        mCurrentAmbienceDay = MasterAudio.PlaySound(soundgroupsForEnvironment[mCurrentEnvironmentIndex].ambientDay);
        mCurrentAmbienceDay.ActingVariation.AdjustVolume(mAmbienceDayVolume);
        mCurrentAmbienceDay.ActingVariation.SoundFinished += OnAmbientDayEnded;

        mAmbienceDayCoroutine = null;
    }

    /// <summary>
    /// Restarts through StartNewAmbientDay, so at full night (dayTimeValue 0) the day loop is not
    /// replayed.
    /// </summary>
    private void OnAmbientDayEnded()
    {
        mCurrentAmbienceDay = null;

        if (mState == SoundState.kGame)
        {
            StartNewAmbientDay();
        }
    }

    /// <summary>
    /// The night counterpart: it starts only when dayTimeValue is below 1.
    /// </summary>
    private void StartNewAmbientNight()
    {
        if (DayController.dayTimeValue < 1.0f)
        {
            if (mAmbienceNightCoroutine == null)
            {
                mAmbienceNightCoroutine = StartAmbienceNightCoroutine();
                StartCoroutine(mAmbienceNightCoroutine);
            }
        }
    }

    private IEnumerator StartAmbienceNightCoroutine()
    {
        yield return null;
        mCurrentAmbienceNight = MasterAudio.PlaySound(soundgroupsForEnvironment[mCurrentEnvironmentIndex].ambientNight);
        mCurrentAmbienceNight.ActingVariation.AdjustVolume(mAmbienceNightVolume);
        mCurrentAmbienceNight.ActingVariation.SoundFinished += OnAmbientNightEnded;

        mAmbienceNightCoroutine = null;
    }

    private void OnAmbientNightEnded()
    {
        mCurrentAmbienceNight = null;

        if (mState == SoundState.kGame)
        {
            StartNewAmbientNight();
        }
    }

    /// <summary>
    /// Stops both loops and any pending starts. Handlers are detached before each Stop.
    /// </summary>
    private void StopAmbience()
    {
        if (mAmbienceDayCoroutine != null)
        {
            StopCoroutine(mAmbienceDayCoroutine);
            mAmbienceDayCoroutine = null;
        }

        if (mCurrentAmbienceDay != null)
        {
            mCurrentAmbienceDay.ActingVariation.SoundFinished -= OnAmbientDayEnded;
            mCurrentAmbienceDay.ActingVariation.Stop();
            mCurrentAmbienceDay = null;
        }

        if (mAmbienceNightCoroutine != null)
        {
            StopCoroutine(mAmbienceNightCoroutine);
            mAmbienceNightCoroutine = null;
        }

        if (mCurrentAmbienceNight != null)
        {
            mCurrentAmbienceNight.ActingVariation.SoundFinished -= OnAmbientNightEnded;
            mCurrentAmbienceNight.ActingVariation.Stop();
            mCurrentAmbienceNight = null;
        }
    }

    /// <summary>
    /// Outside the Game state, neither the night flag nor the ambience volumes are updated.
    /// </summary>
    void LateUpdate()
    {
        if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
        {
            // Night is decided by a 0.4 threshold. For example, 0.3 counts as night and 0.5 as
            // day.
            mIsNight = DayController.dayTimeValue < 0.4f;

            UpdateDawnDusk();
        }
    }

    /// <summary>
    /// Inside the blend, the first frame starts any missing loop, and every frame the volumes are
    /// set from the day value. For example, 0.7 gives day 0.7 and night 0.3. The first frame after
    /// the blend ends stops the loop that no longer applies and pins the weights to 0 and 1.
    /// </summary>
    private void UpdateDawnDusk()
    {
        if (DayController.dayTimeValue > 0.0f && DayController.dayTimeValue < 1.0f)
        {
            if (!mIsDawnOrDusk)
            {
                // Checks the playing sound, not the handle. StartNewAmbientDay's own handle check
                // stops a second pending start.
                if (mCurrentAmbienceDay == null)
                {
                    StartNewAmbientDay();
                }

                if (mCurrentAmbienceNight == null)
                {
                    StartNewAmbientNight();
                }
            }

            mAmbienceDayVolume = DayController.dayTimeValue;
            mAmbienceNightVolume = 1.0f - DayController.dayTimeValue;

            if (mCurrentAmbienceDay != null)
            {
                mCurrentAmbienceDay.ActingVariation.AdjustVolume(mAmbienceDayVolume);
            }
            
            if (mCurrentAmbienceNight != null)
            {
                mCurrentAmbienceNight.ActingVariation.AdjustVolume(mAmbienceNightVolume);
            }


            mIsDawnOrDusk = true;
        }
        else if (mIsDawnOrDusk)
        {
            // At the exit, the value is 0 or 1, so mIsNight is true only at 0. That case stops the
            // day loop, and reaching 1 stops the night loop.
            if (mIsNight)
            {
                if (mAmbienceDayCoroutine != null)
                {
                    StopCoroutine(mAmbienceDayCoroutine);
                    mAmbienceDayCoroutine = null;
                }

                if (mCurrentAmbienceDay != null)
                {
                    mCurrentAmbienceDay.ActingVariation.SoundFinished -= OnAmbientDayEnded;
                    mCurrentAmbienceDay.ActingVariation.Stop();
                    mCurrentAmbienceDay = null;
                }

                mAmbienceDayVolume = 0.0f;
                mAmbienceNightVolume = 1.0f;
            }
            else
            {
                if (mAmbienceNightCoroutine != null)
                {
                    StopCoroutine(mAmbienceNightCoroutine);
                    mAmbienceNightCoroutine = null;
                }

                if (mCurrentAmbienceNight != null)
                {
                    mCurrentAmbienceNight.ActingVariation.SoundFinished -= OnAmbientNightEnded;
                    mCurrentAmbienceNight.ActingVariation.Stop();
                    mCurrentAmbienceNight = null;
                }

                mAmbienceDayVolume = 1.0f;
                mAmbienceNightVolume = 0.0f;
            }

            mIsDawnOrDusk = false;
        }
    }
}
