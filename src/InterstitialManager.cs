/*
 * Schedules and shows three kinds of video interstitials through galrerel.InterstitialManager,
 * keyed by the placement strings "VideoInterstitials", "AdColonyRewarded" and
 * "AdColonyDoubleDaily". Plain interstitials follow a countdown that only runs during gameplay.
 * After the countdown the player sees a message once no popup is open. Rewarded videos are offered
 * through a pooled balloon, and a failed or gated request is retried on a timer. The double-daily
 * video is requested once at start. Its readiness, and a tap made before it was ready, are tracked
 * for the daily reward manager. The public On... methods are callbacks that close these loops.
 */
using System.Collections;
using UnityEngine;
using galrerel;

/// <summary>
/// This class handles showing interstitial ads
/// </summary>
public class InterstitialManager : MonoBehaviour
{
    /// <summary>
    /// Seconds passed to Helper.WaitForRealSeconds before retrying a rewarded request, both after a
    /// failure and while the request gate in RequestNewRewardedInterstitial is closed.
    /// </summary>
    public const int FAILED_INTERSTITIAL_DELAY = 120;

    /// <summary>
    /// Holds whichever plain-interstitial coroutine is running, either the countdown or the
    /// wait-for-popup. While it is non-null, RequestNewInterstitial and OnInterstitialReceived do
    /// nothing, so only one of the two runs at a time.
    /// </summary>
    private IEnumerator mCoroutine = null;
    private VideoInterstitialMessage mMessage = null;
    private RewardedVideoBalloon mBalloon = null;
    public PopupVideoBalloon videoPopup;
    /// <summary>
    /// True from balloon creation until RemovePopupBalloon finishes, which blocks a second balloon
    /// and tells a failed request whether a failure message is due.
    /// </summary>
    private bool activeBalloon = false;
    /// <summary>
    /// Set when the player taps for a rewarded video that is not ready yet, so the next
    /// OnRewardedInterstitialReceived plays it at once instead of spawning a balloon.
    /// </summary>
    private bool showInstantly = false;


    private bool showDoubleDailyInstantly = false;

    /// <summary>
    /// Last rewarded amount reported by the backend, used only as the value in analytics events.
    /// </summary>
    private int mReward;
    private int mDoubled;

    /// <summary>
    /// If a SaveGameManager exists, Init waits for its loading to finish, since Init reads config
    /// intervals and later requests check tutorial progress.
    /// </summary>
    private void Start()
    {
        if (GlobalGameObjects.SaveGameManager != null)
        {
            GlobalGameObjects.SaveGameManager.OnFinishedLoading += Init;
        }
        else
        {
            Init();
        }
    }

    private void Init()
    {
        Config.OnAdsDisabled += OnAdsDisabled;
        RequestNewInterstitial();

        RequestDoubleDailyInterstitial();
        // The first rewarded request is delayed by the configured interval rather than issued
        // immediately.
        StartCoroutine(RequestRewardedInterstitial(GlobalGameObjects.Config.configData.rewardedInterstitialRequestInterval));
    }

    /// <summary>
    /// This function shows an interstitial, if available.
    /// </summary>
    public void ShowInterstitial()
    {
        // Logged before the readiness check, so it is recorded even when no ad is shown and only a
        // new request follows.
        GoogleAnalyticsHandler.LogEvent("INTERSTITIAL", "interstitial watched", 0);

        if (galrerel.InterstitialManager.Instance.IsInterstitialReady("VideoInterstitials"))
        {
            galrerel.InterstitialManager.Instance.ShowInterstitial("VideoInterstitials");
            GoogleAnalyticsHandler.LogView("INTERSTITIAL");
        } else {
            RequestNewInterstitial();
        }
    }

    /// <summary>
    /// This function requests a interstitial to be shown.
    /// </summary>
    private void RequestNewInterstitial()
    {
        // Skipped when ads are disabled or a coroutine is already pending; the pending one will
        // end in a request or message anyway.
        if (Config.HasAds && mCoroutine == null)
        {
            mCoroutine = UpdateInterstitialRequest(GlobalGameObjects.Config.configData.interstitialRequestInterval);
            StartCoroutine(mCoroutine);
        }
    }

