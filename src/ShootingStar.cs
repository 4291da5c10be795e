/*
 * Moves a shooting-star sprite across the screen and then fades it out and destroys it. Start
 * picks the direction, and Update moves it at power units per second. After duration seconds the
 * sprite and its particles fade, emission stops, and the object is destroyed once the particles
 * have had time to expire.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/ShootingStar")]
public class ShootingStar : MonoBehaviour 
{
	
	public float power = 8f;
	public float duration = 0.5f;
	
	private Vector3 mDirection = Vector3.zero;
	private float mTimer = 0;
	
	private SpriteRenderer mRenderer;
	
	void Start ()
	{
		mRenderer = gameObject.GetComponent<SpriteRenderer>();

		// The direction is mostly horizontal, randomly left or right, with a slight downward tilt.
		// It is normalized so power alone sets the speed.
		mDirection.x = Random.Range(0.8f, 1f);
		mDirection.x *= Random.value > 0.5f ? 1 : -1;
		mDirection.y = -0.05f;
		mDirection.Normalize();
	}

	void Update()
	{
		mTimer += Time.deltaTime;

		transform.position += mDirection * power * Time.deltaTime;

		if(mTimer > duration)
		{
			Color col = mRenderer.color;
			// Alpha falls by 4 per second after duration, so the fade lasts 0.25 s. For example,
			// 0.1 s past duration gives alpha 0.6.
			col.a = 1 - (mTimer - duration) * 4;
			mRenderer.color = col;

			gameObject.GetComponent<ParticleSystem>().startColor = col;
			if(col.a <= 0)
			{
				gameObject.GetComponent<ParticleSystem>().emissionRate = 0;

				// Destruction waits until duration*1.25 plus the particle start lifetime has
				// passed. This leaves already-emitted particles time to finish.
				if(mTimer > duration*1.25f +  gameObject.GetComponent<ParticleSystem>().startLifetime)
				{
					Destroy(gameObject);
				}
			}
		}
	}
}
