/*
 * Checks the game's local reminders. Pausing the app after the first start schedules a
 * daily-reward reminder, and resuming clears every scheduled notification. With notifications
 * switched off in the settings, a pause schedules nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class NotificationTests
{
	[Fact]
	public void GameInTheBackgroundRemindsOfTheDailyRewardAtLeastTwelveHoursLaterAndCancelsOnReturn()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");

			EngineLoop.SendApplicationPause(true);
			galrerel.Framework.Notification reminder = galrerel.Framework.ScheduledNotifications.Find(n => n.Title == galrerel.Language.Get("T_DAILY_REWARD"));
			Assert.NotNull(reminder);
			Assert.StartsWith("Notification daily reward", reminder.Text);
			// The window is 12 to 36 hours in seconds, which is 43200 to 129600.
			Assert.InRange(reminder.SecondsFromNow, 12 * 3600, 36 * 3600);

			EngineLoop.SendApplicationPause(false);
			Assert.Empty(galrerel.Framework.ScheduledNotifications);
		}
	}

	[Fact]
	public void NotificationsSwitchedOffInTheSettingsScheduleNothing()
	{
		using (GameSession game = new GameSession())
		{
			game.Play("ButtonNo");
			// Escape brings up the settings, whose notify button leads to the toggle that switches
			// reminders off.
			Input.TapKey(KeyCode.Escape);
			EngineLoop.RunFrames(30);
			game.Tap("button_notify");
			EngineLoop.RunFrames(30);
			game.Tap("Toggle");
			EngineLoop.RunFrames(5);
			Assert.False(Config.AllowNotifications);

			EngineLoop.SendApplicationPause(true);
			Assert.Empty(galrerel.Framework.ScheduledNotifications);
			// AllowNotifications is static, so the test turns it back on for the tests that
			// follow.
			Config.AllowNotifications = true;
		}
	}
}
