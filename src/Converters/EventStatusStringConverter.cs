/*
 * Turns an event's status into localized label text, returned only when the language setting is
 * present and not en-US, so English users see the image banner instead. Every other case gives an
 * empty string without logging, including a non-item value, an unknown status or an exception.
 * ConvertBack throws.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.MyEvents;

namespace EvdeTo.Converters;

public class EventStatusStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            if (value is not MyEventListItemViewModel item)
                return string.Empty;

            // DPS-2787
            // Only reveal this text when app language is not English
            if (SettingsHelper.Instance.LanguageId == null || SettingsHelper.Instance.LanguageId == "en-US")
            {
                return string.Empty;
            }

            // Over maps to the localized Ended string, so a finished event reads as ended rather
            // than over.
            return item.Status switch
            {
                MyEventListItemViewModel.EventStatus.Active => LocalizedResources.Strings.Active,
                MyEventListItemViewModel.EventStatus.Upcoming => LocalizedResources.Strings.Upcoming,
                MyEventListItemViewModel.EventStatus.Over => LocalizedResources.Strings.Ended,
                _ => string.Empty
            };
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
