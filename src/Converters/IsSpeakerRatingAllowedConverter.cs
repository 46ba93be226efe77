using EvdeTo.Helpers;

namespace EvdeTo.Converters;

/// <summary>
/// Shows a speaker's rating only when the event lets attendees rate speakers.
/// </summary>
public class IsSpeakerRatingAllowedConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => SelectedEventHelper.Instance.EventInfo?.AllowAttendeesToRateSpeakers == true;

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
