/*
 * Makes every Xamarin.Forms WebView transparent. It also picks the hardware layer on KitKat and
 * later, and the software layer below that.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using PubgCompanion.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PubgCompanion.Droid.Renderer;
using Android.Graphics;

[assembly: ExportRenderer(typeof(WebView), typeof(TransparentWebViewRenderer))]
namespace PubgCompanion.Droid.Renderer
{
    public class TransparentWebViewRenderer : WebViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            // A transparent background lets the page behind the WebView show through.
            Control.SetBackgroundColor(Android.Graphics.Color.Transparent);

            this.Control.SetLayerType(global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat ? LayerType.Hardware : LayerType.Software, null);
        }
    }
}
