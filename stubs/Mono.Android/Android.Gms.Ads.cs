// Stand-in for Google's ads API (Android.Gms.Ads): there is no ad network, so every load fails with a network error; only the members the app calls.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Gms.Ads
{
	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public static readonly AdSize FullBanner = new AdSize(468, 60);
		public static readonly AdSize LargeBanner = new AdSize(320, 100);
		public static readonly AdSize Leaderboard = new AdSize(728, 90);
		public static readonly AdSize MediumRectangle = new AdSize(300, 250);
		public static readonly AdSize WideSkyscraper = new AdSize(160, 600);
		public static readonly AdSize SmartBanner = new AdSize(-1, -2);
		public static readonly AdSize Fluid = new AdSize(-3, -4);

		public AdSize(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; }

		public int Height { get; }
	}

	public class AdRequest
	{
		public const int ErrorCodeInternalError = 0;
		public const int ErrorCodeInvalidRequest = 1;
		public const int ErrorCodeNetworkError = 2;
		public const int ErrorCodeNoFill = 3;

		private AdRequest()
		{
		}

		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public abstract class AdListener
	{
		public virtual void OnAdLoaded()
		{
		}

		public virtual void OnAdFailedToLoad(int errorCode)
		{
		}
	}

	public class AdView : View
	{
		public AdView(Context context)
			: base(context)
		{
		}

		public AdSize AdSize { get; set; }

		public string AdUnitId { get; set; }

		public AdListener AdListener { get; set; }

		/// <summary>
		/// No ad network can be reached: the listener hears ErrorCodeNetworkError on the main thread.
		/// </summary>
		public void LoadAd(AdRequest request)
		{
			Looper.MainLooper.Post(() => AdListener?.OnAdFailedToLoad(AdRequest.ErrorCodeNetworkError));
		}
	}
}
