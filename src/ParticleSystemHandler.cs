using UnityEngine;

public class ParticleSystemHandler : MonoBehaviour
{
	public bool destroyOnFinish;
	public ObjectPool.ObjectType type;

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start()
	{
		if (GetComponent<ParticleSystem>() == null)
		{
			Debug.LogWarning(name + ": ParticleSystemHandler is used without a particleSystem.\nThe gameObject gets destroyed");
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
	{
		// When the system has stopped, the object goes back to the pool if it has a pool type and
		// is destroyed otherwise.
		if (destroyOnFinish && GetComponent<ParticleSystem>().isStopped)
		{
			if (type != ObjectPool.ObjectType.kNone)
			{
				ObjectPool.GetInstance().PoolObject(gameObject, type);
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
}
