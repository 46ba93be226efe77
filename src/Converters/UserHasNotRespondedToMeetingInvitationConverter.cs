using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Converters;

/// <summary>
/// True while the user's status for the meeting is still Invited, i.e. neither accepted nor
/// declined.
/// </summary>
public class UserHasNotRespondedToMeetingInvitationConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value is MeetingUserStatuses.Invited;

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
