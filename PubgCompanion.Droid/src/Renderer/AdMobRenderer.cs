/*
 * Renders AdMobView as a Google Mobile Ads AdView. When the app is unlocked it collapses the view
 * and creates no native control. Otherwise it builds an AdView once, choosing a size from the
 * element's AdSize name and size requests. It then loads an ad and attaches LocalAdListener, which
 * writes load status into the element's LoadingMessage.
 */
using PubgCompanion.Core.Controls;
using PubgCompanion.Core.Services;
using Android.Gms.Ads;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using MvvmCross.Platform;

[assembly: ExportRenderer(typeof(AdMobView), typeof(PubgCompanion.Droid.Renderer.AdMobRenderer))]
namespace PubgCompanion.Droid.Renderer
{
    public class AdMobRenderer : ViewRenderer<AdMobView, AdView>
    {
        private readonly Context _context;

        public AdMobRenderer(Context context) : base(context)
        {
            _context = context;
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobView> e)
        {
            base.OnElementChanged(e);

            
            // Hide AdMob view in case app is unlocked
            if (Mvx.Resolve<IAppSettings>().UnlockApp)
            {
                // Setting the height to 0 collapses the view. The early return leaves Control
                // null, so no ad is ever requested.
                if (e.NewElement != null)
                {
                    e.NewElement.HeightRequest = 0;
                }
                return;
            }
            

            // The AdView is built only on the first element change; later changes keep the
            // existing control.
            if (Control == null)
            {
                string adSize = e.NewElement.AdSize;
                if (string.IsNullOrEmpty(adSize)){
                    adSize = "SmartBanner";
                }
                AdSize ad_size;
                // An empty or unknown name falls back to SmartBanner.
                switch (adSize)
                {
                    case "MediumRectangle":
                        ad_size = AdSize.MediumRectangle;
                        break;
                    case "Fluid":
                        ad_size = AdSize.Fluid;
                        break;
                    case "SmartBanner":
                        ad_size = AdSize.SmartBanner;
                        break;
                    case "Banner":
                        ad_size = AdSize.Banner;
                        break;
                    case "FullBanner":
                        ad_size = AdSize.FullBanner;
                        break;
                    case "LargeBanner":
                        ad_size = AdSize.LargeBanner;
                        break;
                    case "Leaderboard":
                        ad_size = AdSize.Leaderboard;
                        break;
                    case "WideSkyscraper":
                        ad_size = AdSize.WideSkyscraper;
                        break;
                    default:
                        ad_size = AdSize.SmartBanner;
                        break;
                }


                int width = System.Convert.ToInt32(e.NewElement.WidthRequest);
                int height = System.Convert.ToInt32(e.NewElement.HeightRequest);

                // Requests too small to use are turned into negative markers, so the checks below
                // keep the preset dimension. For example, WidthRequest 30 becomes -1 and is not
                // over 10.
                if (width < 50)
                {
                    width = -1;
                }
                if (height < 10)
                {
                    height = -2;
                }
                if (width > 10)
                {
                    // Example: WidthRequest 320 with no height request gives an AdSize of 320 ×
                    // the preset's height.
                    ad_size = new AdSize(width, ad_size.Height);
                }
                if (height > 10)
                {
                    ad_size = new AdSize(ad_size.Width, height);
                }

                var bannerView = new AdView(_context)
                {
                    AdSize = ad_size,
                    AdUnitId = AdMobView._AdMobBannerKey,
                    AdListener = new LocalAdListener(e.NewElement),
                };
                // The ad is requested before the view is handed to Xamarin.Forms as the native
                // control.
                bannerView.LoadAd(new AdRequest.Builder().Build());
                SetNativeControl(bannerView);
            }
        }
    }

    /// <summary>
    /// Reports ad load results back to the given AdMobView through its LoadingMessage property.
    /// </summary>
    public class LocalAdListener : AdListener
    {
        private readonly AdMobView _adMobView;
        public LocalAdListener(AdMobView adMobView)
        {
            _adMobView = adMobView;
        }

        /// <summary>
        /// An empty message signals a loaded ad to whatever binds LoadingMessage.
        /// </summary>
        public override void OnAdLoaded()
        {
            _adMobView.LoadingMessage = string.Empty;
        }

        public override void OnAdFailedToLoad(int errorCode)
        {
            var resourceService = Mvx.Resolve<IAppResourceService>();
            // Each of the four known error codes maps to a localized resource string; any other
            // code leaves the message unchanged.
            switch (errorCode)
            {
                case AdRequest.ErrorCodeInternalError:
                    _adMobView.LoadingMessage = resourceService.GetString("AdMob_ErrorCodeInternalError");
                    break;
                case AdRequest.ErrorCodeInvalidRequest:
                    _adMobView.LoadingMessage = resourceService.GetString("AdMob_ErrorCodeInvalidRequest");
                    break;
                case AdRequest.ErrorCodeNetworkError:
                    _adMobView.LoadingMessage = resourceService.GetString("AdMob_ErrorCodeNetworkError");
                    break;
                case AdRequest.ErrorCodeNoFill:
                    _adMobView.LoadingMessage = resourceService.GetString("AdMob_ErrorCodeNoFill");
                    break;
            }
        }
    }
}
