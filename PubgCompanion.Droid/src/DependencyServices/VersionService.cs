/*
 * Android version service that reports the package version and package type, builds a per-install
 * identifier from a stored file, and opens the developer's store page.
 */
using PubgCompanion.Core.DependencyServices;
using System;
using System.IO;
using Xamarin.Forms;

[assembly: Dependency(typeof(PubgCompanion.Droid.DependencyServices.VersionService))]
namespace PubgCompanion.Droid.DependencyServices
{
	public class VersionService : IVersionService
	{
		public string GetAppVersion()
		{
			var info = global::Android.App.Application.Context.PackageManager.GetPackageInfo(global::Android.App.Application.Context.PackageName, 0);
			// Gives, for example, "1.2 (12)" from the version name and version code.
			return string.Format("{0} ({1})", info.VersionName, info.VersionCode);
		}

		public string GetAppExtension()
		{
			return "apk";
		}

		public string GetIdentifier()
		{
			try
			{
				string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

				if (!Directory.Exists(path))
					Directory.CreateDirectory(path);

				path = Path.Combine(path, "PubgCompanion.identifier");

				// The random UUID is written only once, so the high bits stored in the file stay
				// the same across calls.
				if (!File.Exists(path))
				{
					using (var writer = new StreamWriter(path))
					{
						var id = Java.Util.UUID.RandomUUID();
						writer.Write(id.ToString());
					}
				}

				using (var reader = new StreamReader(path))
				{
					var id = global::Android.Provider.Settings.Secure.GetString(Forms.Context.ApplicationContext.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);
					// Combines the stored UUID's high 64 bits with the hash code of the Android
					// ID, used as the low bits.
					var uuid = new Java.Util.UUID(Java.Util.UUID.FromString(reader.ReadToEnd()).MostSignificantBits, id.GetHashCode());

					return uuid.ToString();
				}
			}
			catch (Exception)
			{
				// Any failure returns a new random value, so the result is then not stable.
				return Java.Util.UUID.RandomUUID().ToString();
			}
		}

		public void LaunchDeveloperSiteUrl()
		{
			Device.OpenUri(new Uri("https://play.google.com/store/apps/developer?id=Example+Developer"));
		}
	}
}
