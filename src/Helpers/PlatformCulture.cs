namespace EvdeTo.Helpers;

/// <summary>
/// A platform culture name such as "gsw-CH", split so its language part can serve as a fallback.
/// </summary>
public class PlatformCulture
{
    public PlatformCulture(string platformCultureString)
    {
        // Android writes "en_US" and .NET "en-US"; the part before the separator is the language.
        LanguageCode = (platformCultureString ?? string.Empty).Replace("_", "-").Split('-')[0];
    }

    public string LanguageCode { get; }
}
