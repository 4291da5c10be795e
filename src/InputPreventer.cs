using UnityEngine;
using galrerel;

/// <summary>
/// Input handler that blocks inputs behind a popup and calls a fallback when the user taps outside of it.
/// </summary>
/// @ingroup Popup
public class InputPreventer : InputHandler 
{

	/// <summary>
	/// Callback action called when an input is made outside of the popup.
	/// </summary>
	public delegate void FallbackAction();
	
	/// <summary>
	/// The fallback action object.
	/// </summary>
	public FallbackAction fallbackAction;
	
	private Popup mPopup;
	private Renderer[] mRenderers;

	public override bool WantsToClaim()
	{
		return true;
	}
	
	public override bool ContinueOnPause()
	{
		return true ;
	}
	
	protected override void Start()
	{
		base.Start();
		// Just below the close button priority of 12000, so the close button gets taps first.
		mPriority = 11999;
		
		// Make sure that the collider is on the UI layer.
		gameObject.layer = LayerMask.NameToLayer("UI");
		
		// Make sure that there is a collider that covers the whole camera.
		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		float width = ScreenHelper.GetScreenWorldWidth();
		float height = ScreenHelper.GetScreenWorldHeight(true);
		// Twice the screen size so the collider covers the whole view even when the root is
		// off-centre.
		collider.size = new Vector3(width * 2.0f, height * 2.0f, 0.25f);
		collider.center = Vector3.zero;

		// Get all renderers
		mRenderers = GetComponentsInChildren<Renderer>(true);
		
		mPopup = GetComponentInChildren<Popup>();
		
		if(mPopup == null)
		{
			Debug.Log("when using an input preventer, there needs to be a popup somewhere on that gameobject");
		}
	}

	protected override void MouseBegin(int mouseBtn)
	{
		if(CheckIfInputShouldBeHandled(Input.mousePosition))
		{
			if(fallbackAction != null)
				fallbackAction();
		}
	}
	
	protected override void TouchBegin(int fingerId)
	{
		Touch touch;
		if(Helper.GetTouchByFingerId(fingerId, out touch) && CheckIfInputShouldBeHandled(touch.position))
		{
			if (fallbackAction != null)
				fallbackAction();
		}
	}
	
	private bool CheckIfInputShouldBeHandled(Vector2 screenPosition)
	{
		// Uses only the largest renderer as the popup area; a tap inside its bounds does nothing,
		// a tap outside calls fallbackAction.
		float biggestArea = 0f;
		Bounds biggestBounds = new Bounds();
		for(int i=0; i<mRenderers.Length; i++)
		{
			Renderer renderer = mRenderers[i];
			if(renderer == null)
				continue;
			
			float area = renderer.bounds.size.x*renderer.bounds.size.y;
			if(area > biggestArea)
			{
				biggestArea = area;
				biggestBounds = renderer.bounds;
			}
		}
		
		Camera camera = GlobalGameObjects.UICamera;
		Vector3 upperRightScreenSpacePosition = camera.WorldToScreenPoint(biggestBounds.center + new Vector3(biggestBounds.extents.x, biggestBounds.extents.y));
		Vector3 lowerLeftScreenSpacePosition = camera.WorldToScreenPoint(biggestBounds.center - new Vector3(biggestBounds.extents.x, biggestBounds.extents.y));
		
		bool isWithinScreenX = screenPosition.x > lowerLeftScreenSpacePosition.x && screenPosition.x < upperRightScreenSpacePosition.x;
		bool isWithinScreenY = screenPosition.y > lowerLeftScreenSpacePosition.y && screenPosition.y < upperRightScreenSpacePosition.y;
		
		// Also needs the popup to be fully open, so taps during animations do not close it.
		return (!(isWithinScreenX && isWithinScreenY)) && mPopup.CanProcessInputs();
	}
}
