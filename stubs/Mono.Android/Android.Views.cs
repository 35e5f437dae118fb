// Stand-in for Android's views, widgets, colours and display metrics: plain objects that draw nothing; only the members the app calls.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
	public class View
	{
		public View(Context context) => Context = context;

		public Context Context { get; }

		public void SetBackgroundColor(Color color)
		{
		}

		public void SetLayerType(LayerType layerType, Paint paint)
		{
		}

		public event EventHandler<TouchEventArgs> Touch;

		/// <summary>
		/// Hands the touch to the Touch listeners; true when one of them handled it.
		/// </summary>
		public bool DispatchTouchEvent(MotionEvent e)
		{
			if (Touch == null)
				return false;
			var args = new TouchEventArgs(true, e);
			Touch(this, args);
			return args.Handled;
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }

			public MotionEvent Event { get; }
		}
	}

	public sealed class MotionEvent
	{
		private MotionEvent(MotionEventActions action) => Action = action;

		public MotionEventActions Action { get; }

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action);
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Cancel = 3
	}

	public abstract class ViewGroup : View
	{
		private readonly List<View> _children = new List<View>();

		protected ViewGroup(Context context)
			: base(context)
		{
		}

		public void AddView(View child) => _children.Add(child);

		public View GetChildAt(int index) => index < _children.Count ? _children[index] : null;
	}

	public enum LayerType
	{
		Software = 1,
		Hardware = 2
	}

	/// <summary>
	/// The activity's window: the host's screen never turns off, so a flag only shows on the screen
	/// (ScreenNotices) what it asks for.
	/// </summary>
	public class Window
	{
		/// <summary>What the window was asked to do, for the screen stand-in ("screen kept on"). Lock it when adding.</summary>
		public static readonly List<string> ScreenNotices = new List<string>();

		public void AddFlags(WindowManagerFlags flags)
		{
			if (flags.HasFlag(WindowManagerFlags.KeepScreenOn))
				lock (ScreenNotices)
					ScreenNotices.Add("screen kept on");
		}
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 128
	}
}

namespace Android.Widget
{
	using Android.Views;

	public class TextView : View
	{
		public TextView(Context context)
			: base(context)
		{
		}

		public void SetShadowLayer(float radius, float dx, float dy, Color color)
		{
		}
	}

	public class Button : TextView
	{
		public Button(Context context)
			: base(context)
		{
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context)
			: base(context)
		{
		}

		public void SetScaleType(ScaleType scaleType)
		{
		}

		public sealed class ScaleType
		{
			public static readonly ScaleType Center = new ScaleType();

			private ScaleType()
			{
			}
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context)
			: base(context)
		{
		}
	}
}

namespace Android.Webkit
{
	public class WebView : Android.Views.View
	{
		public WebView(Context context)
			: base(context)
		{
		}
	}
}

namespace Android.Graphics
{
	public readonly struct Color
	{
		public Color(int r, int g, int b, int a)
		{
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
			A = (byte)a;
		}

		public byte R { get; }
		public byte G { get; }
		public byte B { get; }
		public byte A { get; }

		public static Color Transparent => new Color(0, 0, 0, 0);
	}

	public class Paint
	{
	}
}

namespace Android.Util
{
	public interface IAttributeSet
	{
	}

	/// <summary>
	/// The phone's screen: 1080 × 1920 pixels at 3 pixels per density-independent pixel.
	/// </summary>
	public class DisplayMetrics
	{
		public int WidthPixels => 1080;

		public int HeightPixels => 1920;

		public float Density => 3f;
	}
}
