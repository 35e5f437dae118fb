/*
 * A XAML markup extension that turns a resource key in Text into a string from the app's resource
 * file. The parameterless constructor is the one XAML uses. On iOS and Android it asks the
 * platform localize service for a culture; on other platforms the culture stays null, so
 * ResourceManager falls back to the current UI culture. A missing key yields a visible marker
 * instead of throwing.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using PubgCompanion.Core.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Extensions
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        #region Constructors

        public TranslateExtension()
          : this(DependencyService.Get<ILocalizeService>(), Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
        {
        }

        public TranslateExtension(ILocalizeService localizeService, bool required)
        {
            if (required)
            {
                // When required is false, the localize service is never called and may even be
                // null.
                _cultureInfo = localizeService.GetCurrentCultureInfo();
            }
        }

        #endregion

        #region Public Properties

        public string Text
        {
            get; set;
        }

        #endregion

        #region Public Methods

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                // A null key produces an empty string, not the missing-key marker.
                return "";
            }

            // A new ResourceManager is created on every call, reading RESOURCE_ID from the
            // assembly that contains this class.
            var resourceManager = new ResourceManager(RESOURCE_ID, typeof(TranslateExtension).GetTypeInfo().Assembly);
            var translation = resourceManager.GetString(Text, _cultureInfo);

            if (translation == null)
            {
                // For example, a missing key "Foo" shows up as "+++ MISSING: Foo +++".
                translation = string.Format("+++ MISSING: {0} +++", Text);
            }

            return translation;
        }

        #endregion

        #region Constants

        private const string RESOURCE_ID = "PubgCompanion.Core.Resources.AppResources";

        #endregion

        #region Variables

        private readonly CultureInfo _cultureInfo;

        #endregion
    }
}
