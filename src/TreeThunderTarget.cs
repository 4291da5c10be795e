/*
 * Makes a tree react to lightning by spawning a resource item above it and fading it to black over
 * 0.75 seconds. Start hooks drag callbacks that clear and restore IsActive, so a tree being
 * dragged ignores the strike. If a struck tree has already decayed, the running fade is finished
 * at once and the destroy-tree challenge advances.
 */
using UnityEngine;

/// <summary>
/// Tree thunder target.
/// </summary>
public class TreeThunderTarget : ThunderTarget
{
    [SerializeField]
    private BounceOnTap bouncer;

    public bool IsActive { get; protected set; }

    public ColorizableObject colorizableObject;

    private TweenComponent mTween;

    public override void Start()
    {
        base.Start();
        // Add Dragable event handler to deactivate or establish the ThunderTarget.
        Dragable dragable = GetComponent<Dragable>();
        // The Dragable is searched for on this object, then its children, then its parent, so the
        // tree can sit anywhere in the draggable's hierarchy.
        if (dragable == null)
        {
            dragable = GetComponentInChildren<Dragable>();
        }
        if (dragable == null)
        {
            dragable = GetComponentInParent<Dragable>();
        }
        if (dragable != null)
        {
            dragable.startedDraggingCallback += SetInactive;
            dragable.draggingCanceledCallback += SetActive;
            dragable.draggingSuccessfulCallback += SetActive;
        }
        // Set to true even when no Dragable was found, so such a tree still reacts to lightning.
        IsActive = true;
    }

    protected void SetInactive()
    {
        IsActive = false;
    }

    protected void SetActive()
    {
        IsActive = true;
    }

    public override void OnHitByThunder(int identifier)
    {
        base.OnHitByThunder(identifier);

        // This check runs on every call, even when the base ignored a repeated identifier.
        TreeDecayHandler treeDecayHandler = GetComponent<TreeDecayHandler>();

        // Is tree already destroyed and destroyed by thunder
        if (treeDecayHandler != null && treeDecayHandler.isDecayed)
        {
            // Finishes the fade started in HitByThunder at once.
            if (mTween != null) mTween.Skip();

            // Challenge finished.
            GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDestroyTree>(1, true, position: transform.position + Checkmark.OFFSET_SHEEP);
        }
    }

    protected override void HitByThunder(int identifier)
    {
        if (!IsActive)
        {
            // Ignore lightning if we're being dragged.
            return;
        }

        ResourceSpawner resourceSpawner = GetComponent<ResourceSpawner>();
        // The spawn point is half the child renderer's height above the pivot, so a tree 4 units
        // tall emits its item at +2 on y.
        Vector3 spawnPos = transform.position + new Vector3(0, gameObject.GetComponentInChildren<Renderer>().bounds.size.y / 2, 0);

        if (resourceSpawner != null)
        {
            resourceSpawner.EmitItem(spawnPos, 5.0f);
        }


		// The tween is kept in mTween so that OnHitByThunder can skip it.
		mTween = gameObject.AddComponent<TweenComponent>();
        mTween.RunInternally(
			new TweenValueCustom(ColorizeBlack, 0.75f, Tween.TweenType.kTweenQuartic)
		);
	}

    void ColorizeBlack(float progress)
    {
        if (colorizableObject != null)
        {
            // As progress goes from 0 to 1, the shadow goes from 1 to 0.
            colorizableObject.SetShadow(gameObject, 1.0f - progress);
            colorizableObject.UpdateColor(true);
        }
    }
}