    /// <summary>
    /// This function requests a interstitial after a delay of a given time
    /// </summary>
    /// <param name="timeToWait">time to wait before a request</param>
    /// <returns></returns>
    private IEnumerator UpdateInterstitialRequest(float timeToWait)
    {
        // The wait counts down only while the state handler reports Game, using real delta time.
        // For an interval of 60, time in menus or other states does not count toward the 60
        // seconds.
        float timeUntilNextInterstitial = timeToWait;

        while (timeUntilNextInterstitial > 0)
        {
            if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
            {
                timeUntilNextInterstitial -= RealTimesystem.RealDeltaTime;
            }
            yield return null;
        }

        // Cleared before calling OnInterstitialReceived, which would otherwise see a running
        // coroutine and not start the message coroutine.
        mCoroutine = null;
        if (galrerel.InterstitialManager.Instance.IsInterstitialReady("VideoInterstitials"))
        {
            OnInterstitialReceived();
        } else {
            galrerel.InterstitialManager.Instance.RequestInterstitial("VideoInterstitials");
        }
    }

    /// <summary>
    /// This function is called when a interstitial has been received.
    /// It shows the message to the user if there is no other message shown.
    /// </summary>
    public void OnInterstitialReceived()
    {
        if (mCoroutine == null)
        {
            mCoroutine = ShowMessageWhenReady();
            StartCoroutine(mCoroutine);
        }
    }

    private IEnumerator ShowMessageWhenReady()
    {
        // Waits at least one frame, then keeps waiting while any popup is open, so the
        // interstitial message never stacks on another popup.
        do
        {
            yield return null;
        } while (GlobalGameObjects.PopupManager.IsPopupOpen());

        mMessage = MessageSystem.ShowMessage<VideoInterstitialMessage>();
        mMessage.OnMessageSkipped += OnInterstitialSkipped;
        // Released only after the message is shown, so a new countdown cannot start while the
        // player is still waiting on this message.
        mCoroutine = null;
    }

    /// <summary>
    /// Callback of the message when it is skipped by the user
    /// </summary>
    public void OnInterstitialSkipped()
    {
        RequestNewInterstitial();
        GoogleAnalyticsHandler.LogEvent("INTERSTITIAL", "interstitial skipped", 1);
    }

    public void OnInterstitialRequestFailed()
    {
        RequestNewInterstitial();
    }

    public void OnInterstitialFinished()
    {
        RequestNewInterstitial();
        GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
        GoogleAnalyticsHandler.LogEvent("INTERSTITIAL", "watched", 0);
    }

    
    /// <summary>
    /// Stops any pending countdown or message wait and aborts a visible message; with ads off,
    /// RequestNewInterstitial will not start a new one.
    /// </summary>
    private void OnAdsDisabled()
    {
        if (mCoroutine != null)
        {
            StopCoroutine(mCoroutine);
            mCoroutine = null;
        }
        if (mMessage != null)
        {
            mMessage.AbortMessage();
        }
    }



    public void ShowRewardedInterstitial()
    {
        // The spinner is enabled in both branches. If the ad is not ready, the request below runs
        // and showInstantly makes the video play as soon as it arrives.
        videoPopup.EnableSpinner(true);

        if (galrerel.InterstitialManager.Instance.IsInterstitialReady("AdColonyRewarded"))
        {
            galrerel.InterstitialManager.Instance.ShowInterstitial("AdColonyRewarded");
            showInstantly = false;
            GoogleAnalyticsHandler.LogView("INTERSTITIAL");
            GoogleAnalyticsHandler.LogEvent("REWARDED_VIDEO", "REWARDED_VIDEO_WATCHED", mReward);
        }
        else
        {
            showInstantly = true;
            RequestNewRewardedInterstitial();
            GoogleAnalyticsHandler.LogEvent("REWARDED_VIDEO", "REWARDED_VIDEO_TIMED_OUT", mReward);
        }
    }

