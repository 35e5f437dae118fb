/*
 * Replaces the default ImageCell renderer so the cell's image is centered at its own size instead
 * of scaled.
 */
using Android.Content;
using Android.Widget;
using PubgCompanion.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ImageCell), typeof(CustomImageCellRenderer))]
namespace PubgCompanion.Droid.Renderer
{
    public class CustomImageCellRenderer : ImageCellRenderer
    {
        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, Android.Views.ViewGroup parent, Context context)
        {
            // The cast assumes the base cell view is a LinearLayout whose first child is the
            // ImageView.
            var cell = (LinearLayout)base.GetCellCore(item, convertView, parent, context);

            ((ImageView)cell.GetChildAt(0)).SetScaleType(ImageView.ScaleType.Center);
            return cell;
        }
    }
}
