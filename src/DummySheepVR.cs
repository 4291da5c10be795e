/*
 * Makes a sheep wander, idle and eat grass inside a fixed rectangle on the y = 0 plane. Start
 * places it at a random point and starts Idle or MoveRandomly. Each behaviour coroutine ends by
 * starting the next: Idle leads to EatGrass or MoveRandomly, EatGrass leads to MoveRandomly, and
 * MoveRandomly returns to Idle. Every walk goes through MoveToTarget, which first calls TurnAround
 * if the sheep faces away from its target.
 */
using System.Collections;
using UnityEngine;

public class DummySheepVR : MonoBehaviour
{
  public string idleAnimationName = string.Empty;
  public string walkingAnimationName = string.Empty;
  public string eatingAnimationName = string.Empty;
  public string turning01AnimationName = string.Empty;
  public string turning02AnimationName = string.Empty;
  public bool isBaby;
  /// <summary>
  /// The walking bounds are x in [-5, 5] and z in [0, 5], since mMinZ defaults to 0. Both the spawn
  /// point and each random walk target use them.
  /// </summary>
  private float mMinX = -5f;
  private float mMaxX = 5f;
  private float mMinZ;
  private float mMaxZ = 5f;
  private Animator mAnimator;

  private void Start()
  {
    this.mAnimator = this.GetComponent<Animator>();
    this.transform.position = new Vector3(Random.Range(this.mMinX, this.mMaxX), 0.0f, Random.Range(this.mMinZ, this.mMaxZ));
    if ((double) Random.value < 0.5)
      this.StartCoroutine(this.Idle());
    else
      this.StartCoroutine(this.MoveRandomly());
  }

  private IEnumerator Idle()
  {
    this.mAnimator.CrossFade(this.idleAnimationName, 0.1f);
    // The sheep idles for 5 to 10 seconds. Then, on about half the runs, it looks for grass within
    // 2 units, and the first collider named exactly Grass wins.
    yield return new WaitForSeconds(Random.Range(5f, 10f));
    Transform targetTransform = null;
    if (Random.value < 0.5f)
    {
      Collider[] colliders = Physics.OverlapSphere(this.transform.position, 2f);
      for (int i = 0; i < colliders.Length && targetTransform == null; i++)
      {
        if (colliders[i].name.Equals("Grass"))
          targetTransform = colliders[i].transform;
      }
    }
    if (targetTransform != null)
      this.StartCoroutine(this.EatGrass(targetTransform));
    else
      this.StartCoroutine(this.MoveRandomly());
  }

  private IEnumerator MoveToTarget(Vector3 target)
  {
    // The model counts as facing opposite to the sign of localScale.x, so equal signs mean the
    // target is behind it. Mathf.Sign gives 1 for zero.
    if (Mathf.Sign((target - this.transform.position).x) == Mathf.Sign(this.transform.localScale.x))
      yield return this.StartCoroutine(this.TurnAround());
    this.mAnimator.CrossFade(this.walkingAnimationName, 0.1f);
    // The sheep walks at 0.5 units per second until its squared distance is at most 0.05, about
    // 0.22 units, and y is pinned to 0 every frame.
    while ((target - this.transform.position).sqrMagnitude > 0.05f)
    {
      Vector3 direction = (target - this.transform.position).normalized;
      Vector3 position = this.transform.position + direction * 0.5f * Time.deltaTime;
      position.y = 0.0f;
      this.transform.position = position;
      yield return null;
    }
  }

  private IEnumerator MoveRandomly()
  {
    yield return this.StartCoroutine(this.MoveToTarget(this.FindTargetPosition()));
    this.StartCoroutine(this.Idle());
  }

  private IEnumerator EatGrass(Transform targetTransform)
  {
    // The sheep stops 0.75 units beside the grass, on its own side. For example, a sheep at x = 1
    // with grass at x = 3 walks to x = 2.25.
    Vector3 offset = new Vector3(this.transform.position.x < targetTransform.position.x ? -0.75f : 0.75f, 0.0f, 0.0f);
    Vector3 target = targetTransform.position + offset;
    target.y = 0.0f;
    yield return this.StartCoroutine(this.MoveToTarget(target));
    if (Mathf.Sign((targetTransform.position - this.transform.position).x) == Mathf.Sign(this.transform.localScale.x))
      yield return this.StartCoroutine(this.TurnAround());
    this.mAnimator.CrossFade(this.eatingAnimationName, 0.1f);
    float delay = this.isBaby ? 6f : 4.5f;
    yield return new WaitForSeconds(delay);
    this.StartCoroutine(this.MoveRandomly());
  }

  private IEnumerator TurnAround()
  {
    this.mAnimator.CrossFade(this.turning01AnimationName, 0.1f);
    float elapsed = 0.0f;
    float duration = 0.25f;
    while (elapsed < duration)
    {
      // Clamping elapsed ends each half of the turn at exactly 0.25 s. Flipping localScale.x
      // between the two halves mirrors the model.
      elapsed = Mathf.Min(elapsed + Time.deltaTime, duration);
      yield return null;
    }
    this.transform.localScale = new Vector3(-this.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z);
    this.mAnimator.CrossFade(this.turning02AnimationName, 0.1f);
    elapsed = 0.0f;
    duration = 0.25f;
    while (elapsed < duration)
    {
      elapsed = Mathf.Min(elapsed + Time.deltaTime, duration);
      yield return null;
    }
  }

  private Vector3 FindTargetPosition()
  {
    Vector3 targetPosition;
    targetPosition = new Vector3(Random.Range(this.mMinX, this.mMaxX), 0.0f, Random.Range(this.mMinZ, this.mMaxZ));
    return targetPosition;
  }
}
