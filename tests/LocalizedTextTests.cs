/*
 * Checks the texts players see against the language table. One test gathers every visible text on
 * the first screen and on four popups opened from the settings. The other starts a challenge and
 * checks that its description fills in its target.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LocalizedTextTests
{
	[Fact]
	public void EveryTextOnTheMenusAndPopupsComesFromTheLanguageTableWithItsParametersFilled()
	{
		using (GameSession game = new GameSession())
		{
			EngineLoop.RunFrames(100);
			List<string> shown = ShownTexts();
			game.Play("ButtonNo");
			// For each button, Escape opens the settings, the button opens its popup, and two
			// closes return to the game, so every round starts from the same state.
			foreach (string button in new string[] { "button_info", "button_help", "button_notify", "button_stats" })
			{
				Input.TapKey(KeyCode.Escape);
				EngineLoop.RunFrames(30);
				shown.AddRange(ShownTexts());
				game.Tap(button);
				EngineLoop.RunFrames(30);
				shown.AddRange(ShownTexts());
				PopupQueue.CloseCurrentPopup();
				EngineLoop.RunFrames(30);
				PopupQueue.CloseCurrentPopup();
				EngineLoop.RunFrames(30);
			}

			Assert.Contains(galrerel.Language.Get("T_GOOGLE_ANALYTICS_TITLE"), shown);
			Assert.Contains(galrerel.Language.Get("T_NOTIFICATION_ON"), shown);
			// A text still starting with T_ is an untranslated key, since unknown keys read as
			// themselves, and a brace marks an unfilled parameter.
			Assert.DoesNotContain(shown, text => text.StartsWith("T_") || text.Contains("{"));
		}
	}

	[Fact]
	public void ChallengeDescriptionFillsInItsTargetAmount()
	{
		using (new GameSession())
		{
			Challenge challenge = new ChallengeFeedApples();
			challenge.StartChallenge();

			Assert.Contains(challenge.targetAmount.ToString(), challenge.GetChallengeDescription());
			Assert.DoesNotContain("{", challenge.GetChallengeDescription());
		}
	}

	// The texts a player sees: active, drawn and on the screen.
	private static List<string> ShownTexts()
	{
		List<string> texts = new List<string>();
		foreach (CCText text in Object.FindObjectsOfType<CCText>())
		{
			Camera camera = text.gameObject.layer == LayerMask.NameToLayer("UI") ? GlobalGameObjects.UICamera : Camera.main;
			Vector3 point = camera.WorldToScreenPoint(text.GetComponent<Renderer>().bounds.center);
			// A text counts only if its object is active and enabled, its renderer draws, and its
			// bounds' center projects inside the screen through the UI camera for UI-layer objects
			// or the main camera otherwise.
			if (text.isActiveAndEnabled && text.GetComponent<Renderer>().enabled && point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height)
			{
				texts.Add(text.Text);
			}
		}
		return texts;
	}
}
