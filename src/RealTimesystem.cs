/*
 * Provides a frame delta in unscaled time. The first read of RealDeltaTime creates a GameObject
 * carrying this component, and its Update measures realtimeSinceStartup between frames.
 */
using UnityEngine;

public class RealTimesystem : MonoBehaviour
{
	/*
	 * PUBLIC INTERFACE
 	 */
	
	public static bool IsPaused {
		get { return TimeScaleHandler.IsPaused(); }
	}
	
	private static RealTimesystem mRealTimesystem = null;
	public static float RealDeltaTime
	{
		get {
			if (mRealTimesystem == null) {
				Spawn();
			}
			
			// Capped at Time.maximumDeltaTime; it reads 0 until the first Update after Spawn.
			return Mathf.Min (mRealDeltaTime, Time.maximumDeltaTime);
		}
	}
	
	/*
	 * INTERNAL
	 */
	
	private static float mRealDeltaTime;
	private static float mLastRealTime;
	
	private static void Spawn()
	{
		GameObject go = new GameObject("_RealTimesystem"); 
		mRealTimesystem = go.AddComponent<RealTimesystem>();
		// Seeds the last time so the first delta runs from spawn, not from startup.
		mLastRealTime = Time.realtimeSinceStartup;
	}
	
	void Update()
	{
		float realTime = Time.realtimeSinceStartup;
		
		mRealDeltaTime = realTime - mLastRealTime;
		mLastRealTime = realTime;

		Shader.SetGlobalFloat ("_RealTime", Time.realtimeSinceStartup);
	}
}
