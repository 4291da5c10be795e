using UnityEngine;
using System.Collections;

/// <summary>
/// This class can be added to a camera to enable effects such as fading in and out with colors or flashes.
/// Add it to a camera in your scene and set effectMaterial to a semitransparent material you want to use for fading or flashing.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Camera/CameraEffect")]
public class CameraEffect : MonoBehaviour
{
	/// <summary>
	/// The material to render in front of the camera to produce the desired effect.
	/// </summary>
    public Material effectMaterial;
    
	/// <summary>
	/// The "scene" that is rendered to create the effect.
	/// It is placed in front of the camera in Start() and should not be changed later.
	/// </summary>
    private GameObject mEffectPlane;

	/// <summary>
	/// The priority of the effect that is currently displayed.
	/// Higher priority effects will be displayed before lower priority effects.
	/// </summary>
    private int mCurrentEffectPriority;
    
	/// <summary>
	/// The coroutine that performs the current effect action.
	/// </summary>
    private System.Collections.IEnumerator mEffectAction;

	/// <summary>
	/// The camera to which this component is attached.
	/// </summary>
    private Camera mCamera;
    
	/// <summary>
	/// Initializes this component and its effect "scene".
	/// </summary>
    private void Start()
    {
		// get this camera
		mCamera = this.GetComponent<Camera>();
		// Width over height, used below so the quad spans the full orthographic view horizontally
		// as well as vertically.
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		
		// create plane
		mEffectPlane = GameObject.CreatePrimitive(PrimitiveType.Quad);
		mEffectPlane.name = "EffectPlane";
		// Puts the quad on the "UI" layer, so it is drawn only by cameras whose culling mask
		// includes that layer.
		mEffectPlane.layer = LayerMask.NameToLayer("UI");
		
		// set position and rotation of effect plane
		mEffectPlane.transform.parent = transform;
		// Starts at the far clip plane; CheckNewEffect later moves it just inside the near or far
		// plane before each effect.
		mEffectPlane.transform.localPosition = new Vector3(0f, 0f, mCamera.farClipPlane);
		// Sized to fill an orthographic view, e.g. orthographicSize 5 at 16:9 gives 17.78 x 10
		// units.
		mEffectPlane.transform.localScale = new Vector3((mCamera.orthographicSize * 2f) * aspectRatio, mCamera.orthographicSize * 2f, 0.1f);
		
		// assign material to plane
		mEffectPlane.GetComponent<Renderer>().sharedMaterial = effectMaterial;
		// Kept hidden until an effect starts, so an idle camera shows no overlay.
		mEffectPlane.SetActive(false);
    }
    
	/// <summary>
	/// Checks whether to activate the new effect with the given priority. Stops any current effect with a lower or equal priority.
	/// </summary>
	/// <param name="priority">The priority of the new effect. Higher priority effects may not be terminated by lower priority effects.</param>
	/// <param name="hideUI">If set to <c>true</c> hides the UI while the effect is played.</param>
	private bool CheckNewEffect(int priority, bool hideUI = false)
    {
		// check priority of new effect
		if (priority < mCurrentEffectPriority)
		{
			// Ties win, so an effect can replace a running one of equal priority. Since the
			// idle priority is 0, priorities below 0 never start.
			return false;
		}
		
		// set new effect priority
		mCurrentEffectPriority = priority;
        
		// modify z position of effect plane
		Vector3 position = mEffectPlane.transform.localPosition;
		if (hideUI) 
		{
			// Just past the near plane, so the quad is drawn in front of UI geometry that lies
			// deeper in the view.
			position.z = mCamera.nearClipPlane + 0.01f;
		} 
		else 
		{
			// Just inside the far plane, so the quad stays visible without covering nearer UI.
			position.z = mCamera.farClipPlane - 0.01f;
		}
		mEffectPlane.transform.localPosition = position;
		
		// stop current effect
		if (mEffectAction != null)
		{
            // The running coroutine is stopped before its replacement starts, so two effects never
            // write effectMaterial.color at the same time.
            this.StopCoroutine(mEffectAction);
		}
		return true;
	}

