using UnityEngine;
using System;
using System.Collections.Generic;

// Helper class for TutorialSystem.
public class TutorialDisplay : MonoBehaviour
{
	// Highlight Scale
	private const float HIGHLIGHT_SCALE = 0.25f;

	// Gui Assets
	public Sprite arrowDown;
	public Sprite arrowUp;
	public Sprite highlightBackground;

	public Material defaultMaterial;
	public Material highlightTextMaterial;

	// Highlights
	private List<TutorialHighlight> mHighlights = new List<TutorialHighlight>();

	public TutorialDisplay ()
	{
	}

	#region (Multiple) Highlights

	/**
	 * Shows a Tutorial-Highlight.
	 * @return the index of the highlight.
	 */
	public int ShowHighlight( GameObject target, string description, TutorialElementArrow.Direction direction = TutorialElementArrow.Direction.kDown,
			float height = 0.35f, bool hideIfOutOfScreen = false, Vector3 offset = default(Vector3) )
	{
		// Iterate over all highlights. If there is a free one, use this one and return.
		int length = mHighlights.Count;
		for( int i = 0; i<length; i++ )
		{
			if( mHighlights[i].IsAvailable() )
			{
				mHighlights[i].ShowHighlight( target, description, direction, offset, height, hideIfOutOfScreen );
				return i;
			}
		}

		// There are no available highlights found: Create a new one and return its index.
		mHighlights.Add( new TutorialHighlight(this) );
		mHighlights[ mHighlights.Count-1 ].ShowHighlight( target, description, direction, offset, height, hideIfOutOfScreen );
		return mHighlights.Count - 1;
	}


	/**
	 * Hides a shown tutorial highlight with the specified index.
	 */
	public void HideHighlight( int index )
	{
		// The index must come from ShowHighlight; any other value throws.
		mHighlights[index].HideHighlight();
	}

	#endregion

	#region Speech Bubble and Board

	/**
	 * Show a speech bubble
	 */
	public void ShowSpeechBubble( GameObject target, string text, bool faceLeft, Action confirmCallback, Action cancelCallback )
	{
		PopupQueue.PopupSpeechbubbleParameters parameters = new PopupQueue.PopupSpeechbubbleParameters();
		parameters.Description = text;
		parameters.Target = target;
		parameters.faceLeft = faceLeft;
		// The same callback may be passed for confirm and cancel, so both ways of dismissing the
		// bubble move the tutorial on.
		parameters.CallbackCancel = cancelCallback;
		parameters.CallbackConfirm = confirmCallback;
		// The game keeps running while the bubble is shown.
		parameters.ShouldPause = false;
		parameters.ShopVisibility = PopupQueue.Visibility.kHide;
		parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		
		PopupQueue.CreatePopup<PopupSpeechbubble>( parameters );
	}

	/**
	 * Shows an board animation
	 */
	public void ShowBoardAnimation( string description, string animationName, Action confirmCallback )
	{
		PopupQueue.CreatePopup<PopupTutorialBoard>( new PopupQueue.PopupTutorialBoardParameters() {
			Description = description,
			AnimationName = animationName,
			CallbackConfirm = confirmCallback,
			ShopVisibility = PopupQueue.Visibility.kHide,
			ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
			AddBackgroundPlane = true
		});
	}
	#endregion
}
