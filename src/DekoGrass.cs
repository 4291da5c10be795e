/*
 * Slides this object 0.3 units down to hide it and back up to show it, each taking about 0.25
 * seconds. Show and Hide stop any running slide first, so only one coroutine moves the object.
 * mProgress carries over between calls, so an interrupted slide resumes from where it stopped.
 * Both slides measure from the position captured in Start.
 */
using System.Collections;
using UnityEngine;

public class DekoGrass : MonoBehaviour
{
    private float mProgress = 1f;
    private Vector3 mDefaultPosition = Vector3.zero;

    void Start()
    {
        mDefaultPosition = transform.position;
    }

    public void Show()
    {
        StopAllCoroutines();
        StartCoroutine(ShowGrass());
    }

    public void Hide()
    {
        StopAllCoroutines();
        StartCoroutine(HideGrass());
    }

    IEnumerator ShowGrass()
    {
        Vector3 hiddenPosition = mDefaultPosition - Vector3.up * 0.3f;

        while (mProgress < 1.0f)
        {
            mProgress += Time.deltaTime / 0.25f;

            // Lerp clamps its factor, so with the π/2 scale the grass is fully up once mProgress
            // passes about 0.64.
            transform.position = Vector3.Lerp(hiddenPosition, mDefaultPosition, (Mathf.PI * 0.5f) * mProgress);
            yield return null;
        }

        mProgress = 1.0f;
        yield return null;
    }

    IEnumerator HideGrass()
    {
        Vector3 hiddenPosition = mDefaultPosition - Vector3.up * 0.3f;

        while (mProgress > 0.0f)
        {
            mProgress -= Time.deltaTime / 0.25f;
            
            transform.position = Vector3.Lerp(hiddenPosition, mDefaultPosition, (Mathf.PI * 0.5f) * mProgress);
            yield return null;
        }

        mProgress = 0.0f;
        yield return null;
    }
}
