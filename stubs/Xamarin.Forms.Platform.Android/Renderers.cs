// Stand-in for the Xamarin.Forms Android platform's renderers, effects and activity: only the members the app and the host call.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
	/// <summary>
	/// A Forms element's native side: View is the renderer's own view group, whose first child is
	/// the native control.
	/// </summary>
	public interface IVisualElementRenderer
	{
		VisualElement Element { get; }

		global::Android.Views.View View { get; }

		void SetElement(VisualElement element);
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; }

		public TElement NewElement { get; }
	}

	public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer, IEffectControlProvider
		where TView : View where TNativeView : global::Android.Views.View
	{
		protected ViewRenderer(Context context)
			: base(context)
		{
		}

		[Obsolete("Use ViewRenderer(Context) instead.")]
		protected ViewRenderer()
			: base(Forms.Context)
		{
		}

		public TView Element { get; private set; }

		public TNativeView Control { get; private set; }

		/// <summary>
		/// Whether the renderer makes renderers for the element's children; elements shown through
		/// these renderers have none.
		/// </summary>
		protected bool AutoPackage { get; set; } = true;

		VisualElement IVisualElementRenderer.Element => Element;

		global::Android.Views.View IVisualElementRenderer.View => this;

		/// <summary>
		/// Hands the element to OnElementChanged, follows its property changes and then attaches its
		/// effects to the control.
		/// </summary>
		public void SetElement(VisualElement element)
		{
			var oldElement = Element;
			if (oldElement != null)
				oldElement.PropertyChanged -= OnElementPropertyChanged;
			Element = (TView)element;
			Element.PropertyChanged += OnElementPropertyChanged;
			Platform.SetRenderer(element, this);
			OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
			((IElementController)element).EffectControlProvider = this;
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
		{
		}

		protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		protected void SetNativeControl(TNativeView control)
		{
			Control = control;
			AddView(control);
		}

		void IEffectControlProvider.RegisterEffect(Effect effect)
		{
			if (effect is PlatformEffect platformEffect)
			{
				platformEffect.SetContainer(this);
				platformEffect.SetControl((global::Android.Views.View)Control ?? this);
			}
		}
	}

	public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
	{
		public WebViewRenderer(Context context)
			: base(context)
		{
		}

		[Obsolete("Use WebViewRenderer(Context) instead.")]
		public WebViewRenderer()
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
		{
			base.OnElementChanged(e);
			if (Control == null)
				SetNativeControl(new global::Android.Webkit.WebView(Context));
		}
	}

	public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
	{
		public ButtonRenderer(Context context)
			: base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
		{
			base.OnElementChanged(e);
			if (Control == null)
				SetNativeControl(new global::Android.Widget.Button(Context));
		}
	}

	public abstract class CellRenderer
	{
		public global::Android.Views.View GetCell(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
		{
			return GetCellCore(item, convertView, parent, context);
		}

		protected abstract global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context);
	}

	public class ImageCellRenderer : CellRenderer
	{
		/// <summary>
		/// A row: the image, then the text.
		/// </summary>
		protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
		{
			var cell = new LinearLayout(context);
			cell.AddView(new ImageView(context));
			cell.AddView(new TextView(context));
			return cell;
		}
	}

	public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
	{
	}

	public static class ColorExtensions
	{
		public static global::Android.Graphics.Color ToAndroid(this Color self)
		{
			return new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
		}
	}

	public static class Platform
	{
		private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

		/// <summary>
		/// Creates the renderer registered for the element's type or nearest base type (through its
		/// (Context) constructor, else the parameterless one) and hands it the element. A view with no
		/// registered renderer gets a plain one whose control is a TextView for a Label or Button and a
		/// View otherwise, so that its effects attach. Other elements without a renderer give null.
		/// </summary>
		public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
		{
			var type = Internals.Registrar.Registered.GetHandlerType(element.GetType());
			IVisualElementRenderer renderer;
			if (type == null)
				renderer = element is View ? new DefaultRenderer(context) : null;
			else
				renderer = (IVisualElementRenderer)(type.GetConstructor(new[] { typeof(Context) }) != null ? Activator.CreateInstance(type, context) : Activator.CreateInstance(type));
			renderer?.SetElement(element);
			return renderer;
		}

		public static IVisualElementRenderer GetRenderer(VisualElement element) => Renderers.TryGetValue(element, out var renderer) ? renderer : null;

		internal static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => Renderers.AddOrUpdate(element, renderer);

		private sealed class DefaultRenderer : ViewRenderer<View, global::Android.Views.View>
		{
			public DefaultRenderer(Context context)
				: base(context)
			{
			}

			protected override void OnElementChanged(ElementChangedEventArgs<View> e)
			{
				base.OnElementChanged(e);
				if (Control == null)
					SetNativeControl(e.NewElement is Label || e.NewElement is Button ? new TextView(Context) : new global::Android.Views.View(Context));
			}
		}
	}

	/// <summary>
	/// The activity that shows a Forms application: the host shows Application.Current's MainPage.
	/// </summary>
	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		protected void LoadApplication(Application application)
		{
			Application.Current = application ?? throw new ArgumentNullException(nameof(application));
		}
	}
}
