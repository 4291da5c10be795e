/*
 * Keeps this pooled object's listed components enabled only while its x position lies strictly
 * between worldMin.x and worldMax.x. While the object is outside, it subscribes to
 * PastureLimitter.OnLimitsChanged so that a later pasture change runs the check again. Once
 * inside, it unsubscribes, reports the object to ObjectPool as lying in the pasture when a
 * SaveGameObjectPool is present, and raises OnUnlock. The check runs on load, on pool activation
 * and on every limits change.
 */
using UnityEngine;


public class PastureLimitCheck : MonoBehaviour, IPoolable, ISavegameSerializeable {

    public delegate void UnlockDelegate();
    public UnlockDelegate OnUnlock;

    [SerializeField]
    private MonoBehaviour[] mComponents;

    private bool _isRegistered = false;
    /// <summary>
    /// Setting this also writes the saved isOutsidePasture flag, so the subscription state and the
    /// saved flag change together.
    /// </summary>
    private bool isRegistered
    {   
        get
        {
            return _isRegistered;
        }

        set
        {
            isOutsidePasture = value;
            _isRegistered = value;
        }
        
    }

    [SaveGameValue]
    public bool isOutsidePasture { get; set; }

    
    public void CheckInsideLimits()
    {
        
        WorldConstraints limits = GlobalGameObjects.WorldConstraints;

        bool isInside = false;
        //x-Component
        if (transform.position.x > limits.worldMin.x && transform.position.x < limits.worldMax.x) 
        {
            isInside = true;
            // Only a move from outside to inside does the unlock work. OnUnlock therefore fires
            // once per return into the pasture, not on every check.
            if (isRegistered)
            {
                var spo = GetComponent<SaveGameObjectPool>();
                if(spo != null)
                {
                    ObjectPool.GetInstance().AddObjectToObjectsInPasture(gameObject, spo.type);
                }
                if (OnUnlock != null)
                {
                    OnUnlock();
                }
                GlobalGameObjects.PastureLimitter.OnLimitsChanged -= CheckInsideLimits;
                isRegistered = false;
            }
            
        }
        else
        {
            isInside = false;
            if (!isRegistered)
            {
                // The isRegistered guard means repeated checks while outside add the handler only
                // once.
                GlobalGameObjects.PastureLimitter.OnLimitsChanged += CheckInsideLimits;
                isRegistered = true;
            }
            

        }

        for (int i = 0; i < mComponents.Length; i++)
        {
            if (mComponents[i] != null)
            {
                mComponents[i].enabled = isInside;
            }
        }
    }

    public void OnLoad()
    {
        // When a SaveGameManager exists, the check waits for OnFinishedLoading. Without one, it
        // runs at once.
        if (GlobalGameObjects.SaveGameManager != null) { 
        GlobalGameObjects.SaveGameManager.OnFinishedLoading += CheckInsideLimits;
    } else
        {
            CheckInsideLimits();
        }
    }

    public void OnActivated()
    {
        CheckInsideLimits();
    }

    public void OnDeactivated()
    {
        // Drops the limits subscription when the object returns to the pool, so an inactive object
        // no longer reacts to pasture changes.
        if (isRegistered)
        {
            if (GlobalGameObjects.PastureLimitter != null)
            {
                GlobalGameObjects.PastureLimitter.OnLimitsChanged -= CheckInsideLimits;
            }
            isRegistered = false;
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
