/*
 * Turns an AttendeeForMeetingViewModel into localized status text, checking for the organizer
 * first and then the participant's status.
 */
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Meetings;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Converters;

/// <summary>
/// Status text of a meeting participant; the organizer is named as such.
/// </summary>
public class MeetingUserStatusStringConverter : IValueConverter
{
    /// <summary>
    /// For example, a creator whose status is Accepted shows Strings.Organizer, not
    /// Strings.Accepted. Any status besides Accepted and Declined shows the invited text, and a
    /// value of another type gives null.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value is not AttendeeForMeetingViewModel attendee ? null
            : attendee.IsMeetingCreator ? Strings.Organizer
            : attendee.MeetingUserStatus switch
            {
                MeetingUserStatuses.Accepted => Strings.Accepted,
                MeetingUserStatuses.Declined => Strings.Declined,
                _ => Strings.InvitedMeetingStatusText
            };

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
