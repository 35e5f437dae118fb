/*
 * Exercises the settings page through the phone host: the alert mark dialog with its range check,
 * a switch, the language choice, and updates pushed with the host's Run command. Changes are kept
 * in the data folder, so they must survive a new Start. A push with an unknown type or another
 * action must leave the settings as they were, down to the settings.json text.
 */
using System.IO;
using AndroidHost;
using Xunit;

namespace PubgCompanion.Tests
{
	public class SettingsTests : AppTests
	{
		static string OpenSettings(Phone phone)
		{
			phone.Menu();
			return phone.Tap("Settings");
		}

		[Fact]
		public void AChangedMarkSwitchAndLanguageSurviveARestartAndAnOutOfRangeMarkIsRefused()
		{
			var phone = Start();
			OpenSettings(phone);
			// The dialog states the allowed range, 35 to 600 seconds.
			Assert.Contains("Enter a value from 35 to 600 seconds.", phone.Tap("First alert (seconds left)"));
			// 601 is above the range and 30 below it, so Accept is not offered for either.
			Assert.DoesNotContain("[Accept]", phone.Type("input", "601"));
			Assert.DoesNotContain("[Accept]", phone.Type("input", "30"));
			// 99999999999 does not fit in an int; the app must neither fail nor offer Accept.
			var screen = phone.Type("input", "99999999999");
			Assert.DoesNotContain("the app failed", screen);
			Assert.DoesNotContain("[Accept]", screen);
			phone.Type("input", "120");
			Assert.Contains("First alert (seconds left) (120)", phone.Tap("Accept"));
			Assert.Contains("[ ] Vibrate", phone.Toggle("Vibrate"));
			phone.Tap("Language");
			phone.Tap("German / Deutsch");

			// A new start on the same data folder, so the mark, the switch and German come from
			// the stored settings.
			phone = Start();
			Assert.Contains("- Einstellungen", phone.Menu());
			screen = phone.Tap("Einstellungen");
			Assert.Contains("Erster Alarm (Sekunden übrig) (120)", screen);
			Assert.Contains("[ ] Vibrieren", screen);
		}

		[Fact]
		public void PushedIntAndBoolUpdatesReachTheSettingsPageAndAnUnknownTypeChangesNothing()
		{
			var phone = Start();
			OpenSettings(phone);
			phone.Run("push action=UpdateSettings key=TimerFirstAlertMark type=int value=90");
			phone.Run("push action=UpdateSettings key=TimerVibrate type=bool value=false");
			// long is not a type the update takes, so the second mark stays at 30 while the int
			// and bool pushes apply.
			phone.Run("push action=UpdateSettings key=TimerSecondAlertMark type=long value=40");

			// The page is opened again so it shows the pushed values.
			var screen = OpenSettings(phone);
			Assert.Contains("First alert (seconds left) (90)", screen);
			Assert.Contains("[ ] Vibrate", screen);
			Assert.Contains("Second alert (seconds left) (30)", screen);
		}

		[Fact]
		public void AnotherActionChangesNoSetting()
		{
			var phone = Start();
			OpenSettings(phone);
			// The stored file's text is compared as a whole, so any write made by the push would
			// show.
			var file = Path.Combine(phone.DataDir, "settings.json");
			var before = File.ReadAllText(file);
			phone.Run("push action=Other key=TimerThirdAlertMark type=int value=5");
			Assert.Equal(before, File.ReadAllText(file));
		}
	}
}
