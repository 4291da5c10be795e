using UnityEngine;
using System.Collections;

/// <summary>
/// Counts down the seconds until a video interstitial starts. When the countdown ends the video is
/// shown; a tap skips it and raises OnMessageSkipped.
/// </summary>
public class VideoInterstitialMessage : TextOnlyMessage {

	public delegate void MessageSkipped();
	public event MessageSkipped OnMessageSkipped;

	private int mSecondsShown;

	protected override void Start(){
		mSecondsShown = GetSecondsLeft();
		MessageText = GetCountdownText(mSecondsShown);
		base.Start();
	}

	protected override void Update(){
		base.Update();

		int secondsLeft = GetSecondsLeft();
		if(secondsLeft != mSecondsShown && mText != null){
			mSecondsShown = secondsLeft;
			mText.Text = GetCountdownText(secondsLeft);
		}
	}

	/// <summary>
	/// Removes the message without showing the video, for example when the ads were removed.
	/// </summary>
	public void AbortMessage(){
		RemoveObject();
	}

	protected override void OnTapped(){
		if(OnMessageSkipped != null){
			OnMessageSkipped();
		}
		base.OnTapped();
	}

	/// <summary>
	/// Only the end of the countdown fades the message out, so the video starts here.
	/// </summary>
	protected override IEnumerator EndingCoroutine(){
		GlobalGameObjects.InterstitialManager.ShowInterstitial();
		return base.EndingCoroutine();
	}

	private int GetSecondsLeft(){
		return Mathf.Max(0, Mathf.CeilToInt(timeActive));
	}

	private string GetCountdownText(int seconds){
		return galrerel.Language.GetStringWithParams("T_INTERSTITIAL_COUNTDOWN", "number", seconds.ToString());
	}
}
