/*
 * Unlocks the app, opens the database lists and checks the first tab's weapons grouped by category
 * with a short code. The search must narrow both the weapons and the category headings. Picking
 * two weapons shows each one's damage next to the other's.
 */
using Xunit;

namespace PubgCompanion.Tests
{
	public class DataListTests : AppTests
	{
		[Fact]
		public void DatabaseListsTheWeaponsByCategoryTheSearchNarrowsThemAndTwoPicksCompare()
		{
			// Store starts the app once so the settings store exists, and the Start below launches
			// it again with the unlock already written.
			Store("UnlockApp", true);
			var phone = Start();
			phone.Menu();
			var screen = phone.Tap("Database");
			Assert.Contains("tabs: *Weapons* | Ammunition | Attachments | Items | Vehicles | Equipment", screen);
			Assert.Contains("- Assault Rifle\n  (AR)\n  - image: weapon_akm\n    AKM\n", screen);
			Assert.Contains("- Sniper Rifle\n  (SR)\n  - image: weapon_kar98k\n    Kar98k\n", screen);

			screen = phone.Type("Search", "sniper");
			Assert.Contains("Kar98k", screen);
			Assert.Contains("M24", screen);
			Assert.DoesNotContain("AKM", screen);
			Assert.DoesNotContain("Assault Rifle", screen);

			phone.Tap("Kar98k");
			screen = phone.Tap("M24");
			// After two picks, each weapon shows its damage and the gap to the other: 75 is 4
			// below 79, so it gets -4 and ▼, while 79 gets +4 and ▲.
			Assert.Contains("Damage:\n      75\n      -4\n      ▼ ", screen);
			Assert.Contains("Damage:\n      79\n      +4\n      ▲ ", screen);
		}
	}
}
