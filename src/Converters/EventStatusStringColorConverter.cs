/*
 * Picks the color for an event's status label from the app resources, showing color only when the
 * language setting is set and not en-US, the opposite of the banner converters. Non-item values,
 * English or unset language, unknown statuses and exceptions all give Colors.Transparent, and only
 * the exception path is logged. ConvertBack throws.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.MyEvents;

namespace EvdeTo.Converters;

public class EventStatusStringColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            if (value is not MyEventListItemViewModel item)
                return Colors.Transparent;

            // DPS-2787
            // Only reveal this text when app language is not English
            if (SettingsHelper.Instance.LanguageId == null || SettingsHelper.Instance.LanguageId == "en-US")
            {
                return Colors.Transparent;
            }

            // Each status reads a named Color resource; for example, Upcoming reads
            // EventStatusUpcomingColor, and Over reads EventStatusEndedColor.
            return item.Status switch
            {
                MyEventListItemViewModel.EventStatus.Active => ResourceHelper.Get<Color>("EventStatusActiveColor"),
                MyEventListItemViewModel.EventStatus.Upcoming => ResourceHelper.Get<Color>("EventStatusUpcomingColor"),
                MyEventListItemViewModel.EventStatus.Over => ResourceHelper.Get<Color>("EventStatusEndedColor"),
                _ => Colors.Transparent
            };
        }
        catch (Exception ex)
        {
            ex.LogException();
            return Colors.Transparent;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
