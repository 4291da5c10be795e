/*
 * Shows on-screen hints that pair gamepad button sprites with localized descriptions. Init, which
 * runs once, turns the serialized sprite lists into a dictionary keyed by device and input type.
 * It also finds the hint carrier under the UI camera, measures the screen, and subscribes to shop
 * moves and ad disabling. SetHints clears the old hints and resolves descriptions, calling a
 * method through reflection where one is set. It splits bit-combined buttons into single buttons
 * and lays out one row per registration, stacked downward by index. While the shop is on screen,
 * the carrier is shifted right by the shop's width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;


public class GamePadHints : MonoBehaviour 
{
	[HideInInspector]
	public List<DeviceTypesToInputSprites> spriteDatabase;


	private GameObject mGamePadHintCarrier;

	public Dictionary<deviceTypesGamePad, Dictionary<inputTypesGamePad, Sprite>> spritesForInputType;

	public Material textMaterial;
	public Material textShadowMaterial;

	private float mScreenHeight;
	private float mScreenWidth;

	private float mObjectScale;
	private Vector2 mSpriteExtents;

	/// <summary>
	/// This guard lets both Start and GetSpriteForButton call Init without building the
	/// dictionaries twice.
	/// </summary>
	private bool mInitialized = false;
	
	#region injected methods
	
	private void Start()
	{	
		Init();
	}
	
	private void Init()
	{
		if (mInitialized)
			return;
		
		mInitialized = true;		
		
		spritesForInputType = new Dictionary<deviceTypesGamePad, Dictionary<inputTypesGamePad, Sprite>>();
		for(int i = 0; i < spriteDatabase.Count; ++i)
		{
			// The device type comes from the list index, not from the entry's deviceType field, so
			// spriteDatabase must be ordered kSamsung, kPlaystation, kXbox, kDefault. A repeated
			// inputType within one entry makes Dictionary.Add throw.
			spritesForInputType.Add((deviceTypesGamePad)i, new Dictionary<inputTypesGamePad, Sprite>());
			
			foreach(InputToSprite entry in spriteDatabase[i].inputSprites)
			{
				spritesForInputType[(deviceTypesGamePad)i].Add(entry.inputType, entry.sprite);
			}
		}
		
		if (mGamePadHintCarrier != null)
			Destroy(mGamePadHintCarrier);
		
		// This takes the first descendant named GamePadHintCarrier; if none exists, indexing [0]
		// throws.
		mGamePadHintCarrier = GlobalGameObjects.UICamera.gameObject
			.GetComponentsInChildren<Transform>().Where(x => x.name == "GamePadHintCarrier").ToArray()[0].gameObject;
		
		CalculateScreenSpace();
		// Every sprite and text carrier is scaled by this value, which is 0.2 times the screen
		// density scale.
		mObjectScale = 0.2f * ScreenData.densityScale;

		//orientation might have changed when shop was out, thus reposition hints
		GlobalGameObjects.ShopHud.shopMoved += OnShopMoved;

		//screen space calculation is based on content height, thus recalculate it when ads are disabled
		Config.OnAdsDisabled += CalculateScreenSpace;
	}


	private void CalculateScreenSpace()
	{
		Vector3 lowerLeft = ScreenHelper.GetScreenLowerLeftCorner();
		Vector3 upperRight = ScreenHelper.GetScreenUpperRightCorner();
	
		// The extents of the default A-button sprite are the unit for all layout spacing, so a
		// kDefault entry with kButtonA must exist.
		mSpriteExtents = spritesForInputType[deviceTypesGamePad.kDefault][inputTypesGamePad.kButtonA].bounds.extents;
	
		mScreenHeight = upperRight.y - lowerLeft.y; 
		mScreenWidth = upperRight.x - lowerLeft.x;
	}
	
	private void OnShopMoved()
	{
		StartCoroutine(UpdateGamepadHintPosition());		
	}
	
	private System.Collections.IEnumerator UpdateGamepadHintPosition()
	{
		ShopHud sh = GlobalGameObjects.ShopHud;
		float duration = 5f;
		float timer = 0;
		// For 5 s after each shop move, the carrier is repositioned once per frame so it follows
		// the shop while it is on screen.
		while(timer < duration)
		{
			timer += Time.deltaTime;
			
			if(sh.IsShopOnScreen())
			{		
				mGamePadHintCarrier.transform.localPosition = GetHintPositions();
			}
			else
			{
				mGamePadHintCarrier.transform.localPosition = Vector3.zero;
			}
			yield return new WaitForEndOfFrame();
		}
		
		yield return null;
	}

	private Vector3 GetHintPositions()
	{
		ShopHud sh = GlobalGameObjects.ShopHud;
		return new Vector3(sh.GetShopWidth() + sh.GetChest().transform.localPosition.x, 0, 0);
	}

	#endregion
	
	
	#region Public methods
	
	
	public void SetHints(RegisterButtonCombination[] registeredCombis, InputHandler handler = null)
	{
		RemoveOldHints();

		int index = 0;
		
		//for every registered button combination create hint
		foreach(RegisterButtonCombination combi in registeredCombis)
		{
			//if the description is assigned by a function, call it
			if (combi.descriptionGetter != null && handler is ModularInputHandler)
			{
				//retrieve method and instance
				MethodInfo methodInfo = combi.descriptionGetter;
				// The component is found by the type that reflects the method, so the method must
				// be parameterless, return a string, and sit on a component of the handler's
				// GameObject.
				Component instance = handler.GetComponent(methodInfo.ReflectedType);

				//invoke the method on instance, no parameters
				combi.CombiDescription = (string) methodInfo.Invoke(instance, null);
			}

			
			//for every register button combination create hint
			foreach(int combination in combi.ButtonCombis)
			{
				// A value defined in GamePadButton is one button; any other value is treated as a
				// bitwise OR of several buttons.
				GamePadButton cast = (GamePadButton)combination;	
				
				//if it's a defined value, it's not a combination of values
				if (Enum.IsDefined(typeof(GamePadButton), cast))
				{
					DisplayGamePadHint(index, combi.CombiDescription, cast);
				}
				//otherwise split into seperate values and put it in list
				else
				{
					List<GamePadButton> seperateButtons = new List<GamePadButton>();
					for(int val = 0; val < Enum.GetValues(typeof(GamePadButton)).Length; ++val)
					{
						// Each power of two from 2^0 up to 2^(count-1) is masked out and kept if
						// it is defined. For example, if 1 and 4 are defined buttons, the value 5
						// yields those two buttons, in ascending order.
						GamePadButton button = (GamePadButton) (combination & Mathf.RoundToInt(Mathf.Pow(2, val)));
						if (Enum.IsDefined(typeof(GamePadButton), button))
						{
							seperateButtons.Add(button);
						}
					}
					DisplayGamePadHint(index, combi.CombiDescription, seperateButtons);	
				}
			}
			// The index advances once per registration, so every ButtonCombis entry of one
			// registration is placed at the same row offset.
			++index;
		}
		
		if (GlobalGameObjects.ShopHud.IsShopOnScreen())
		{
			mGamePadHintCarrier.transform.localPosition = GetHintPositions();
		}
	}
	
	
	#endregion
	
	private void RemoveOldHints()
	{
		Transform parent = null;
		if (mGamePadHintCarrier != null)
		{
			parent = mGamePadHintCarrier.transform.parent;
			Destroy(mGamePadHintCarrier);
			// The carrier is replaced by a fresh empty object under the same parent, which drops
			// all hint children and resets its position to zero.
			mGamePadHintCarrier = new GameObject("GamePadHintCarrier");
			mGamePadHintCarrier.transform.parent = parent;
			mGamePadHintCarrier.transform.localPosition = Vector3.zero; 
		}
	}
	
	private float GetOffsetForIndex(int index)
	{
		float heightBelowCenter = (ScreenHelper.GetScreenWorldHeight(true) * Config.GetAvailableScreenHeight(true));
		
		// This is the world screen height minus the available height, plus 17.5% of the available
		// height, plus 1.5 scaled sprite heights for each row index.
		return ScreenHelper.GetScreenWorldHeight(true) - heightBelowCenter + heightBelowCenter * 0.175f + 
			index * 1.5f * (mSpriteExtents.y * mObjectScale * 2);
	}

	private CCText CreateCCText(string description, GameObject parent, CCText.HorizontalAnchorMode anchorHorizontal, 
		CCText.AlignmentMode align, Vector2 maxTextBoxSize)
	{
		CCText text = parent.AddComponent<CCText>();
		parent.AddComponent<LocalizedCCText>();
		
		text.Alignment = align;
		text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		text.HorizontalAnchor = anchorHorizontal;
		text.Text = description;
	
		text.GetComponent<Renderer>().material = textMaterial;
		text.Color = Color.white;	
		text.LineHeight = 1f;
		
		Popup.FitTextBoxInSpace(text, maxTextBoxSize.x, maxTextBoxSize.y, 0.08f);
		
		GameObject textShadow = Helper.CreateTextShadow(parent, textShadowMaterial, new Vector2(0f, -0.01f));
		
		textShadow.transform.parent = text.gameObject.transform;
		
		return text;
	}
	
	private GameObject CreateTextCarrier(GameObject carrier, string description)
	{
		GameObject textCarrier = new GameObject("textCarrier");
		textCarrier.layer = LayerMask.NameToLayer("UI");
		textCarrier.transform.parent = carrier.transform;
		textCarrier.transform.localScale = Vector3.one * mObjectScale;
		
		CreateCCText(description, textCarrier, CCText.HorizontalAnchorMode.Left, CCText.AlignmentMode.Left, 
			new Vector2(20f, mSpriteExtents.y * 2 * mObjectScale));
			
		return textCarrier;
	}
	
	private GameObject CreateSpriteCarrier(GameObject carrier)
	{
		GameObject spriteCarrier = new GameObject("spriteCarrier");
		spriteCarrier.layer = LayerMask.NameToLayer("UI");
		spriteCarrier.transform.parent = carrier.transform;
		
		spriteCarrier.transform.localPosition = new Vector3(4 * mSpriteExtents.x * mObjectScale, 0f, 0f);
		spriteCarrier.transform.localScale = Vector3.one * mObjectScale;
			
		return spriteCarrier;
	}
	
	//displays a hint for one button
	private void DisplayGamePadHint(int index, string description, GamePadButton button)
	{
		List<GamePadButton> seperateButtons = new List<GamePadButton>();
		seperateButtons.Add(button);
		DisplayGamePadHint(index, description, seperateButtons);	
	}
	
	//displays a hint for a combination of buttons
	private void DisplayGamePadHint(int index, string description, List<GamePadButton> buttons)
	{				
		description = galrerel.Language.Get(description);
		
		GameObject carrier = new GameObject(description);
		carrier.transform.parent = mGamePadHintCarrier.transform;
		// The hint anchors at the left screen edge and moves down from the top by the row offset.
		carrier.transform.localPosition = new Vector3(- mScreenWidth / 2f, mScreenHeight / 2f +
			GetOffsetForIndex(index) * -1, 0);
		
		GameObject textCarrier = CreateTextCarrier(carrier, description);
		GameObject spriteCarrier = CreateSpriteCarrier(carrier);
	
		float buttonXOffset = 0;
		//create gameobject and attach sprite to display
		for(int i = 0; i < buttons.Count; ++i)
		{
			GamePadButton button = buttons[i];
			
			GameObject buttonCarrier = new GameObject("button" + i);
			buttonCarrier.layer = LayerMask.NameToLayer("UI");
			SpriteRenderer spriteRenderer = buttonCarrier.AddComponent<SpriteRenderer>();

			
			Sprite buttonSprite = GetSpriteForButton(button);
			spriteRenderer.sprite = buttonSprite;
			
			//create parents and set current transform
			buttonCarrier.transform.parent = spriteCarrier.transform;
			// Each sprite is centred half its width past the running offset, and the offset then
			// grows by the full width. With two sprites of width w and extent e, the first sits at
			// w/2, the plus at w+e, and the second at w+2e+w/2.
			buttonCarrier.transform.localPosition = new Vector3(buttonXOffset + buttonSprite.bounds.size.x / 2f, 0, 0);
			buttonXOffset += buttonSprite.bounds.size.x;

			buttonCarrier.transform.localScale = Vector3.one;
		
			//if it's not the last item to display, then it starts a combination so draw a plus sign
			if (i != buttons.Count - 1)
			{
				GameObject plusCarrier = new GameObject("plus");
				plusCarrier.layer = LayerMask.NameToLayer("UI");	
				CreateCCText("+", plusCarrier, CCText.HorizontalAnchorMode.Center, CCText.AlignmentMode.Center,new Vector2(mSpriteExtents.x * 2 * mObjectScale, 
					mSpriteExtents.y * 2 * mObjectScale));			
				
				plusCarrier.transform.parent = spriteCarrier.transform;
				buttonXOffset += mSpriteExtents.x;
				Vector3 plusOffset = new Vector3(-0.025f, 0.025f, 0);
				plusCarrier.transform.localPosition = new Vector3(buttonXOffset, 0, 0) + plusOffset;
				buttonXOffset += mSpriteExtents.x;
			}
		
		}
		

		//positione text
		textCarrier.transform.localPosition = new Vector3((mSpriteExtents.x * 5 + buttonXOffset) * mObjectScale, 0 ,0);
		
	
		
	}
	

	private deviceTypesGamePad GetDeviceTypeForGamepad()
	{
		// The name of gamepad 0 is matched case-insensitively, in this order, so a name containing
		// both "xbox" and "playstation" maps to kXbox.
		string gamepadname = GamePadController.GetGamePad(0).GetName().ToLower();
		
		if (gamepadname.Contains("xbox"))
		{
			return deviceTypesGamePad.kXbox;
		}
		else if (gamepadname.Contains("samsung"))
		{
			return deviceTypesGamePad.kSamsung;
		}
		else if (gamepadname.Contains("playstation"))
		{
			return deviceTypesGamePad.kPlaystation;
		}	
		else
		{
			return deviceTypesGamePad.kDefault;
		}
	}
	
	public Sprite GetSpriteForButton(GamePadButton button)
	{
		// Init runs here so that sprites can be looked up before this component's Start has run.
		Init();
		
		deviceTypesGamePad deviceType = GetDeviceTypeForGamepad();
		
		switch(button)
		{
			case GamePadButton.kButtonA:
				return spritesForInputType[deviceType][inputTypesGamePad.kButtonA];
			case GamePadButton.kButtonB:
				return spritesForInputType[deviceType][inputTypesGamePad.kButtonB];
			case GamePadButton.kButtonX:
				return spritesForInputType[deviceType][inputTypesGamePad.kButtonX];
			case GamePadButton.kButtonY:
				return spritesForInputType[deviceType][inputTypesGamePad.kButtonY];
			case GamePadButton.kButtonLeftShoulderUpper:
				return spritesForInputType[deviceType][inputTypesGamePad.kButtonLeftShoulderUpper];
			case GamePadButton.kButtonRightShoulderUpper:
				return spritesForInputType[deviceType][inputTypesGamePad.kButtonRightShoulderUpper];
			case GamePadButton.kButtonPushAnalogLeft:
			case GamePadButton.kButtonPushAnalogRight:
				// Both stick presses share the kDPad sprite; buttons not listed return null.
				return spritesForInputType[deviceType][inputTypesGamePad.kDPad];	
			default:
				return null;
		}
	}


	[Serializable]
	public class DeviceTypesToInputSprites
	{
		public deviceTypesGamePad deviceType;
		public List<InputToSprite> inputSprites;
	}
	
	[Serializable]
	public class InputToSprite
	{
		public inputTypesGamePad inputType;
		public Sprite sprite;
	}

	
	public enum deviceTypesGamePad
	{
		kSamsung,
		kPlaystation,
		kXbox,
		kDefault
	}
	
	public enum inputTypesGamePad
	{
		kButtonA,
		kButtonB,
		kButtonX,
		kButtonY,
		kButtonLeftShoulderUpper,
		kButtonRightShoulderUpper,
		kDPad
	}
}
