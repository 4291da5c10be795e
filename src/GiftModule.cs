/*
 * Builds a gift panel inside a resource shop module: a box tinted with the resource's background
 * colour, a present icon with an outline, a gamepad icon and a column of buttons. InitModule lays
 * every piece out from one panel corner and hands each configured ModuleButton to CreateButton.
 * When a button is clicked, it looks up a public method of this class by the name in its function
 * field and calls it. OnAskFriendClicked and OnGiveFriendClicked are reached only through that
 * lookup.
 */
using UnityEngine;
using System;
using System.Reflection;
using galrerel;

public class GiftModule: ResourceShopModule {
	
	[Serializable]
	public class ModuleButton {
		public string localeId;
		public Color backgroundColor;
		public Material material;
		public string function;
	}
	
	[Header("Main Settings")]
	public Vector2 size;
	public float heightOffset;
	public float margin;
	public Sprite stretchBox;
	public Sprite stretchBoxBackground;
	public Material defaultMaterial;
	
	[Header("Present Icon")]
	public float iconSize;
	public Vector2 iconOffset;
	public Sprite present;
	public Sprite presentOutline;
	
	[Header("GamePad Icon")]
	public float gamePadSize;
	public Vector2 gamePadOffset;
	public Sprite gamePadIcon;
	
	[Header("Button Settings")]
	public Material textMaterial;
	public ModuleButton[] buttons;


	protected override void InitModule()
	{
		ResourceDisplay.ResourceGraphics resourceGraphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(mResourceType);

		Material material = new Material( defaultMaterial );
		// Centres the panel in the grid cell, then moves it down one unit and up by heightOffset.
		// The result is the panel's bottom-left corner, which every later offset builds on.
		Vector3 panelPosition = new Vector3(
			(this.GridWidth - size.x) * 0.5f,
			-1.0f + (this.GridHeight - size.y) * 0.5f + heightOffset,
			0
		);
		new StretchBox(
			size.x,
			size.y,
			0.3f,
			stretchBox,
			material,
			false )
		{
			gameObject = { transform = { parent = this.transform,
					localPosition = panelPosition 
				}
			}
		}.SetColor( resourceGraphics.backgroundColor );
		
		GameObject presentObject = new GameObject("Present");
		presentObject.transform.parent = this.transform;
		// Centres the icon vertically on the panel and places it half an icon in from the left
		// margin.
		presentObject.transform.localPosition = new Vector3(
			panelPosition.x + margin + (iconSize * 0.5f) + iconOffset.x,
			panelPosition.y + (size.y * 0.5f) + iconOffset.y,
			-0.05f);
		SpriteRenderer present_sr = presentObject.AddComponent<SpriteRenderer>();
		present_sr.sprite = present;
		float width = present_sr.bounds.size.x;
		float height = present_sr.bounds.size.y;
		// Divides by the larger side of the sprite, measured before any scale is set, so that side
		// becomes iconSize. Bounds of 2 by 1 with iconSize 0.5 give a ratio of 0.5 and a scale of
		// 0.25, so the icon is 0.5 by 0.25.
		float ratio = (width > height) ? 1.0f / width : 1.0f / height;
		presentObject.transform.localScale = (Vector3.one * ratio) * iconSize;
		
		GameObject presentOutlineObject = new GameObject("PresentOutline");
		presentOutlineObject.transform.parent = this.transform;
		// Takes the present's position and scale, moves a further 0.05 along negative z, and uses
		// the resource's outline colour.
		presentOutlineObject.transform.localPosition = presentObject.transform.localPosition + (Vector3.back * 0.05f);
		presentOutlineObject.transform.localScale = presentObject.transform.localScale;
		SpriteRenderer presentOutline_sr = presentOutlineObject.AddComponent<SpriteRenderer>();
		presentOutline_sr.sprite = presentOutline;
		presentOutline_sr.color = resourceGraphics.outlineColor;
		
		GameObject gamePadObject = new GameObject("GamePad");
		gamePadObject.transform.parent = this.transform;
		gamePadObject.transform.localPosition = new Vector3(
			panelPosition.x + margin + gamePadOffset.x,
			panelPosition.y + margin + gamePadOffset.y,
			-0.05f);
		SpriteRenderer gamePad_sr = gamePadObject.AddComponent<SpriteRenderer>();
		gamePad_sr.sprite = gamePadIcon;
		gamePad_sr.color = resourceGraphics.backgroundColor;
		width = gamePad_sr.bounds.size.x;
		height = gamePad_sr.bounds.size.y;
		// Uses the same larger-side fit as the present icon, here scaled to gamePadSize.
		ratio = (width > height) ? 1.0f / width : 1.0f / height;
		gamePad_sr.transform.localScale = (Vector3.one * ratio) * gamePadSize;
		
		Vector2 buttonSize = Vector2.zero;
		// Buttons fill the width to the right of the icon, leaving one margin on the left, one
		// between icon and buttons, and one on the right.
		buttonSize.x = size.x - (margin * 3) - iconSize;
		// Splits the panel height, less top and bottom margins and gaps of a tenth of a margin
		// each. With size.y 4, margin 0.2 and two buttons, each is (4 - 0.4 - 0.02) / 2 = 1.79
		// high.
		buttonSize.y = (size.y - (margin * 2) - (margin * (buttons.Length-1) * 0.1f)) / buttons.Length;
		
		Vector3 buttonPos = new Vector3(
			panelPosition.x + (margin * 2) + iconSize,
			panelPosition.y + margin,
			-0.25f
		);
		// Walks the array backwards while moving upward, so buttons[0] ends up at the top.
		for (int i = buttons.Length - 1; i >= 0; i--) {
			CreateButton(buttonSize, buttonPos, buttons[i]);
			buttonPos.y += buttonSize.y + (margin * 0.1f);
		}
	}
	
