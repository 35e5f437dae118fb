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
	/// The host's screen never turns off, so window flags change nothing.
	/// </summary>
	public class Window
	{
		public void AddFlags(WindowManagerFlags flags)
		{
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
