/*
 * Shows a banner that slides from a hidden to a visible position, stays a while, slides back and
 * destroys itself. Init must supply the message system first, as ShowImportantMessage does, and a
 * subclass then calls AddInputComponents and StartMessage. The coroutines chain FadeIn,
 * UpdateMessage, FadeOut and RemoveMessage. mIsFading marks the two slide phases, and mTimeVisible
 * is shared between UpdateMessage and OnTapped.
 */
using UnityEngine;
using System.Collections;

public class ImportantMessage : MonoBehaviour {

	//=== const ===
	private const float TIME_TO_FADE_MESSAGE = 0.33f;
	
	// === variables ===
	protected MessageSystem mMessageSystem;
	private Vector3 mHiddenPosition = Vector3.zero;
	private Vector3 mVisiblePosition = Vector3.zero;
	private float mTimeVisible;

	private bool mIsFading = false;

	public void Init(MessageSystem messageSystem){
		mMessageSystem = messageSystem;
	}

	protected void AddInputComponents(Vector3 size){
		gameObject.layer = LayerMask.NameToLayer("UI");
		ModularInputHandler modularInputHandler = gameObject.AddComponent<ModularInputHandler>();
		modularInputHandler.SetPriority(13000);

		ButtonInputHandler buttonInputHandler = gameObject.AddComponent<ButtonInputHandler>();
		buttonInputHandler.OnInputEnd += OnTapped;
		buttonInputHandler.ShouldBounce(false);

		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.size = size;
	}

	protected virtual void OnTapped(){
		// Taps while sliding are ignored. During the hold phase, zeroing the time makes
		// UpdateMessage exit on its next check and start sliding out.
		if(!mIsFading){
			mTimeVisible = 0;
		}
	}

	protected void StartMessage(Vector3 hiddenPosition, Vector3 visiblePosition, float timeVisible){
		mHiddenPosition = hiddenPosition;
		mVisiblePosition = visiblePosition;
		mTimeVisible = timeVisible;

		StartCoroutine(FadeIn());
	}

	private IEnumerator FadeIn(){
		mIsFading = true;

		float timer = 0;

		while(timer < TIME_TO_FADE_MESSAGE){
			// The timer is clamped so the last frame lands exactly on the target. For example, 0.3
			// + 0.05 becomes 0.33, giving percentage 1.
			timer = Mathf.Min(timer + RealTimesystem.RealDeltaTime, TIME_TO_FADE_MESSAGE);
			float percentage = timer / TIME_TO_FADE_MESSAGE;

			transform.position = Vector3.Lerp(mHiddenPosition, mVisiblePosition, percentage);

			yield return null;
		}

		mIsFading = false;

		StartCoroutine(UpdateMessage());
	}

	private IEnumerator UpdateMessage(){
		// Counts down in real time; OnTapped can cut it to zero.
		while(mTimeVisible > 0){
			mTimeVisible -= RealTimesystem.RealDeltaTime;
			yield return null;
		}

		StartCoroutine(FadeOut());
	}

	private IEnumerator FadeOut(){
		mIsFading = true;
		
		float timer = 0;
		
		while(timer < TIME_TO_FADE_MESSAGE){
			timer = Mathf.Min(timer + RealTimesystem.RealDeltaTime, TIME_TO_FADE_MESSAGE);
			float percentage = timer / TIME_TO_FADE_MESSAGE;
			
			transform.position = Vector3.Lerp(mVisiblePosition, mHiddenPosition, percentage);
			
			yield return null;
		}

		mIsFading = false;

		RemoveMessage();
	}

	protected virtual void RemoveMessage(){
		StopAllCoroutines();
		Destroy(gameObject);
	}
}
