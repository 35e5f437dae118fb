/*
 * Runs the map flows against a local python3 http.server. MapServer takes a free loopback port,
 * starts the server over a folder and polls until the port accepts connections. It then points
 * MAP_DOWNLOAD_SERVERS at that server, and Dispose clears the variable and stops the process. The
 * download tests serve either the stubs/MapServer folder or a file holding only a tiles table, and
 * one test names a port where nothing listens. The map page test copies an mbtiles file into the
 * data folder, marks the map complete in the settings, and checks the layers, the zoom slider and
 * the loot filter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using PubgCompanion.Core.Controls;
using Xamarin.Forms;
using Xunit;

namespace PubgCompanion.Tests
{
	/// <summary>
	/// The map download server's replacement, python3's http.server over a folder, on a free local port,
	/// named to the app through MAP_DOWNLOAD_SERVERS while it runs.
	/// </summary>
	sealed class MapServer : IDisposable
	{
		/// <summary>
		/// The folder is looked up once, the first time MapServer is used; if the lookup throws,
		/// every later use fails with a type initialization error.
		/// </summary>
		public static readonly string Stubs = FindStubs();
		readonly Process _process;

		public MapServer(string directory)
		{
			var port = FreePort();
			// The directory is quoted so that a path with spaces stays one argument, and the bind
			// address matches the URL handed to the app below.
			_process = Process.Start(new ProcessStartInfo("python3", $"-m http.server {port} --bind 127.0.0.1 --directory \"{directory}\"")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			});
			// Polls at most 100 times 50 ms, about 5 seconds; if the server never answers, the
			// constructor still returns and the failure shows up later as a download error.
			for (var i = 0; i < 100 && !Answers(port); i++)
				System.Threading.Thread.Sleep(50);
			// The app gets this base address, and the served folder must hold a pubg-map subfolder
			// with the map files, as the refused case builds.
			Environment.SetEnvironmentVariable("MAP_DOWNLOAD_SERVERS", $"http://127.0.0.1:{port}/pubg-map/");
		}

		public void Dispose()
		{
			// Cleared before the process stops, so a later test does not start the app with this
			// server's address.
			Environment.SetEnvironmentVariable("MAP_DOWNLOAD_SERVERS", null);
			_process.Kill();
			_process.WaitForExit();
		}

		public static int FreePort()
		{
			// Port 0 lets the operating system choose a free port, which is read back from the
			// bound endpoint.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		static bool Answers(int port)
		{
			try
			{
				// A connection that opens means the server listens; a refused one throws
				// SocketException and counts as not yet answering.
				using (new TcpClient("127.0.0.1", port))
					return true;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		/// <summary>
		/// Walks up from the test binary's folder to the root, and the first ancestor with
		/// stubs/MapServer wins.
		/// </summary>
		static string FindStubs()
		{
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				if (Directory.Exists(Path.Combine(dir.FullName, "stubs", "MapServer")))
					return Path.Combine(dir.FullName, "stubs", "MapServer");
			throw new DirectoryNotFoundException("stubs/MapServer");
		}
	}

	public class MapDownloadTests : AppTests
	{
		static string WaitFor(AndroidHost.Phone phone, string text)
		{
			// At most 12 waits of 0.25 s, about 3 seconds; the screen is returned whether or not
			// the text came, so the asserts that follow report what was shown.
			for (var i = 0; i < 12 && !phone.Screen.Contains(text); i++)
				phone.Wait(0.25);
			return phone.Screen;
		}

		/// <summary>A served map opens after the download and then at once; a served file that is not a map database is refused with an alert.</summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void DownloadOpensTheMapOrRefusesADatabaseWithoutMetadata(bool servesMap)
		{
			var root = MapServer.Stubs;
			if (!servesMap)
			{
				// A separate server folder next to the data folder, holding a SQLite file that has
				// a tiles table and no other table.
				root = DataDir + "-server";
				Directory.CreateDirectory(Path.Combine(root, "pubg-map"));
				using (var db = new SQLite.SQLiteConnection(Path.Combine(root, "pubg-map", "erangel-small.mbtiles")))
					db.Execute("CREATE TABLE tiles (zoom_level INTEGER)");
			}
			using (new MapServer(root))
			{
				var phone = Start();
				Assert.Contains("[Download small map]", phone.Tap("Erangel"));
				phone.Tap("Download small map");
				var screen = WaitFor(phone, servesMap ? "map:" : "dialog alert");
				if (!servesMap)
				{
					Assert.DoesNotContain("map:", screen);
					Assert.Contains("dialog alert: Error", screen);
					Assert.Contains("The downloaded file is not a valid map file.", screen);
					// The refused file must not stay in the data folder under the map's name.
					Assert.False(File.Exists(Path.Combine(DataDir, "erangel.mbtiles")));
					return;
				}
				Assert.Contains("map: erangel-small (5 tiles)", screen);
			}
			// Runs after the server is gone: a new start must still open the map, so the download
			// was kept in the data folder.
			Assert.Contains("map: erangel-small (5 tiles)", Start().Tap("Erangel"));
		}

		[Fact]
		public void NoServerAnsweringShowsTheError()
		{
			// The port was free when checked and no server is started on it, so every download
			// attempt is refused.
			Environment.SetEnvironmentVariable("MAP_DOWNLOAD_SERVERS", $"http://127.0.0.1:{MapServer.FreePort()}/pubg-map/");
			try
			{
				var phone = Start();
				phone.Tap("Miramar");
				phone.Tap("Download full map");
				var screen = WaitFor(phone, "dialog alert");
				Assert.Contains("dialog alert: Error", screen);
				Assert.Contains("No download server is responding", screen);
			}
			finally
			{
				// Cleared even when an assert fails, so later tests do not reach this port.
				Environment.SetEnvironmentVariable("MAP_DOWNLOAD_SERVERS", null);
			}
		}
	}

	public class MapPageTests : AppTests
	{
		[Fact]
		public void MapShowsEntriesFilterHidesAGroupForNextTimeAndTheSliderZooms()
		{
			// Store starts the app once to write the setting. The JSON list marks miramar as
			// complete, and the file is copied in before the app starts again.
			Store("CompleteMaps", "[\"miramar\"]");
			File.Copy(Path.Combine(MapServer.Stubs, "pubg-map", "miramar.mbtiles"), Path.Combine(DataDir, "miramar.mbtiles"));
			var phone = Start();
			var screen = phone.Tap("Miramar");
			Assert.Contains("map: miramar (21 tiles), MID_LOOT_AREAS (2 features), HIGH_LOOT_AREAS (2 features)", screen);
			// The slider takes the map's negative zoom range once the tile layer brings its resolutions.
			var slider = Regex.Match(screen, @"slider (#\d+): -44726\.581 in -78271\.517\.\.-15654\.303");
			// The screen is passed as the message so that a failed match shows what was on it.
			Assert.True(slider.Success, screen);
			// The slider holds the resolution negated, so typing -20000 selects resolution 20000,
			// which is zoom level 2 of 0-2.
			Assert.Contains("zoom level 2 of 0-2, resolution 20000", phone.Type(slider.Groups[1].Value, "-20000"));

			phone.Tap("Settings");
			Assert.Contains("MID_LOOT_AREAS (0 features), HIGH_LOOT_AREAS (0 features)", phone.Toggle("Loot areas"));
			phone.Tap("Close");
			var map = Shown.FindByName<MapsuiMap>("MapsuiMap");
			// The first layer is the tile layer, and every layer after it is an info layer.
			Assert.Equal(map.NativeMap.Layers.Skip(1), map.NativeMap.InfoLayers);
			// The red channel of the background is 0x53 out of 255, compared to 3 decimal places.
			Assert.Equal(0x53 / 255d, map.BackColor.R, 3);
			// Another map's tiles replace the old ones below the entries.
			File.Copy(Path.Combine(MapServer.Stubs, "pubg-map", "erangel.mbtiles"), Path.Combine(DataDir, "erangel.mbtiles"));
			map.TilesDatabase = "erangel";
			// Show redraws the screen after the change made directly on the control; the loot
			// filter still applies to the new map's entries.
			Assert.Matches(@"map: erangel \(\d+ tiles\), MID_LOOT_AREAS \(0 features\)", phone.Show());
			Assert.Contains("MID_LOOT_AREAS (0 features), HIGH_LOOT_AREAS (0 features)", Start().Tap("Miramar"));
		}
	}
}
