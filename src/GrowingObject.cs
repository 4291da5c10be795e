using UnityEngine;
using System.Collections;

/// <summary>
/// A seedling that grows into its final object after a random time: the seedling goes back to the
/// pool and the final object takes its place. The final object's variation is random unless
/// SetFinalObjectIndex chose one. Reset re-arms it when the seedling is reused.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/GrowingObject")]
public class GrowingObject : MonoBehaviour, IResetable
{
	public ObjectPool.ObjectType finalObjectType;
	public float minTimeToGrow;
	public float maxTimeToGrow;

	private int mFinalObjectIndex = -1;

	private void Start()
	{
		StartCoroutine(GrowInSeconds(minTimeToGrow + (maxTimeToGrow - minTimeToGrow) * Random.value));
	}

	/// <summary>
	/// Chooses the variation of the final object, e.g. the tree a rebuilt tree was before.
	/// </summary>
	public void SetFinalObjectIndex(int index)
	{
		mFinalObjectIndex = index;
	}

	private IEnumerator GrowInSeconds(float time)
	{
		yield return new WaitForSeconds(time);
		Grow();
	}

	private void Grow()
	{
		ObjectPool pool = ObjectPool.GetInstance();
		int variation = mFinalObjectIndex >= 0 ? mFinalObjectIndex : Random.Range(0, pool.GetVariationCount(finalObjectType));
		Vector3 position = transform.position;

		SaveGameObjectPool poolObject = GetComponent<SaveGameObjectPool>();
		pool.PoolObject(gameObject, poolObject.type, poolObject.variation);
		GameObject grown = pool.GetObject(finalObjectType, variation, false, true, position);
		// The flower tutorial points at the first flower grown from the planted seedlings.
		if (finalObjectType == ObjectPool.ObjectType.kConsumableFlower)
		{
			TutorialSystem.GetInstance().ShowTutorial<TutorialFlower>(grown);
		}
	}

	public void Reset()
	{
		mFinalObjectIndex = -1;
		// Stops the wait of the earlier growth before a new one starts.
		StopAllCoroutines();
		StartCoroutine(GrowInSeconds(minTimeToGrow + (maxTimeToGrow - minTimeToGrow) * Random.value));
	}
}