    public void AbortRewardedInterstitial()
    {
        showInstantly = false;
    }

    private void RequestNewRewardedInterstitial()
    {
        // Requests are sent only after the campfire tutorial is finished, or in debug builds while
        // in the Game state. Otherwise the gate is checked again after FAILED_INTERSTITIAL_DELAY,
        // which forms a polling loop through RequestRewardedInterstitial.
        if (TutorialSystem.GetInstance().IsTutorialFinished<TutorialCampfire>()
            || (UnityEngine.Debug.isDebugBuild && GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game))
        {
            galrerel.InterstitialManager.Instance.RequestInterstitial("AdColonyRewarded");
        }
        else
        {
            StartCoroutine(RequestRewardedInterstitial(FAILED_INTERSTITIAL_DELAY));
        }
    }

    private IEnumerator RequestRewardedInterstitial(float seconds)
    {
        // Waits in real seconds, then re-enters the gated request, which may schedule yet another
        // wait.
        yield return StartCoroutine(Helper.WaitForRealSeconds(seconds));
        RequestNewRewardedInterstitial();
    }

    public void OnRewardedInterstitialRequestFailed()
    {
        if (activeBalloon)
        {
            // A failure message is shown only while a balloon is on screen; the retry below is
            // scheduled in every case.
            MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(false, 0, galrerel.Language.Get("T_REWARDED_VIDEO_TEXT_FAILED"), galrerel.Language.Get("T_REWARDED_VIDEO_TITLE_FAILED"), null);
            StartCoroutine(RemovePopupBalloon(false));
        }
        StartCoroutine(RequestRewardedInterstitial(FAILED_INTERSTITIAL_DELAY));
    }

    /// <summary>
    /// Closes the popup first, then waits 0.75 real seconds before destroying the balloon.
    /// activeBalloon is cleared last, so no new balloon can appear during the delay.
    /// </summary>
    private IEnumerator RemovePopupBalloon(bool success)
    {
        if (videoPopup != null)
        {
            videoPopup.ClosePopup();
        }
        yield return StartCoroutine(Helper.WaitForRealSeconds(0.75f));
        if (mBalloon != null)
        {
            mBalloon.DestroyBallon(success);
        }
        activeBalloon = false;
    }

    public void OnRewardedInterstitialReceived(int reward)
    {
        mReward = reward;
        if(showInstantly)
        {
            ShowRewardedInterstitial();
            // Cleared after the call whatever ShowRewardedInterstitial set, so a second miss does
            // not keep the instant-play request alive.
            showInstantly = false;
        }
        else
        {
            // Places the balloon halfway toward whichever world bound is farther from the camera.
            // For example, with the camera at x=10, 30 units from worldMin and 20 from worldMax, x
            // = 10 - 0.5*30 = -5. The distances are full 3D distances but are applied only along
            // x.
            float distanceToWorldMin = Vector3.Distance(GlobalGameObjects.CameraController.transform.position, GlobalGameObjects.WorldConstraints.worldMin);
            float distanceToWorldMax = Vector3.Distance(GlobalGameObjects.CameraController.transform.position, GlobalGameObjects.WorldConstraints.worldMax);

            float bouncePlatformX = distanceToWorldMin > distanceToWorldMax ?
                GlobalGameObjects.CameraController.transform.position.x - 0.5f * distanceToWorldMin :
                    GlobalGameObjects.CameraController.transform.position.x + 0.5f * distanceToWorldMax;

            CreateRewardedVideoBalloon(new Vector3(bouncePlatformX, 3.5f, 1.5f), reward);
        }
    }

