/*
 * Drives a campfire's lit and unlit presentation: light zone heat, light mesh, sparks, log glow,
 * flame scale and sound. ActivateFire and DeactivateFire switch all of these together, start the
 * ScaleFire coroutine to grow or shrink the flame, and raise the two callbacks that
 * FireDecayHandler subscribes to. Update wobbles the log shadows and shows sparks only at night
 * while lit, and fades the log glow out while unlit. Sounds play only in the Game state; otherwise
 * the burning loop is deferred through mPlayFireLoopOnStateChange until OnGameStateChanged. The
 * pool calls OnCreated first to run Init, then OnActivated and OnDeactivated in pairs, which also
 * add and remove the state-change handler.
 */
using UnityEngine;
using System.Collections;

public class FireController : MonoBehaviour, IPoolable, ISavegameSerializeable
{
    public delegate void ActivateFireCallback();
    public delegate void DeactivateFireCallback();

    /// <summary>
    /// Heat written into the light zone while the fire is lit and the component is active; 0 is
    /// written in every other case.
    /// </summary>
    public const float FIRE_HEAT = 2.0f;
    /// <summary>
    /// Invoked at the end of ActivateFire, after fireIsActive is already true; the deactivate
    /// callback runs after fireIsActive is false but before the extinguish sound.
    /// </summary>
    public ActivateFireCallback activateFireCallback;
    public DeactivateFireCallback deactivateFireCallback;
    /// <summary>
    /// Seconds used both for the flame scale fade in ScaleFire and for the light mesh fade.
    /// </summary>
    public float stateChangeDuration;
    public SpriteRenderer logLightRenderer;
    public GameObject logShadows;
    public GameObject[] sparks;

    private LightZone mLightZone;
    private LightMeshGenerator mLightMeshGenerator;
    private SpriteRenderer mFireAnimationRenderer;
    private bool _bla;

    private SpriteRenderer mFireLogsRenderer;
    protected Transform mScalingHelper;
    private Vector3 mLogShadowOffset;
    /// <summary>
    /// Whether sparks should show, refreshed from the night check in Update while lit;
    /// DeactivateFire hides the sparks but keeps this value, so a relight at night shows them again
    /// at once.
    /// </summary>
    private bool mSparksActive;
    private bool mFireWasActive;
    /// <summary>
    /// Running time for the shadow wobble in Update.
    /// </summary>
    private float mAnimationTimer;

    [SaveGameValue]
    public bool fireIsActive { get; set; }

    [SaveGameValue]
    public float maxFireScale { get; set; }

    private Transform mSound;
    private FireDecayHandler mDecayHandler;
    /// <summary>
    /// Set when the fire is lit outside the Game state, or when the Game state is left with the
    /// fire lit, so the burning loop starts on the next return to Game.
    /// </summary>
    private bool mPlayFireLoopOnStateChange = false;

    private bool minit;

    /// <summary>
    /// Runs once per instance through the minit guard, and every other method here relies on the
    /// references it resolves. FireLogs is taken as the first transform with that name in
    /// GetComponentsInChildren order, which includes this object's own transform. The sound gets
    /// its own GameObject under the sound root, so audio can be moved to the fire's position
    /// without being a child of the fire.
    /// </summary>
    private void Init()
    {
        if(minit)
            return;

        minit = true;

        mLightZone = GetComponentInChildren<LightZone>();
        mLightMeshGenerator = GetComponent<LightMeshGenerator>();

        mScalingHelper = transform.FindChild("Complete_Root/ScalingHelper");
        mFireAnimationRenderer = mScalingHelper.FindChild("Fire").GetComponent<SpriteRenderer>();
        maxFireScale = mScalingHelper.transform.localScale.x;

        Transform[] childTransforms = GetComponentsInChildren<Transform>();
        Transform logsPre = null;
        foreach(Transform tr in childTransforms)
        {
            if(tr.name == "FireLogs")
            {
                logsPre = tr;
                break;
            }
        }
        mFireLogsRenderer = logsPre.GetComponent<SpriteRenderer>();
        // Resting position of the log shadows; the Update wobble is added to it, and it is
        // restored while unlit.
        mLogShadowOffset = logShadows.transform.localPosition;
        mDecayHandler = GetComponent<FireDecayHandler>();

        GameObject go = new GameObject(name + "_Sound");
        mSound = go.transform;
        mSound.parent = Helper.GetSoundRoot();
    }

