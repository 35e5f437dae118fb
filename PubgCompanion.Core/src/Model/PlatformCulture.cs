using System;

namespace PubgCompanion.Core.Model
{
	/// <summary>
	/// A platform culture name such as "gsw-CH" (or "gsw_CH"); LanguageCode is its first part,
	/// "gsw".
	/// </summary>
	public class PlatformCulture
	{
		public string LanguageCode { get; }

		public PlatformCulture(string platformCultureString)
		{
			if (string.IsNullOrEmpty(platformCultureString))
				throw new ArgumentException("Expected culture identifier", nameof(platformCultureString));

			LanguageCode = platformCultureString.Replace("_", "-").Split('-')[0];
		}
	}
}
