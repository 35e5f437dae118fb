/*
 * Tests of the zone timer, run on the simulated phone that AppTests provides. Start opens the app,
 * and Menu, Tap, Hold and Wait each return screen text. Store seeds settings before Start, and
 * times are read back from the screen with a regex. One test drives LongpressButton directly with
 * a stopwatch. Another rewrites the PlayzoneTiming rows in data.db3 before the timer is opened
 * again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PubgCompanion.Core.Controls;
using PubgCompanion.Core.Model.Data;
using Xamarin.Forms;
using Xunit;

namespace PubgCompanion.Tests
{
	public class TimerTests : AppTests
	{
		/// <summary>
		/// Reads the first mm:ss.fff time on the screen, so "01:59.870" gives 1 min 59 s 870 ms. If
		/// nothing matches, the groups are empty and int.Parse throws.
		/// </summary>
		static TimeSpan ShownTime(string screen)
		{
			var time = Regex.Match(screen, @"\b(\d\d):(\d\d)\.(\d\d\d)\b");
			return new TimeSpan(0, 0, int.Parse(time.Groups[1].Value), int.Parse(time.Groups[2].Value), int.Parse(time.Groups[3].Value));
		}

		[Fact]
		public void StartCountsTheFirstPhaseDownAndResetEndsTheRun()
		{
			var phone = Start();
			phone.Menu();
			Assert.Contains("[Start]", phone.Tap("Zone timer"));

			Assert.DoesNotContain("Ready", phone.Tap("Start"));
			// After a two-second wait, the first phase must still show between one and two
			// minutes.
			var shown = ShownTime(phone.Wait(2));
			Assert.InRange(shown, TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(119));
			Assert.Contains("[Reset]", phone.Screen);

			var screen = phone.Tap("Reset");
			Assert.Contains("[Start]", screen);
			Assert.DoesNotContain("[Reset]", screen);
		}

		[Fact]
		public void HoldingPlusRepeatsFasterAndFasterAndTheNextStartCountsTheFullPhaseAgain()
		{
			var phone = Start();
			phone.Menu();
			phone.Tap("Zone timer");
			phone.Tap("Start");
			// Holding "+" for three seconds must lift the time to 150–600 s. After Reset, a new
			// Start must show 60–120 s again, so the added seconds do not carry into the next run.
			Assert.InRange(ShownTime(phone.Hold("+", 3)), TimeSpan.FromSeconds(150), TimeSpan.FromSeconds(600));
			phone.Tap("Reset");
			Assert.InRange(ShownTime(phone.Tap("Start")), TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(120));
			phone.Tap("Reset");
		}

		[Fact]
		public void APressRepeatsOnlyWhileHeldAndANewerPressEndsTheRepeatsOfTheOldOne()
		{
			var phone = Start();
			var clock = Stopwatch.StartNew();
			var fired = new List<TimeSpan>();
			var button = new LongpressButton { Command = new Command(() => fired.Add(clock.Elapsed)) };

			// A press released after 100 ms must fire nothing, even a second later.
			button.OnPressStarted();
			System.Threading.Thread.Sleep(100);
			button.OnPressEnded();
			phone.Wait(1);
			Assert.Empty(fired);

			// A quick press and release is followed by a press held for a second, which must fire
			// more than twice.
			button.OnPressStarted();
			button.OnPressEnded();
			button.OnPressStarted();
			phone.Wait(1);
			button.OnPressEnded();
			phone.Wait(0.5);
			Assert.True(fired.Count > 2);
			// One loop repeats at least 31 ms apart; a second loop beside it would fire at the same moments.
			Assert.All(fired.Zip(fired.Skip(1), (a, b) => b - a), gap => Assert.True(gap >= TimeSpan.FromMilliseconds(20), gap.ToString()));
		}

		[Fact]
		public void TheZeroAlertSoundsWhenEachPhaseRunsOutAlsoAfterSecondsWereTakenOff()
		{
			// Alert marks and sounds are switched off, so any vibration notice comes from a phase
			// reaching zero.
			foreach (var mark in new[] { "First", "Second", "Third" })
				Store($"TimerEnable{mark}AlertMark", false);
			Store("TimerPlaySounds", false);
			var phone = Start();
			phone.Menu();
			phone.Tap("Zone timer");
			using (var db = new SQLite.SQLiteConnection(Path.Combine(DataDir, "data.db3")))
			{
				// Replaces the phases with a 3 s phase and a 1 s phase.
				db.DeleteAll<PlayzoneTiming>();
				db.Insert(new PlayzoneTiming { Order = 1, Title = "First", TimeInSeconds = 3 });
				db.Insert(new PlayzoneTiming { Order = 2, Title = "Last", TimeInSeconds = 1 });
			}
			phone.Menu();
			phone.Tap("Zone timer");

			// "-" takes seconds off the running 3 s phase. Within four seconds both phases end,
			// giving exactly two 1000 ms vibration notices.
			var screens = phone.Tap("Start") + phone.Tap("-") + phone.Wait(4);
			Assert.Equal(2, Regex.Matches(screens, "notice: vibrating for 1000 ms").Count);
		}

		[Theory]
		[InlineData(true, true, false)]
		[InlineData(true, false, true)]
		[InlineData(false, true, true)]
		public void AnEnabledAlertMarkAlertsWhenReachedAsTheSettingsSayAndASwitchedOffOneStaysSilent(bool enabled, bool sound, bool vibrate)
		{
			// The first mark is set at 119 s, and the screen is checked over the first two seconds
			// of the run.
			Store("TimerFirstAlertMark", 119);
			Store("TimerEnableFirstAlertMark", enabled);
			Store("TimerPlaySounds", sound);
			Store("TimerVibrate", vibrate);
			var phone = Start();
			phone.Menu();
			phone.Tap("Zone timer");

			var screen = phone.Tap("Start") + phone.Wait(2);
			Assert.Equal(enabled && sound, screen.Contains("notice: playing sound"));
			Assert.Equal(enabled && vibrate, screen.Contains("notice: vibrating for 1000 ms"));
			phone.Tap("Reset");
		}
	}
}
