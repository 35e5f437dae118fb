// Stand-in for Android's Android.Content (context, resources, assets, package manager, permissions): only the members the app calls.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}
}

namespace Android.Content
{
	/// <summary>
	/// Every context of the app reads the app's files from the output folder of its assembly.
	/// </summary>
	public abstract class Context
	{
		public const string DownloadService = "download";

		public Context ApplicationContext => Application.Context;

		public Resources Resources { get; } = new Resources();

		public AssetManager Assets { get; } = new AssetManager();

		public PackageManager PackageManager { get; } = new PackageManager();

		public string PackageName => (string)Application.ReadManifest().Attribute("package");

		public ContentResolver ContentResolver { get; } = new ContentResolver();

		public object GetSystemService(string name) => name == DownloadService ? DownloadManager.Instance : null;

		/// <summary>
		/// Granted exactly when AndroidManifest.xml declares the permission.
		/// </summary>
		public Permission CheckSelfPermission(string permission)
		{
			return Application.ReadManifest().Elements("uses-permission").Any(e => (string)e.Attribute(Application.AndroidNamespace + "name") == permission) ? Permission.Granted : Permission.Denied;
		}

		/// <summary>
		/// As on Android, the new activity is created after the current main-thread work is done.
		/// </summary>
		public void StartActivity(Type type) => Looper.MainLooper.Post(() => Activity.Launch(type));
	}

	public class ContentResolver
	{
	}
}

namespace Android.Content.Res
{
	/// <summary>
	/// The app's assets: the files under Assets/ in the output folder of the app assembly.
	/// </summary>
	public class AssetManager
	{
		public Stream Open(string fileName) => File.OpenRead(Application.AppFile(Path.Combine("Assets", fileName)));
	}

	public class Resources
	{
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

		/// <summary>
		/// The text of Resources/values/strings.xml whose name is the name of the id's field in the
		/// app's Resource.String class.
		/// </summary>
		public string GetText(int id)
		{
			var strings = Application.AppAssembly.GetType(Application.AppAssembly.GetName().Name + ".Resource+String", true);
			var field = strings.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)
				?? throw new InvalidOperationException($"Resource ID #0x{id:x} not found");
			return XDocument.Load(Application.AppFile("Resources/values/strings.xml")).Root.Elements("string").First(e => (string)e.Attribute("name") == field.Name).Value;
		}
	}
}

namespace Android.Content.PM
{
	public class PackageManager
	{
		/// <summary>
		/// The version of the app assembly: VersionName its informational version (without build
		/// metadata), VersionCode major·10000 + minor·100 + build.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, int flags)
		{
			if (packageName != Application.Context.PackageName)
				throw new InvalidOperationException("Package not found: " + packageName);
			var version = Application.AppAssembly.GetName().Version;
			var name = Application.AppAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0];
			return new PackageInfo { VersionName = name ?? version.ToString(3), VersionCode = version.Major * 10000 + version.Minor * 100 + version.Build };
		}
	}

	public class PackageInfo
	{
		public string VersionName { get; internal set; }

		public int VersionCode { get; internal set; }
	}

	public enum Permission
	{
		Denied = -1,
		Granted = 0
	}

	public enum ScreenOrientation
	{
		Portrait = 1
	}
}
