/*
 * Converts screen measurements into UI-camera world units. Width and height are the world
 * distances between screen edges, with the ad height taken off the top. The corner helpers can
 * also inset by the TV border that ScreenSizeController reports.
 */
using UnityEngine;

public static class ScreenHelper
{
	/// <summary>
	/// Gets a screen's point width by converting it to world (camera wise) values
	/// </summary>
	/// <returns>The screen world width.</returns>
	public static float GetScreenWorldWidth()
	{
		Camera camera = GlobalGameObjects.UICamera;
		// The width is the world x at the right screen edge minus the world x at the left edge.
		float width = camera.ScreenToWorldPoint(new Vector3(Screen.width ,0,0)).x;
		float widthStart = camera.ScreenToWorldPoint(new Vector3 (0,0,0)).x;
		return width - widthStart;
	} 

	/// <summary>
	/// Gets a screen's point height by converting it to world (camera wise) values
	/// </summary>
	/// <returns>The screen world height.</returns>
	public static float GetScreenWorldHeight(bool checkAdVisibility = true)
	{
		Camera camera = GlobalGameObjects.UICamera;

        // This pixel height is subtracted from the top so the result excludes the ad area.
        float addHeight = Config.GetAdHeight(checkAdVisibility);

        float height = camera.ScreenToWorldPoint(new Vector3(0, Screen.height - addHeight, 0)).y;
		float heightStart = camera.ScreenToWorldPoint(new Vector3 (0,0,0)).y;
		return height - heightStart;
	}

    public static Vector3 GetScreenLowerLeftCorner(bool useTvLayout = false)
    {
        Camera camera = GlobalGameObjects.UICamera;

        Vector2 borderSize = Vector2.zero;
        
        if(useTvLayout)
        {
            // In TV layout, the corner is inset by the border reported by the camera's
            // ScreenSizeController.
            borderSize = camera.GetComponent<ScreenSizeController>().GetBorderSize();
        }
        
        return camera.ScreenToWorldPoint(new Vector3 (borderSize.x,borderSize.y,0));
    }
	
    public static Vector3 GetScreenUpperRightCorner(bool useTvLayout = false)
	{
        Camera camera = GlobalGameObjects.UICamera;
        
        Vector2 borderSize = Vector2.zero;
		
        if(useTvLayout)
        {
            borderSize = camera.GetComponent<ScreenSizeController>().GetBorderSize();
        }
        
        float screenX = (Screen.width-borderSize.x);
        // The ad height is always deducted here, with visibility checking on.
        float screenY = (Screen.height - Config.GetAdHeight(true) - borderSize.y);
		
        return camera.ScreenToWorldPoint(new Vector3 (screenX, screenY, 0));
	}

    public static void GetUpperRightScreenCorner (out Vector3 absolute, out Vector3 tv)
    {
        // Returns the upper-right corner both without and with the TV border inset.
        absolute = ScreenHelper.GetScreenUpperRightCorner();
        tv = ScreenHelper.GetScreenUpperRightCorner(true);
    }
	
}
