/*
 * Plays a half-second effect once when the component starts. The object is reparented under the UI
 * camera at its current world position, its sprites fade from white to transparent red, it grows
 * to three times its starting scale, and then it destroys itself.
 */
using UnityEngine;
using System.Collections;

public class ItemNotUsed : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        StartCoroutine(ItemNotUsedRoutine());
    }

    private IEnumerator ItemNotUsedRoutine ()
    {
        Vector3 position = transform.position;
        transform.parent = GlobalGameObjects.UICamera.transform;
        transform.position = position;
       
        float timer = 0.0f;
        float duration = 0.5f;

        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

        Color destinationColor = Color.red;
        destinationColor.a = 0.0f;

        // Multiplies the local scale componentwise by the scale of each ancestor up to the root; a
        // local scale of 1 under a camera of scale 0.5 gives 0.5.
        Vector3 origScale = transform.localScale;
        Transform animateeParent = transform.parent;
        while(animateeParent != null)
        {
           origScale.x *= animateeParent.localScale.x;
           origScale.y *= animateeParent.localScale.y;
           origScale.z *= animateeParent.localScale.z;
           animateeParent = animateeParent.parent;
        }

        while (timer < duration)
        {
            Color newColor = Color.Lerp(Color.white, destinationColor, timer / duration);
            if (spriteRenderers != null)
            {
                foreach (var spriteRenderer in spriteRenderers)
                {
                    spriteRenderer.color = newColor;
                }
            }

            // Reaches 2× origScale halfway and 3× at the end.
            transform.localScale = origScale + (origScale * (timer / duration) * 2.0f);
            
            timer += RealTimesystem.RealDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Waits one more frame, then destroys the object.
        yield return null;
        DestroyImmediate(gameObject);
    }
}
