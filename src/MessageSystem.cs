/*
 * Holds scene-set assets and durations and runs two independent queues, one for IMessageType
 * messages and one for ImportantMessage banners. The static Show methods create an inactive object
 * with the component, queue it and return the component so the caller can fill its fields. Update
 * activates each queue's head when that queue has no current message, and a destroyed current
 * message compares equal to null, which frees the slot. The queues are created in Awake, and the
 * static methods read the instance through GlobalGameObjects.MessageSystem.
 */
using UnityEngine;
using System.Collections.Generic;
using galrerel;

public class MessageSystem : MonoBehaviour {

	//inspector
	public Material textMaterial;
	public Sprite defaultBackground;
	public Material defaultStretchboxMaterial;

	public float displayDuration;
	public float fadeDuration;

	public ImportantMessageGemsData iapSuccessMessageData;
	public ImportantMessageGemsData iapFailMessageData;

	public ImportantMessageGemsData iapSucceededMessageData;
	public ImportantMessageGemsData iapFailedMessageData;

	public ImportantMessageGemsData screenshotSaveSucceededMessageData;
	public ImportantMessageGemsData screenshotSaveFailedMessageData;

	//intern
	private int mPauseCounter = 0;

	/// <summary>
	/// Static, but created anew in Awake; ShowMessage calls before Awake find it unset.
	/// </summary>
	private static List<GameObject> mMessageQueue;		//queue for all messages that follow the current one
	private GameObject mCurrentMessage;					//currently shown message


	private static List<GameObject> mImportantMessageQueue;		//queue for all messages that follow the current one
	private GameObject mCurrentImportantMessage;				//currently shown message

	void Awake(){
		mMessageQueue = new List<GameObject>();
		mImportantMessageQueue = new List<GameObject>();
	}

	void Update(){
		// The pause counter holds back only this queue. Null entries are still taken off the
		// front.
		if (mPauseCounter == 0 && mMessageQueue.Count > 0 && mCurrentMessage == null) {
			mCurrentMessage = mMessageQueue[0];
			if(mCurrentMessage != null){
				mCurrentMessage.SetActive(true);
			} 
			mMessageQueue.RemoveAt(0);
		}

		// Important banners ignore the pause counter.
		if (mImportantMessageQueue.Count > 0 && mCurrentImportantMessage == null) {
			mCurrentImportantMessage = mImportantMessageQueue[0];
			if(mCurrentImportantMessage != null){
				mCurrentImportantMessage.SetActive(true);
			}
			mImportantMessageQueue.RemoveAt(0);
		}
	}

	public static T ShowMessage<T>() where T : IMessageType{
		var type = typeof(T);
		GameObject messageObject = new GameObject ("Message");
		mMessageQueue.Add (messageObject);
		messageObject.SetActive (false);

		// The object is inactive, so Start has not run yet and fields set after return are used
		// when it starts.
		T result = (T)messageObject.AddComponent(type);
		result.timeActive = GlobalGameObjects.MessageSystem.displayDuration;

		return result;
	}

	public static T ShowMessage<T>(string text) where T : TextOnlyMessage{
		// Returns null if a queued or current message of type T already has the same text, so
		// callers must handle null.
		for (int i = 0; i < mMessageQueue.Count; ++i) {
			T message = mMessageQueue [i] != null ? mMessageQueue [i].GetComponent<T>() : null;
			if(message != null && message.MessageText.Equals(text))
				return null;
		}
		if (GlobalGameObjects.MessageSystem.mCurrentMessage != null && GlobalGameObjects.MessageSystem.mCurrentMessage.GetComponent<T>() != null) {
			if(GlobalGameObjects.MessageSystem.mCurrentMessage.GetComponent<T>().MessageText.Equals(text))
				return null;		
		}

		T result = ShowMessage<T>();
		result.MessageText = text;

		return result;
	}

	public static T ShowMessage<T>(List<GameObject> icons) where T : ItemMessage{
		T result = ShowMessage<T>();
		result.mIcons = icons;
		return result;
	}

	public static T ShowMessage<T>(Challenge challenge) where T : QuestSolvedMessage{
		T result = ShowMessage<T>();
		result.challenge = challenge;
		return result;
	}