    public void OnEnable() 
    {
        // mLightZone is only assigned by Init, so this skips the heat update until Init has run.
        if (mLightZone != null)
        {
            mLightZone.heat = fireIsActive ? FIRE_HEAT : 0.0f;
        }        
    }

    public void OnDisable()
    {
        mLightZone.heat = 0.0f;
    }

    /// <summary>
    /// Does nothing when already lit or when the decay handler reports decayed. Heat is only
    /// written while active and enabled, because OnEnable and OnDisable reapply it otherwise.
    /// Sparks return only if the last Update found it was night. fireIsActive is set after the
    /// flame coroutine starts, and the callback runs last.
    /// </summary>
    public void ActivateFire() 
    {
        if (fireIsActive)
        {
            return;
        }

        if(mDecayHandler != null)
        {
            if(mDecayHandler.isDecayed)
                return;
        }

        mLightZone.SetEnabled(true);

        if(isActiveAndEnabled)
            mLightZone.heat = FIRE_HEAT;

        mLightMeshGenerator.SetEnabled(true, stateChangeDuration);
        if (mSparksActive)
        {
            foreach (GameObject go in sparks)
            {
                go.SetActive(true);
            }
        }

        logLightRenderer.enabled = true;
        // Resets the glow to fully opaque; the unlit branch of Update fades its alpha back to
        // zero.
        logLightRenderer.color = Color.white;

        ActivateFireSound();
        // The string forms of StopCoroutine and StartCoroutine are paired, so a fade still running
        // in the other direction is stopped before the new one starts.
        StopCoroutine("ScaleFire");
        StartCoroutine("ScaleFire", true);
        fireIsActive = true;

        if (activateFireCallback != null)
        {
            activateFireCallback();
        }
    }

    private void ActivateSparks()
    {
        mSparksActive = true;
        foreach (GameObject go in sparks)
        {
            go.SetActive(true);
        }
    }

    private void DeactivateSparks()
    {
        mSparksActive = false;
        foreach (GameObject go in sparks)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing when already unlit. Heat is cleared before the light zone is disabled, and the
    /// extinguish sound is played after the callback.
    /// </summary>
    public void DeactivateFire() 
    {
        if (!fireIsActive)
        {
            return;
        }

        mLightZone.heat = 0.0f;
        mLightZone.SetEnabled(false);
        mLightMeshGenerator.SetEnabled(false, stateChangeDuration);

        foreach(GameObject go in sparks)
        {
            go.SetActive(false);
        }

        StopCoroutine("ScaleFire");
        StartCoroutine("ScaleFire", false);
        fireIsActive = false;

        if (deactivateFireCallback != null)
        {
            deactivateFireCallback();
        }

        DeactivateFireSound();
    }

    /// <summary>
    /// Stops every sound on the fire's sound transform, including the burning loop, and drops any
    /// deferred loop; the extinguish sound plays only in the Game state.
    /// </summary>
    private void DeactivateFireSound()
    {
        DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(mSound);
        mPlayFireLoopOnStateChange = false;

        if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
        {
            mSound.position = transform.position;
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1.0f, null, 0.0f, "sfx_fire_extinguish");
        }
    }

