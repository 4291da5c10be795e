/*
 * Shows a timed toast-style message. On Start it builds a stretched background in front of the UI
 * camera, sets a starting alpha from the remaining time, adds tap input and fades every renderer
 * in. Update counts timeActive down unless paused. Once it drops below zero, a fade-out runs once
 * and then destroys the object. A tap destroys it at once. MessageSystem sets timeActive before
 * activating the object, and subclasses can override Start, Update, the coroutines and the removal
 * hooks.
 */
using UnityEngine;
using System.Collections;

public abstract class IMessageType : MonoBehaviour {

	protected Renderer mBackgroundRenderer;
	private Camera ReferenceCamera{
		get{
			return GlobalGameObjects.UICamera;
		}
	}
	/// <summary>
	/// Seconds left before fade-out starts; Update decrements it each frame and InitializeRenderer
	/// reads it for the starting alpha.
	/// </summary>
	public float timeActive;

	/// <summary>
	/// Makes sure EndingCoroutine is started only once after the countdown passes zero.
	/// </summary>
	protected bool mIsRemoving = false;
	protected bool	mPaused		 = false;

	/// <summary>
	/// Add input components.
	/// </summary>
	protected void AddInputComponents(){
		gameObject.AddComponent<ModularInputHandler>();
		ButtonInputHandler buttonInputHandler = gameObject.AddComponent<ButtonInputHandler>();
		buttonInputHandler.OnInputEnd += OnTapped;

		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		// Reads mBackgroundRenderer, so CreateBackground must have run first; the collider takes
		// the background's bounds size.
		collider.size = mBackgroundRenderer.bounds.size;
	}

	/// <summary>
	/// Initializes renderer.
	/// </summary>
	protected void InitializeRenderer(){
		Renderer[] renderer = GetComponentsInChildren<Renderer>(true);

		// Passing true includes inactive children.
		foreach(Renderer currentRenderer in renderer){
			if(currentRenderer.gameObject.GetComponent<CCText>() != null){
				// Alpha is Clamp(3 - timeActive, 0, 2)/2. For timeActive 3 or more it gives 0, for
				// 2 it gives 0.5, and for 1 or less it gives 1. Text goes through the _Alpha
				// shader float, other renderers through material color.
				currentRenderer.material.SetFloat("_Alpha", Mathf.Clamp(3 - timeActive, 0, 2)/2);
			}
			else{
				Color tmpColor = currentRenderer.material.color;
				tmpColor.a = Mathf.Clamp(3 - timeActive, 0, 2)/2;
				currentRenderer.material.color = tmpColor;
			}
		}
	}

	/// <summary>
	/// Creates the background.
	/// </summary>
	protected void CreateBackground(){
		gameObject.layer = LayerMask.NameToLayer("UI");

		Vector2 size = new Vector2(1.2f, 0.25f);

		//spawn background
		StretchBox background = new StretchBox(size.x, size.y, 0.05f, GlobalGameObjects.MessageSystem.defaultBackground, PopupConfiguration.PopupBackgroundMaterial(), false);
		background.gameObject.name = "Background";
		background.gameObject.transform.parent = transform;
		background.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0);
		background.gameObject.layer = gameObject.layer;
		mBackgroundRenderer = background.gameObject.GetComponent<Renderer>();

		//move message
		float adHeight = Config.GetAdHeight(true);
		// Centred horizontally and placed at 80% of the height left after the ad height. For
		// example, with Screen.height 1000 and ad height 100, y is 720 pixels.
		transform.position = ReferenceCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, (Screen.height - adHeight) * 0.8f, 0));
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected virtual void Start(){
		// Order matters: the background must exist before InitializeRenderer so it gets an alpha
		// too, and before AddInputComponents, which reads its bounds.
		CreateBackground();
		InitializeRenderer();

		AddInputComponents();
		//start coroutine
		StartCoroutine(InitialCoroutine());
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected virtual void Update(){
		if (!mPaused) {
			// Pausing only stops this countdown; fade coroutines already running keep going.
			timeActive -= RealTimesystem.RealDeltaTime;
			if (timeActive < 0 && !mIsRemoving) {
				mIsRemoving = true;
				StartCoroutine (EndingCoroutine ());
			}
		}
	}

	/// <summary>
	/// Pauses the message.
	/// </summary>
	public virtual void PauseMessage(){
		mPaused = true;
	}

	/// <summary>
	/// Unpauses the message.
	/// </summary>
	public virtual void UnpauseMessage(){
		mPaused = false;
	}
	
	/// <summary>
	/// Initial coroutine.
	/// </summary>
	/// <returns>The coroutine.</returns>
	protected virtual IEnumerator InitialCoroutine(){
		Renderer[] renderers = GetComponentsInChildren<Renderer>();

		float fadeTime = GlobalGameObjects.MessageSystem.fadeDuration;
		float timer = 0;

		// Alpha is timer/fadeTime and is not clamped, so the last frame can go slightly above 1.
		// With fadeDuration 0 the loop never runs.
		while(timer < fadeTime){
			timer += RealTimesystem.RealDeltaTime;

			foreach(Renderer currentRenderer in renderers){
				if(currentRenderer.gameObject.GetComponent<CCText>() != null){
					currentRenderer.material.SetFloat("_Alpha", timer/fadeTime);
				}
				else{
					Color tmpColor = currentRenderer.material.color;
					tmpColor.a = timer/fadeTime;
					currentRenderer.material.color = tmpColor;
				}
			}

			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Ending coroutine.
	/// </summary>
	/// <returns>The coroutine.</returns>
	protected virtual IEnumerator EndingCoroutine(){
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		float fadeTime = GlobalGameObjects.MessageSystem.fadeDuration;
		float timer = 0;
		
		while(timer < fadeTime){
			timer += RealTimesystem.RealDeltaTime;

			// Goes from 1 toward 0 and may end slightly negative. Text alpha is set through
			// CCText.Color here, not the _Alpha float used for fading in.
			float fade = 1.0f - timer/fadeTime;
			
			foreach(Renderer currentRenderer in renderers){
				CCText text = currentRenderer.gameObject.GetComponent<CCText>();
				if(text != null){
					Color c = text.Color;
					c.a = fade;
					text.Color = c;
				}
				else{
					Color tmpColor = currentRenderer.material.color;
					tmpColor.a = fade;
					currentRenderer.material.color = tmpColor;
				}
			}
			
			yield return new WaitForEndOfFrame();
		}

		// RemoveObject also stops this coroutine through StopAllCoroutines.
		RemoveObject();
	}

	/// <summary>
	/// Raises the tapped event.
	/// </summary>
	protected virtual void OnTapped(){
		RemoveObject();
	}

	/// <summary>
	/// Removes the object.
	/// </summary>
	protected virtual void RemoveObject(){
		// Stops any running fade before the object is destroyed, then unsubscribes OnTapped from
		// the button handler.
		StopAllCoroutines();

		ButtonInputHandler buttonInputHander = GetComponent<ButtonInputHandler>();
		if(buttonInputHander != null){
			buttonInputHander.OnInputEnd -= OnTapped;
		}

		Destroy(gameObject);
	}
}
