using UnityEngine;
using System.Collections;

/// <summary>
/// Shrinks the object away and returns it to its pool or destroys it
/// </summary>
public class Die : MonoBehaviour, IPoolable {
	/// <summary>
	/// Delay after shrinking before the object is removed
	/// </summary>
	public float delay;

	/// <summary>
	/// Duration of the shrinking animation
	/// </summary>
	public float duration = 0.25f;

	private IEnumerator mDieAction;
	private Vector3 mStartScale = Vector3.zero;

	private void Start() {
		mStartScale = transform.localScale;
		mDieAction = DieAction();
		StartCoroutine(mDieAction);
	}

	/// <summary>
	/// Waits for input to end, bounces the object up a little, shrinks it to nothing and removes it
	/// </summary>
	private IEnumerator DieAction() {
		ModularInputHandler inputHandler = GetComponentInChildren<ModularInputHandler>();

		// wait while the user still interacts with the object
		while (inputHandler != null && inputHandler.HasUserInput()) {
			yield return null;
		}

		if (inputHandler != null) {
			// Input stays blocked until the object is pooled or destroyed, so it cannot be grabbed
			// while shrinking.
			inputHandler.BlockInput(true);
		}

		float peakScale = mStartScale.x * 1.1f;
		float time = 0;
		float scale = 1;
		float progress = 0;
		while (time < duration) {
			time += Time.deltaTime;
			progress = time / duration;

			if (progress < 0.5f) {
				// grow to the peak scale
				scale = mStartScale.x + (peakScale - mStartScale.x) * (1 - Mathf.Cos(progress * 2 * Mathf.PI)) / 2;
			} else {
				// shrink to zero
				scale = peakScale * Mathf.Cos((progress - 0.5f) * Mathf.PI);
			}

			transform.localScale = new Vector3(scale, scale, scale);
			yield return new WaitForEndOfFrame();
		}

		transform.localScale = Vector3.zero;

		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}

		if (inputHandler != null) {
			inputHandler.BlockInput(false);
		}

		SaveGameObjectPool pool = GetComponent<SaveGameObjectPool>();
		if (pool != null && pool.type != ObjectPool.ObjectType.kNone) {
			// Pooled objects get their original scale back so they appear at full size when
			// reused.
			transform.localScale = mStartScale;
			ObjectPool.GetInstance().PoolObject(gameObject, pool.type, pool.variation, true);
		} else {
			DestroyImmediate(gameObject);
		}
	}

	#region IPoolable

	public void OnActivated() {
	}

	/// <summary>
	/// Stops dying and restores the scale
	/// </summary>
	public void OnDeactivated() {
		if (mDieAction != null) {
			StopCoroutine(mDieAction);
			mDieAction = null;
		}

		transform.localScale = mStartScale;
		// The component removes itself, so a reused pooled object is not killed again.
		Destroy(this);
	}

	public void OnCreated() {
	}

	public int GetPoolPriority() {
		return 1;
	}

	#endregion
}
