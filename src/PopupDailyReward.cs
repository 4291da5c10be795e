/*
 * Builds and runs a daily-reward popup in code: a headline, a row of bobbing gems, an accept
 * button beside a day counter, and a background sized to everything placed above it. When a
 * double-reward interstitial is available and the reward isn't already doubled, Create also adds a
 * message strip below the popup whose button shows that interstitial. Create lays out the children
 * with a running height cursor and then sets all of them to the UI layer. Coroutines drive the
 * glow rotation, the gem bobbing and the message scaling on real time. Closing hides the message,
 * flies copies of the gems to the resource display, updates the consecutive-day count, runs the
 * dialog callback and removes the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupDailyReward : Popup
{
	/// <summary>
	/// Filled by GetGemDisplay. AnimateGemsToResourceDisplay destroys each entry once it has made a
	/// flying copy of it.
	/// </summary>
	private List<GameObject> mGems;

	/// <summary>
	/// Set only by GetMessage, so it stays null when no double-reward message was built;
	/// HideMessage and ClosePopupWithMessage touch it only while mMessageOpened is true.
	/// </summary>
	private TweenComponent messageTween;

	private GameObject mSpinner;

	private GameObject mPlayButton;

	/// <summary>
	/// Set by OpenMessage only after the scale tween has run its full time, and cleared at once by
	/// an instant HideMessage.
	/// </summary>
	private bool mMessageOpened;

	/// <summary>
	/// Everything is built at 0.8 of the default popup size. Every block hangs below the root's
	/// origin, and the root is moved up at the end so the stack ends up centred.
	/// </summary>
	public static Popup Create(PopupQueue.PopupDailyRewardParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		Vector2 defaultPopupSize = Popup.DEFAULT_SIZE;
		defaultPopupSize.x *= 0.8f;
		defaultPopupSize.y *= 0.8f;
		// All three checks must pass: the reward isn't already doubled, the module type for this
		// key isn't "dummy", and the interstitial reports ready.
		bool offerDoubleReward = !param.doubledReward && miberen.AbstractManager<galrerel.InterstitialManager, miberen.InterstitialConnector, galrerel.InterstitialManager.Delegate>.Instance.GetModuleType("AdColonyDoubleDaily") != "dummy" && GlobalGameObjects.InterstitialManager.IsDoubleDailyInterstitialReady();
		int layer = LayerMask.NameToLayer("UI");
		float rowGap = 0.08f;
		float height = rowGap;
		float borderDistance = 0.4f;
		GameObject root = new GameObject("PopupRoot");
		PopupDailyReward popupDailyReward = root.AddComponent<PopupDailyReward>();
		// Copies the pause flag onto the new instance, matching the StopTimeScale call above.
		popupDailyReward.mPauseGame = param.ShouldPause;
		float headlineHeight = 0f;
		GameObject headline = Popup.CreateHeadline(defaultPopupSize, galrerel.Language.Get("T_DAILY_REWARD"), out headlineHeight);
		headline.transform.parent = root.transform;
		headline.transform.localPosition = new Vector3(0f, 0f - height - headlineHeight * 0.5f, -1f);
		// height is a running downward layout cursor. Each block is placed at -height and then
		// advances it, so the background created afterwards is sized to the total height.
		height += headlineHeight + rowGap;
		// The gem box is 0.8 of the popup width and 0.3 high. Its carrier centres it, so -0.15
		// puts its top edge on the cursor.
		GameObject gemDisplay = popupDailyReward.GetGemDisplay(param.gemAmount, defaultPopupSize.x * 0.8f, 0.3f);
		gemDisplay.transform.parent = root.transform;
		gemDisplay.transform.localPosition = new Vector3(0f, 0f - height - 0.15f, -1f);
		height += 0.25f + rowGap;
		GameObject buttons = popupDailyReward.GetButtons(defaultPopupSize, 0.2f, new Action(popupDailyReward.ClosePopup), false, 0f);
		buttons.transform.parent = root.transform;
		// The x term cancels to zero. The buttons and the counter share one row, so height advances
		// only once after both.
		buttons.transform.localPosition = new Vector3(defaultPopupSize.x * 0.5f - defaultPopupSize.x * 0.5f, 0f - height - Popup.FONT_SIZE_TEXT, -5f);
		GameObject counterObject = popupDailyReward.GetCounterObject(param.maxDays, param.consecutiveDay, defaultPopupSize.x * 0.7f, Popup.FONT_SIZE_TEXT);
		counterObject.transform.parent = root.transform;
		// The counter is 0.7 of the width and starts at -0.425 of it, so it ends at +0.275 and the
		// accept button at +0.375 sits just to its right.
		counterObject.transform.localPosition = new Vector3(defaultPopupSize.x * 0.075f - defaultPopupSize.x * 0.5f, 0f - height - Popup.FONT_SIZE_TEXT, -5f);
		height += 0.25f + rowGap;
		// Built only after the cursor has passed every block, so its height covers them all, with
		// borderDistance as the frame.
		GameObject background = popupDailyReward.CreateBackground(new Vector2(defaultPopupSize.x, height), borderDistance);
		background.transform.parent = root.transform;
		background.transform.localPosition = new Vector3((0f - defaultPopupSize.x) * 0.5f, 0f - height, 0f);
		defaultPopupSize.y = height;
		if (offerDoubleReward)
		{
			GameObject message = popupDailyReward.GetMessage();
			message.transform.parent = root.transform;
			// Placed under the background's bottom edge and pushed lower by 0.15 of the double
			// icon's height.
			message.transform.localPosition = new Vector3(0f, 0f - height - PopupConfiguration.DailyRewardDoubleIcon().bounds.size.y * 0.15f, 0f);
			// Starts invisible. The OpenMessage started inside GetMessage later scales it open.
			message.transform.localScale = Vector3.zero;
		}
		// Runs after the optional message exists, so its children, including the spinner, also get
		// the UI layer.
		Transform[] transforms = root.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms)
		{
			t.gameObject.layer = layer;
		}
		Popup.PlaceInMidOfScreen(root, true);
		// Lifts the stack after centring: by half its height normally, or by two thirds when the
		// message hangs below. For example, a height of 0.9 moves it up by 0.45 or 0.6.
		root.transform.position += Vector3.up * height * (offerDoubleReward ? (2f / 3f) : 0.5f);
		GoogleAnalyticsHandler.LogView("DAILY_REWARD_POPUP");
		return popupDailyReward;
	}

	/// <summary>
	/// If the interstitial is no longer ready right after the show call, the double button is
	/// locked. Its collider is off, it uses a desaturated copy of the button material, and the
	/// spinner turned by Update is shown.
	/// </summary>
	private void ShowInterstitial()
	{
		GlobalGameObjects.InterstitialManager.ShowDoubleDailyInterstitial();
		if (!GlobalGameObjects.InterstitialManager.IsDoubleDailyInterstitialReady())
		{
			mPlayButton.GetComponent<BoxCollider>().enabled = false;
			Material material = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
			material.SetFloat("_Saturation", 0f);
			mPlayButton.GetComponent<SpriteRenderer>().material = material;
			mSpinner.SetActive(true);
		}
	}

	/// <summary>
	/// Opening grows y from 0 to 1 with an elastic ease, starting from a flattened scale rather
	/// than from the zero scale Create set. Closing flattens y back to 0 linearly.
	/// </summary>
	public void PlayMessageAnimation(float time, bool open)
	{
		if (open)
		{
			StartCoroutine(messageTween.Run(new TweenValueScale(messageTween.gameObject.transform, new Vector3(1f, 0f, 1f), Vector3.one, time, Tween.TweenType.kTweenElasticOut)));
		}
		else
		{
			StartCoroutine(messageTween.Run(new TweenValueScale(messageTween.gameObject.transform, Vector3.one, new Vector3(1f, 0f, 1f), time, Tween.TweenType.kTweenLinear)));
		}
	}

	/// <summary>
	/// Waits use real seconds, so the delay and the flag update still happen while the time scale
	/// is stopped. mMessageOpened changes only after the tween time has passed, so an early close
	/// still sees the old state.
	/// </summary>
	private IEnumerator OpenMessage(float time, bool open, float invoke = 0f)
	{
		if (invoke > 0f)
		{
			yield return StartCoroutine(Helper.WaitForRealSeconds(invoke));
		}
		PlayMessageAnimation(time, open);
		yield return StartCoroutine(Helper.WaitForRealSeconds(time));
		mMessageOpened = open;
	}

	/// <summary>
	/// Builds a screen-wide strip carrying the double icon. A speech bubble hangs from the icon and
	/// holds the text and the play button. Ends by scheduling the opening animation.
	/// </summary>
	private GameObject GetMessage()
	{
		GameObject message = new GameObject("Message");
		messageTween = message.AddComponent<TweenComponent>();
		messageTween.destroyOnFinish = false;
		float availableScreenHeight = Config.GetAvailableScreenHeight(true);
		float screenWidth = Screen.width;
		float usableScreenHeight = (float)Screen.height * availableScreenHeight;
		// The width is the UI camera's visible world width, from orthographic size times the
		// aspect of the usable screen area, corrected by the density scale and the
		// available-height fraction. The strip is 0.15 high.
		Vector2 stripSize = new Vector2(GlobalGameObjects.UICamera.orthographicSize * 2f * (screenWidth / usableScreenHeight) / ScreenData.densityScale / availableScreenHeight, 0.15f);
		StretchBox stripBox = new StretchBox(stripSize.x, stripSize.y, Popup.FONT_SIZE_TEXT, PopupConfiguration.RewardBackground(), PopupConfiguration.PopupBackgroundMaterial());
		stripBox.gameObject.transform.parent = message.transform;
		stripBox.gameObject.transform.localPosition = new Vector3((0f - stripSize.x) * 0.5f, (0f - stripSize.y) * 0.5f, -1f);
		GameObject icon = new GameObject("Icon");
		icon.transform.parent = message.transform;
		icon.transform.localScale = Vector3.one * 0.25f;
		icon.transform.localPosition = new Vector3(0f, 0f, -1.1f);
		SpriteRenderer spriteRenderer = icon.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = PopupConfiguration.DailyRewardDoubleIcon();
		GameObject speechBubble = new GameObject("SpeechBubble");
		speechBubble.transform.parent = icon.transform;
		StretchBox bubbleBox = new StretchBox(Popup.DEFAULT_SIZE.x * 0.8f, 2.25f * stripSize.y, 0.365f, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial());
		bubbleBox.gameObject.transform.parent = speechBubble.transform;
		bubbleBox.gameObject.transform.localPosition = Vector3.zero;
		float width = PopupConfiguration.SpeechbubbleStretchbox().textureRect.width;
		float height = PopupConfiguration.SpeechbubbleStretchbox().textureRect.height;
		float borderInset = 0.12166667f * width / height;
		// Aligns the bubble edge with the icon. borderInset is 0.12166667 scaled by the sprite
		// aspect ratio.
		float bubbleX = 0.5f * spriteRenderer.sprite.bounds.size.x - borderInset * speechBubble.transform.localScale.x;
		speechBubble.transform.localPosition = new Vector3(bubbleX, -0.6f, 0.05f);
		GameObject buttonCarrier = new GameObject("Button");
		buttonCarrier.transform.parent = speechBubble.transform;
		mPlayButton = BasicButton.CreateButton("ButtonDoubleReward", PopupConfiguration.DailyRewardDoubleButton(), delegate
		{
			ShowInterstitial();
		}, buttonCarrier.transform, 12000f);
		mPlayButton.transform.parent = buttonCarrier.transform;
		mPlayButton.transform.localScale = Vector3.one * 0.25f;
		mPlayButton.transform.localPosition = Vector3.zero;
		// Puts the button near the bubble's right edge, pulled in by 0.75 of the button's scaled
		// sprite width.
		buttonCarrier.transform.localPosition = new Vector3(bubbleBox.width - 0.75f * mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * mPlayButton.transform.localScale.x, 0.1975f, -1.15f);
		CreateSpinner(buttonCarrier);
		GameObject textbox = new GameObject("Textbox");
		textbox.transform.parent = speechBubble.transform;
		// The text gets the span from the bubble's left edge to the button, minus one button
		// width, so it can't run under the button.
		float textWidth = buttonCarrier.transform.localPosition.x - bubbleBox.gameObject.transform.localPosition.x - mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * mPlayButton.transform.localScale.x;
		textbox.transform.localPosition = new Vector3(0.5f * textWidth + 0.3f * mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * mPlayButton.transform.localScale.x, buttonCarrier.transform.localPosition.y, -1.15f);
		CCText textObject = Helper.CreateText(textbox, GlobalGameObjects.PopupProvider.materialSpeechBubble, galrerel.Language.Get("T_DOUBLE_REWARD"));
		Popup.FitTextBoxInSpace(textObject, textWidth, bubbleBox.height - 0.15f, 1f);
		// Moves the icon left by half the bubble width. The bubble is the icon's child, so it
		// moves too and the pair is centred.
		icon.transform.localPosition = new Vector3((0f - 0.5f) * bubbleBox.width, icon.transform.localPosition.y, icon.transform.localPosition.z);
		// Opens over 0.25 real seconds after a 0.5 second delay.
		StartCoroutine(OpenMessage(0.25f, true, 0.5f));
		return message;
	}

	/// <summary>
	/// The spinner starts inactive. ShowInterstitial turns it on and HideMessage turns it off.
	/// </summary>
	protected void CreateSpinner(GameObject root)
	{
		mSpinner = new GameObject("Spinner");
		mSpinner.layer = LayerMask.NameToLayer("UI");
		mSpinner.transform.parent = root.transform;
		mSpinner.transform.localPosition = new Vector3(0f, -0.005f, -0.3f);
		SpriteRenderer spriteRenderer = mSpinner.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = PopupConfiguration.DailyRewardDoubleSpinner();
		mSpinner.transform.localScale = Vector3.one * 0.175f;
		mSpinner.SetActive(false);
	}

	/// <summary>
	/// The accept button always starts ClosePopupWithMessage and also becomes the default input
	/// handler.
	/// </summary>
	protected GameObject GetButtons(Vector2 popupSize, float height, Action callback, bool shouldPauseGame, float borderDistance)
	{
		GameObject root = new GameObject("ButtonRoot");
		GameObject acceptButton = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), delegate
		{
			StartCoroutine(ClosePopupWithMessage());
		}, root.transform, 12000f);
		acceptButton.transform.parent = root.transform;
		// Scales the button so its rendered height equals height. For example, bounds of 0.5 at
		// scale 1 and a height of 0.2 give a scale of 0.4.
		acceptButton.transform.localScale = Vector3.one * height / acceptButton.GetComponent<Renderer>().bounds.size.y;
		acceptButton.transform.localPosition = new Vector3(popupSize.x * 0.375f, 0f, -1f);
		defaultInputHandler = acceptButton.GetComponent<InputHandler>();
		return root;
	}

	/// <summary>
	/// Turns the spinner -180 degrees per real second, which is half a turn clockwise each second,
	/// even while time is stopped.
	/// </summary>
	private void Update()
	{
		if (mSpinner != null && mSpinner.activeSelf)
		{
			float angle = -180f * RealTimesystem.RealDeltaTime;
			mSpinner.transform.Rotate(Vector3.forward, angle);
		}
	}

	/// <summary>
	/// The whole carrier is one collider-backed button with input priority 12000, so a tap anywhere
	/// on the gem box calls ClosePopup and grants the reward.
	/// </summary>
	protected GameObject GetGemDisplay(int gems, float width, float height)
	{
		GameObject carrier = new GameObject("GemDisplayCarrier");
		BoxCollider boxCollider = carrier.AddComponent<BoxCollider>();
		boxCollider.size = new Vector2(width, height);
		carrier.AddComponent<ModularInputHandler>().SetPriority(12000f);
		ButtonInputHandler buttonInputHandler = carrier.AddComponent<ButtonInputHandler>();
		buttonInputHandler.OnInputEnd += ClosePopup;
		buttonInputHandler.ShouldBounce(false);
		StretchBox outerBox = new StretchBox(width, height, 0.04f, PopupConfiguration.EnvironmentStretchboxBack(), PopupConfiguration.PopupBackgroundMaterial());
		outerBox.gameObject.transform.parent = carrier.transform;
		outerBox.gameObject.transform.localPosition = new Vector3((0f - width) / 2f, (0f - height) / 2f, -0.1f);
		float inset = 0.02f;
		// The inner box is smaller by inset and shifted by half of it, leaving a 0.01 rim of the
		// outer box on each side.
		StretchBox innerBox = new StretchBox(width - inset, height - inset, 0.04f, PopupConfiguration.EnvironmentStretchboxBack(), PopupConfiguration.PopupBackgroundMaterial());
		innerBox.gameObject.transform.parent = carrier.transform;
		innerBox.gameObject.transform.localPosition = new Vector3((0f - width) / 2f + inset / 2f, (0f - height) / 2f + inset / 2f, -0.15f);
		innerBox.SetColor(new Color(224f / 255f, 242f / 255f, 1f));
		Sprite gemSprite = PopupConfiguration.RewardGem();
		Vector3 gemStart = new Vector3(width / 2f, height / 2f, -0.1f);
		float gemOffset = 0f;
		float gemScale = 1f;
		// Three glow sprites are stacked at the box centre, each turned by its own Rotate
		// coroutine.
		for (int i = 0; i < 3; i++)
		{
			GameObject glow = new GameObject("glowCarrier");
			SpriteRenderer glowRenderer = glow.AddComponent<SpriteRenderer>();
			glowRenderer.sprite = PopupConfiguration.RewardGlow();
			glow.transform.parent = outerBox.gameObject.transform;
			glow.transform.localPosition = new Vector3(width / 2f, height / 2f, -0.5f);
			StartCoroutine(Rotate(glow));
		}
		mGems = new List<GameObject>();
		float shrinkParity = 0f;
		// With an even count there is no centre gem, so the start point moves right by half a
		// spacing and the pairs sit symmetrically about the middle. shrinkParity then shifts the
		// parity at which the scale shrinks, so mirrored gems share the same size.
		if (gems % 2 == 0)
		{
			gemStart.x += 0.5f * width * Mathf.Min(0.15f, 1f / (float)gems);
			shrinkParity = 1f;
		}
		for (int j = 0; j < gems; j++)
		{
			GameObject item = new GameObject("gem " + j);
			SpriteRenderer gemRenderer = item.AddComponent<SpriteRenderer>();
			gemRenderer.sprite = gemSprite;
			item.transform.parent = outerBox.gameObject.transform;
			// Odd indices go left and even indices go right of the start by gemOffset. gemOffset only
			// grows after even indices, so each odd gem mirrors the even gem just before it.
			item.transform.localPosition = gemStart + new Vector3(((j % 2 != 0) ? (-1) : 1) * gemOffset, 0f, -3f);
			// The fit ratio is clamped to at most 1, then multiplied by the shrinking gemScale and
			// 0.8. Bounds are read before any scale is set, so the ratio uses the sprite's natural
			// size.
			item.transform.localScale = Mathf.Clamp01(Mathf.Min(width / gemRenderer.bounds.size.x, height / gemRenderer.bounds.size.y)) * gemScale * Vector3.one * 0.8f;
			mGems.Add(item);
			StartCoroutine(AnimateGem(item, j));
			GameObject shadow = new GameObject("gemShadow");
			shadow.transform.parent = item.transform;
			shadow.transform.localPosition = new Vector3(0f, -0.1f, Popup.FONT_SIZE_TEXT);
			shadow.transform.localScale = Vector3.one;
			SpriteRenderer shadowRenderer = shadow.AddComponent<SpriteRenderer>();
			shadowRenderer.sprite = gemSprite;
			shadowRenderer.color = new Color(0f, 0f, 0f, 0.3f);
			// Example with 4 gems: the spacing is width*min(0.15, 0.25)=0.15w and the start is
			// 0.075w right of centre. The x positions are +0.075w, -0.075w, +0.225w and -0.225w,
			// and the scales are 1, 1, 0.85 and 0.85.
			if (j % 2 == 0)
			{
				gemOffset += width * Mathf.Min(0.15f, 1f / (float)gems);
			}
			if (j % 2 == (int)shrinkParity)
			{
				gemScale -= 0.15f;
			}
		}
		return carrier;
	}

	/// <summary>
	/// Angle is 50 degrees per real second since start. The loop never ends, so only
	/// StopAllCoroutines or destroying the object stops it.
	/// </summary>
	private IEnumerator Rotate(GameObject go)
	{
		float duration = 1f;
		float timer = 0f;
		float angle = 0f;
		float angularVelocity = 50f;
		while (true)
		{
			yield return new WaitForEndOfFrame();
			timer += RealTimesystem.RealDeltaTime;
			angle = timer / duration * angularVelocity;
			go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		}
	}

	/// <summary>
	/// Bobs the gem by 0.01 on a one-second sine around its starting spot. The integer division
	/// makes the phase start at π for gem 0, 0.96π for gems 1 and 2, and 0.92π for gems 3 and 4.
	/// </summary>
	public static IEnumerator AnimateGem(GameObject gem, int position)
	{
		Vector3 defaultGemheight = gem.transform.localPosition;
		float timer = (1f - (position + 1) / 2 * 0.04f) * (float)Math.PI;
		float duration = 1f;
		float magnitude = 0.01f;
		while (true)
		{
			timer += RealTimesystem.RealDeltaTime;
			gem.transform.localPosition = defaultGemheight + new Vector3(0f, magnitude * Mathf.Sin(timer / duration * (float)Math.PI * 2f), 0f);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// The fill is currentAmount/maxAmount of the bar times 0.98. For example, day 3 of 7 fills
	/// about 0.42 of the width. Label i is centred in slot i at width*(i-0.5)/maxAmount.
	/// </summary>
	protected GameObject GetCounterObject(int maxAmount, int currentAmount, float width, float height)
	{
		GameObject counter = new GameObject("counter carrier");
		StretchBox bar = new StretchBox(width, height, 0.15f, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial());
		bar.gameObject.transform.parent = counter.transform;
		bar.gameObject.transform.localPosition = new Vector3(0f, (0f - height) / 2f, 0f);
		StretchBox fill = new StretchBox(width * ((float)currentAmount / (float)maxAmount) * 0.98f, height - 0.02f, 0f, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial());
		fill.gameObject.transform.parent = counter.transform;
		fill.gameObject.transform.localPosition = new Vector3(width * 0.01f, (0f - height) / 2f + 0.01f, -0.1f);
		fill.SetColor(new Color(115f / 255f, 179f / 255f, 236f / 255f));
		for (int i = 1; i <= maxAmount; i++)
		{
			// Past days get two text layers in the inner and outer outline materials at 1.2 times
			// the bar height. The current day is highlighted at 1.6 times, and later days are
			// plain at 1.0 times.
			if (i < currentAmount)
			{
				float slotWidth = width / (float)maxAmount;
				float textHeight = height * 1.2f;
				GameObject innerOutline = new GameObject("inner outline " + i);
				CCText innerText = Helper.CreateText(innerOutline, PopupConfiguration.DailyRewardOutlineMaterialInner(), i.ToString() ?? "");
				Popup.FitTextBoxInSpace(innerText, slotWidth, textHeight);
				innerOutline.transform.parent = bar.gameObject.transform;
				innerOutline.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -0.05f);
				GameObject outerOutline = new GameObject("outer outline " + i);
				CCText outerText = Helper.CreateText(outerOutline, PopupConfiguration.DailyRewardOutlineMaterialOuter(), i.ToString() ?? "");
				Popup.FitTextBoxInSpace(outerText, slotWidth, textHeight);
				outerOutline.transform.parent = bar.gameObject.transform;
				outerOutline.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -1f);
			}
			else if (i == currentAmount)
			{
				float slotWidth = width / (float)maxAmount;
				float textHeight = height * 1.6f;
				GameObject dayLabel = new GameObject("inner outline " + i);
				CCText dayText = Helper.CreateText(dayLabel, PopupConfiguration.DailyRewardHighlightedMaterial(), i.ToString() ?? "");
				Popup.FitTextBoxInSpace(dayText, slotWidth, textHeight);
				dayLabel.transform.parent = bar.gameObject.transform;
				dayLabel.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -1f);
			}
			else
			{
				float slotWidth = width / (float)maxAmount;
				float textHeight = height * 1f;
				GameObject dayLabel = new GameObject("inner outline " + i);
				CCText dayText = Helper.CreateText(dayLabel, PopupConfiguration.DailyRewardLaterMaterial(), i.ToString() ?? "");
				Popup.FitTextBoxInSpace(dayText, slotWidth, textHeight);
				dayLabel.transform.parent = bar.gameObject.transform;
				dayLabel.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -0.05f);
			}
		}
		return counter;
	}

	/// <summary>
	/// Always hides the spinner. The message closes, at once or over 0.125 seconds, only if it is
	/// fully open.
	/// </summary>
	public void HideMessage(bool instant = false)
	{
		if (mSpinner != null)
		{
			mSpinner.SetActive(false);
		}
		if (mMessageOpened)
		{
			if (instant)
			{
				messageTween.transform.localScale = Vector3.zero;
				mMessageOpened = false;
			}
			else
			{
				StartCoroutine(OpenMessage(0.125f, false));
			}
		}
	}

	/// <summary>
	/// When the message is open, waits out its 0.125 second close before granting the reward, so
	/// the closing animation can play.
	/// </summary>
	private IEnumerator ClosePopupWithMessage()
	{
		if (mMessageOpened)
		{
			StartCoroutine(OpenMessage(0.125f, false));
			yield return StartCoroutine(Helper.WaitForRealSeconds(0.125f));
		}
		AnimateGemsToResourceDisplay();
		GlobalGameObjects.DailyRewardManager.UpdateConsecutiveDays();
		if (GlobalGameObjects.DialogSystem.onDailyRewardEnded != null)
		{
			GlobalGameObjects.DialogSystem.onDailyRewardEnded();
		}
		// Stops the endless glow and bob loops, and any pending message tween, before the popup is
		// removed.
		StopAllCoroutines();
		// Cancels any pending double-reward interstitial, since the popup won't receive its result
		// after removal.
		GlobalGameObjects.InterstitialManager.AbortDoubleDailyInterstitial();
		Popup.RemovePopup(base.gameObject);
	}

	/// <summary>
	/// Called by both the accept button and a tap on the gem box. Each call starts its own
	/// ClosePopupWithMessage.
	/// </summary>
	public override void ClosePopup()
	{
		StartCoroutine(ClosePopupWithMessage());
	}

	/// <summary>
	/// Removes the popup without flying gems, updating days, running the dialog callback or
	/// aborting the interstitial.
	/// </summary>
	public void ClosePopupWithoutReward()
	{
		StopAllCoroutines();
		Popup.RemovePopup(base.gameObject);
	}

	/// <summary>
	/// Each gem is copied at its world position, scale and rotation, so the flight starts where the
	/// gem was drawn. The copy includes the shadow child. The original is destroyed, but the list
	/// keeps its reference.
	/// </summary>
	private void AnimateGemsToResourceDisplay()
	{
		foreach (GameObject mGem in mGems)
		{
			GameObject flyingGem = UnityEngine.Object.Instantiate(mGem);
			flyingGem.transform.position = mGem.transform.position;
			flyingGem.transform.localScale = mGem.transform.localScale;
			flyingGem.transform.rotation = mGem.transform.rotation;
			FlyTowardsRessourceDisplay flyTowardsRessourceDisplay = flyingGem.AddComponent<FlyTowardsRessourceDisplay>();
			flyTowardsRessourceDisplay.isInHud = true;
			flyTowardsRessourceDisplay.resourceType = Resource.Gem;
			flyTowardsRessourceDisplay.Init(Resource.Gem);
			UnityEngine.Object.Destroy(mGem);
		}
	}
}
