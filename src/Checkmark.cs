using UnityEngine;

/// <summary>
/// The tick shown where a challenge or tutorial made progress: it pops up, rises a little, fades
/// and removes itself. Runs in real time, so it also plays while the game is paused.
/// </summary>
public class Checkmark : MonoBehaviour
{
	/// <summary>
	/// Offsets from the position of a sheep or a plant to the place above it where its checkmark is
	/// shown.
	/// </summary>
	public static readonly Vector3 OFFSET_SHEEP = new Vector3(0f, 1f, 0f);
	public static readonly Vector3 OFFSET_PLANT = new Vector3(0f, 0.5f, 0f);

	private const float GROW_DURATION = 0.25f;
	private const float VISIBLE_DURATION = 1f;
	private const float FADE_DURATION = 0.5f;
	private const float RISE_PER_SECOND = 0.25f;

	private SpriteRenderer mSpriteRenderer;
	private float mTimer = 0f;

	private void Start()
	{
		mSpriteRenderer = GetComponent<SpriteRenderer>();
		transform.localScale = Vector3.zero;
	}

	private void Update()
	{
		float deltaTime = RealTimesystem.RealDeltaTime;
		mTimer += deltaTime;

		transform.localScale = Vector3.one * Mathf.Clamp01(mTimer / GROW_DURATION);
		transform.position += Vector3.up * RISE_PER_SECOND * deltaTime;

		Color color = mSpriteRenderer.color;
		color.a = 1f - Mathf.Clamp01((mTimer - GROW_DURATION - VISIBLE_DURATION) / FADE_DURATION);
		mSpriteRenderer.color = color;

		if (mTimer >= GROW_DURATION + VISIBLE_DURATION + FADE_DURATION)
		{
			Destroy(gameObject);
		}
	}
}
