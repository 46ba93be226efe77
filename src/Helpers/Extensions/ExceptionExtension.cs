/*
 * Reports a handled exception to App Center crash tracking and swallows any failure of the report
 * itself.
 */
using Microsoft.AppCenter.Crashes;

namespace EvdeTo.Helpers.Extensions;

public static class ExceptionExtension
{
    public static void LogException(this Exception ex)
    {
        try
        {
            Crashes.TrackError(ex);
        }
        catch (Exception)
        {
            // ignored
        }
    }
}
