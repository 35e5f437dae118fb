// Stand-in for the Xamarin.Forms Android platform's Forms.Init and platform services: only the members the app and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		/// <summary>
		/// What the device shows outside the app (an opened link); the host prints and clears it.
		/// </summary>
		public static readonly List<string> ScreenNotices = new List<string>();

		public static Context Context { get; private set; }

		public static bool IsInitialized { get; private set; }

		/// <summary>
		/// Sets up Forms for Android: platform services on the host's main looper, a phone idiom and
		/// screen, and the loaded assemblies' [ExportRenderer], [ExportEffect] with
		/// [ResolutionGroupName] and [Dependency] registrations.
		/// </summary>
		public static void Init(Context activity, Bundle bundle)
		{
			Context = activity;
			Device.PlatformServices = new AndroidPlatformServices();
			Device.Info = new AndroidDeviceInfo(activity.Resources.DisplayMetrics);
			Device.SetIdiom(TargetIdiom.Phone);
			Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
			DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
			IsInitialized = true;
		}

		/// <summary>
		/// Forgets the context and the services Forms' DependencyService has built, so a new start
		/// gets new ones.
		/// </summary>
		public static void Reset()
		{
			Context = null;
			IsInitialized = false;
			lock (ScreenNotices)
				ScreenNotices.Clear();
			var built = (IDictionary)typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			foreach (var data in built.Values)
				data?.GetType().GetProperty("GlobalInstance").SetValue(data, null);
		}

		private sealed class AndroidPlatformServices : IPlatformServices
		{
			private static readonly HttpClient Http = new HttpClient();

			public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

			public string RuntimePlatform => Device.Android;

			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

			public Ticker CreateTicker() => new LooperTicker();

			public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

			public string GetHash(string input) => GetMD5Hash(input);

			public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

			/// <summary>
			/// Android's text sizes in sp.
			/// </summary>
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size)
				{
					case NamedSize.Micro: return 10;
					case NamedSize.Medium: return 17;
					case NamedSize.Large: return 22;
					case NamedSize.Body: return 16;
					case NamedSize.Header: return 96;
					case NamedSize.Title: return 24;
					case NamedSize.Subtitle: return 16;
					case NamedSize.Caption: return 12;
					default: return 14;
				}
			}

			public Color GetNamedColor(string name) => Color.Default;

			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on this device.");

			public void OpenUriAction(Uri uri)
			{
				lock (ScreenNotices)
					ScreenNotices.Add("opening " + uri);
			}

			/// <summary>
			/// Calls back on the main thread after each interval for as long as the callback returns true.
			/// </summary>
			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Task.Delay(interval).ContinueWith(_ => Looper.MainLooper.Post(() =>
				{
					if (callback())
						StartTimer(interval, callback);
				}));
			}

			/// <summary>
			/// Native views are not measured here: they take no room of their own.
			/// </summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

			public void QuitApplication()
			{
			}
		}

		/// <summary>
		/// Animation frames every 16 ms on the main thread while Forms keeps the ticker on.
		/// </summary>
		private sealed class LooperTicker : Ticker
		{
			private int _run;

			protected override async void EnableTimer()
			{
				var run = ++_run;
				while (run == _run)
				{
					await Task.Delay(16).ConfigureAwait(false);
					Looper.MainLooper.Post(() =>
					{
						if (run == _run)
							SendSignals();
					});
				}
			}

			protected override void DisableTimer() => _run++;
		}

		private sealed class AndroidDeviceInfo : DeviceInfo
		{
			public AndroidDeviceInfo(Android.Util.DisplayMetrics metrics)
			{
				PixelScreenSize = new Size(metrics.WidthPixels, metrics.HeightPixels);
				ScalingFactor = metrics.Density;
				ScaledScreenSize = new Size(metrics.WidthPixels / ScalingFactor, metrics.HeightPixels / ScalingFactor);
				CurrentOrientation = DeviceOrientation.Portrait;
			}

			public override Size PixelScreenSize { get; }

			public override Size ScaledScreenSize { get; }

			public override double ScalingFactor { get; }
		}

		/// <summary>
		/// Android adds no system resources of its own that this app uses.
		/// </summary>
		private sealed class SystemResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}
	}

	/// <summary>
	/// Registers a renderer class for a Forms element type (and its subclasses).
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type elementType, Type rendererType)
			: base(elementType, rendererType)
		{
		}
	}
}
