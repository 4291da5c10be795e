/*
 * Makes a draggable item that can be tossed or dropped onto a highlighted target. Dragging far
 * enough asks ObjectHighlightHandler to highlight valid targets; releasing with a highlighted
 * object uses the item on it, otherwise physics resumes. When input ends, the item waits until its
 * physics sleeps, then interrupts the nearest available PlanController within radius 2 that yields
 * a target position. mGrabbed holds the earliest time auto-removal may happen, and Reset starts
 * the optional auto-removal coroutine.
 */
using UnityEngine;
using System.Collections;

public class TossableItem : DragAndTossable, IHighlightRequester, IResetable {
    public ItemEnum itemType = ItemEnum.PlaceHolder;
    /// <summary>
    /// Seconds before auto-removal starts checking; zero or negative disables it.
    /// </summary>
    public float timeForAutoRemove = -1f;

    private static float MIN_TIME_BETWEEN_LETTING_GO_AND_REMOVAL = 5f;

    protected PhysicObject mPhysicObject;
    /// <summary>
    /// -1 sets no hold; float.MaxValue while held blocks removal; a toss pushes it 5 seconds and a
    /// release 2 seconds into the future.
    /// </summary>
    protected float mGrabbed = -1f;
    public bool CanBeUsedOnSheep = true;
    protected override void Start() {
        base.Start();
        mPhysicObject = GetComponent<PhysicObject>();
        Reset();
    }

    private IEnumerator AutoRemove(float delay) {
        yield return new WaitForSeconds(delay);
        while (true) {
            // Removal needs both the hold time to have passed and the physics object to be asleep;
            // the collider is disabled along with adding Die, so it can no longer be hit.
            if (mGrabbed < Time.timeSinceLevelLoad && mPhysicObject.isSleeping) {
                gameObject.AddComponent<Die>();
                GetComponent<Collider>().enabled = false;
                break;
            }
            yield return null;
        }
    }

    protected override bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode) {
        bool claimed = base.InputUpdate(delta, screenPos, heightMode);
        Vector3 d = screenPos - mInputStart;
        // The threshold is 0.3 inches in pixels, compared squared; e.g. at 160 dpi it is 48
        // pixels, or 2304 squared.
        float minSqrDist = Screen.dpi * 0.3f;
        if (d.sqrMagnitude > minSqrDist * minSqrDist) {
            GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
        }
        return claimed;
    }

    protected override bool InputEnd(Vector3 screenPos) {
        bool end = base.InputEnd(screenPos);
        StartCoroutine(CheckMotion());
        return end;
    }

    protected virtual IEnumerator CheckMotion() {
        // Polls once per frame until physics reports sleeping.
        while (!mPhysicObject.isSleeping) {
            yield return new WaitForEndOfFrame();
        }
        Item item = GetComponent<Item>();
        if (item != null) {
            Collider[] hits = Physics.OverlapSphere(transform.position, 2f);
            PlanController p = null;
            float bestDist = float.MaxValue;
            Vector3 targetPosition = Vector3.zero;
            foreach (Collider c in hits) {
                PlanController pc = c.GetComponent<PlanController>();
                if (pc != null && pc.IsAvailable()) {
                    float dist = (transform.position - pc.transform.position).sqrMagnitude;
                    // Keeps the closest available controller by squared distance for which the
                    // item yields a target position, which is written through ref.
                    if (dist < bestDist && item.GetTargetPosition(pc, ref targetPosition)) {
                        bestDist = dist;
                        p = pc;
                    }
                }
            }
            if (p != null) {
                p.InterruptPlan(new TargetedItem<Item>(item, targetPosition));
            }
        }
        yield return null;
    }

    void OnDestroy() {
        StopAllCoroutines();
    }

    protected override void OnObjectGrabbed() {
        // MaxValue keeps the AutoRemove check false for as long as the item is held.
        mGrabbed = float.MaxValue;
        mPhysicObject.Sleep();
        mPhysicObject.PerformUpdate(false);
    }

    protected override void OnObjectTossed(Vector3 force) {
        mGrabbed = Time.timeSinceLevelLoad + MIN_TIME_BETWEEN_LETTING_GO_AND_REMOVAL;
        mPhysicObject.PerformUpdate(true);
        mPhysicObject.WakeUp();
        // The toss force is scaled by 1.5 before it is applied.
        mPhysicObject.AddForce(force * 1.5f);

        GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
    }

    public void UseItem(GameObject target) {
        InputHandler handler = target.GetComponent<InputHandler>();

        // Does nothing for placeholder items or targets without an InputHandler; otherwise the
        // item is consumed, going back to its object pool when a pool type is set and otherwise
        // being destroyed.
        if (itemType != ItemEnum.PlaceHolder && handler!=null) {
            ShopItem item = ShopItemHolder.GetInstance().GetItem(itemType);
            item.ActivateItem(handler, true);
            item.UpdateChallenges(1, target);

            SaveGameObjectPool saveType = GetComponent<SaveGameObjectPool>();
            if (saveType!=null && saveType.type != ObjectPool.ObjectType.kNone) {
                ObjectPool.GetInstance().PoolObject(gameObject, saveType.type, saveType.variation, true);
            } else {
                Destroy(gameObject);
            }
        } 
    }

    protected override void OnObjectReleased() {
        mGrabbed = Time.timeSinceLevelLoad + 2f;
        InputHandler handler = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);
        // A highlighted target consumes the item; without one, the physics paused at grab is
        // restarted.
        if (handler != null) {
            UseItem(handler.gameObject);
        } else {
            mPhysicObject.PerformUpdate(true);
            mPhysicObject.WakeUp();
        }
        GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
    }

    public HighlightProperties GetHighlightProperties() {
        if (CanBeUsedOnSheep) {
            // The flags are ORed, so both adult and baby sheep qualify; otherwise no flag is set.
            return new HighlightProperties(HighlightProperties.HIGHLIGHT_SHEEP_ADULT | HighlightProperties.HIGHLIGHT_SHEEP_BABY, transform.position, false);
        } else {
            return new HighlightProperties(0, transform.position, false);
        }
    }
    public void Reset() {
        // Start calls this; only a positive timeForAutoRemove starts the removal coroutine, and
        // mGrabbed goes back to -1 so an old hold time no longer delays removal.
        if (timeForAutoRemove > 0) {
            StartCoroutine(AutoRemove(timeForAutoRemove));
        }
        mGrabbed = -1;
    }
}