	public static T ShowMessage<T>(string text, Sprite sprite) where T : TextWithIconMessage{
		for (int i = 0; i < mMessageQueue.Count; ++i) {
			GameObject messageObject = mMessageQueue [i];
			if (messageObject != null) {
				T message = messageObject.GetComponent<T> ();
				// Counts as a duplicate only when both text and sprite match.
				if(message != null && message.MessageText.Equals(text) && message.sprite == sprite)
					return null;
			}
		}
		if (GlobalGameObjects.MessageSystem.mCurrentMessage != null && GlobalGameObjects.MessageSystem.mCurrentMessage.GetComponent<T>() != null) {
			if(GlobalGameObjects.MessageSystem.mCurrentMessage.GetComponent<T>().MessageText.Equals(text) && GlobalGameObjects.MessageSystem.mCurrentMessage.GetComponent<T>().sprite == sprite)
				return null;		
		}

		T result = ShowMessage<T>();
		result.MessageText = text;
		result.sprite = sprite;

		return result;
	}

	public static T ShowMessage<T>(string text, Sprite sprite, bool unUsed) where T : SelectedShopItemMessage{
		//remove all shop messages from queue
		for (int i=mMessageQueue.Count-1; i>=0; --i) {
			GameObject messageObject = mMessageQueue [i];

			bool remove = false;

			if(messageObject == null){
				remove = true;
			}
			else{
				T message = messageObject.GetComponent<T>();

				if(message != null){
					remove = true;
				}
			}
			
			if(remove){
				mMessageQueue.RemoveAt(i);
			}
		}

		//check current message
		if (GlobalGameObjects.MessageSystem.mCurrentMessage != null && GlobalGameObjects.MessageSystem.mCurrentMessage.GetComponent<T>() != null) {
			if(GlobalGameObjects.MessageSystem.mCurrentMessage.GetComponent<T>().MessageText.Equals(text))
				return null;		
		}

		//new message at the front of the queue
		var type = typeof(T);
		GameObject messageObject2 = new GameObject ("Message");
		// Inserted at the front so it is the next to show; the current message is not replaced.
		mMessageQueue.Insert (0, messageObject2);
		messageObject2.SetActive (false);
		
		T result = (T)messageObject2.AddComponent(type);
		result.timeActive = GlobalGameObjects.MessageSystem.displayDuration;
		result.MessageText = text;
		result.sprite = sprite;
		
		return result;
	}

	public static T ShowImportantMessage<T>() where T : ImportantMessage {
		GameObject messageObject = new GameObject ("ImportantMessage");
		T result = (T)messageObject.AddComponent(typeof(T));
		result.Init(GlobalGameObjects.MessageSystem);
		messageObject.SetActive (false);

		mImportantMessageQueue.Add (messageObject);

		return result;
	}

	/// <summary>
	/// An explicit title or data overrides the defaults; otherwise data is picked by success.
	/// </summary>
	public static T ShowImportantMessageGems<T>(bool success, int amount, string text, string title = null, ImportantMessageGemsData data = null) where T : ImportantMessageGems {
		T message = ShowImportantMessage<T>();

		if(title != null){
			message.title = title;
		}
		else{
			if(amount == 1){
				message.title = galrerel.Language.Get("T_MESSAGE_GEM");
			}
			else{
				// Every amount other than 1, including 0, takes this key.
				message.title = galrerel.Language.GetStringWithParams("T_MESSAGE_GEMS", "number", amount.ToString());
			}
		}

		message.text = text;

		MessageSystem messageSystem = GlobalGameObjects.MessageSystem;

		if(data != null){
			message.data = data;
		}
		else{
			message.data = success ? messageSystem.iapSuccessMessageData : messageSystem.iapFailMessageData;
		}

		return message;
	}

	public void Pause(){
		mPauseCounter ++;

		// Only the first Pause reaches the current message; nested calls just count.
		if (mPauseCounter == 1 && mCurrentMessage != null) {
			mCurrentMessage.GetComponent<IMessageType> ().PauseMessage ();
		}
	}

	public void Unpause(){
		// Clamped at 0 so an extra Unpause cannot leave the counter negative and block later Pause
		// calls.
		mPauseCounter = Mathf.Max (mPauseCounter - 1, 0);

		if (mPauseCounter == 0 && mCurrentMessage != null) {
			mCurrentMessage.GetComponent<IMessageType> ().UnpauseMessage ();
		}
	}
}
