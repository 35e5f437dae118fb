using System.Globalization;

namespace PubgCompanion.Core.DependencyServices
{
    /// <summary>
    /// Localization interface
    /// </summary>
    public interface ILocalizeService
    {
        /// <summary>
        /// Sets the current culture info
        /// </summary>
        /// <param name="cultureInfo"></param>
        void SetLocale(CultureInfo cultureInfo);

        /// <summary>
        /// Gets the current culture info.
        /// </summary>
        /// <returns></returns>
        CultureInfo GetCurrentCultureInfo();
    }
}
