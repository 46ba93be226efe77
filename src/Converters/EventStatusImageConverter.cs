/*
 * Maps an event list item's status to a banner image file name, but only while the language
 * setting is unset or en-US. Any other language, a non-item value, an unknown status or a thrown
 * exception gives an empty string, with nothing logged. ConvertBack throws, so bindings must be
 * one-way.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.MyEvents;

namespace EvdeTo.Converters;

public class EventStatusImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            if (value is not MyEventListItemViewModel item)
                return string.Empty;

            // DPS-2787
            // Only reveal this banner when app language is set to English
            if (SettingsHelper.Instance.LanguageId != null && SettingsHelper.Instance.LanguageId != "en-US")
            {
                return string.Empty;
            }

            // The Over status maps to the ended image, so bt_ended.png appears for finished
            // events.
            return item.Status switch
            {
                MyEventListItemViewModel.EventStatus.Active => "bt_active.png",
                MyEventListItemViewModel.EventStatus.Upcoming => "bt_upcoming.png",
                MyEventListItemViewModel.EventStatus.Over => "bt_ended.png",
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
