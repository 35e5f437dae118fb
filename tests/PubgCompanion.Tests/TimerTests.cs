using System;
using System.Text.RegularExpressions;
using Xunit;

namespace PubgCompanion.Tests
{
	public class TimerTests : AppTests
	{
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
			var shown = ShownTime(phone.Wait(2));
			Assert.InRange(shown, TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(119));
			Assert.Contains("[Reset]", phone.Screen);

			var screen = phone.Tap("Reset");
			Assert.Contains("[Start]", screen);
			Assert.DoesNotContain("[Reset]", screen);
		}

		[Fact]
		public void HoldingPlusRepeatsFasterAndFaster()
		{
			var phone = Start();
			phone.Menu();
			phone.Tap("Zone timer");
			phone.Tap("Start");
			Assert.InRange(ShownTime(phone.Hold("+", 3)), TimeSpan.FromSeconds(150), TimeSpan.FromSeconds(600));
			phone.Tap("Reset");
		}

		[Theory]
		[InlineData(true, true, false)]
		[InlineData(true, false, true)]
		[InlineData(false, true, true)]
		public void AnEnabledAlertMarkAlertsWhenReachedAsTheSettingsSayAndASwitchedOffOneStaysSilent(bool enabled, bool sound, bool vibrate)
		{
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
