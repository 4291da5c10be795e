/*
 * Drifts a menu background cloud sideways with the wind, and when it passes one bound it wraps to
 * the other and rerolls its size, sprite and shadow. CreatedBackgroundObject must run first
 * because it caches the renderer, the shadow and the bounds for the cloud's depth.
 * ActivateBackgroundObject then rolls a size and fixes the direction, and Update moves the cloud
 * while the component is enabled.
 */
using UnityEngine;

public class MainMenuCloud : MonoBehaviour, IMenuBackgroundObject 
{
	SpriteRenderer mRenderer;
	CloudShadowMeshGenerator mShadow;
	float mWindForce;
	float mLeftBound;
	float mRightBound;
	
	float mSpeedFactor = 1.0f;
	
	void SetRandomCloudSize() 
	{
		Cloud.SizeCategory sizeCategory = Cloud.SizeCategory.kNone;
		
		float randomValue = Random.value;
		// The first three bands are each 0.275 wide and large gets the remaining 0.175. Smaller
		// clouds get a higher speed factor, which is then jittered by up to ±0.1.
		if (randomValue < 0.275f) 
		{
			sizeCategory = Cloud.SizeCategory.kSmall;
			mSpeedFactor = 1.5f;
		} 
		else if (randomValue < 0.55f) 
		{
			sizeCategory = Cloud.SizeCategory.kMedium;
			mSpeedFactor = 1.25f;
		} 
		else if (randomValue < 0.825f) 
		{
			sizeCategory = Cloud.SizeCategory.kBig;
			mSpeedFactor = 1.15f;
		} 
		else 
		{
			sizeCategory = Cloud.SizeCategory.kLarge;
			mSpeedFactor = 1.0f;
		}
		
		mSpeedFactor += Random.Range(-0.1f, 0.1f);
		
		const float MAX_CLOUD_SIZE_INDEX = 8.0f;
		
		float currentCloudIndex = Mathf.Min((int)sizeCategory, MAX_CLOUD_SIZE_INDEX);
		// The size category's int value is capped at 8 and eased through a quarter sine wave. For
		// an index of 4 this gives sin(π/4) ≈ 0.71, so the shadow size is about (2.48, 1.26) and
		// the opacity about 0.82.
		float shadowScalar = Mathf.Sin(currentCloudIndex / MAX_CLOUD_SIZE_INDEX * Mathf.PI / 2.0f);
		
		if(mShadow != null)
		{
			mShadow.SetSize(new Vector2(0.5f, 0.2f) + new Vector2(2.8f, 1.5f) * shadowScalar);
			mShadow.SetDefaultOpacity (Mathf.Lerp (0.4f, 1.0f, shadowScalar));
			mShadow.DeactivateShadowZone();
		}
		
		Sprite[] spriteArray = GlobalGameObjects.CloudSpriteProvider.GetSpritesForCloud(sizeCategory, Cloud.CloudSpriteProvider.FrameType.kNormal);
	    
		mRenderer.sprite = spriteArray[Random.Range(0, spriteArray.Length)];
	}

	void Update() 
	{
        transform.position += new Vector3(mWindForce * mSpeedFactor * RealTimesystem.RealDeltaTime, 0, 0);
		// Moving the cloud changes where its shadow falls, so the shadow mesh is flagged for
		// rebuilding every frame.
		mShadow.SetDirty();
		
		// Only the bound in the direction of travel is checked, and a zero wind force never wraps.
		if(mWindForce < 0) 
		{
			if(transform.position.x < mLeftBound) 
			{
				transform.position = new Vector3(mRightBound, transform.position.y, transform.position.z);
				SetRandomCloudSize();
			}
		} 
		else if(mWindForce > 0) 
		{
			if(transform.position.x > mRightBound) 
			{
				transform.position = new Vector3(mLeftBound, transform.position.y, transform.position.z);
				SetRandomCloudSize();
			}
		}
	}
	
	public void CreatedBackgroundObject()
	{
		mRenderer = GetComponentInChildren<SpriteRenderer>();
		mShadow = GetComponent<CloudShadowMeshGenerator>();

		GlobalGameObjects.CloudMaster.UpdateBounds();

		mLeftBound = GlobalGameObjects.CloudMaster.GetLeftBoundForDepth(transform.position.z);
		mRightBound = GlobalGameObjects.CloudMaster.GetRightBoundForDepth(transform.position.z);
	}
	
    public void ActivateBackgroundObject()
    {
        enabled = true;

		SetRandomCloudSize ();

		// The speed is the master's maximum and only the sign comes from windForce. Unity's
		// Mathf.Sign returns 1 for 0, so a zero windForce moves clouds to the right.
		mWindForce = GlobalGameObjects.CloudMaster.GetCloudMaxSpeed() * Mathf.Sign(GlobalGameObjects.CloudMaster.windForce);
    }
	public void DeactivateBackgroundObject()
	{
		enabled = false;
	}
}