    public void CreateRewardedVideoBalloon(Vector3 position, int reward)
    {
        // Only one balloon exists at a time. The pooled balloon gets the reward in gems and
        // ShowRewardedInterstitial as its tap callback.
        if (!activeBalloon)
        {
            GoogleAnalyticsHandler.LogView("REWARDED_VIDEO_POPUP");
            var obj = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kRewardedVideoBalloon, position: position);
            mBalloon = obj.GetComponent<RewardedVideoBalloon>();
            mBalloon.InitData(reward, Resource.Gem, ShowRewardedInterstitial);
            activeBalloon = true;
        }
    }

    public void OnRewardedInterstitialFinished(int reward)
    {
        GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
        GoogleAnalyticsHandler.LogEvent("REWARDED_VIDEO", "REWARDED_VIDEO_RECEIVED_GEMS", reward);

        MessageSystem.ShowImportantMessageGems<ImportantMessageGems>(true, reward, galrerel.Language.Get("T_REWARDED_VIDEO_TEXT_SUCCESS"));
        
        StartCoroutine(RemovePopupBalloon(true));
        // After a success, the next request waits the regular configured interval, not the shorter
        // failure delay.
        StartCoroutine(RequestRewardedInterstitial(GlobalGameObjects.Config.configData.rewardedInterstitialRequestInterval));
    }



    public void AbortDoubleDailyInterstitial()
    {
        showDoubleDailyInstantly = false;
    }

    public bool IsDoubleDailyInterstitialReady()
    {
        return galrerel.InterstitialManager.Instance.IsInterstitialReady("AdColonyDoubleDaily");
    }

    /// <summary>
    /// When ready, the daily reward manager is told the doubling started before the video is shown.
    /// When not ready, the flag lets OnDoubleDailyInterstitialReceived start it later.
    /// </summary>
    public void ShowDoubleDailyInterstitial()
    {
        if (galrerel.InterstitialManager.Instance.IsInterstitialReady("AdColonyDoubleDaily"))
        {
            showDoubleDailyInstantly = false;
            GlobalGameObjects.DailyRewardManager.DoubleDailyRewardStarted();
            galrerel.InterstitialManager.Instance.ShowInterstitial("AdColonyDoubleDaily");
            GoogleAnalyticsHandler.LogView("INTERSTITIAL");
            GoogleAnalyticsHandler.LogEvent("DOUBLE_DAILY_REWARD_VIDEO", "DOUBLE_DAILY_VIDEO_WATCHED", mDoubled);
        }
        else
        {
            showDoubleDailyInstantly = true;
            GoogleAnalyticsHandler.LogEvent("DOUBLE_DAILY_REWARD_VIDEO", "DOUBLE_DAILY_VIDEO_TIMED_OUT", mDoubled);
        }
    }

    /// <summary>
    /// Called once from Init; nothing in this class requests a double-daily video again.
    /// </summary>
    public void RequestDoubleDailyInterstitial()
    {
        galrerel.InterstitialManager.Instance.RequestInterstitial("AdColonyDoubleDaily");
    }

    public void OnDoubleDailyInterstitialReceived(int reward)
    {
        // Stored only for the analytics events logged when the video is shown or times out.
        mDoubled = reward;
        if(showDoubleDailyInstantly)
        {
            ShowDoubleDailyInterstitial();
            showDoubleDailyInstantly = false;
        }
    }

    public void OnDoubleDailyInterstitialFinished(int reward)
    {
        GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
        GoogleAnalyticsHandler.LogEvent("DOUBLE_DAILY_REWARD_VIDEO", "DOUBLE_DAILY_REWARD_VIDEO_RECEIVED_GEMS", reward);
        GlobalGameObjects.DailyRewardManager.OnDoubleDailySucceeded();
    }

    public void OnDoubleDailyInterstitialFailed()
    {
        GoogleAnalyticsHandler.LogView("INGAME_SCREEN");
        GoogleAnalyticsHandler.LogEvent("DOUBLE_DAILY_REWARD_VIDEO", "DOUBLE_DAILY_REWARD_VIDEO_TIMED_OUT", 0);
        GlobalGameObjects.DailyRewardManager.OnDoubleDailyFailed();
    }
}
