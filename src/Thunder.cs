/*
 * Draws a lightning bolt as a textured mesh hanging from its cloud. StartThunder replaces the
 * child sprite with a mesh built from that sprite's image and starts the bolt at zero length. Each
 * frame, Update turns the bolt toward the hit point and grows it to the cloud-to-hit distance over
 * the first 70% of the flash. When the cloud is near the screen, a white screen flash follows once
 * the flash duration has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Clouds/Thunder")]
public class Thunder : MonoBehaviour, IResetable
{
    public static float DAMAGE = 25f;
    public static float HEAT = 100f;
    public static float ENERGY = 50f;
    public static float MOOD = 25f;

    private Vector3 mScale = Vector3.zero;
    private Transform mCloud = null;
    private float mMaxSize = 0f;
    private float mTimer = 0f;
    private float mFlashDuration = 0f;
    private Vector3 mHitPoint = Vector3.zero;

    public void StartThunder(Transform cloud, Vector3 hitPoint, float duration)
    {
        //create lightning mesh
        SpriteRenderer oldSprite = GetComponentInChildren<SpriteRenderer>();
        Texture tex = oldSprite.sprite.texture;
        Rect rect = oldSprite.sprite.textureRect;
        Mesh m = new Mesh();
        // Six vertices in three rows at y = -1, 0 and 1, each as wide as the sprite, form two
        // stacked quads.
        m.vertices = new Vector3[]{
        new Vector3(-oldSprite.sprite.bounds.extents.x, -1f, 0f),
        new Vector3(oldSprite.sprite.bounds.extents.x, -1f, 0f),
        new Vector3(-oldSprite.sprite.bounds.extents.x, 0f, 0f),
        new Vector3(oldSprite.sprite.bounds.extents.x, 0f, 0f),
        new Vector3(-oldSprite.sprite.bounds.extents.x, 1f, 0f),
        new Vector3(oldSprite.sprite.bounds.extents.x, 1f, 0f)
        };
        m.normals = new Vector3[]{
        Vector3.back,
        Vector3.back,
        Vector3.back,
        Vector3.back,
        Vector3.back,
        Vector3.back
        };
        // The rows at y = 0 and y = 1 share the top v coordinate, so the whole sprite spans the
        // lower quad and the upper quad repeats its top texel row.
        m.uv = new Vector2[]{
        new Vector2(rect.xMin / tex.width, rect.yMin / tex.height), //0
        new Vector2(rect.xMax / tex.width, rect.yMin / tex.height), //1
        new Vector2(rect.xMin / tex.width, rect.yMax / tex.height), //2
        new Vector2(rect.xMax / tex.width, rect.yMax / tex.height), //3
        new Vector2(rect.xMin / tex.width, rect.yMax / tex.height), //2
        new Vector2(rect.xMax / tex.width, rect.yMax / tex.height)  //3
        };
        m.triangles = new int[]{ 0,3,1, 0,2,3, 2,5,3, 2,4,5 };
        GameObject subGO = new GameObject("meshRenderer");
        subGO.transform.parent = transform;
        subGO.transform.localPosition = Vector3.zero;
        MeshRenderer mr = subGO.AddComponent<MeshRenderer>();
        MeshFilter mf = subGO.AddComponent<MeshFilter>();
        mf.mesh = m;
        mr.material = new Material(oldSprite.material);
        mr.material.mainTexture = tex;
        oldSprite.gameObject.SetActive(false);

        mTimer = 0f;
        mFlashDuration = duration;
        mCloud = cloud;
        mHitPoint = hitPoint;
        mScale = new Vector3(1f, 0f, 1f);
        transform.localScale = mScale;
        Vector3 point = Camera.main.WorldToScreenPoint(mCloud.position);
        // The screen flash plays only when the cloud is no more than 10% of the screen width
        // beyond either side of the screen.
        if (point.x > -Screen.width * 0.1f && point.x < Screen.width * 1.1f)
        {
            StartCoroutine(CameraFlash(duration));;
        }
    }

    private IEnumerator CameraFlash(float delay)
    {
        yield return new WaitForSeconds(delay);
        CameraEffect camEffect = GlobalGameObjects.UICamera.GetComponent<CameraEffect>();
        if (camEffect != null)
        {
            camEffect.Flash(Color.white, 0.1f, 0.01f, 0.1f, 1);
        }
    }

    public void Update()
    {
        mTimer += Time.deltaTime;
        float diffY = mHitPoint.y - transform.position.y;
        float diffX = mHitPoint.x - transform.position.x;
        float angle = Mathf.Atan2(diffY, diffX);
        // Adding 90° turns the bolt so that its local -y axis points at the hit point.
        transform.rotation = Quaternion.Euler(0f, 0f, (angle * Mathf.Rad2Deg) + 90f);
        mMaxSize = Vector3.Distance(mCloud.position, mHitPoint);
        float t = Mathf.Clamp01(mTimer / (mFlashDuration * 0.7f));
        // Growth finishes at 70% of the flash, for example after 0.1575 s of 0.225 s; dividing by
        // the cloud's y scale cancels the scale the bolt inherits from the cloud it is parented
        // to.
        mScale.y = Mathf.Lerp(0f, mMaxSize, t) / mCloud.transform.localScale.y;
        transform.localScale = mScale;
    }

    public void Reset()
    {
        Destroy(gameObject);
    }
}