    /// <summary>
	/// Flash the screen with the specified color for a given time, fading in and out over a shorter time at both ends.
    /// </summary>
	/// <param name="color">The color to use for the flash effect.</param>
	/// <param name="inDuration">The duration of fading in from the current color to the given color.</param>
	/// <param name="waitDuration">The duration of the flash.</param>
    /// <param name="outDuration">The duration of fading out from the given color to the current color.</param>
	/// <param name="priority">The priority of the flash effect. It is only activated if no effect with greater priority is currently active.</param>
    /// <param name="realTime">Whether to respect Time.timeScale (pause the game).</param>
	/// <param name="hideUI">If set to <c>true</c> hides the UI while the effect is played.</param>
    public void Flash(Color color, float inDuration, float waitDuration, float outDuration, int priority = 1, bool realTime = false, bool hideUI = false)
	{
		if (!CheckNewEffect(priority, hideUI))
			return;
			
		// The enumerator is kept so a later higher-priority effect can stop this one.
		mEffectAction = FlashAction(color, inDuration, waitDuration, outDuration, priority, realTime);
		this.StartCoroutine(mEffectAction);
    }
    
    /// <summary>
	/// Flash the screen with the specified color for a given time, fading in and out over a shorter time at both ends.
    /// </summary>
	/// <param name="color">The color to use for the flash effect.</param>
	/// <param name="inDuration">The duration of fading in from the current color to the given color.</param>
	/// <param name="waitDuration">The duration of the flash.</param>
    /// <param name="outDuration">The duration of fading out from the given color to the current color.</param>
	/// <param name="priority">The priority of the flash effect. It will always be activated while running.</param>
    /// <param name="realTime">Whether to respect Time.timeScale (pause the game).</param>
    private IEnumerator FlashAction(Color color, float inDuration, float waitDuration, float outDuration, int priority, bool realTime)
    {
        // Flash starts from alpha 0 of its own colour, not from the material's current colour.
        mEffectPlane.SetActive(true);
        
        // interpolation progress
        float t = 0f;
        
        // faze booleans
        bool fadeIn = true;
        bool fadeOut = false;
        bool finished = false;
        
        // start color
        Color startColor = new Color(color.r, color.g, color.b, 0f);

        while (!finished)
        {
            // get delta time
            float dt = realTime ? RealTimesystem.RealDeltaTime : Time.deltaTime;
            
            // fade in
            if (fadeIn)
            {
                // Progress t runs from 0 to 1 in each phase. A zero duration makes this step
                // infinite, which ends the phase after one frame.
                t += dt / inDuration;
                // The quarter sine rises from 0 to 1, so the fade starts fast and eases into full
                // colour.
                effectMaterial.color = Color.Lerp(startColor, color, Mathf.Sin(Mathf.PI * t * 0.5f));
            }
            
            // fade out
            else if (fadeOut)
            {
                t += dt / outDuration;
                // The quarter cosine falls from 1 to 0, mirroring the fade in.
                effectMaterial.color = Color.Lerp(startColor, color, Mathf.Cos(Mathf.PI * t * 0.5f));
            }
            
            // wait, no interpolation
            else
            {
                // Hold phase: the colour stays fixed while t counts toward 1.
                t += dt / waitDuration;
                effectMaterial.color = color;
            }
            
            // check progress
            if (t >= 1f)
            {
                // reset progress
                t -= 1f;
                
                // Subtracting 1 above carries any overshoot into the next phase. The phase order
                // is fade in, then hold, then fade out.
                if (fadeIn && !fadeOut)
                {
                    // after fade in: wait
                    fadeIn = false;
                }
                else if (!fadeIn && !fadeOut)
                {
                    // after wait: fade out
                    fadeOut = true;
                }
                else if (!fadeIn && fadeOut)
                {
                    // after fade out: finished, exit loop
                    finished = true;
                }
            }
            
            // wait for next update
            yield return null;
        }
        
        // reset effect
        effectMaterial.color = startColor;
        // Resetting to 0 lets any later effect with priority 1 or more start.
        mCurrentEffectPriority = 0;
        mEffectPlane.SetActive(false);
        yield return null;
    }
    
