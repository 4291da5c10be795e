using UnityEngine;

/// <summary>
/// An object shown in one of several looks: exactly one of its child objects is active. The look is
/// random at first; the placement's randomize button steps through them and the save game keeps it.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/RandomizableObject")]
public class RandomizableObject : MonoBehaviour, ISavegameSerializeable
{
	public GameObject[] objects;

	private int mIndex = -1;

	[SaveGameValue]
	public int ObjectIndex { get { return GetIndex(); } set { ActivateObjectByIndex(value); } }

	private void Awake()
	{
		ActivateObjectByIndex(Random.Range(0, objects.Length));
	}

	public int GetIndex()
	{
		return mIndex;
	}

	public void ActivateObjectByIndex(int index)
	{
		mIndex = index;
		for (int i = 0; i < objects.Length; ++i)
		{
			objects[i].SetActive(i == index);
		}
	}

	/// <summary>
	/// Steps to the next look, after the last one back to the first.
	/// </summary>
	public void ActivateNextObject()
	{
		ActivateObjectByIndex((mIndex + 1) % objects.Length);
	}

	/// <summary>
	/// Nothing to do after loading: the ObjectIndex setter already shows the saved look.
	/// </summary>
	public void OnLoad()
	{
	}
}
