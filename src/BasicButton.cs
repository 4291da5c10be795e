/*
 * Builds clickable UI buttons under a given parent and returns their root GameObject. CreateButton
 * makes a sprite button whose collider is sized from the sprite's bounds. CreateTextButton makes a
 * stretch-box button with a text label fitted inside it. Both put the root on the UI layer and
 * attach a ModularInputHandler with the given priority. They also attach a ButtonInputHandler that
 * calls the callback on input end and bounces if asked.
 */
using UnityEngine;

public class BasicButton
{
    public static GameObject CreateButton(string name, Sprite icon, ButtonInputHandler.InputEndDelegate callback, Transform transform, float priority = 12000.0f, bool shouldBounce = true)
    {
        GameObject rootGameObject = new GameObject();
        rootGameObject.name = name;
        // The parent is set before the scale is reset, so the button ends up at unit local scale
        // under the parent whatever scale the parent has.
        rootGameObject.transform.parent = transform;
        rootGameObject.transform.localScale = Vector3.one;
        rootGameObject.layer = LayerMask.NameToLayer("UI");
        
        SpriteRenderer spriteRenderer = rootGameObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = icon;

        // spriteRenderer.bounds is in world units, so dividing by the parent's local scale turns
        // it back into collider-local units. The clamp to 0.1–10 keeps the divisor off zero; a
        // parent scale of 0.05 is treated as 0.1, giving a factor of 10.
        float invX =1.0f / Mathf.Clamp(transform.localScale.x, 0.1f, 10f);
        float invY = 1.0f / Mathf.Clamp(transform.localScale.y, 0.1f, 10f);
        float invZ = 1.0f / Mathf.Clamp(transform.localScale.z, 0.1f, 10f);

        BoxCollider bc = rootGameObject.AddComponent<BoxCollider>();
        // The margin is added to the full width and height in local units. Sprite bounds of 1×0.5
        // under a parent of scale 2 give a collider of 0.6×0.35.
        float inputMargin = 0.1f;
        bc.size = new Vector3(spriteRenderer.bounds.size.x * invX + inputMargin, spriteRenderer.bounds.size.y * invY + inputMargin, 0.1f * invZ);

        ModularInputHandler modHandler = rootGameObject.AddComponent<ModularInputHandler>();
        modHandler.SetPriority(priority);
        ButtonInputHandler hitEvent = rootGameObject.AddComponent<ButtonInputHandler>();
        // The callback is added with +=, so it joins any handlers already on the event rather than
        // replacing them.
        hitEvent.OnInputEnd += callback;
        hitEvent.ShouldBounce(shouldBounce);

        return rootGameObject;
    }

    public static GameObject CreateTextButton(string text, Material textMaterial, Sprite background, Material backgroundMaterial, Vector2 size, ButtonInputHandler.InputEndDelegate callback, Transform parent, float priority = 5000.0f, bool shouldBounce = true)
    {
        GameObject rootGameObject = new GameObject("Button");
        rootGameObject.transform.parent = parent;
        rootGameObject.transform.localScale = Vector3.one;
        rootGameObject.layer = LayerMask.NameToLayer("UI");

        StretchBox box = new StretchBox(size.x, size.y, 0.25f, background, backgroundMaterial, false);
        box.gameObject.layer = LayerMask.NameToLayer("UI");
        box.gameObject.transform.parent = rootGameObject.transform;
        // The background is moved down and left by half its size, for example to (-1, -0.5) for a
        // 2×1 button. This lines it up with the collider, which is centred on the root.
        box.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0.0f);

        GameObject buttonLabel = new GameObject("Text");
        buttonLabel.gameObject.layer = LayerMask.NameToLayer("UI");
        buttonLabel.transform.parent = rootGameObject.transform;
        CCText label = Helper.CreateText(buttonLabel, textMaterial, text);
        // A small negative z separates the label from the background, which sits at z 0.
        label.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);
        
        // The label is fitted into 80% of the width and 70% of the height, which is 1.6×0.7 for a
        // 2×1 button.
        Popup.FitTextBoxInSpace(label, size.x * 0.8f, size.y * 0.7f, 0.1f);

        BoxCollider bc = rootGameObject.AddComponent<BoxCollider>();
        // Unlike CreateButton, the collider takes the requested size directly, with no margin or
        // parent-scale correction.
        bc.size = new Vector3(size.x, size.y, 0.1f);

        ModularInputHandler modHandler = rootGameObject.AddComponent<ModularInputHandler>();
        modHandler.SetPriority(priority);
        ButtonInputHandler hitEvent = rootGameObject.AddComponent<ButtonInputHandler>();
        hitEvent.OnInputEnd += callback;
        hitEvent.ShouldBounce(shouldBounce);
        return rootGameObject;
    }
}
