/*
 * Builds an attendee's display name by joining the first and last names with a space and trimming,
 * so a missing part leaves no stray space. A null attendee gives null, and if both parts are
 * missing the result is an empty string.
 */
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Helpers.Extensions;

public static class AttendeeExtension
{
    public static string? GetFullName(this AttendeeModel? attendeeModel)
    {
        try
        {
            return attendeeModel != null ? $"{attendeeModel.FirstName} {attendeeModel.LastName}".Trim() : null;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return null;
        }
    }
}
