using System;
using System.Globalization;
using System.Threading;
using Android.Content.Res;
using Java.Util;
using PubgCompanion.Core.DependencyServices;
using Xamarin.Forms;
using PubgCompanion.Droid.DependencyServices;

[assembly: Dependency(typeof(LocalizeService))]
namespace PubgCompanion.Droid.DependencyServices
{
    public class LocalizeService : ILocalizeService
    {
        /// <summary>
        /// Sets the .NET culture on the current thread and as the default for new threads, and also
        /// sets the Java default locale. Java gets only the two-letter language, so de-CH becomes
        /// "de".
        /// </summary>
        public void SetLocale(CultureInfo cultureInfo)
        {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = cultureInfo;
            CultureInfo.CurrentUICulture = CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            // Drops cached culture data so that later lookups reflect the new culture.
            Thread.CurrentThread.CurrentCulture.ClearCachedData();

            Locale.Default = new Locale(cultureInfo.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Maps the Java default locale to a CultureInfo. It tries the mapped full tag first, then
        /// the language code from PlatformCulture, then "en".
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var netLanguage = "en";
            CultureInfo ci;
            var androidLocale = Locale.Default;
            // Java locale strings use underscores (de_CH), while .NET expects hyphens (de-CH). The
            // "en" initial value is always overwritten here.
            netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                // locale workaround for Android
                // see https://bugzilla.xamarin.com/show_bug.cgi?id=25705
                try
                {
                    ci = new CultureInfo(ToDotnetFallbackLanguage(new Core.Model.PlatformCulture(netLanguage)));
                }
                catch (CultureNotFoundException)
                {
                    ci = new CultureInfo("en"); // default locale
                }
            }
            return ci;
        }

        /// <summary>
        /// Only the tags listed below are rewritten; all others pass through unchanged.
        /// </summary>
        private string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            //certain languages need to be converted to CultureInfo equivalent
            switch (androidLanguage)
            {
                case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
                case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
                case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
                    netLanguage = "ms"; // closest supported
                    break;
                case "in-ID":  // "Indonesian (Indonesia)" has different code in  .NET
                    netLanguage = "id-ID"; // correct code for .NET
                    break;
                case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
                    netLanguage = "de-CH"; // closest supported
                    break;
            }
            return netLanguage;
        }

        private string ToDotnetFallbackLanguage(Core.Model.PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
            // Only "gsw" is remapped; every other language code is returned as is.
            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
                    break;
            }
            return netLanguage;
        }
    }
}
