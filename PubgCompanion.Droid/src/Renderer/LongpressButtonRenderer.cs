using Android.Content;
using Android.Views;
using PubgCompanion.Core.Controls;
using PubgCompanion.Droid.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(LongpressButton), typeof(LongpressButtonRenderer))]
namespace PubgCompanion.Droid.Renderer
{
    /// <summary>
    /// Hands the native button's touches to the LongpressButton: touch down starts the press, touch
    /// up or cancel ends it.
    /// </summary>
    public class LongpressButtonRenderer : ButtonRenderer
    {
        public LongpressButtonRenderer(Context context)
            : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // The native button is made once, so its touch handler is added once.
            if (e.OldElement == null && Control != null)
            {
                Control.Touch += OnControlTouch;
            }
        }

        private void OnControlTouch(object sender, Android.Views.View.TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    ((LongpressButton)Element).OnPressStarted();
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.Cancel:
                    ((LongpressButton)Element).OnPressEnded();
                    break;
            }

            // Left unhandled, so the button still clicks on release.
            e.Handled = false;
        }
    }
}
