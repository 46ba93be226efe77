/*
 * Returns true, so the banner shows, when the language setting is unset or en-US, and ignores the
 * bound value. It is the inverse of EventStatusStringVisibleConverter except when reading the
 * setting throws.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.MyEvents;

namespace EvdeTo.Converters;

public class EventStatusImageVisibleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            // DPS-2787
            // Only reveal this banner when app language is set to English
            return SettingsHelper.Instance.LanguageId == null || SettingsHelper.Instance.LanguageId == "en-US";
        }
        catch (Exception)
        {
            // A failed settings read falls back to showing the banner.
            return true;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
