/*
 * Plays a short lightning impact on the ground. The effect sits just above the given location,
 * laid flat and stretched, and steps through fxFrames every 0.1 s. The first step also starts a
 * smoke puff that rises 0.2 units while cycling smokeFrames over 0.25 s. When the smoke finishes,
 * both the smoke and this whole effect are destroyed, whichever fx frame is showing at that
 * moment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThunderGroundHitController : MonoBehaviour
{
    [HideInInspector]
    public Vector3 location;
    public Sprite[] fxFrames;
    public Sprite[] smokeFrames;
    private SpriteRenderer mSpriteRenderer;
    private float mTimer = 0f;
    private int mCurrentFXIndex = 0;
    
	private void Start()
    {
        transform.parent = transform.parent;
        
        location.y += 0.05f;
        transform.position = location;
        transform.Rotate(new Vector3(90f, 0f, 0f));
        transform.localScale = new Vector3(1f, 2.5f, 1f);
        
		mSpriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        mSpriteRenderer.sprite = fxFrames[0];
    }
	
	private void Update()
    {
        mTimer += Time.deltaTime;
        float wait = 0.1f;
        // Each step waits a full 0.1 s; after the last fx frame only the renderer is removed.
        if (mTimer > wait)
        {
            if (mCurrentFXIndex+1 < fxFrames.Length)
            {
                if (mCurrentFXIndex == 0)
                {
                    SpawnSmoke();
                }
                mTimer = 0f;
                ++mCurrentFXIndex;

                mSpriteRenderer.sprite = fxFrames[mCurrentFXIndex];
            }
            else
            {
                Destroy(mSpriteRenderer);
            }
        }
    }

    private void SpawnSmoke()
    {
        GameObject go = new GameObject("smoke");
        go.transform.parent = transform.parent;
        go.transform.position = location;
        go.transform.Rotate(new Vector3(12f, 0f, 0f));
        float seconds = 0.25f;

        StartCoroutine(Move(go.transform, seconds));
        StartCoroutine(Animate(go.AddComponent<SpriteRenderer>(), seconds));
    }

    private IEnumerator Move(Transform trans, float duration)
    {
        Vector3 move = new Vector3(0f, 0.2f, 0f);
        float timer = 0f;
        while (timer < duration)
        {
            yield return new WaitForEndOfFrame();
            float percentage = timer / duration;
            // Rises linearly from the location, so halfway through its time the smoke is 0.1 above
            // it.
            trans.position = location + Vector3.Lerp(Vector3.zero, move, percentage);
            timer += Time.deltaTime;
        }
        Destroy(trans.gameObject);
        DestroyImmediate(gameObject);
        yield return null;
    }

    private IEnumerator Animate(SpriteRenderer sr, float duration)
    {
        int currentFrame = 0;
        sr.sprite = smokeFrames[currentFrame];
        float timer = 0f;
        while (timer < duration)
        {
            yield return new WaitForEndOfFrame();
            // A new smoke frame is shown each time progress crosses a step of 1/(n-1); with 5
            // frames, the switches come at 25%, 50%, 75% and 100% of the 0.25 s.
            int before = Mathf.FloorToInt((timer / duration) * (smokeFrames.Length-1));
            timer += Time.deltaTime;
            if (before != Mathf.FloorToInt((timer / duration) * (smokeFrames.Length-1)))
            {
                ++currentFrame;
                sr.sprite = smokeFrames[currentFrame];
            }
        }
        yield return null;
    }
}
