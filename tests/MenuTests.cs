/*
 * Drives the menus through a game session. It covers the consent popup, the settings popup opened
 * by Escape, the settings button or the pause button, its sliders and its info and home buttons.
 * It also checks that volumes and consent come back after a restart. Drag moves a slider by
 * turning world points into a ten-step touch through the UI camera, and Last reads the most recent
 * play of a sound group from the audio library's record of played sounds.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void FirstStartAsksForConsentAndTheSettingsSliderSetsAMusicVolumeThatComesBackAfterARestart()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			Assert.True(Config.AllowGoogleAnalytics);

			Input.TapKey(KeyCode.Escape);
			EngineLoop.RunFrames(30);
			Assert.IsType<PopupQueue.PopupSettingsParameters>(PopupQueue.currentlyOpenPopupParameters);
			Slider music = GameObject.Find("MusicSlider").GetComponent<Slider>();
			// Dragging the thumb to the slider's center leaves the volume near the middle, hence
			// the 0.1 to 0.9 range.
			Drag(music.GetThumbColliderBounds().center, music.GetComponent<Collider>().bounds.center);
			float volume = Config.musicVolume;
			Assert.InRange(volume, 0.1f, 0.9f);
			game.Tap("Back-Button");
			EngineLoop.RunFrames(30);
			// Closing the settings must let time run again, after Escape had paused it.
			Assert.False(TimeScaleHandler.IsPaused());

			// The device sends the game away; a new start reads the volume from the save game.
			EngineLoop.SendApplicationPause(true);
			// The live values are overwritten before the restart, so matching values after it can
			// only come from the save.
			Config.musicVolume = 1f;
			Config.AllowGoogleAnalytics = false;
			game.Restart();
			Assert.Equal(volume, Config.musicVolume, 3);
			Assert.True(Config.AllowGoogleAnalytics);
		}
	}

	[Fact]
	public void SoundAndMusicVolumesSetInTheSettingsAreHeardInTheGameAndAfterARestart()
	{
		using (GameSession game = new GameSession())
		{
			EngineLoop.RunFrames(100);
			game.Tap("ButtonYes");
			EngineLoop.RunFrames(100);
			game.Tap("SettingsButton");
			EngineLoop.RunFrames(60);
			foreach (string name in new string[] { "MusicSlider", "SoundSlider" })
			{
				Slider slider = GameObject.Find(name).GetComponent<Slider>();
				Drag(slider.GetThumbColliderBounds().center, slider.GetComponent<Collider>().bounds.center);
			}
			float music = Config.musicVolume;
			float sound = Config.soundVolume;
			game.Tap("Back-Button");
			EngineLoop.RunFrames(30);
			int heard = MasterAudio.PlayedSounds.Count;
			game.Tap("PlayButton");
			EngineLoop.RunFrames(150);
			PopupQueue.CloseCurrentPopup();
			// The search starts at the count taken before play, which skips the sounds of the
			// menu, and waits up to 1200 frames for the day music to start.
			for (int frame = 0; frame < 1200 && MasterAudio.PlayedSounds.FindIndex(heard, s => s.soundGroup == "MusicFarmDay") < 0; frame++)
			{
				EngineLoop.RunFrame();
			}
			// The music plays through the music volume and the sound volume, the rest through the
			// sound volume only.
			Assert.Equal(music * sound, Last("MusicFarmDay").volume, 3);
			Assert.Equal(sound, Last("Popup").volume, 3);

			EngineLoop.SendApplicationPause(true);
			Config.musicVolume = 1f;
			Config.soundVolume = 1f;
			game.Restart();
			EngineLoop.RunFrames(100);
			// After the restart, the menu music again plays at the product of the saved volumes.
			Assert.Equal(music * sound, Last("MusicMenu").volume, 3);
		}
	}

	[Fact]
	public void BackButtonPausesTheGameWithTheSettingsWhoseHomeButtonReturnsToTheMainMenu()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			Assert.Equal(StateHandler.State.Game, GlobalGameObjects.StateHandler.GetState());

			Input.TapKey(KeyCode.Escape);
			EngineLoop.RunFrames(30);
			Assert.IsType<PopupQueue.PopupSettingsParameters>(PopupQueue.currentlyOpenPopupParameters);
			// Opening the settings during play stops time until the popup is left.
			Assert.True(TimeScaleHandler.IsPaused());
			game.Tap("button_home");
			EngineLoop.RunFrames(150);

			Assert.Equal(StateHandler.State.Menu, GlobalGameObjects.StateHandler.GetState());
			// Returning home closes the settings, so no popup is left open in the menu.
			Assert.Null(PopupQueue.currentlyOpenPopupParameters);
		}
	}

	[Fact]
	public void FirstMenusSettingsButtonOpensTheSettingsWhoseInfoPopupCloses()
	{
		using (GameSession game = new GameSession())
		{
			EngineLoop.RunFrames(100);
			game.Tap("ButtonYes");
			EngineLoop.RunFrames(100);

			// Both buttons sit in the top band an ad banner would take, which the menu hides.
			game.Tap("SettingsButton");
			EngineLoop.RunFrames(60);
			Assert.IsType<PopupQueue.PopupSettingsParameters>(PopupQueue.currentlyOpenPopupParameters);
			game.Tap("button_info");
			EngineLoop.RunFrames(60);
			Assert.IsType<PopupQueue.PopupInfoParameters>(PopupQueue.currentlyOpenPopupParameters);
			game.Tap("Back-Button");
			EngineLoop.RunFrames(60);
			Assert.IsType<PopupQueue.PopupSettingsParameters>(PopupQueue.currentlyOpenPopupParameters);
		}
	}

	[Fact]
	public void PauseButtonOpensTheSettingsBeforeAndAfterTheShopWasOpened()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonYes");
			game.Tap("PauseButtonController");
			EngineLoop.RunFrames(30);
			Assert.IsType<PopupQueue.PopupSettingsParameters>(PopupQueue.currentlyOpenPopupParameters);
			game.Tap("Back-Button");
			EngineLoop.RunFrames(30);

			// The shop closed folds its band back into the chest, and its columns with it.
			ShopTests.Press("chest");
			ShopTests.Press("chest");
			// The pause button must still open the settings after the shop has opened and closed.
			game.Tap("PauseButtonController");
			EngineLoop.RunFrames(30);
			Assert.IsType<PopupQueue.PopupSettingsParameters>(PopupQueue.currentlyOpenPopupParameters);
		}
	}

	private static SoundGroupVariation Last(string group)
	{
		// FindLast returns the most recent play of the group, or the default value when the group
		// never played.
		return MasterAudio.PlayedSounds.FindLast(s => s.soundGroup == group);
	}

	private static void Drag(Vector3 from, Vector3 to)
	{
		Camera camera = GlobalGameObjects.UICamera;
		Input.BeginTouch(0, camera.WorldToScreenPoint(from));
		EngineLoop.RunFrame();
		// The touch begins at from and moves in ten equal steps, reaching to on the tenth, with a
		// frame after each move so the slider can follow the finger.
		for (int i = 1; i <= 10; i++)
		{
			Input.MoveTouch(0, camera.WorldToScreenPoint(Vector3.Lerp(from, to, i / 10f)));
			EngineLoop.RunFrame();
		}
		// The finger lifts only after the last step, and one more frame lets the slider take its
		// final value.
		Input.EndTouch(0);
		EngineLoop.RunFrame();
	}
}
