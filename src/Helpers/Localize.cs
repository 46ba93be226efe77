using System.Globalization;
using EvdeTo.Helpers;
using EvdeTo.Interfaces;
using JavaLocale = Java.Util.Locale;

namespace EvdeTo.Helpers;

/// <summary>
/// Maps the Android default locale to a .NET CultureInfo and applies it to the current thread.
/// </summary>
public class Localize : ILocalize
{
	public void SetLocale(CultureInfo ci)
	{
		// Only the calling thread changes; other threads keep their culture.
		Thread.CurrentThread.CurrentCulture = ci;
		Thread.CurrentThread.CurrentUICulture = ci;
	}

	public CultureInfo GetCurrentCultureInfo()
	{
		var androidLocale = JavaLocale.Default;
		// Android writes locales like "en_US"; .NET expects "en-US".
		var netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

		try
		{
			return new CultureInfo(netLanguage);
		}
		catch(CultureNotFoundException)
		{
            // Fallback order: exact name, then the language part alone, then "en".
            try
            {
                var platCulture = new PlatformCulture(netLanguage);
                return new CultureInfo(ToDotnetFallbackLanguage(platCulture));
            }
            catch (CultureNotFoundException)
            {
                return new CultureInfo("en");
            }
        }
	}

	string AndroidToDotnetLanguage(string androidLanguage)
	{
		var netLanguage = androidLanguage;
		switch (androidLanguage)
		{
			// Android tags with no matching .NET culture are mapped to the nearest one first.
			case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
			case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
			case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
				netLanguage = "ms"; // closest supported
				break;
			case "in-ID":   // "Indonesian (Indonesia)" has different code in  .NET
				netLanguage = "id-ID"; // correct code for .NET
				break;
			case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
				netLanguage = "de-CH"; // closest supported
				break;
		}
		return netLanguage;
	}

	string ToDotnetFallbackLanguage(PlatformCulture platCulture)
	{
		var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

		switch (platCulture.LanguageCode)
		{
			case "gsw":
				netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
				break;
		}
		return netLanguage;
	}
}
