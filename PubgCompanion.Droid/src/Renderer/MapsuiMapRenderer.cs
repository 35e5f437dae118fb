/*
 * Hosts a Mapsui map inside a Xamarin.Forms MapsuiMap element on Android. The renderer keeps the
 * first element it sees and creates one native MapControl bound to that element's NativeMap. Later
 * element changes reuse both.
 */
using System;
using Android.Content;
using PubgCompanion.Core.Controls;
using PubgCompanion.Droid.Renderer;
using Mapsui.UI.Android;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(MapsuiMap), typeof(MapsuiMapRenderer))]
namespace PubgCompanion.Droid.Renderer
{
    public class MapsuiMapRenderer : ViewRenderer<MapsuiMap, Mapsui.UI.Android.MapControl>
    {
        private MapControl _mapNativeControl;
        private MapsuiMap _mapViewControl;

        public MapsuiMapRenderer(Context context)
            : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<MapsuiMap> e)
        {
            try
            {
                base.OnElementChanged(e);

                // Only the first non-null element is kept; a later NewElement does not replace it.
                if (_mapViewControl == null && e.NewElement != null)
                {
                    _mapViewControl = e.NewElement;
                }

                if (_mapNativeControl == null && _mapViewControl != null)
                {
                    // The native control shows the element's NativeMap instance, so changes made
                    // through the element appear on screen.
                    _mapNativeControl = new Mapsui.UI.Android.MapControl(Context, null)
                    {
                        Map = _mapViewControl.NativeMap
                    };
                    SetNativeControl(_mapNativeControl);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
