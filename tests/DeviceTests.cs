/*
 * Tests that drive the game through GameSession and the engine's scripted input and frame loop.
 * They check what leaves the game besides the touch screen: a saved picture file, a gamepad's
 * cursor, and the sound groups recorded in MasterAudio.PlayedSounds. Each test starts a fresh
 * session and answers the consent popup with ButtonNo. It then steps frames until a condition
 * holds or a frame limit runs out, so a failure shows as a failed assertion rather than a hang.
 */
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>
/// What the device gives beside the touch screen: photos saved as pictures, a gamepad plugged in,
/// and what is heard.
/// </summary>
public class DeviceTests
{
	[Fact]
	public void PhotoOfTheSheepSolvesThePhotoChallengeAndIsSavedAsAPicture()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			// The photo tutorial brings the button in.
			GlobalGameObjects.ScreenshotManager.EnableScreenshots();
			Challenge challenge = GlobalGameObjects.ChallengeController.StartChallenge(typeof(ChallengePhotoCountSheep), ShopTests.Sheep().gameObject);
			ShopTests.Press("ButtonConfirm");
			ShopTests.BringSheepIntoView(() => true);
			ShopTests.Press("ScreenshotButton");
			Assert.True(challenge.IsSolved());
			ShopTests.Press("SaveButton");

			// The gallery lies inside the session's own save folder, which Dispose deletes, so
			// only this test's pictures are found.
			string[] pictures = Directory.GetFiles(Path.Combine(game.folder, ScreenshotManager.GALLERY_NAME), "*.png");
			Assert.Single(pictures);
			byte[] png = File.ReadAllBytes(pictures[0]);
			// These four bytes are the PNG file signature: 0x89 followed by the letters PNG.
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
			// The picture has the camera's size, the screen below the ad banner (the header's
			// big-endian width and height).
			Assert.Equal(Camera.main.pixelWidth, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
			Assert.Equal(Camera.main.pixelHeight, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
		}
	}

	[Fact]
	public void PluggedInPadSteersItsCursorOntoTheSheepWhichItsAButtonCarriesWithTheHintsShown()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			// The sheep is scrolled into view until its handler is willing to be claimed, so the
			// pad's cursor can pick it up.
			ShopTests.BringSheepIntoView(() => ShopTests.Sheep().GetComponent<InputHandler>().WantsToClaim());
			Input.SetJoystick(1, "Xbox 360 Controller");
			EngineLoop.RunFrame();
			GamePad pad = GamePadController.GetGamePad(0);
			FlockSheep sheep = ShopTests.Sheep();
			// The left stick leans towards the sheep until the cursor is on it.
			for (int frame = 0; frame < 120 && GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(pad.GetCursorInputHandler()) != sheep.GetComponent<InputHandler>(); frame++)
			{
				Vector2 towards = (Vector2)Camera.main.WorldToScreenPoint(sheep.transform.position + sheep.GetComponent<InputHandler>().averageColliderCenter) - pad.GetCursorInputHandler().GetScreenPosition();
				// The stick leans fully while the cursor is 25 pixels or more away, and
				// proportionally less when closer; 10 pixels away gives a lean of 0.4.
				towards = towards.normalized * Mathf.Min(1f, towards.magnitude / 25f);
				Input.SetJoystickAxis(1, 0, towards.x);
				Input.SetJoystickAxis(1, 1, towards.y);
				EngineLoop.RunFrame();
			}
			// The stick is centred again so the cursor stays on the sheep before the button is
			// pressed.
			Input.SetJoystickAxis(1, 0, 0f);
			Input.SetJoystickAxis(1, 1, 0f);
			Assert.True(pad.IsActive());

			// While button 0 is held, the pad claims the sheep and the hint texts are shown; once
			// it is released, the claim returns to the pad's own cursor.
			Input.SetJoystickButton(1, 0, true);
			EngineLoop.RunFrames(10);
			Assert.Same(sheep.GetComponent<InputHandler>(), pad.GetClaimee());
			Assert.Contains("\"Sheep toggle height\" \"Sheep tailshot\"", Scenes.Look());
			Input.SetJoystickButton(1, 0, false);
			EngineLoop.RunFrames(10);
			Assert.Same(pad.GetCursorInputHandler(), pad.GetClaimee());
			Input.SetJoystick(1, string.Empty);
			EngineLoop.RunFrame();
		}
	}

	[Fact]
	public void GameStopsTheMenuMusicForTheFarmsAmbienceAndAtNightItsNightMusicFollows()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			Assert.False(Last("MusicMenu").isPlaying);
			Assert.True(Last("AmbienceFarmDay").isPlaying);

			// Early in the morning, before sunrise.
			GlobalGameObjects.DayController.timeValue = 0.1f;
			// The count taken here marks where this test's sounds begin, so music played earlier
			// in the session is ignored.
			int heard = MasterAudio.PlayedSounds.Count;
			for (int frame = 0; frame < 1200 && !MasterAudio.PlayedSounds.Skip(heard).Any(s => s.soundGroup.StartsWith("MusicFarm")); frame++)
			{
				EngineLoop.RunFrame();
			}

			// The two ambiences share the volume as night and day share the sky.
			Assert.InRange(DayController.dayTimeValue, 0.1f, 0.4f);
			// Both volumes are compared to two decimal places, so night's share plus day's share
			// comes to one.
			Assert.Equal(1f - DayController.dayTimeValue, Last("AmbienceFarmNight").volumePercentage, 2);
			Assert.Equal(DayController.dayTimeValue, Last("AmbienceFarmDay").volumePercentage, 2);
			Assert.Equal("MusicFarmNight", MasterAudio.PlayedSounds.Skip(heard).Last(s => s.soundGroup.StartsWith("MusicFarm")).soundGroup);
		}
	}

	[Fact]
	public void MusicDueJustBeforeSunriseFollowsSoonAfterTheSunHasRisen()
	{
		using (GameSession game = new GameSession())
		{
			// Ten seconds of the day before sunrise when the game begins.
			GlobalGameObjects.DayController.timeValue = GlobalGameObjects.DayController.sunRise - 10f / GlobalGameObjects.DayController.dayDuration;
			game.Play("ButtonNo");
			int heard = MasterAudio.PlayedSounds.Count;
			for (int frame = 0; frame < 1200 && !MasterAudio.PlayedSounds.Skip(heard).Any(s => s.soundGroup.StartsWith("MusicFarm")); frame++)
			{
				EngineLoop.RunFrame();
			}

			Assert.Equal("MusicFarmDay", MasterAudio.PlayedSounds.Skip(heard).Last(s => s.soundGroup.StartsWith("MusicFarm")).soundGroup);
		}
	}

	private static SoundGroupVariation Last(string group)
	{
		// LINQ's Last throws when no recorded play matches, so asking for a group that was never
		// played fails the test.
		return MasterAudio.PlayedSounds.Last(s => s.soundGroup == group);
	}
}
