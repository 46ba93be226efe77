/*
 * Maps an AttendeeForMeetingViewModel to one of four meeting colour resources. It checks the cases
 * in the same order MeetingUserStatusStringConverter uses for its text, so the colour and the text
 * agree.
 */
using EvdeTo.Helpers;
using EvdeTo.ViewModel.Event.Meetings;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Converters;

/// <summary>
/// Colors a meeting participant's status text with the meeting colors of the app resources.
/// </summary>
public class MeetingStatusStringColorConverter : IValueConverter
{
    /// <summary>
    /// The creator check comes first, so an organizer whose status is Declined still gets
    /// MeetingCreatorColor. Any status other than Accepted or Declined falls to the invited colour,
    /// and a value that is not an attendee gives null.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value is not AttendeeForMeetingViewModel attendee ? null
            : ResourceHelper.Get<Color>(attendee.IsMeetingCreator ? "MeetingCreatorColor" : attendee.MeetingUserStatus switch
            {
                MeetingUserStatuses.Accepted => "MeetingAcceptedColor",
                MeetingUserStatuses.Declined => "MeetingDeclinedColor",
                _ => "MeetingInvitedColor"
            });

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
