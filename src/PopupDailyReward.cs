using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupDailyReward : Popup
{
	private List<GameObject> mGems;

	private TweenComponent messageTween;

	private GameObject mSpinner;

	private GameObject mPlayButton;

	private bool mMessageOpened;

	public static Popup Create(PopupQueue.PopupDailyRewardParameters param)
	{
		if (param.ShouldPause)
		{
			Popup.StopTimeScale();
		}
		Vector2 defaultPopupSize = Popup.DEFAULT_SIZE;
		defaultPopupSize.x *= 0.8f;
		defaultPopupSize.y *= 0.8f;
		// The double-reward offer only appears when the reward is not already doubled, the ad
		// module is not the dummy one, and an ad is ready now. The message is built only when all
		// of these hold.
		bool flag = !param.doubledReward && miberen.AbstractManager<galrerel.InterstitialManager, miberen.InterstitialConnector, galrerel.InterstitialManager.Delegate>.Instance.GetModuleType("AdColonyDoubleDaily") != "dummy" && GlobalGameObjects.InterstitialManager.IsDoubleDailyInterstitialReady();
		int layer = LayerMask.NameToLayer("UI");
		float num = 0.08f;
		float num2 = num;
		float z = 0.4f;
		GameObject gameObject = new GameObject("PopupRoot");
		PopupDailyReward popupDailyReward = gameObject.AddComponent<PopupDailyReward>();
		popupDailyReward.mPauseGame = param.ShouldPause;
		float num3 = 0f;
		GameObject gameObject2 = Popup.CreateHeadline(defaultPopupSize, galrerel.Language.Get("T_DAILY_REWARD"), out num3);
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localPosition = new Vector3(0f, 0f - num2 - num3 * 0.5f, -1f);
		// num2 is a running downward layout cursor. Each block is placed at -num2 and then
		// advances it, so the background created afterwards is sized to the total num2.
		num2 += num3 + num;
		GameObject gemDisplay = popupDailyReward.GetGemDisplay(param.gemAmount, defaultPopupSize.x * 0.8f, 0.3f);
		gemDisplay.transform.parent = gameObject.transform;
		gemDisplay.transform.localPosition = new Vector3(0f, 0f - num2 - 0.15f, -1f);
		num2 += 0.25f + num;
		GameObject buttons = popupDailyReward.GetButtons(defaultPopupSize, 0.2f, new Action(popupDailyReward.ClosePopup), false, 0f);
		buttons.transform.parent = gameObject.transform;
		// The x term cancels to zero. The buttons and the counter share one row, so num2 advances
		// only once after both.
		buttons.transform.localPosition = new Vector3(defaultPopupSize.x * 0.5f - defaultPopupSize.x * 0.5f, 0f - num2 - Popup.FONT_SIZE_TEXT, -5f);
		GameObject counterObject = popupDailyReward.GetCounterObject(param.maxDays, param.consecutiveDay, defaultPopupSize.x * 0.7f, Popup.FONT_SIZE_TEXT);
		counterObject.transform.parent = gameObject.transform;
		counterObject.transform.localPosition = new Vector3(defaultPopupSize.x * 0.075f - defaultPopupSize.x * 0.5f, 0f - num2 - Popup.FONT_SIZE_TEXT, -5f);
		num2 += 0.25f + num;
		GameObject gameObject3 = popupDailyReward.CreateBackground(new Vector2(defaultPopupSize.x, num2), z);
		gameObject3.transform.parent = gameObject.transform;
		gameObject3.transform.localPosition = new Vector3((0f - defaultPopupSize.x) * 0.5f, 0f - num2, 0f);
		defaultPopupSize.y = num2;
		if (flag)
		{
			GameObject message = popupDailyReward.GetMessage();
			message.transform.parent = gameObject.transform;
			// The message hangs below the background, with its offset based on the icon height. It
			// starts at zero scale and opens later through OpenMessage, which GetMessage starts.
			message.transform.localPosition = new Vector3(0f, 0f - num2 - PopupConfiguration.DailyRewardDoubleIcon().bounds.size.y * 0.15f, 0f);
			message.transform.localScale = Vector3.zero;
		}
		// Every child, including those made in the helper methods, must be on the UI layer for the
		// UI camera to render and hit them.
		Transform[] componentsInChildren = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform obj in componentsInChildren)
		{
			obj.gameObject.layer = layer;
		}
		Popup.PlaceInMidOfScreen(gameObject, true);
		// Shifts the popup up by part of its height. It moves up by two thirds when the offer
		// message hangs below it and by half otherwise, so the message stays on screen.
		gameObject.transform.position += Vector3.up * num2 * (flag ? (2f / 3f) : 0.5f);
		GoogleAnalyticsHandler.LogView("DAILY_REWARD_POPUP");
		return popupDailyReward;
	}

	private void ShowInterstitial()
	{
		GlobalGameObjects.InterstitialManager.ShowDoubleDailyInterstitial();
		// After a show request, if no ad is ready, the play button is disabled and greyed and the
		// spinner is shown. Update rotates the spinner while it is active.
		if (!GlobalGameObjects.InterstitialManager.IsDoubleDailyInterstitialReady())
		{
			mPlayButton.GetComponent<BoxCollider>().enabled = false;
			// Uses a new material instance, so desaturating the button does not alter the shared
			// button material.
			Material material = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
			material.SetFloat("_Saturation", 0f);
			mPlayButton.GetComponent<SpriteRenderer>().material = material;
			mSpinner.SetActive(true);
		}
	}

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

	private IEnumerator OpenMessage(float time, bool open, float invoke = 0f)
	{
		if (invoke > 0f)
		{
			yield return StartCoroutine(Helper.WaitForRealSeconds(invoke));
		}
		PlayMessageAnimation(time, open);
		yield return StartCoroutine(Helper.WaitForRealSeconds(time));
		// The flag changes only after the tween time has elapsed, so a close during the open
		// animation does not start a hide.
		mMessageOpened = open;
	}

	private GameObject GetMessage()
	{
		GameObject gameObject = new GameObject("Message");
		messageTween = gameObject.AddComponent<TweenComponent>();
		messageTween.destroyOnFinish = false;
		float num = Config.GetAvailableScreenHeight(true);
		float num2 = Screen.width;
		float num3 = (float)Screen.height * num;
		// Makes the message strip as wide as the visible UI area, derived from the orthographic
		// camera and the available screen height fraction.
		Vector2 vector = new Vector2(GlobalGameObjects.UICamera.orthographicSize * 2f * (num2 / num3) / ScreenData.densityScale / num, 0.15f);
		StretchBox stretchBox = new StretchBox(vector.x, vector.y, Popup.FONT_SIZE_TEXT, PopupConfiguration.RewardBackground(), PopupConfiguration.PopupBackgroundMaterial());
		stretchBox.gameObject.transform.parent = gameObject.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3((0f - vector.x) * 0.5f, (0f - vector.y) * 0.5f, -1f);
		GameObject gameObject2 = new GameObject("Icon");
		gameObject2.transform.parent = gameObject.transform;
		gameObject2.transform.localScale = Vector3.one * 0.25f;
		gameObject2.transform.localPosition = new Vector3(0f, 0f, -1.1f);
		SpriteRenderer spriteRenderer = gameObject2.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = PopupConfiguration.DailyRewardDoubleIcon();
		GameObject gameObject3 = new GameObject("SpeechBubble");
		gameObject3.transform.parent = gameObject2.transform;
		StretchBox stretchBox2 = new StretchBox(Popup.DEFAULT_SIZE.x * 0.8f, 2.25f * vector.y, 0.365f, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial());
		stretchBox2.gameObject.transform.parent = gameObject3.transform;
		stretchBox2.gameObject.transform.localPosition = Vector3.zero;
		float width = PopupConfiguration.SpeechbubbleStretchbox().textureRect.width;
		float height = PopupConfiguration.SpeechbubbleStretchbox().textureRect.height;
		float num4 = 0.12166667f * width / height;
		// Aligns the bubble edge with the icon. num4 is the border inset, where 0.12166667 is
		// scaled by the sprite aspect ratio.
		float num5 = 0.5f * spriteRenderer.sprite.bounds.size.x - num4 * gameObject3.transform.localScale.x;
		gameObject3.transform.localPosition = new Vector3(num5, -0.6f, 0.05f);
		GameObject gameObject4 = new GameObject("Button");
		gameObject4.transform.parent = gameObject3.transform;
		mPlayButton = BasicButton.CreateButton("ButtonDoubleReward", PopupConfiguration.DailyRewardDoubleButton(), delegate
		{
			ShowInterstitial();
		}, gameObject4.transform, 12000f);
		mPlayButton.transform.parent = gameObject4.transform;
		mPlayButton.transform.localScale = Vector3.one * 0.25f;
		mPlayButton.transform.localPosition = Vector3.zero;
		gameObject4.transform.localPosition = new Vector3(stretchBox2.width - 0.75f * mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * mPlayButton.transform.localScale.x, 0.1975f, -1.15f);
		CreateSpinner(gameObject4);
		GameObject textbox = new GameObject("Textbox");
		textbox.transform.parent = gameObject3.transform;
		float num6 = gameObject4.transform.localPosition.x - stretchBox2.gameObject.transform.localPosition.x - mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * mPlayButton.transform.localScale.x;
		textbox.transform.localPosition = new Vector3(0.5f * num6 + 0.3f * mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * mPlayButton.transform.localScale.x, gameObject4.transform.localPosition.y, -1.15f);
		CCText textObject = Helper.CreateText(textbox, GlobalGameObjects.PopupProvider.materialSpeechBubble, galrerel.Language.Get("T_DOUBLE_REWARD"));
		Popup.FitTextBoxInSpace(textObject, num6, stretchBox2.height - 0.15f, 1f);
		gameObject2.transform.localPosition = new Vector3((0f - 0.5f) * stretchBox2.width, gameObject2.transform.localPosition.y, gameObject2.transform.localPosition.z);
		// Opens the offer after 0.5 real seconds, so it still runs when time scale is paused.
		StartCoroutine(OpenMessage(0.25f, true, 0.5f));
		return gameObject;
	}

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

	protected GameObject GetButtons(Vector2 popupSize, float height, Action callback, bool shouldPauseGame, float borderDistance)
	{
		GameObject gameObject = new GameObject("ButtonRoot");
		GameObject gameObject2 = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), delegate
		{
			StartCoroutine(ClosePopupWithMessage());
		}, gameObject.transform, 12000f);
		gameObject2.transform.parent = gameObject.transform;
		// Scales the button so its rendered height equals the height parameter.
		gameObject2.transform.localScale = Vector3.one * height / gameObject2.GetComponent<Renderer>().bounds.size.y;
		gameObject2.transform.localPosition = new Vector3(popupSize.x * 0.375f, 0f, -1f);
		defaultInputHandler = gameObject2.GetComponent<InputHandler>();
		return gameObject;
	}

	private void Update()
	{
		if (mSpinner != null && mSpinner.activeSelf)
		{
			float num = -180f * RealTimesystem.RealDeltaTime;
			mSpinner.transform.Rotate(Vector3.forward, num);
		}
	}

	protected GameObject GetGemDisplay(int gems, float width, float height)
	{
		GameObject gameObject = new GameObject("GemDisplayCarrier");
		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.size = new Vector2(width, height);
		gameObject.AddComponent<ModularInputHandler>().SetPriority(12000f);
		ButtonInputHandler buttonInputHandler = gameObject.AddComponent<ButtonInputHandler>();
		// Tapping the gem display also closes the popup and grants the reward.
		buttonInputHandler.OnInputEnd += ClosePopup;
		buttonInputHandler.ShouldBounce(false);
		StretchBox stretchBox = new StretchBox(width, height, 0.04f, PopupConfiguration.EnvironmentStretchboxBack(), PopupConfiguration.PopupBackgroundMaterial());
		stretchBox.gameObject.transform.parent = gameObject.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3((0f - width) / 2f, (0f - height) / 2f, -0.1f);
		float num = 0.02f;
		StretchBox stretchBox2 = new StretchBox(width - num, height - num, 0.04f, PopupConfiguration.EnvironmentStretchboxBack(), PopupConfiguration.PopupBackgroundMaterial());
		stretchBox2.gameObject.transform.parent = gameObject.transform;
		stretchBox2.gameObject.transform.localPosition = new Vector3((0f - width) / 2f + num / 2f, (0f - height) / 2f + num / 2f, -0.15f);
		stretchBox2.SetColor(new Color(224f / 255f, 242f / 255f, 1f));
		Sprite sprite = PopupConfiguration.RewardGem();
		Vector3 vector = new Vector3(width / 2f, height / 2f, -0.1f);
		float num2 = 0f;
		float num3 = 1f;
		for (int i = 0; i < 3; i++)
		{
			GameObject gameObject2 = new GameObject("glowCarrier");
			SpriteRenderer spriteRenderer = gameObject2.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = PopupConfiguration.RewardGlow();
			gameObject2.transform.parent = stretchBox.gameObject.transform;
			gameObject2.transform.localPosition = new Vector3(width / 2f, height / 2f, -0.5f);
			StartCoroutine(Rotate(gameObject2));
		}
		mGems = new List<GameObject>();
		float num4 = 0f;
		// With an even count there is no centre gem, so the start point moves right by half a
		// spacing and the pairs sit symmetrically about the middle. num4 then shifts the parity at
		// which the scale shrinks, so mirrored gems share the same size.
		if (gems % 2 == 0)
		{
			vector.x += 0.5f * width * Mathf.Min(0.15f, 1f / (float)gems);
			num4 = 1f;
		}
		for (int j = 0; j < gems; j++)
		{
			GameObject item = new GameObject("gem " + j);
			SpriteRenderer spriteRenderer2 = item.AddComponent<SpriteRenderer>();
			spriteRenderer2.sprite = sprite;
			item.transform.parent = stretchBox.gameObject.transform;
			// Odd indices go left and even indices go right of the start by num2. num2 only grows
			// after even indices, so each odd gem mirrors the even gem just before it.
			item.transform.localPosition = vector + new Vector3(((j % 2 != 0) ? (-1) : 1) * num2, 0f, -3f);
			item.transform.localScale = Mathf.Clamp01(Mathf.Min(width / spriteRenderer2.bounds.size.x, height / spriteRenderer2.bounds.size.y)) * num3 * Vector3.one * 0.8f;
			mGems.Add(item);
			StartCoroutine(AnimateGem(item, j));
			GameObject gameObject3 = new GameObject("gemShadow");
			gameObject3.transform.parent = item.transform;
			gameObject3.transform.localPosition = new Vector3(0f, -0.1f, Popup.FONT_SIZE_TEXT);
			gameObject3.transform.localScale = Vector3.one;
			SpriteRenderer spriteRenderer3 = gameObject3.AddComponent<SpriteRenderer>();
			spriteRenderer3.sprite = sprite;
			spriteRenderer3.color = new Color(0f, 0f, 0f, 0.3f);
			if (j % 2 == 0)
			{
				// Spacing is width * min(0.15, 1 / gems). For example 4 gems use 0.15 * width and
				// 10 gems use 0.1 * width, so more gems pack tighter. A gems value of zero skips
				// the loop, but the even branch above still divides by it; float division gives
				// infinity, and Min then keeps 0.15.
				num2 += width * Mathf.Min(0.15f, 1f / (float)gems);
			}
			if (j % 2 == (int)num4)
			{
				// Each further pair shrinks by 0.15 of the base scale. More than about 12 gems
				// would give a zero or negative scale.
				num3 -= 0.15f;
			}
		}
		return gameObject;
	}

	private IEnumerator Rotate(GameObject go)
	{
		float duration = 1f;
		float timer = 0f;
		float angle = 0f;
		float angularVelocity = 50f;
		while (true)
		{
			// Uses real delta time so the glow keeps turning at 50 degrees per second while the
			// game is paused.
			yield return new WaitForEndOfFrame();
			timer += RealTimesystem.RealDeltaTime;
			angle = timer / duration * angularVelocity;
			go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		}
	}

	public static IEnumerator AnimateGem(GameObject gem, int position)
	{
		Vector3 defaultGemheight = gem.transform.localPosition;
		// Phase offset so gems rise in pairs. (position + 1) / 2 is integer division, so gems 0, 1
		// and 2 get 0, 1 and 1 steps of 0.04 pi. Each mirrored left/right pair therefore bobs in
		// step and slightly behind the centre gem.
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
	/// Builds the streak bar for day currentAmount of maxAmount. Days before the current one get an
	/// inner and outer outline text, the current day is drawn larger at 1.6 times the height, and
	/// later days use the plain material. The fill width is currentAmount / maxAmount of the bar,
	/// so maxAmount must be above zero; for example 3 of 7 fills 3/7 * 0.98 of the width.
	/// </summary>
	protected GameObject GetCounterObject(int maxAmount, int currentAmount, float width, float height)
	{
		GameObject gameObject = new GameObject("counter carrier");
		StretchBox stretchBox = new StretchBox(width, height, 0.15f, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial());
		stretchBox.gameObject.transform.parent = gameObject.transform;
		stretchBox.gameObject.transform.localPosition = new Vector3(0f, (0f - height) / 2f, 0f);
		StretchBox stretchBox2 = new StretchBox(width * ((float)currentAmount / (float)maxAmount) * 0.98f, height - 0.02f, 0f, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial());
		stretchBox2.gameObject.transform.parent = gameObject.transform;
		stretchBox2.gameObject.transform.localPosition = new Vector3(width * 0.01f, (0f - height) / 2f + 0.01f, -0.1f);
		stretchBox2.SetColor(new Color(115f / 255f, 179f / 255f, 236f / 255f));
		for (int i = 1; i <= maxAmount; i++)
		{
			if (i < currentAmount)
			{
				float width2 = width / (float)maxAmount;
				float height2 = height * 1.2f;
				GameObject gameObject2 = new GameObject("inner outline " + i);
				CCText textObject = Helper.CreateText(gameObject2, PopupConfiguration.DailyRewardOutlineMaterialInner(), i.ToString() ?? "");
				Popup.FitTextBoxInSpace(textObject, width2, height2);
				gameObject2.transform.parent = stretchBox.gameObject.transform;
				gameObject2.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -0.05f);
				GameObject gameObject3 = new GameObject("outer outline " + i);
				CCText textObject2 = Helper.CreateText(gameObject3, PopupConfiguration.DailyRewardOutlineMaterialOuter(), i.ToString() ?? "");
				Popup.FitTextBoxInSpace(textObject2, width2, height2);
				gameObject3.transform.parent = stretchBox.gameObject.transform;
				gameObject3.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -1f);
			}
			else if (i == currentAmount)
			{
				float width3 = width / (float)maxAmount;
				float height3 = height * 1.6f;
				GameObject gameObject4 = new GameObject("inner outline " + i);
				CCText textObject3 = Helper.CreateText(gameObject4, PopupConfiguration.DailyRewardHighlightedMaterial(), i.ToString() ?? "");
				Popup.FitTextBoxInSpace(textObject3, width3, height3);
				gameObject4.transform.parent = stretchBox.gameObject.transform;
				gameObject4.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -1f);
			}
			else
			{
				float width4 = width / (float)maxAmount;
				float height4 = height * 1f;
				GameObject gameObject5 = new GameObject("inner outline " + i);
				CCText textObject4 = Helper.CreateText(gameObject5, PopupConfiguration.DailyRewardLaterMaterial(), i.ToString() ?? "");
				Popup.FitTextBoxInSpace(textObject4, width4, height4);
				gameObject5.transform.parent = stretchBox.gameObject.transform;
				gameObject5.transform.localPosition = new Vector3(width * ((float)i - 0.5f) / (float)maxAmount, height * 0.55f, -0.05f);
			}
		}
		return gameObject;
	}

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

	private IEnumerator ClosePopupWithMessage()
	{
		// Hides the offer first and waits for its 0.125 s close before the gems fly.
		if (mMessageOpened)
		{
			StartCoroutine(OpenMessage(0.125f, false));
			yield return StartCoroutine(Helper.WaitForRealSeconds(0.125f));
		}
		AnimateGemsToResourceDisplay();
		// The streak advances only on this path. ClosePopupWithoutReward skips it.
		GlobalGameObjects.DailyRewardManager.UpdateConsecutiveDays();
		if (GlobalGameObjects.DialogSystem.onDailyRewardEnded != null)
		{
			GlobalGameObjects.DialogSystem.onDailyRewardEnded();
		}
		// Stops the endless gem, glow and tween coroutines before the object is removed.
		StopAllCoroutines();
		// Cancels any pending double-reward ad so it cannot play after the popup is gone.
		GlobalGameObjects.InterstitialManager.AbortDoubleDailyInterstitial();
		Popup.RemovePopup(base.gameObject);
	}

	public override void ClosePopup()
	{
		StartCoroutine(ClosePopupWithMessage());
	}

	public void ClosePopupWithoutReward()
	{
		StopAllCoroutines();
		Popup.RemovePopup(base.gameObject);
	}

	private void AnimateGemsToResourceDisplay()
	{
		foreach (GameObject mGem in mGems)
		{
			// Flies copies and destroys the originals, because the originals are parented under
			// the popup being removed.
			GameObject gameObject = UnityEngine.Object.Instantiate(mGem);
			gameObject.transform.position = mGem.transform.position;
			gameObject.transform.localScale = mGem.transform.localScale;
			gameObject.transform.rotation = mGem.transform.rotation;
			FlyTowardsRessourceDisplay flyTowardsRessourceDisplay = gameObject.AddComponent<FlyTowardsRessourceDisplay>();
			flyTowardsRessourceDisplay.isInHud = true;
			flyTowardsRessourceDisplay.resourceType = Resource.Gem;
			flyTowardsRessourceDisplay.Init(Resource.Gem);
			UnityEngine.Object.Destroy(mGem);
		}
	}
}
