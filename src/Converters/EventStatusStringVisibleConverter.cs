/*
 * Returns true only when the language setting is non-null and not en-US, and ignores the bound
 * value. Outside the error path, this makes it the inverse of EventStatusImageVisibleConverter.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.MyEvents;

namespace EvdeTo.Converters;

public class EventStatusStringVisibleConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            // DPS-2787
            // Only reveal this text when app language is not English
            return SettingsHelper.Instance.LanguageId != null && SettingsHelper.Instance.LanguageId != "en-US";
        }
        catch (Exception)
        {
            // If the setting cannot be read, the status text stays hidden.
            return false;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
