using UnityEngine;

/// <summary>
/// A queued message that shows MessageText on the default background. MessageText must be set
/// before the message is shown.
/// </summary>
public class TextOnlyMessage : IMessageType {

	public string MessageText = string.Empty;

	protected CCText mText;

	/// <summary>
	/// Same order as the base, with the content made between background and fade setup, so the
	/// content fades in with the background.
	/// </summary>
	protected override void Start(){
		CreateBackground();
		CreateContent();
		InitializeRenderer();

		AddInputComponents();
		StartCoroutine(InitialCoroutine());
	}

	/// <summary>
	/// Fits the text into the background, leaving a border around it.
	/// </summary>
	protected virtual void CreateContent(){
		Vector3 size = mBackgroundRenderer.bounds.size;
		CreateText(new Vector2(size.x * 0.9f, size.y * 0.6f), 0f);
	}

	protected void CreateText(Vector2 size, float positionX){
		GameObject textObject = new GameObject("Text");
		textObject.layer = gameObject.layer;
		textObject.transform.parent = transform;

		mText = Helper.CreateText(textObject, GlobalGameObjects.MessageSystem.textMaterial, MessageText);
		mText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		mText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		mText.Alignment = CCText.AlignmentMode.Center;
		Popup.FitTextBoxInSpace(mText, size.x, size.y);

		// Slightly in front of the background.
		textObject.transform.localPosition = new Vector3(positionX, 0f, -0.05f);
	}
}