	private void CreateButton(Vector2 buttonSize, Vector3 position, ModuleButton button)
	{
		// Makes one material copy per button, shared by both of its boxes.
		Material material = new Material( defaultMaterial );
		
		GameObject buttonObject = new GameObject ("Button");
		buttonObject.transform.parent = this.transform;
		// The button object sits at the button's centre. Its boxes are shifted back by half the
		// size so they cover the same area from their corner.
		buttonObject.transform.localPosition = position + new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, 0);
		
		StretchBox s = new StretchBox(
			buttonSize.x,
			buttonSize.y,
			
			0.3f,
			stretchBoxBackground,
			material,
			false
		);
		s.gameObject.transform.parent = buttonObject.transform;
		s.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, 0);
		s = new StretchBox(
			buttonSize.x,
			buttonSize.y,
			
			0.3f,
			stretchBox,
			material,
			false
		);
		s.gameObject.transform.parent = buttonObject.transform;
		// The coloured box sits 0.05 in front of the background box, and the label is parented to
		// it.
		s.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.05f);
		s.SetColor( button.backgroundColor );
		
		GameObject label = new GameObject("Label");
		label.transform.parent = s.gameObject.transform;
		label.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, -0.1f);
		
		string text = galrerel.Language.Get(button.localeId);
		CCText textComponent = Helper.CreateText( label, button.material, text );
		
		// Fits the text into three quarters of the button's width and height.
		Popup.FitTextBoxInSpace(textComponent, buttonSize.x * 0.75f, buttonSize.y * 0.75f, 1f);
		Helper.CreateTextBackground( label, mParent.TextBackgroundSmall, 0.0f );
		Helper.CreateTextShadow( label, mParent.TextShadowSmall, new Vector2(0.0f, -0.01f), 0.0f, null );
		
		// Centres the collider on the button object, covering the whole button.
		BoxCollider col = buttonObject.AddComponent<BoxCollider>();
		col.size = new Vector3(buttonSize.x, buttonSize.y, 0.2f);
		col.center = new Vector3(0.0f, 0.0f, -0.2f);
		
		ButtonInputHandler.InputEndDelegate onClick = () => {
			MethodInfo minfo;
			// The name is resolved at click time, so a wrong name shows up only when the button is
			// pressed.
			minfo = this.GetType().GetMethod(button.function);
			if (minfo != null)
			{
				minfo.Invoke(this, null);
			} else
				Debug.LogError("Function \"" + button.function + "\" not available in class: " + this);
		};
		base.AddButtonComponents( buttonObject, onClick );
	}

	public void OnAskFriendClicked()
	{
		// Ignores clicks while the parent popup refuses input; otherwise the method only writes a
		// log message.
		if (!mParent.popup.CanProcessInputs()) {
			return;
		}
		Debug.Log("Ask Friend Clicked");
	}
	
	public void OnGiveFriendClicked()
	{
		if (!mParent.popup.CanProcessInputs()) {
			return;
		}
		Debug.Log("Give Friend Clicked");
	}

	/// <summary>
	/// Has nothing to refresh, because all content is built once in InitModule.
	/// </summary>
	public override void UpdateModule()
	{
	}
}
