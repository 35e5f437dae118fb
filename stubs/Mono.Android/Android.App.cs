// Stand-in for Android's Android.App activities and application: only the members the app and the host call.
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public class Activity : Context
	{
		private static readonly List<Activity> Started = new List<Activity>();

		public Window Window { get; } = new Window();

		/// <summary>
		/// Creates the activity and runs OnCreate(null) and OnResume on the main thread: at once when
		/// called there, else queued. An activity marked NoHistory leaves the stack when the next one
		/// starts. The launched activity's assembly is the app.
		/// </summary>
		public static void Launch(Type type)
		{
			if (!Looper.MainLooper.IsCurrentThread)
			{
				Looper.MainLooper.Post(() => Launch(type));
				return;
			}
			Application.AppAssembly = type.Assembly;
			var activity = (Activity)Activator.CreateInstance(type);
			if (Started.Count > 0 && Started[Started.Count - 1].GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
				Started.RemoveAt(Started.Count - 1);
			Started.Add(activity);
			activity.OnCreate(null);
			activity.OnResume();
		}

		/// <summary>
		/// Empties the activity stack and gives Java and .NET back the phone's locale, as a new app
		/// process has.
		/// </summary>
		public static void Reset()
		{
			Started.Clear();
			Java.Util.Locale.Default = Java.Util.Locale.PhoneLocale();
			var culture = Java.Util.Locale.PhoneCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
		}

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
		}

		/// <summary>
		/// Android grants at once what the manifest declares (see CheckSelfPermission) and never grants
		/// an undeclared permission, so nothing is asked here.
		/// </summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string RoundIcon { get; set; }
		public bool MainLauncher { get; set; }
		public string Theme { get; set; }
		public bool NoHistory { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public string Name { get; set; }
		public bool Exported { get; set; }
	}

	public class Application : Context
	{
		internal static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";

		/// <summary>
		/// The assembly of the last launched activity; its output folder holds the app's files.
		/// </summary>
		internal static Assembly AppAssembly;

		public static Context Context { get; } = new Application();

		internal static string AppFile(string relativePath) => Path.Combine(Path.GetDirectoryName(AppAssembly.Location), relativePath);

		internal static XElement ReadManifest() => XDocument.Load(AppFile("Properties/AndroidManifest.xml")).Root;
	}
}
