using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
	/// <summary>
	/// A WebView that shows the HTML text it is given instead of loading a page.
	/// </summary>
	public class OfflineWebView : WebView
	{
		public static readonly BindableProperty OfflineContentProperty = BindableProperty.Create(
			nameof(OfflineContent),
			typeof(string),
			typeof(OfflineWebView),
			propertyChanged: (bindable, oldValue, newValue) =>
				((OfflineWebView)bindable).Source = new HtmlWebViewSource { Html = (string)newValue }
		);

		public string OfflineContent
		{
			get => (string)GetValue(OfflineContentProperty);
			set => SetValue(OfflineContentProperty, value);
		}
	}
}
