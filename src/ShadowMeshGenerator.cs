/*
 * Projects a ground shadow for this object. Init spawns a separate shadow object with its own
 * renderer, mesh and trigger collider. LateUpdate rebuilds that mesh and its UVs when the object
 * is dirty, rescaled, or visible while its shadow is not. UpdateUvs scales each vertex by height,
 * rotates it by the turn angle, optionally flips it, and maps it into the sprite's texture
 * rectangle. It also writes one vertex colour whose alpha falls with height and at night through
 * DayController.dayTimeValue. Pool activation re-initialises and shows the shadow; deactivation
 * hides it and moves it far away.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/ShadowMeshGenerator")]
public class ShadowMeshGenerator : MeshGenerator, IResetable, IPoolable
{
	public enum FadeType { NO_FADE, LINEAR_FADE }
	public FadeType fadeType = FadeType.NO_FADE;
	public bool isStatic = false;
	[HideInInspector]
	public int layer = 0;
	public bool flip = false;
	public bool getSizeFromHeight = true;
	[HideInInspector]
	public float opacityModifier = 1.0f;
	public Sprite usedSprite = null;
	protected Vector2 mUvBoundsX = new Vector2(0.0f, 1.0f);
	protected Vector2 mUvBoundsY = new Vector2(0.0f, 1.0f);
	Color[] mColors = null;
	protected float mDefaultOpacity = 1.0f;
	float mTurnAngle = 0.0f;
	protected float mOpacitiyModifierByAbsorb = 1.0f;
	/// <summary>
	/// Written into every vertex's uv2, taken from the lookup texture manager's "shadows" entry for
	/// the sprite.
	/// </summary>
	protected Vector2 mClippingBounds = Vector2.zero;
	protected SphereCollider mSphere;
	List<Renderer> renderers = null;
	protected Renderer mShadowRenderer = null;
	protected GameObject mColliderObj = null;
	Vector3 mLastPosition = Vector3.zero;
	Vector3 mInitialScale = Vector3.one;
	Vector3 mLastScale = Vector3.one;
	protected override void Init()
	{
		base.Init();

		mInitialScale = transform.lossyScale;
		mLastScale = transform.lossyScale;

		mShadow = new GameObject();
		mShadow.layer = layer;
		mShadowRenderer = mShadow.AddComponent<MeshRenderer>();
		mShadowRenderer.sharedMaterial = shadowMaterial;
		// This is the shared material, so the white colour and render queue 2015 apply to every
		// renderer using it.
		mShadowRenderer.sharedMaterial.color = Color.white;

		MeshFilter mshFltr = mShadow.AddComponent<MeshFilter>();
		mshFltr.mesh = mCachedMesh.mesh;

		// Keeps the object's x and z but puts the shadow at height heightOffset.
		mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
		mShadow.name = transform.name + "_shadow";
		mShadowRenderer.sharedMaterial.renderQueue = 2015;

		mFlipped = flip;

		GameObject shadowRoot = GameObject.FindGameObjectWithTag("ShadowRoot");
		if (shadowRoot != null)
		{
			mShadow.transform.parent = shadowRoot.transform;
		}

		if (usedSprite != null)
		{
			float textureWidth = (float)usedSprite.texture.width;
			float textureHeight = (float)usedSprite.texture.height;
			Rect spriteRect = usedSprite.textureRect;
			// Sprite rectangle as texture fractions: a 128-pixel offset and 64-pixel width in a
			// 512-wide texture give u bounds 0.25 to 0.375.
			mUvBoundsX.x = spriteRect.x / textureWidth;
			mUvBoundsX.y = (spriteRect.x + spriteRect.width) / textureWidth;
			mUvBoundsY.x = spriteRect.y / textureHeight;
			mUvBoundsY.y = (spriteRect.y + spriteRect.height) / textureHeight;

			mClippingBounds = LookupTextureManager.GetInstance().GetUv("shadows", usedSprite.name);
		}

		mAnchorOffset = transform.position - Vector3.up * (transform.position.y - heightOffset);

		if (GenerateAlignedMesh(transform.position, shadowSize, !getSizeFromHeight))
		{
			CalculateUvs();
		}

		mColliderObj = new GameObject("Collider_Object");
		mColliderObj.transform.parent = mShadow.transform;
		// A trigger only reports contacts when one side has a Rigidbody, so a kinematic one
		// without gravity is added; physics does not move it.
		mSphere = mColliderObj.AddComponent<SphereCollider>();
		mSphere.isTrigger = true;
		mSphere.radius = mDefaultSize.y * 0.65f;
		mSphere.center = new Vector3(0.0f, 0.3f, 0.0f);
		mColliderObj.AddComponent<Rigidbody>();
		mColliderObj.GetComponent<Rigidbody>().isKinematic = true;
		mColliderObj.GetComponent<Rigidbody>().useGravity = false;
		mColliderObj.AddComponent<ShadowObject>().shadowCaster = this;

		// Cached once; LateUpdate drops entries whose renderer has since been destroyed.
		renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
	}
	protected void LateUpdate()
	{
		if (mIsInitialized == false)
		{
			InitializeObject();
		}

		if (shadowSize.x < 0.001f || shadowSize.y < 0.001f)
		{
			mShadowRenderer.enabled = false;
		}
		else
		{
			mShadowRenderer.enabled = true;
		}

		// A shadow whose mesh is outside every camera reports isVisible false and would never be
		// rebuilt by the check below. So when a non-static object is itself on screen, the mesh is
		// rebuilt here.
		if (isStatic == false && mShadowRenderer.isVisible == false)
		{
			bool isObjectVisible = false;
			for (int i = renderers.Count - 1; i >= 0 && !isObjectVisible; i--)
			{
				Renderer r = renderers[i];
				if (r != null)
				{
					isObjectVisible |= r.isVisible;
				}
				else
				{
					renderers.RemoveAt(i);
				}
			}
			if (isObjectVisible)
			{
				CalculateMesh();
				CalculateUvs();
			}		
		}

		if (mShadowRenderer.isVisible)
		{
			// Rebuilds when marked dirty (by the turn angle, Reset or enable) or when the world
			// scale differs from the last build.
			if (mDirty || mLastScale != transform.lossyScale)
			{
				mLastScale = transform.lossyScale;
				
				CalculateMesh();
				CalculateUvs();
			}
		}

		if (transform.position != mLastPosition)
		{
			mLastPosition = transform.position;

			Vector3 colliderPosition = transform.position;
			// The collider follows the object's x and z but sits at the ground height at that
			// point, and moves only when the object has moved.
			colliderPosition.y = mWorldGen.GetGroundHeight(colliderPosition);
			mColliderObj.transform.position = colliderPosition;
		}
	}

	void CalculateMesh()
	{
		if (GenerateAlignedMesh(transform.position, shadowSize, !getSizeFromHeight))
		{
			mShadow.transform.position = transform.position - Vector3.up * (transform.position.y - heightOffset);
			mAnchorOffset = mShadow.transform.position;
		}
		
		mDirty = false;
	}

	public void UpdatePosition()
	{
		if (mCachedMesh != null)
		{
			CalculateMesh();
			CalculateUvs();
		}
	}

	void CalculateUvs()
	{
		if (getSizeFromHeight)
		{
			// Height-scaled shadows pass the object's y, offset by MAX_SHADOW_OPACITY_NIGHT, as
			// the height. Others use a fixed 1, which keeps the UV scale at 1.
			UpdateUvs(transform.position, transform.position.y + MAX_SHADOW_OPACITY_NIGHT);
		}
		else
		{
			UpdateUvs(transform.position, 1.0f);
		}
	}

	protected virtual void UpdateUvs(Vector3 position, float height)
	{
		Vector3[] vertices = mCachedMesh.vertices;
		Vector2[] uv = mCachedMesh.uv;
		Vector2[] uv2 = mCachedMesh.uv2;
		Color[] colors = mCachedMesh.colors;
		// Shrink factor from scale change: an initial x scale of 1 that is now 0.8 gives 0.8.
		Vector2 multiplier = new Vector2(
			1.0f - (Mathf.Abs(mInitialScale.x) - Mathf.Abs(transform.lossyScale.x)),
			1.0f - (Mathf.Abs(mInitialScale.y) - Mathf.Abs(transform.lossyScale.y)));

		// Height factor 0.9 + 0.1h, clamped to [1, 10]. h = 1 gives 1; h = 11 gives 2, which
		// doubles the UV spread around the centre (a smaller footprint) and halves the alpha.
		float clampedHeight = Mathf.Clamp(0.9f + (height * 0.1f), 1.0f, 10.0f);

		// Alpha runs from MAX_SHADOW_OPACITY_NIGHT at a day value of 0 to 1 at a day value of 1.
		float opacity = Mathf.Lerp(MAX_SHADOW_OPACITY_NIGHT, 1.0f, DayController.dayTimeValue);
		float heightOpacity = opacity / clampedHeight;

		Vector2 offset = new Vector2((position.x - mAnchorOffset.x) / shadowSize.x, (position.z - mAnchorOffset.z) / shadowSize.y);
		float textureOffsetX = shadowSize.x * (shadowAnchor.x - offset.x) * multiplier.x;
		float textureOffsetY = shadowSize.y * (shadowAnchor.y - offset.y) * multiplier.y;

		Color color = new Color(1.0f, 1.0f, 1.0f, heightOpacity * mDefaultOpacity * opacityModifier * mOpacitiyModifierByAbsorb);

		float cos = Mathf.Cos(mTurnAngle);
		float sin = Mathf.Sin(mTurnAngle);

		for (int i = 0; i < uv.Length; i++)
		{
			float x = (vertices[i].x + textureOffsetX) / (shadowSize.x * multiplier.x);
			float y = (vertices[i].z + textureOffsetY) / (shadowSize.y * multiplier.y);

			x -= 0.5f;
			y -= 0.5f;
			x *= clampedHeight;
			// After centring, y becomes −y × height, which mirrors v about the centre.
			y = 0.5f - ((y * clampedHeight) + 0.5f);

			// Rotates by mTurnAngle, in radians, around the UV centre, then shifts back into the
			// 0–1 range.
			float newX = x * cos - y * sin + 0.5f;
			float newY = x * sin + y * cos + 0.5f;

			if (mFlipped)
			{
				newX = 1.0f - newX;
			}

			// Remaps 0–1 into the sprite rectangle computed in Init; without a sprite the bounds
			// stay 0–1.
			x = mUvBoundsX.x + (mUvBoundsX.y - mUvBoundsX.x) * newX;
			y = mUvBoundsY.x + (mUvBoundsY.y - mUvBoundsY.x) * newY;

			uv[i].x = x;
			uv[i].y = y;

			colors[i] = color;

			uv2[i] = mClippingBounds;
		}

		mCachedMesh.uv = uv;
		mCachedMesh.uv2 = uv2;
		mCachedMesh.colors = colors;
	}

	public void SetTurnAngle(float angle)
	{
		// Only a real change marks the mesh dirty, so repeated calls with the same angle trigger
		// no rebuild.
		mDirty |= mTurnAngle != angle;
		mTurnAngle = angle;
	}

	public float GetTurnAngle()
	{
		return mTurnAngle;
	}

	public void SetAbsorbModifier(float value)
	{
		mOpacitiyModifierByAbsorb = value;
	}

	void OnDisable()
	{
		if (mShadow != null)
		{
			mShadow.SetActive(false);
		}
	}

	void OnEnable()
	{
		// Before Init has created the shadow, only the dirty flag is set, so a later LateUpdate
		// rebuilds it.
		if (isActiveAndEnabled && mShadow != null)
		{
			mShadow.SetActive(true);
			CalculateMesh();
			CalculateUvs();
		}
		else
		{
			mDirty = true;
		}
	}

	public void SetDefaultOpacity(float opacity)
	{
		mDefaultOpacity = opacity;
	}

	public void Reset()
	{
		mDirty = true;
	}

	/// <summary>
	/// Activation runs initialisation and then the enable path; deactivation hides the shadow and
	/// parks it at (1000, 1000, 1000).
	/// </summary>
	public void OnActivated()
	{
		InitializeObject();
		OnEnable();
	}

	public void OnDeactivated()
	{
		OnDisable();
		mShadow.transform.position = Vector3.one * 1000.0f;
	}

	public void OnCreated()
	{

	}

	public int GetPoolPriority()
	{
		return 5;
	}
}
