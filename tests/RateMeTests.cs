using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class RateMeTests
{
	[Fact]
	public void RateMeIsOfferedOnceTheTimeoutHasPassedAndLaterWaitsForTheNextTimeout()
	{
		using (GameSession game = new GameSession())
		{
			// As a save game loads it once the flowers were picked: rate-me waits in the queue.
			TutorialSystem.GetInstance().tutorialStates = "TutorialFeedSheep,kStateDone;\nTutorialPickFlowers,kStateDone;\nTutorialRateMe,kStateAvailable,True;\n";
			game.Play("ButtonNo");

			SetClockBack(game, 0.5);
			EngineLoop.RunFrames(150);
			Assert.False(Offered());

			SetClockBack(game, 1.5);
			EngineLoop.RunFrames(150);
			Assert.True(Offered());
			game.Tap(GlobalGameObjects.FlockManager.mSheeps[0].name);
			EngineLoop.RunFrames(30);
			PopupSpeechbubble bubble = UnityEngine.Object.FindObjectOfType<PopupSpeechbubble>();
			game.Tap(GlobalGameObjects.UICamera.WorldToScreenPoint(bubble.GetComponentInChildren<BoxCollider>().bounds.center));
			EngineLoop.RunFrames(30);
			Assert.Equal(galrerel.Language.Get("T_RATING_HEADER"), ((PopupQueue.PopupYesNoTextParameters)PopupQueue.currentlyOpenPopupParameters).Title);
			game.Tap("ButtonNo");
			EngineLoop.RunFrames(30);

			// "Later" moves on to the second timeout, three days.
			SetClockBack(game, 2);
			EngineLoop.RunFrames(150);
			Assert.False(Offered());

			SetClockBack(game, 3.5);
			EngineLoop.RunFrames(150);
			Assert.True(Offered());
		}
	}

	// The tutorial's arrow points at a sheep, whose tap leads on to the rating popup.
	private static bool Offered()
	{
		return TutorialSystem.GetInstance().GetTutorialState<TutorialRateMe>() == Tutorial.TutorialState.kStateHighlight;
	}

	// The time the rate-me backend counts its current timeout from, set back by days; the answers
	// it keeps stay.
	private static void SetClockBack(GameSession game, double days)
	{
		string path = Path.Combine(game.folder, "RateMeDialog.txt");
		string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[] { "", "0" };
		lines[0] = DateTime.UtcNow.AddDays(-days).ToString("o", CultureInfo.InvariantCulture);
		File.WriteAllLines(path, lines);
	}
}