	/// <summary>
	/// Fade the screen in or out with the specified color over a given time.
	/// </summary>
	/// <param name="color">The color the screen is supposed to have. Use alpha for fade in or out.</param>
	/// <param name="duration">The duration of interpolating between the current color and the desired color.</param>
	/// <param name="priority">The priority of the fade effect. It is only activated if no effect with greater priority is currently active.</param>
	/// <param name="realTime">Whether to respect Time.timeScale (pause the game).</param>
	/// <param name="hideUI">If set to <c>true</c> hides the UI while the effect is played.</param>
    public void FadeToColor(Color color, float duration, int priority = 1, bool realTime = false, bool hideUI = false)
    {
        if (!CheckNewEffect(priority, hideUI))
			return;
			
		// The fade starts from whatever colour the material has now, so it can continue smoothly
		// from an interrupted effect.
		mEffectAction = FadeAction(color, duration, realTime);
        this.StartCoroutine(mEffectAction);
    }
    
	/// <summary>
	/// Fades the effect out. Keeps the old color.
	/// </summary>
	/// <param name="duration">The duration of interpolating between the current color and the desired color.</param>
	/// <param name="priority">The priority of the fade effect. It is only activated if no effect with greater priority is currently active.</param>
	/// <param name="realTime">Whether to respect Time.timeScale (pause the game).</param>
	/// <param name="hideUI">If set to <c>true</c> hides the UI while the effect is played.</param>
    public void FadeToNormal(float duration, int priority = 1, bool realTime = false, bool hideUI = false)
    {
		if (!CheckNewEffect(priority, hideUI))
			return;
			
        // Only alpha is zeroed, so the overlay fades out in its current hue.
        Color color = effectMaterial.color;
		color.a = 0f;
		
        mEffectAction = FadeAction(color, duration, realTime);
        this.StartCoroutine(mEffectAction);
    }
    
	/// <summary>
	/// Smoothly interpolate between the current and the specified color over a given time.
	/// </summary>
	/// <param name="color">The color the screen is supposed to have after the fade.</param>
	/// <param name="duration">The duration of interpolating between the current color and the desired color.</param>
	/// <param name="realTime">Whether to respect Time.timeScale (pause the game).</param>
	private IEnumerator FadeAction(Color color, float duration, bool realTime)
	{
		// The plane is shown at the start, even for a fade toward alpha 0.
		mEffectPlane.SetActive(true);
		
		// interpolation progress
		float t = 0f;
		
		// start color
		Color startColor = effectMaterial.color;

        // fade
		while (t < duration)
        {
            float dt = realTime ? RealTimesystem.RealDeltaTime : Time.deltaTime;
			// Clamping t makes the last step reach percent exactly 1. If duration is 0 or less,
			// the loop is skipped and the colour is set at once.
			t = Mathf.Min(duration, t + dt);
			
			// percent finished
			float percent = t / duration;
            
            // interpolate color
            effectMaterial.color = Color.Lerp(startColor, color, (Mathf.Cos(Mathf.PI + Mathf.PI * percent) * 0.5f + 0.5f));

            // wait for next update
			yield return null;
		}
		
		// The target colour is set exactly, so no rounding from the cosine curve remains.
		effectMaterial.color = color;
        mCurrentEffectPriority = 0;
		// Only a fully transparent result hides the plane; any other alpha leaves the overlay
		// showing.
		if (color.a == 0f)
		{
			mEffectPlane.SetActive(false);
		}
		yield break;
	}
    
}
