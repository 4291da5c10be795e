/*
 * Ties a campfire's decay to its FireController. Decay only advances while the fire is lit,
 * because the fire's activate and deactivate callbacks switch mDecayOverTime. A fully decayed fire
 * is put out and the firewood tutorial is shown, while building and rebuilding relight the fire.
 * Outside the build animation, putting out the fire counts as an object use.
 */
using UnityEngine;

public class FireDecayHandler : DecayHandler, IPoolable 
{
    private FireController mFireController;
    private float lastTimeStamp;

    /// <summary>
    /// True from OnBuild until OnBuildDone; while true, putting out the fire does not call
    /// OnObjectUse.
    /// </summary>
    private bool mBuildAnimationRunning = true;

    /// <summary>
    /// Needs a FireController on the same object; the handlers added here are removed in OnDestroy.
    /// </summary>
    protected override void Init() 
    {
        base.Init();
        mFireController = GetComponent<FireController>();
        mFireController.activateFireCallback += OnFireActivated;
        mFireController.deactivateFireCallback += OnFireDeactivated;

        mDecayOverTime = true;
    }

    private void OnFireActivated()
    {
        mDecayOverTime = true;
    }

    private void OnFireDeactivated()
    {
        mDecayOverTime = false;

        if(!mBuildAnimationRunning)
        {
            OnObjectUse();
        }
    }

    protected override void OnObjectDecayed() 
    {
        TutorialSystem.GetInstance().ShowTutorial<TutorialFireWood>(gameObject);

        if(mFireController.fireIsActive)
        {
            mFireController.DeactivateFire();
        }
    }

    /// <summary>
    /// The flag is set before DeactivateFire, so its callback sees the build animation and skips
    /// OnObjectUse.
    /// </summary>
    public override void OnBuild()
    {
        base.OnBuild();

        mBuildAnimationRunning = true;
        mFireController.DeactivateFire();
    }

    protected override void OnBuildDone()
    {
        base.OnBuildDone();

        // Lights the fire before clearing the flag; the activate callback only switches decay on.
        mFireController.ActivateFire();
        mBuildAnimationRunning = false;
    }

    protected override void OnWillBeRemoved()
    {
    }

    protected override string GetPopupDescription()
    {
        return galrerel.Language.Get("T_POPUP_REBUILD_CAMPFIRE");
    }

    /// <summary>
    /// Both removals check for null, so objects without a thunder target or a fire controller are
    /// handled.
    /// </summary>
    public override void OnDestroy() 
    {
        base.OnDestroy();

        ThunderTarget target = GetComponentInChildren<ThunderTarget>();
        if (target != null) 
        {
            target.lightningHitCallback -= OnObjectUse;        
        }

        if (mFireController != null) 
        {
            mFireController.activateFireCallback -= OnFireActivated;
            mFireController.deactivateFireCallback -= OnFireDeactivated;
        }
    }

    protected override void OnRebuild()
    {
        base.OnRebuild();

        TutorialSystem instance = TutorialSystem.GetInstance();
        instance.FinishTutorial<TutorialFireWood>();

        mFireController.ActivateFire();
    }

    public override void OnActivated()
    {
        base.OnActivated();

        // The same decayValue of 1 is set on both pool activation and deactivation.
        decayValue = 1.0f;
    }

    public override void OnDeactivated()
    {
        base.OnDeactivated();

        decayValue = 1.0f;
    }
}
