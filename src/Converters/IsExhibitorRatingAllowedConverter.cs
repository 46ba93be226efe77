using EvdeTo.Helpers;

namespace EvdeTo.Converters;

/// <summary>
/// Shows an exhibitor's rating only when the event lets attendees rate exhibitors.
/// </summary>
public class IsExhibitorRatingAllowedConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => SelectedEventHelper.Instance.EventInfo?.AllowAttendeesToRateExhibitors == true;

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
