/*
 * Holds the assets for a gem or purchase banner and builds the banner inside a 1.6 by 0.575 box.
 * It has a two-layer stretched background, an icon on the left, and a title with an optional
 * second text line. Start runs when MessageSystem activates the queued object, so data, title and
 * text set by ShowImportantMessageGems are already in place. It places the banner just above the
 * screen top, adds input over the full box and starts the slide with 3 seconds visible.
 */
using UnityEngine;
using System;

[Serializable]
public class ImportantMessageGemsData
{
	/// <summary>
	/// Drawn as the back layer; backgroundFront is the front layer, tinted with backgroundColor.
	/// </summary>
	public Sprite backgroundBack;
	public Sprite backgroundFront;
	public Color backgroundColor;

	public Material gemsTextMaterial;
	public Material stateTextMaterial;

	public Sprite icon;
}

public class ImportantMessageGems : ImportantMessage {

	public ImportantMessageGemsData data;

	public string title = string.Empty;
	public string text = string.Empty;

	void Start(){
		//create background
		Vector2 size = new Vector2(1.6f, 0.575f);

		GameObject background = CreateBackground(size);
		background.transform.localPosition = Vector3.zero;

		//create icon
		GameObject iconObj = CreateIcon(size.y * 0.65f);
		// With size 1.6 by 0.575, the icon centre is at x -0.608, y 0.08625.
		iconObj.transform.localPosition = new Vector3(-size.x * 0.38f, size.y * 0.15f, -0.1f);

		//create text
		GameObject textObj = CreateText(new Vector2(size.x * 0.6f, size.y * 0.425f));
		textObj.transform.localPosition = new Vector3(-size.x * 0.195f, 0.01f, -0.15f);

		//position
		Vector3 hiddenPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height, -9.0f));
		// Raised by half the box height above the top edge of the screen.
		hiddenPosition.y += size.y * 0.5f;

		// Uses the same 80%-of-height-minus-ad rule as the ordinary messages.
		Vector3 visiblePosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight(true)) * 0.8f, -9.0f));

		transform.position = hiddenPosition;

		AddInputComponents(new Vector3(size.x, size.y, 0));
		StartMessage(hiddenPosition, visiblePosition, 3);
	}

	private GameObject CreateBackground(Vector2 size){
		float frameFactor = 0.8f;

		GameObject backgorundContainer = new GameObject("BackgroundRoot");
		backgorundContainer.transform.parent = transform;

		StretchBox background = new StretchBox(size.x, size.y, frameFactor, data.backgroundBack, mMessageSystem.defaultStretchboxMaterial, false);
		background.gameObject.transform.parent = backgorundContainer.transform;
		background.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0);
		background.gameObject.layer = LayerMask.NameToLayer("UI");

		StretchBox hightlight = new StretchBox(size.x, size.y, frameFactor, data.backgroundFront, mMessageSystem.defaultStretchboxMaterial, false);
		hightlight.gameObject.transform.parent = backgorundContainer.transform;
		// Offset -0.05 in z from the back layer, using the same size and frame factor.
		hightlight.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, -0.05f);
		hightlight.SetColor(data.backgroundColor);
		hightlight.gameObject.layer = LayerMask.NameToLayer("UI");
		
		return backgorundContainer;
	}

	private GameObject CreateIcon(float height){
		GameObject iconObj = new GameObject("Icon");
		iconObj.layer = LayerMask.NameToLayer("UI");
		iconObj.transform.parent = transform;

		SpriteRenderer icon = iconObj.AddComponent<SpriteRenderer>();
		icon.sprite = data.icon;

		// Uniform scale that makes the sprite's height equal height. Here that is 0.575 * 0.65 =
		// 0.37375.
		iconObj.transform.localScale = Vector3.one * (height / icon.bounds.size.y);

		return iconObj;
	}

	private GameObject CreateText(Vector2 size){
		GameObject textObjContainer = new GameObject("TextRoot");
		textObjContainer.transform.parent = transform;

		GameObject textObj = new GameObject("GemsText");
		textObj.layer = LayerMask.NameToLayer("UI");
		textObj.transform.parent = textObjContainer.transform;

		CCText text = Helper.CreateText(textObj, data.gemsTextMaterial, title);
		text.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		text.Alignment = CCText.AlignmentMode.Left;

		text.mesh.RecalculateBounds();

		// Uniform scale that fits the title into the full width and 40% of the height, taking the
		// smaller ratio. Start passes a size of 0.96 by 0.244375.
		textObj.transform.localScale = Vector3.one * Mathf.Min(size.x / text.mesh.bounds.size.x, size.y * 0.4f / text.mesh.bounds.size.y);

		// With a second line, the title is anchored top at +half height and the state text bottom
		// at -half. Otherwise the title stays middle-anchored at the container origin.
		if(this.text != string.Empty){
			text.VerticalAnchor = CCText.VerticalAnchorMode.Top;
			textObj.transform.localPosition = new Vector3(0.0f, size.y * 0.5f, 0);

			GameObject stateText = new GameObject("StateText");
			stateText.layer = LayerMask.NameToLayer("UI");
			stateText.transform.parent = textObjContainer.transform;

			CCText stateTextCCText = Helper.CreateText(stateText, data.stateTextMaterial, this.text);
			stateTextCCText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
			stateTextCCText.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
			stateTextCCText.Alignment = CCText.AlignmentMode.Left;

			stateTextCCText.mesh.RecalculateBounds();

			stateText.transform.localScale = Vector3.one * Mathf.Min(size.x / stateTextCCText.mesh.bounds.size.x, size.y * 0.4f / stateTextCCText.mesh.bounds.size.y);
			stateText.transform.localPosition = new Vector3(0.0f, -size.y * 0.5f, 0);
		}

		// The shadow is added to the title only.
		Helper.CreateTextShadow(textObj, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -0.02f));

		return textObjContainer;
	}
}
