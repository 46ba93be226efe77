using System.Globalization;

namespace EvdeTo.Interfaces;

/// <summary>
/// The device language as a culture, and setting the app's culture.
/// </summary>
public interface ILocalize
{
    CultureInfo GetCurrentCultureInfo();

    void SetLocale(CultureInfo ci);
}
