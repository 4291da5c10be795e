/*
 * Claims every input on a flat 1×1 box collider at priority 11999 and always reports input value
 * 1.
 */
using UnityEngine;

public class ModalPlaneInputHandler : InputHandler {
    protected override void Start() {
        base.Start();
        mPriority = 11999;
        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(1f, 1f, 0);
    }

    public override bool WantsToClaim() {
        return true;
    }

    protected override float GetInputValue(Vector3 screenPosition) {
        return 1f;
    }
}
