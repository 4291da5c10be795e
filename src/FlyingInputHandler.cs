/*
 * Drags an object along a sloped cloud layer with mouse, touch or gamepad. Each source feeds
 * InputBegin, InputUpdate and InputEnd. Begin stores the offset from pointer to object so the
 * object does not jump to the pointer. Update casts a main-camera ray through the offset point,
 * intersects it with the plane y = mLayerGradient·z + mLayerBase, clamps it, moves the object
 * there and scrolls the camera.
 */
using UnityEngine;

using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/FlyingInputHandler")]
public class FlyingInputHandler : InputHandler
{
    protected bool mReady = false;
    protected float mLayerBase;
    protected float mLayerGradient;
    protected WorldConstraints mConstraints;

    protected float mInputTimer;
    protected Vector3 mDelayedForce = new Vector3();

    public Vector3 mInputOffset = new Vector3();
    protected Vector3 mInputStart = new Vector3();

    /// <summary>
    /// Reads the world constraints and layer parameters once. mReady guards repeat calls.
    /// </summary>
    protected virtual void init()
    {
        if (this.mReady)
            return;

        this.mReady = true;
        this.mConstraints = GlobalGameObjects.WorldConstraints;
        this.mLayerBase = this.mConstraints.GetCloudLayerBase();
        this.mLayerGradient = this.mConstraints.GetCloudLayerGradient();
    }

	protected override void Start()
	{
		base.Start();
		this.init();
	}
	
	/// <summary>
	/// Declines a new claim while it already holds any touch, mouse or controller input, and while
	/// Time.timeScale is 0 or below.
	/// </summary>
	public override bool WantsToClaim()
	{
		if (this.HasTouchesClaimed() || this.HasControllerInputClaimed() || this.HasMouseInputsClaimed())
			return false;

		if (Time.timeScale <= 0f)
			return false;
		
		return true;
	}
	
	public override void UpdateInputs()
	{
		base.UpdateInputs();
	}
	
	protected virtual void InputBegin(Vector3 screenPos, bool isGamePad = false)
	{
		if (!this.mReady)
				this.init();
			
        this.mDelayedForce = Vector3.zero;
        this.mInputTimer = 0f;
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(this.transform.position);
        // The gap between the object's screen position and the pointer. InputUpdate adds it back,
        // so the object keeps its place relative to the pointer.
        mInputOffset = screenPosition - screenPos;
        mInputStart = screenPos;
		
	}
	
	protected virtual void InputEnd()
	{
		
		mInputOffset = Vector3.zero;
	}
	
	protected virtual void InputUpdate(Vector3 screenPosition)
	{
		// For a destroyed Unity object, the overloaded == returns true against null.
		if (this == null)
			return;
			
        this.mInputTimer += Time.deltaTime;
        screenPosition += this.mInputOffset;
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);

        // Along the ray, y = yY + gradient·z, where yY is the height at z = 0.
        float gradient = ray.direction.y / ray.direction.z;

        float yY = ray.origin.y - (ray.origin.z) * gradient;

        // A ray parallel to the layer is skipped, leaving the position unchanged, but the camera
        // still scrolls.
        if ((gradient - this.mLayerGradient) != 0)
        {
            // Solving yY + g·z = L·z + B gives z = (B - yY)/(g - L). Example: a ray from (0, 10,
            // -10) with direction (0, -0.5, 1) has g = -0.5 and yY = 5. With B = 2 and L = 0, z =
            // 6, t = 16 and y = 2.
            float yZ = (this.mLayerBase - yY) / (gradient - this.mLayerGradient);

            if (yZ > this.mConstraints.worldMax.y)
                yZ = this.mConstraints.worldMax.y;

            if (yZ < this.mConstraints.worldMin.y)
                yZ = this.mConstraints.worldMin.y;

            float t = (yZ - ray.origin.z) / ray.direction.z;

            Vector3 rayoutput = ray.origin + t * ray.direction;

            // At the far limit, the height is taken from the layer at the clamped z rather than
            // from the ray.
            if (yZ >= this.mConstraints.worldMax.y)
                rayoutput.y = this.mLayerGradient * yZ + this.mLayerBase;

            // Little hack to prevent sheeps from being layered in the ground
            if (yZ <= this.mConstraints.worldMin.y && rayoutput.y < 1)
                rayoutput.y = 1;

            // Clamp position so that it stays within the visible area
            rayoutput = this.ClampInScreenBounds(rayoutput, true, true);

            this.transform.position = rayoutput;
        }

        // The offset is removed again, so scrolling follows the raw pointer relative to where the
        // drag started.
        this.ApplyCameraScrolling(screenPosition - mInputOffset, mInputStart, false, false);
        
	}
	
	
	protected override void MouseBegin (int mouseBtn)
	{
		this.InputBegin(Input.mousePosition);
	}
	
	protected override void MouseUpdate (int button, Vector3 delta)
	{
		this.InputUpdate(Input.mousePosition);
	}
	
	protected override void MouseEnded (int mouseBtn)
	{
		this.InputEnd();
	}
	
	protected override void TouchBegin (int fingerId)
	{
		foreach(Touch t in Input.touches)
		{
			if(t.fingerId == fingerId)
			{
				Vector3 screenpos = new Vector3(t.position.x,t.position.y,0);
				
				this.InputBegin(screenpos);
			}
			
		}
	}
	
	protected override void TouchUpdate (int fingerId, Vector3 delta, Touch touch)
	{
		Vector3 screenpos = new Vector3(touch.position.x,touch.position.y,0);
		
		this.InputUpdate(screenpos);
	}
	
	protected override void TouchEnded (int fingerId, Touch t)
	{
		this.InputEnd();
	}
	
	public bool HasTouchesClaimed()
	{
		return (this.mClaimedTouches.Count > 0);
	}
	
	public bool HasMouseInputsClaimed()
	{
		return (this.mClaimedMouseInputs.Count > 0);
	}
	
	public List<int> GetClaimedControllerInput()
	{
		return this.mClaimedControllerInput;
	}
	
	public bool HasControllerInputClaimed()
	{
		return (this.mClaimedControllerInput.Count == 0 ? false : true);
	}
	
	
	protected override void GamePadBegin (int number)
	{
			// Begins at the object's own screen position, so the gamepad offset is zero.
			this.InputBegin(Camera.main.WorldToScreenPoint(this.transform.position), true);
	}
	
	protected override void GamePadUpdate (GamePad gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);
		
		// Example: a stick movement of (10, 10) becomes (13, 6) and is added to the object's
		// current screen position.
		movement.y *= 0.6f; 
		movement.x *= 1.3f;

		this.InputUpdate(Camera.main.WorldToScreenPoint(this.transform.position) + movement);
		
		if (gamePad.GetButtonUp(GamePadButton.kButtonA))
			this.ReleaseControllerInput(gamePad.GetIndex());
	}
	
	protected override void GamePadEnd(int number)
	{
		this.InputEnd();
	}


}
