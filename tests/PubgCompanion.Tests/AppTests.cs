using System;
using System.IO;
using AndroidHost;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PubgCompanion.Tests
{
	/// <summary>
	/// Runs the app from its own start, on the host's phone, with a fresh data folder.
	/// </summary>
	public abstract class AppTests
	{
		protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "pubg-tests-" + Guid.NewGuid().ToString("N"));

		bool _started;

		protected Phone Start()
		{
			_started = true;
			return Phone.Start(DataDir);
		}

		/// <summary>The page shown in the side menu's detail.</summary>
		protected static Page Shown => ((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage;

		/// <summary>Writes a setting into the settings store before the app (re)starts, as a test's own call.</summary>
		protected void Store(string key, object value)
		{
			if (!_started)
				Start();
			Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(key, value);
		}
	}

	public class StartAndMenuTests : AppTests
	{
		[Fact]
		public void FirstScreenIsTheMapSelectionWithTheSideMenu()
		{
			var screen = Start().Screen;
			Assert.Contains("=== Maps ===", screen);
			Assert.Contains("menu (closed): Maps | Zone timer | Database (🔒 Locked) | Settings | Information (1.0.0 (10000))", screen);
			Assert.Contains("[erangel]", screen);
			Assert.Contains("[miramar]", screen);
			Assert.Contains("Use online map", screen);
		}

		[Fact]
		public void OnANarrowPageTheMapImagesTakeThePageWidth()
		{
			Start();
			Shown.Layout(new Rectangle(0, 0, 384, 700));
			Assert.Equal(384, Shown.FindByName<Image>("ErangelImage").WidthRequest);
			Assert.Equal(162, Shown.FindByName<Image>("MiramarImage").HeightRequest);
		}

		[Fact]
		public void MenuEntriesOpenTheirPagesAndTheLockedDatabaseOpensThePurchasePage()
		{
			var phone = Start();
			phone.Menu();
			Assert.Contains("=== Zone timer ===", phone.Tap("Zone timer"));
			Assert.Contains("=== Settings ===", phone.Tap("Settings"));
			phone.Menu();
			Assert.Contains("=== Zone timer ===", phone.Tap("Zone timer"));
			phone.Menu();
			Assert.Contains("=== In-app purchases ===", phone.Tap("Database"));
		}
	}
}
