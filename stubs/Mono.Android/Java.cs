// Stand-in for the Java and Android runtime bits the app calls: java.util.UUID, java.util.Locale, java.io.File, Settings.Secure, ResourceIdManager.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Java.Util
{
	public sealed class UUID
	{
		private readonly long _leastSignificantBits;

		public UUID(long mostSigBits, long leastSigBits)
		{
			MostSignificantBits = mostSigBits;
			_leastSignificantBits = leastSigBits;
		}

		public long MostSignificantBits { get; }

		public static UUID RandomUUID() => FromString(Guid.NewGuid().ToString());

		/// <summary>
		/// Reads the 8-4-4-4-12 hexadecimal form.
		/// </summary>
		public static UUID FromString(string name)
		{
			var hex = name.Replace("-", "");
			if (hex.Length != 32)
				throw new ArgumentException("Invalid UUID string: " + name);
			return new UUID(Convert.ToInt64(hex.Substring(0, 16), 16), Convert.ToInt64(hex.Substring(16), 16));
		}

		public override string ToString()
		{
			var hex = MostSignificantBits.ToString("x16") + _leastSignificantBits.ToString("x16");
			return $"{hex.Substring(0, 8)}-{hex.Substring(8, 4)}-{hex.Substring(12, 4)}-{hex.Substring(16, 4)}-{hex.Substring(20)}";
		}
	}

	public sealed class Locale
	{
		private readonly string _name;

		public Locale(string language) => _name = language.ToLowerInvariant();

		private Locale(string name, bool _) => _name = name;

		/// <summary>
		/// The phone's culture: the machine's culture when the process starts, en-US when it has none.
		/// </summary>
		internal static readonly CultureInfo PhoneCulture = new CultureInfo(CultureInfo.CurrentUICulture.Name.Length > 0 ? CultureInfo.CurrentUICulture.Name : "en-US");

		/// <summary>
		/// Starts as the phone's locale.
		/// </summary>
		public static Locale Default { get; set; } = PhoneLocale();

		internal static Locale PhoneLocale() => new Locale(PhoneCulture.Name.Replace('-', '_'), true);

		public override string ToString() => _name;
	}
}

namespace Java.IO
{
	public class File
	{
		public File(string path) => Path = path;

		public string Path { get; }
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			/// <summary>
			/// The Android ID is 16 hexadecimal digits fixed for this machine.
			/// </summary>
			public static string GetString(ContentResolver resolver, string name)
			{
				return name == AndroidId ? Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).Substring(0, 16).ToLowerInvariant() : null;
			}
		}
	}
}

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		/// <summary>
		/// The ids in the app's Resource class are final here; there is nothing to update.
		/// </summary>
		public static void UpdateIdValues()
		{
		}
	}
}