    /// <summary>
    /// In the Game state plays ignite and the burning loop at the fire's position; otherwise plays
    /// nothing and defers the loop, without the ignite sound, to OnGameStateChanged.
    /// </summary>
    private void ActivateFireSound()
    {
        if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
        {
            mSound.position = transform.position;
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1.0f, null, 0.0f, "sfx_fire_ignite");
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1.0f, null, 0.0f, "sfx_fire_burning_loop");
            mPlayFireLoopOnStateChange = false;
        }
        else
        {
            mPlayFireLoopOnStateChange = true;
        }
    }

    /// <summary>
    /// Example: leaving Game to another state with the fire lit stops its sounds and sets the
    /// deferred flag; going back to Game then hits the first branch and restarts only the burning
    /// loop.
    /// </summary>
    private void OnGameStateChanged(StateHandler.State previous, StateHandler.State current)
    {
        if(mPlayFireLoopOnStateChange && current == StateHandler.State.Game)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1.0f, null, 0.0f, "sfx_fire_burning_loop");
        }

        if(previous == StateHandler.State.Game && fireIsActive)
        {
            DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(mSound);
            mPlayFireLoopOnStateChange = true;
        }
    }

    private void Update()
    {
        // hack so that the przedur on the fire log doesnt look out of place
        Color col = mFireLogsRenderer.color;
        // Log sprite alpha is 0 while lit; unlit it follows the day, e.g. dayTimeValue 0.25 gives
        // alpha 0.75.
        col.a = fireIsActive ? 0.0f : 1.0f-DayController.dayTimeValue;
        mFireLogsRenderer.color = col;

        if(fireIsActive)
        {
            // A random 0 to 0.005 is added each frame so the wobble does not repeat exactly.
            mAnimationTimer += Time.deltaTime + Random.Range(0.0f, 0.005f);
            // The x offset has amplitude 0.005 and a 2 second period; the y offset has amplitude
            // 0.01 and a period of 2 / 0.75, about 2.67 seconds.
            Vector3 offset = new Vector3(Mathf.Sin(mAnimationTimer * Mathf.PI) * 0.005f, Mathf.Cos(mAnimationTimer * Mathf.PI * 0.75f) * 0.01f, 0.0f);
            logShadows.transform.localPosition = mLogShadowOffset + offset;

            bool sparksActive = mSparksActive;
            mSparksActive = GlobalGameObjects.DayController.IsNight();
            // Sparks are switched only when the night check changes, not on every frame.
            if(sparksActive != mSparksActive)
            {
                if(mSparksActive)
                    ActivateSparks();
                else
                    DeactivateSparks();
            }

        }
        else
        {
            logShadows.transform.localPosition = mLogShadowOffset;

            if(logLightRenderer.enabled)
            {
                Color glowColor = logLightRenderer.color;
                // Alpha drops by deltaTime / 0.5, so a full glow fades out in half a second, and
                // the renderer is then disabled.
                glowColor.a -= (Time.deltaTime / 0.5f);
                glowColor.a = Mathf.Max(glowColor.a, 0.0f);
                logLightRenderer.color = glowColor;

                if(glowColor.a <= 0.0f)
                {
                    logLightRenderer.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// The flame renderer is enabled before a fade-in and disabled only after a fade-out ends. Each
    /// step waits for the end of the frame, then sets the scale to maxFireScale times the elapsed
    /// fraction, or one minus it; e.g. a 1 second fade-out at 0.25 seconds gives 0.75 times
    /// maxFireScale.
    /// </summary>
    private IEnumerator ScaleFire(bool fadeIn)
    {
        float timer = 0.0f;

        if(fadeIn)
        {
            mFireAnimationRenderer.enabled = true;
        }

        while(timer < stateChangeDuration)
        {
            yield return new WaitForEndOfFrame();
            timer += Time.deltaTime;

            float percentage = timer / stateChangeDuration;
            mScalingHelper.transform.localScale = Vector3.one * maxFireScale *(fadeIn ? percentage : 1.0f - percentage);
        }

        // The last loop step can overshoot the duration, so the fraction can pass 1; this snaps
        // the scale to exactly full or zero.
        mScalingHelper.transform.localScale = Vector3.one * maxFireScale * (fadeIn ? 1 : 0);

        if(!fadeIn)
        {
            mFireAnimationRenderer.enabled = false;
        }

        yield return null;
    }

    /// <summary>
    /// A fire saved as unlit is briefly marked lit so that DeactivateFire's early return is skipped
    /// and the whole unlit state is applied. A fire saved as lit is left unchanged here.
    /// </summary>
    public void OnLoad()
    {
        if(!fireIsActive)
        {
            // This is the only way to initialize everything correctly
            fireIsActive = true;
            DeactivateFire();
        }
    }

    public void OnActivated()
    {
        // Subscribed before lighting; OnDeactivated extinguishes first and then unsubscribes, so
        // the two calls must alternate to avoid duplicate handlers.
        GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
        ActivateFire();
    }

    public void OnDeactivated()
    {
        DeactivateFire();
        GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
    }

    public void OnCreated()
    {
        Init();
    }

    public int GetPoolPriority()
    {
        return 1;
    }
}
