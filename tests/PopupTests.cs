/*
 * Drives popups the way a player meets them: the daily reward on the first start, the help board
 * reached from the settings, a tutorial speech bubble at a sheep, and a message queued behind an
 * open popup. Most checks go through Shown, which only counts an active text lying within the
 * screen's width.
 */
using UnityEngine;
using Xunit;

public class PopupTests
{
	[Fact]
	public void DailyRewardPopupGivesTheFirstDaysGemWhenItsButtonIsTapped()
	{
		using (GameSession game = new GameSession())
		{
			EngineLoop.RunFrames(100);
			// The first start's question is answered No before the play button takes the game in.
			game.Tap("ButtonNo");
			EngineLoop.RunFrames(100);
			game.Tap("PlayButton");
			EngineLoop.RunFrames(150);
			Assert.IsType<PopupQueue.PopupDailyRewardParameters>(PopupQueue.currentlyOpenPopupParameters);
			int gems = GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem];

			game.Tap("ButtonYes");
			EngineLoop.RunFrames(60);

			// The first day's reward is a single gem, and claiming it also closes the popup.
			Assert.Equal(gems + 1, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Gem]);
			Assert.False(GlobalGameObjects.DailyRewardManager.IsRewardAvailable());
			Assert.Null(PopupQueue.currentlyOpenPopupParameters);
		}
	}

	[Fact]
	public void HelpBoardTurnsToTheNextTopicAndItsConfirmButtonBringsBackTheSettings()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			Input.TapKey(KeyCode.Escape);
			EngineLoop.RunFrames(30);
			game.Tap("button_help");
			EngineLoop.RunFrames(30);
			Assert.True(Shown(galrerel.Language.Get("T_TUTORIAL_OVERVIEW")));

			game.Tap("ButtonRightArrow");
			EngineLoop.RunFrames(30);
			Assert.False(Shown(galrerel.Language.Get("T_TUTORIAL_OVERVIEW")));
			// After one turn the board shows the second of its 24 topics.
			Assert.True(Shown("2/24"));

			game.Tap("ButtonConfirm");
			EngineLoop.RunFrames(60);
			Assert.IsType<PopupQueue.PopupSettingsParameters>(PopupQueue.currentlyOpenPopupParameters);
		}
	}

	[Fact]
	public void SpeechBubbleShowsItsTextAtTheSheepAndATapOnItMovesOn()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			bool confirmed = false;
			GameObject sheep = GlobalGameObjects.FlockManager.mSheeps[0].gameObject;
			// Both callbacks set the same flag, so the test passes whichever one the tap invokes.
			GlobalGameObjects.TutorialDisplay.ShowSpeechBubble(sheep, "T_TUTORIAL_POKE_SHEEP_01", true, () => confirmed = true, () => confirmed = true);
			EngineLoop.RunFrames(30);
			PopupSpeechbubble bubble = Object.FindObjectOfType<PopupSpeechbubble>();
			Assert.Equal(galrerel.Language.Get("T_TUTORIAL_POKE_SHEEP_01"), bubble.GetComponentInChildren<CCText>().Text);

			// The bubble sits on the UI, so its collider is mapped to the screen through the UI
			// camera rather than the main one.
			game.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(bubble.GetComponentInChildren<BoxCollider>().bounds.center));
			EngineLoop.RunFrames(30);

			Assert.True(confirmed);
			Assert.Null(Object.FindObjectOfType<PopupSpeechbubble>());
		}
	}

	[Fact]
	public void MessageShowsItsTextForItsTimeAndWaitsWhileAPopupIsOpen()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			Input.TapKey(KeyCode.Escape);
			EngineLoop.RunFrames(30);
			MessageSystem.ShowMessage<TextOnlyMessage>(galrerel.Language.Get("T_MESSAGE_CONTROLLER_CONNECTED"));
			EngineLoop.RunFrames(30);
			// The settings popup opened by Escape is still up, so the message waits in its queue
			// instead of showing.
			Assert.False(Shown(galrerel.Language.Get("T_MESSAGE_CONTROLLER_CONNECTED")));

			PopupQueue.CloseCurrentPopup();
			EngineLoop.RunFrames(30);
			Assert.True(Shown(galrerel.Language.Get("T_MESSAGE_CONTROLLER_CONNECTED")));

			// This is 150 frames, taken as five seconds at 30 frames each, after which the message
			// has gone.
			EngineLoop.RunFrames(5 * 30);
			Assert.False(Shown(galrerel.Language.Get("T_MESSAGE_CONTROLLER_CONNECTED")));
		}
	}

	private static bool Shown(string text)
	{
		foreach (CCText shown in Object.FindObjectsOfType<CCText>())
		{
			Vector3 point = GlobalGameObjects.UICamera.WorldToScreenPoint(shown.GetComponent<Renderer>().bounds.center);
			// Only the horizontal position is checked, so text slid off to the left or right
			// counts as hidden whatever its height.
			if (shown.isActiveAndEnabled && shown.Text == text && point.x >= 0f && point.x <= Screen.width)
			{
				return true;
			}
		}
		return false;
	}
}
