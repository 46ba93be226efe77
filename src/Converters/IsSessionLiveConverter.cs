/*
 * Reports whether a session is running now. It converts the current UTC time into the selected
 * event's time zone and checks that it lies between the session's start and end, both ends
 * inclusive. Non-session values and exceptions give false, and a null time on either side makes
 * the lifted comparison false.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Sessions;

namespace EvdeTo.Converters;

public class IsSessionLiveConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            if(value is SessionListItemViewModel session)
            {
                DateTime? nowInEventTimeZone = DateTimeHelper.ConvertToRegionalDateTime(DateTime.UtcNow, SelectedEventHelper.Instance.EventInfo.EventTimeZone);
                return nowInEventTimeZone >= session.StartDateInEventTimeZone && nowInEventTimeZone <= session.EndDateInEventTimeZone;
            }

            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
