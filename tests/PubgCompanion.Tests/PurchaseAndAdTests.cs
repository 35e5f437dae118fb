/*
 * Drives the information page, the purchase page, the ad banner and the unlock message through the
 * phone host. On the host, buying and restoring end in error alerts, and the banner shows the
 * no-network text until UnlockApp is true. The last test unlocks while the app runs and expects
 * the menu to change without a restart.
 */
using System.Text.RegularExpressions;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using PubgCompanion.Core.Model.Messages;
using Xunit;

namespace PubgCompanion.Tests
{
	public class PurchaseAndAdTests : AppTests
	{
		[Fact]
		public void InformationLeadsToThePurchasePageWhereBuyingAndRestoringEndInTheStoresError()
		{
			var phone = Start();
			phone.Menu();
			Assert.Contains("1.0.0 (10000)", phone.Tap("Information"));
			// The link is not followed; the host shows it as an "opening" notice.
			Assert.Contains("notice: opening https://", phone.Tap("More from the developer"));

			var screen = phone.Tap("Unlock the app");
			Assert.Contains("=== In-app purchases ===", screen);
			// Six products each get a Buy button.
			Assert.Equal(6, Regex.Matches(screen, @"\[Buy\]").Count);
			Assert.Contains("Unlock (Gold)", screen);
			Assert.Contains("Gold tip", screen);

			Assert.Contains("The product could not be purchased.", phone.Tap("Buy"));
			// The alert is dismissed before the next tap.
			phone.Tap("OK");
			Assert.Contains("Your purchases could not be restored.", phone.Tap("Restore purchases"));
		}

		[Fact]
		public void TheBannerShowsTheAdServicesAnswerUntilTheAppIsUnlocked()
		{
			var phone = Start();
			phone.Menu();
			Assert.Contains("Ad could not be loaded (no network).", phone.Tap("Zone timer"));

			// The app is already started here, so Store only writes the setting, and the Start
			// below reads it at launch.
			Store("UnlockApp", true);
			phone = Start();
			phone.Menu();
			var screen = phone.Tap("Zone timer");
			Assert.DoesNotContain("Ad could not be loaded", screen);
			Assert.DoesNotContain("Loading ad", screen);
		}

		[Fact]
		public void UnlockingRebuildsTheMenuSoDatabaseOpensTheLists()
		{
			var phone = Start();
			Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("UnlockApp", true);
			// The setting is written first and then the UnlockApp event is published through the
			// MvvmCross messenger, with no restart in between.
			Mvx.Resolve<IMvxMessenger>().Publish(new AppEvent(this, AppEvent.OccuredEvent.UnlockApp));

			var screen = phone.Menu();
			// The entry must end right after its name, without the "(🔒 Locked)" mark it had
			// before.
			Assert.Contains("- Database\n", screen);
			Assert.Contains("tabs: ", phone.Tap("Database"));
		}
	}
}
