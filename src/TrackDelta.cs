/*
 * Describes one frame of pointer movement three ways: as a fraction of screen height, as its frame
 * time and as a world-space offset. The + operator sums all three so that frames can be merged.
 */
using UnityEngine;


public struct TrackDelta
{
	public TrackDelta(Vector3 screenDelta, float timeDelta, bool isUI = false )
	{
		relativeDelta = screenDelta/(float)Screen.height;
		deltaTime = timeDelta;
		Camera cameraToUse = isUI? GlobalGameObjects.UICamera : Camera.main;


		// Both points are projected from the screen centre 10 units in front of the camera, which
		// is the UI camera when isUI is set, so the result depends only on the delta.
		Vector3 screenPosition = new Vector3( Screen.width * 0.5f, Screen.height * 0.5f, 10.0f );
		Vector3 worldPos = cameraToUse.ScreenToWorldPoint( screenPosition );
		Vector3 worldPos2 = cameraToUse.ScreenToWorldPoint( screenPosition + new Vector3(screenDelta.x, screenDelta.y,0));
		// get the distance in world space
		worldDelta = worldPos2 - worldPos;
	}
	
	public static TrackDelta operator +(TrackDelta a, TrackDelta b)
	{
		TrackDelta delta;
		delta.relativeDelta = a.relativeDelta + b.relativeDelta;
		delta.deltaTime = a.deltaTime + b.deltaTime;
		delta.worldDelta = a.worldDelta + b.worldDelta;
		return delta;
	}
	
	//! 0 - 1 screen space
	public Vector3 relativeDelta;
	// in seconds
	public float deltaTime;
	// in world space
	public Vector3 worldDelta;
}
