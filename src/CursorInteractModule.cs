/*
 * Attaches an item icon to the cursor and, when triggered, either hands the highlighted object to
 * a callback or plays a failure animation. Create builds the icon object under the cursor's game
 * object, sizes it, optionally adds an overlay sprite, and for shop items appends a cleanup step
 * that detaches and destroys the module after the caller's callback. OnTriggered asks the global
 * highlight handler what the cursor points at; with nothing there, ItemNotUsed animates a
 * throwaway copy of the icon that fades to transparent red while growing.
 */
using UnityEngine;
using System.Collections;

public class CursorInteractModule : MonoBehaviour
{
  /// <summary>
  /// isForFree defaults to false, and OnTriggered never passes it.
  /// </summary>
  public delegate void InteractCallback(InputHandler ih, bool isForFree = false);
  public InteractCallback interactCallback;

  public delegate void AbortCallback();

  protected SpriteRenderer mSpriteRenderer;
  protected SpriteRenderer mOverlaySpriteRenderer;
  protected GameObject mIconCarrier;
  protected CursorInputHandler mCursorInputHandler;
  protected ShopItem mShopItem;
  public AbortCallback abortCallback;

  public void OnTriggered()
  {
    if (interactCallback != null)
    {
      // Looked up for this module's cursor handler; a null result sends control to the failure
      // animation instead of the callback.
      InputHandler ih = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(mCursorInputHandler);

      if(ih != null)
        interactCallback(ih);
      else
        GlobalGameObjects.InputMaster.StartCoroutine(ItemNotUsed(mIconCarrier));
    }
  }

  IEnumerator ItemNotUsed(GameObject animatee)
  {
    GameObject copy = Instantiate(animatee) as GameObject;
    // Removing the module from the clone keeps the animated copy from acting as an interact module
    // itself.
    DestroyImmediate(copy.GetComponent<CursorInteractModule>());

    float timer = 0.0f;
    float duration = 0.5f;

    SpriteRenderer[] spriteRenderers = copy.GetComponentsInChildren<SpriteRenderer>();
    Color destinationColor = Color.red;
    destinationColor.a = 0.0f;

    copy.transform.parent = GlobalGameObjects.UICamera.transform;
    copy.transform.position = animatee.transform.position - Vector3.forward;
    Vector3 origScale = copy.transform.localScale;
    Transform animateeParent = animatee.transform.parent;
    // Multiplies in each ancestor's local scale so the copy, reparented under the UI camera,
    // starts near the original's overall scale.
    while(animateeParent != null)
    {
      origScale.x *= animateeParent.localScale.x;
      origScale.y *= animateeParent.localScale.y;
      origScale.z *= animateeParent.localScale.z;
      animateeParent = animateeParent.parent;
    }

      Color overlayOrigColor = Color.black;
    if(mOverlaySpriteRenderer != null)
      overlayOrigColor = mOverlaySpriteRenderer.color;
    SpriteRenderer overlaySpriteRenderer = copy.GetComponentInChildren<SpriteRenderer>();

    while(timer < duration)
    {
      Color col = Color.Lerp(Color.white, destinationColor, (timer/duration));
      if(spriteRenderers != null)
        foreach(SpriteRenderer r in spriteRenderers)
          r.color = col;
        
      if(overlaySpriteRenderer != null)
        overlaySpriteRenderer.color = Color.Lerp(overlayOrigColor, destinationColor, (timer/duration));

      // Scale grows linearly from 1x toward 3x: at timer 0.25 of 0.5 the factor is 1 + 0.5 * 2 =
      // 2.
      copy.transform.localScale = origScale + (origScale * (timer/duration) * 2.0f);


      // Uses scaled time, so the animation stalls while Time.timeScale is 0.
      timer += Time.deltaTime;
      yield return new WaitForEndOfFrame();
    }

    DestroyImmediate(copy);
    yield return null;
  }

  public static CursorInteractModule Create(Sprite sprite, InteractCallback onExecution, CursorInputHandler cursorInputHandler, ShopItem item = null, AbortCallback ac = null)
  {
    GameObject iconCarrier = new GameObject("interact_module_icon_carrier");

    CursorInteractModule cim = iconCarrier.AddComponent<CursorInteractModule>();
    cim.mCursorInputHandler = cursorInputHandler;
    cim.mIconCarrier = iconCarrier;
    cim.mIconCarrier.transform.parent = cursorInputHandler.GetCursorGameObject().transform;
    cim.mSpriteRenderer = cim.mIconCarrier.AddComponent<SpriteRenderer>();
    cim.mSpriteRenderer.sprite = sprite;
    cim.mIconCarrier.transform.localScale = Vector3.one;
    cim.mIconCarrier.layer = LayerMask.NameToLayer("UI");
    cim.abortCallback = ac;

    Vector2 fromWorldSize = new Vector2(0.2f, 0.2f);
    // Fits the sprite into a 0.2 by 0.2 box keeping its aspect: bounds of 0.4 by 0.8 give 0.5 and
    // 0.25, and the smaller, 0.25, is used.
    float scaleX = fromWorldSize.x / cim.mSpriteRenderer.bounds.size.x;
    float scaleY = fromWorldSize.y / cim.mSpriteRenderer.bounds.size.y;
    float finScale = Mathf.Min(scaleX, scaleY);
    cim.mIconCarrier.transform.localPosition = new Vector3(2.5f, 2.5f, 0.0f);
    cim.mIconCarrier.transform.localScale = new Vector3(finScale, finScale, 1.0f);

    cim.mShopItem = item;
    if(item != null && item.hasOverlay)
    {
      GameObject overlayCarrier = new GameObject("overlayCarrier");
      overlayCarrier.transform.parent = cim.mIconCarrier.transform;
      // Offset by a tiny negative z from the icon, with the icon's layer and unit local scale.
      overlayCarrier.transform.localPosition = - Vector3.forward * 0.0001f;
      overlayCarrier.transform.localScale = Vector3.one;
      overlayCarrier.layer = cim.mIconCarrier.layer;
      cim.mOverlaySpriteRenderer = overlayCarrier.AddComponent<SpriteRenderer>();
      cim.mOverlaySpriteRenderer.sprite = item.overlayImage;
      cim.mOverlaySpriteRenderer.color = item.overlayColor;
    }

    if(item != null)
    {
      // Appended after the caller's callback, so on execution the original action runs first, then
      // the cursor handler drops this module and the component is destroyed.
      onExecution += delegate(InputHandler ih, bool isForFree) {
        cim.mCursorInputHandler.SetInteractModule(null);
        Destroy(cim);
        return;
      };
    }

    cim.interactCallback = onExecution;
    return cim;
  }

  public int GetHighlightBitmask()
  {
    // Modules without a shop item report an empty mask of 0.
    if(mShopItem == null)
      return 0;

    return mShopItem.GetHighlightBitMask();
  }
}
